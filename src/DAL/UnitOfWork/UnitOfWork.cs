/*
 * Wraps one DbConnection that is opened on first use and then left open, so every repository and
 * SqlQueryNoRead call runs on the same connection.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Briretro.DAL.UnitOfWork
{
    public class UnitOfWork : IUnitOfWork
    {
        private readonly DbConnection _connection;

        public UnitOfWork(DbConnection connection)
        {
            _connection = connection;
        }

        public Repository<T> GetRepository<T>() where T : new()
        {
            return new Repository<T>(CreateCommand());
        }

        /// <summary>
        /// Each SqlParameter is copied into a provider-created parameter by name and value only;
        /// its type, size and direction are not carried over, which lets the same calls run on any
        /// DbConnection.
        /// </summary>
        public int SqlQueryNoRead(string sql, CommandType commandType, int timeout, params SqlParameter[] parameters)
        {
            using (var command = CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = commandType;
                // Zero or a negative timeout keeps the provider's default command timeout.
                if (timeout > 0)
                {
                    command.CommandTimeout = timeout;
                }
                foreach (var parameter in parameters)
                {
                    var copy = command.CreateParameter();
                    copy.ParameterName = parameter.ParameterName;
                    copy.Value = parameter.Value;
                    command.Parameters.Add(copy);
                }
                return command.ExecuteNonQuery();
            }
        }

        private DbCommand CreateCommand()
        {
            // Any state other than Open leads to Open, so the first command opens the connection
            // and later ones reuse it.
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }
            return _connection.CreateCommand();
        }
    }
}
