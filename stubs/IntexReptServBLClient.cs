// Stand-in for the report service client: the real service runs the reports' SQL on the
// company's Oracle database, and neither is reachable here. This one runs the same SQL on a
// SQLite database file (made from stubs/schema.sql), which it also attaches as INTEX.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        string databaseFile;

        public IntexReptServBLClient(string databaseFile)
        {
            this.databaseFile = databaseFile;
        }

        /// <summary>
        /// Runs commandText with its :NAME parameters bound by name and returns the result.
        /// Oracle holds an empty string for NULL: here NULL is bound as '' and ':NAME IS NULL'
        /// holds for '' too, so NULL || '%' stays '%' as in Oracle.
        /// </summary>
        public DataSet GetDataSet(string commandText, Dictionary<string, object> parameters)
        {
            DataSet dsResult = new DataSet();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + databaseFile))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = "ATTACH DATABASE :FILE AS INTEX";
                command.Parameters.AddWithValue(":FILE", databaseFile);
                command.ExecuteNonQuery();

                command = connection.CreateCommand();
                command.CommandText = Regex.Replace(commandText, @"(:\w+)\s+IS\s+NULL", "NULLIF($1, '') IS NULL", RegexOptions.IgnoreCase);
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    command.Parameters.AddWithValue(":" + parameter.Key, parameter.Value == null || parameter.Value is DBNull ? "" : parameter.Value);
                }
                new SqliteDataAdapter(command).Fill(dsResult);
            }
            return dsResult;
        }
    }
}
