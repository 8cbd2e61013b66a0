/*
 * Checks the purchase query and lookups against a fresh SQLite file from TestDb. With every box
 * empty, both order rows come back with their text restored. Each single filter narrows the result
 * to one code, and the lookup queries keep only company 00 rows.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class EK03DataTests
    {
        /// <summary>
        /// Sorting the codes keeps the assertions independent of the order the query returns rows
        /// in.
        /// </summary>
        static string[] Codes(DataSet ds)
        {
            return ds.Tables["EKPOS"].Rows.Cast<DataRow>().Select(row => row["CODE"].ToString()).OrderBy(code => code).ToArray();
        }

        [Fact]
        public void QueryWithEmptyBoxesReturnsEveryRowDecoded()
        {
            EK03Data data = TestDb.Data(TestDb.Parameters(TestDb.Make(TestDb.Orders)));

            DataSet ds = data.BuildData(TestDb.Filter(data));

            Assert.Equal(new[] { "A", "B" }, Codes(ds));
            DataRow row = ds.Tables["EKPOS"].Select("CODE = 'A'")[0];
            // Row A's texts were stored in the widened form TestDb.Widened makes, so these
            // equalities expect BuildData to give back the text Make started from.
            Assert.Equal("红色棉纱", row["DES"]);
            Assert.Equal("大红", row["COLOR"]);
            Assert.Equal("华纺公司", row["SUPPLIER"]);
        }

        [Theory]
        [InlineData("KRS", "K1", "A")]
        [InlineData("LFD", "0002", "B")]
        [InlineData("POS", "7", "A")]
        [InlineData("ART", "AB", "A")]
        [InlineData("FROMORDERDATE", "20260201", "B")]
        [InlineData("ENDORDERDATE", "20260105", "A")]
        [InlineData("FROMINCOMEDATE", "20260415", "B")]
        [InlineData("ENDINCOMEDATE", "20260301", "A")]
        public void EachFilterSelectsItsRows(string box, string text, string code)
        {
            EK03Data data = TestDb.Data(TestDb.Parameters(TestDb.Make(TestDb.Orders)));
            DataRow dwUI = TestDb.Filter(data);
            // POS is padded as the screen pads it: "7" becomes "007", row A's AUFPOS, while KRS
            // and LFD go in as typed.
            dwUI[box] = box == "POS" ? data.Right("000" + text, 3) : text;

            Assert.Equal(new[] { code }, Codes(data.BuildData(dwUI)));
        }

        [Fact]
        public void LookupsReadCompany00Only()
        {
            // Each lookup table gets one company 00 row and one company 01 row, and Single then
            // proves only the first came back.
            EK03Data data = TestDb.Data(TestDb.Parameters(TestDb.Make(
                "INSERT INTO GSDAT VALUES ('00', 'AB100', '01'), ('01', 'XX', '01');"
                + "INSERT INTO GSCOLOR VALUES ('00', 'AB100', '01', 'R1', 'RED'), ('01', 'XX', '01', 'R2', 'BLUE');"
                + "INSERT INTO LIEFDAT VALUES ('00', 'L1', 'S1', 'N1'), ('01', 'L2', 'S2', 'N2');")));

            DataSet ds = data.GetGSDAT();

            Assert.Equal("AB100", ds.Tables["GSDAT"].Rows.Cast<DataRow>().Single()["GSART"]);
            Assert.Equal("R1", ds.Tables["GSCOLOR"].Rows.Cast<DataRow>().Single()["GSCFARBE"]);
            Assert.Equal("L1", ds.Tables["LIEFDAT"].Rows.Cast<DataRow>().Single()["LSLIEFNR"]);
        }
    }
}
