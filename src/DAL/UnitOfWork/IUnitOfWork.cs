/*
 * Data access through one connection: whole-table typed reads via GetRepository, and parameterized
 * SQL that returns no rows via SqlQueryNoRead.
 */
using System.Data;
using System.Data.SqlClient;

namespace Briretro.DAL.UnitOfWork
{
    public interface IUnitOfWork
    {
        Repository<T> GetRepository<T>() where T : new();
        int SqlQueryNoRead(string sql, CommandType commandType, int timeout, params SqlParameter[] parameters);
    }
}
