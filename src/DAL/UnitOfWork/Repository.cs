/*
 * Reads an entire table into memory: the table is named after T's short type name, e.g.
 * Repository<Setting> reads [Setting], and each column fills the T property of the same name.
 * Callers filter afterwards with LINQ over the loaded list, so every query loads every row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;

namespace Briretro.DAL.UnitOfWork
{
    public class Repository<T> where T : new()
    {
        /// <summary>
        /// Query disposes this command when it ends; UnitOfWork.GetRepository creates a fresh
        /// command for each repository.
        /// </summary>
        private readonly DbCommand _command;

        public Repository(DbCommand command)
        {
            _command = command;
        }

        public IQueryable<T> Query()
        {
            var rows = new List<T>();
            using (_command)
            {
                _command.CommandText = $"SELECT * FROM [{typeof(T).Name}]";
                using (var reader = _command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new T();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // GetProperty matches column names case-sensitively; a column with no
                            // matching public property is skipped, and a NULL value leaves the
                            // property at its default.
                            var property = typeof(T).GetProperty(reader.GetName(i));
                            if (property != null && !reader.IsDBNull(i))
                            {
                                // Nullable properties convert to their underlying type, so a
                                // column read for Guid? ADId converts to Guid.
                                property.SetValue(row, ConvertValue(reader.GetValue(i), Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
                            }
                        }
                        rows.Add(row);
                    }
                }
            }
            return rows.AsQueryable();
        }

        private static object ConvertValue(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                // Enums are built from the stored number: 1 read for a PrincipalType property
                // gives Group.
                return Enum.ToObject(type, value);
            }
            // Text is parsed with the target type's converter in the invariant culture, e.g. a
            // GUID stored as text becomes a Guid; any other value goes through Convert.ChangeType,
            // e.g. a long into an int.
            return value is string text
                ? TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text)
                : Convert.ChangeType(value, type);
        }
    }
}
