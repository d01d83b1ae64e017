// Stand-in for SQL Server, which can't run here: an ADO.NET connection over a SQLite file
// that takes the T-SQL the business layer sends (see SqlServerStandInCommand).
using System;
using Microsoft.Data.Sqlite;

namespace Briretro.Stubs
{
    public class SqlServerStandInConnection : SqliteConnection
    {
        public SqlServerStandInConnection(string connectionString) : base(connectionString)
        {
        }

        public override void Open()
        {
            base.Open();
            CreateFunction("GETDATE", () => DateTime.Now);
        }

        public override SqliteCommand CreateCommand()
        {
            return new SqlServerStandInCommand { Connection = this };
        }
    }
}
