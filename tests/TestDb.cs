/*
 * Test helpers that build a SQLite file from schema.sql plus the given inserts. They hand EK03Data
 * that file through the same dictionary keys Main fills. Make binds three texts in the widened
 * form the Oracle driver returns, so queries meet them as they would from Oracle. Parameters, Data
 * and Filter then give a query its client, its connection and an all-empty filter row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace WPFExcelReport.Tests
{
    // Makes a database of the report service's stand-in from stubs/schema.sql and joins the
    // screen's classes to it as EK03.SetUp does.
    static class TestDb
    {
        static string Dir => AppDomain.CurrentDomain.BaseDirectory;

        // Text as the Oracle driver hands it back: GB2312 bytes widened one byte per char.
        public static string Widened(string text)
        {
            // ISO-8859-1 maps bytes 0 to 255 one to one onto chars, so each GB2312 byte becomes
            // one char and a two-byte character becomes two chars.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
        }

        public static string Make(string inserts)
        {
            // A new GUID-named file on each call keeps tests from sharing rows.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // Schema and inserts run as one command text, and the three named values are bound
                // whether or not the inserts use them.
                command.CommandText = File.ReadAllText(Path.Combine(Dir, "schema.sql")) + inserts;
                command.Parameters.AddWithValue(":DES", Widened("红色棉纱"));
                command.Parameters.AddWithValue(":COLOR", Widened("大红"));
                command.Parameters.AddWithValue(":SUPPLIER", Widened("华纺公司"));
                command.ExecuteNonQuery();
            }
            return file;
        }

        /// <summary>
        /// Row A holds the widened texts and quantity 12.5, and row B has empty texts. Each filter
        /// value in EachFilterSelectsItsRows matches only one of the two rows.
        /// </summary>
        public const string Orders =
            "INSERT INTO PURCHASE_MATERIAL_REPORT (CODE, ART, DES, COLOR, SUPPLIER, AUFKRS, AUFLFD, AUFPOS, ORDERQTY, ORDERDATE, INCOMEDATE)"
            + " VALUES ('A', 'AB100', :DES, :COLOR, :SUPPLIER, 'K1', '0001', '007', 12.5, '20260105', '20260201'),"
            + " ('B', 'CD200', '', '', '', 'K2', '0002', '012', 3, '20260310', '20260415');";

        public static Dictionary<string, object> Parameters(string file)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["OracleDB"] = new OracleConnection();
            dic["dsParamaters"] = new DataSet();
            // The client runs every query on the file Make wrote, and the connection only goes
            // along as Main passes one.
            dic["proxy"] = new IntexReptServBLClient(file);
            dic["Company"] = "ZENVAREL";
            dic["ExcelFile"] = "";
            return dic;
        }

        public static EK03Data Data(Dictionary<string, object> dic)
        {
            EK03Data data = new EK03Data();
            data.OracleDB = (OracleConnection)dic["OracleDB"];
            data.proxy = (IntexReptServBLClient)dic["proxy"];
            return data;
        }

        // The filter row as btnQuery_Click fills it for empty boxes.
        public static DataRow Filter(EK03Data data)
        {
            DataTable tbUI = new DataTable("TableUI");
            foreach (string name in new[] { "ART", "KRS", "LFD", "POS", "FROMORDERDATE", "ENDORDERDATE", "FROMINCOMEDATE", "ENDINCOMEDATE" })
            {
                tbUI.Columns.Add(name, typeof(string));
            }
            DataRow dwUI = tbUI.NewRow();
            foreach (DataColumn column in tbUI.Columns)
            {
                dwUI[column] = "";
            }
            // Right keeps the last three chars, so an empty POS box becomes "000" rather than "",
            // as the screen would send it.
            dwUI["POS"] = data.Right("000" + "", 3);
            return dwUI;
        }
    }
}
