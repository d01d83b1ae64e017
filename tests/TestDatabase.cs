using System;
using System.Data;
using System.IO;
using Briretro.DAL.UnitOfWork;
using Briretro.Stubs;

namespace Briretro.BLL.Tests
{
    public static class TestDatabase
    {
        // A new database made from the library's schema, on the SQL Server stand-in
        public static UnitOfWork Create()
        {
            var unitOfWork = new UnitOfWork(new SqlServerStandInConnection("Data Source=:memory:"));
            // The schema file is read from the test output folder, so it must be copied there on
            // build.
            unitOfWork.SqlQueryNoRead(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "Schema.sql")), CommandType.Text, 0);
            return unitOfWork;
        }
    }
}
