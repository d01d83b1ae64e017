/*
 * Keeps name/value settings in the Setting table through the shared unit of work, one row per
 * name. Every write stamps Date with the current time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Briretro.BLL.Objects;
using Briretro.DAL.UnitOfWork;

namespace Briretro.BLL.Managers
{
    public class SqlSettingsManager : ISqlSettingsManager
    {
        private readonly IUnitOfWork _unitOfWork;

        public SqlSettingsManager(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public Setting GetSettings(string name)
        {
            // Loads the whole Setting table and picks the first row in memory using ordinal string
            // equality; a missing name gives null.
            return _unitOfWork.GetRepository<Setting>().Query().FirstOrDefault(x => x.Name == name);
        }

        public void AddOrUpdateSettings(string name, string value)
        {
            // Delete-then-insert replaces any row with this name, so the name stays unique, and
            // Date is reset to the current local time on every write.
            _unitOfWork.SqlQueryNoRead(@"
                DELETE FROM [Setting] WHERE [Name] = @Name
                INSERT INTO [Setting] ([Name], [Value], [Date]) VALUES (@Name, @Value, @Date)", CommandType.Text, 0,
                new SqlParameter("Name", name), new SqlParameter("Value", value), new SqlParameter("Date", DateTimeOffset.Now));
        }

        public void RemoveSettings(string name)
        {
            // A name without a row deletes nothing and raises no error.
            _unitOfWork.SqlQueryNoRead("DELETE FROM [Setting] WHERE [Name] = @Name", CommandType.Text, 0, new SqlParameter("Name", name));
        }
    }
}
