// Part of the SQL Server stand-in: rewrites the T-SQL that SQLite lacks before SQLite runs it.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Briretro.Stubs
{
    public class SqlServerStandInCommand : SqliteCommand
    {
        private const string Parenthesized = @"\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)";
        private const string StatementStart = @"\b(?=(?:DELETE|INSERT|UPDATE|IF|CREATE)\b)";

        // IF [NOT] EXISTS(query) BEGIN INSERT INTO t (columns) source END
        private static readonly Regex _conditionalInsert = new Regex(
            @"\bIF\s+(NOT\s+)?EXISTS\s*(" + Parenthesized + @")\s*BEGIN\s+INSERT\s+INTO\s+(\S+)\s*(\([^)]*\))\s*(.*?)\s*\bEND\b",
            RegexOptions.Singleline);

        // DELETE t FROM t JOIN ... WHERE ...
        private static readonly Regex _deleteJoin = new Regex(
            @"\bDELETE\s+(\S+)\s+FROM\s+\1(.*?)(?=" + StatementStart + "|$)", RegexOptions.Singleline);

        public override int ExecuteNonQuery()
        {
            Translate();
            return base.ExecuteNonQuery();
        }

        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            Translate();
            return base.ExecuteReader(behavior);
        }

        private void Translate()
        {
            var sql = _conditionalInsert.Replace(CommandText, "INSERT INTO $3 $4 SELECT * FROM ($5) WHERE $1EXISTS $2");
            sql = _deleteJoin.Replace(sql, "DELETE FROM $1 WHERE rowid IN (SELECT $1.rowid FROM $1$2)");
            CommandText = Regex.Replace(sql, StatementStart, ";");
            foreach (SqliteParameter parameter in Parameters)
            {
                // Guid parameters are sent as their text form, so they are stored and compared as
                // strings, unlike SQL Server, which takes them as uniqueidentifier.
                if (parameter.Value is Guid id)
                {
                    parameter.Value = id.ToString();
                }
            }
        }
    }
}
