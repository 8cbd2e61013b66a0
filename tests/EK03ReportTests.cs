/*
 * Runs a query and then the Excel export, end to end. Each test runs in a new temporary folder
 * that becomes the current directory, with the template copied under the relative path held in
 * Template. The export should leave one workbook, named for today, under Purchase. The tests
 * reopen it with NPOI and check the new sheet's header and rows. They also check that a workbook
 * already there for the day keeps its sheets and gains one more.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace WPFExcelReport.Tests
{
    // REPORT2EXCEL works in the current folder, where the template's install path points.
    public class EK03ReportTests : IDisposable
    {
        string home = Directory.GetCurrentDirectory();
        /// <summary>
        /// xUnit builds the class anew for each test, so each test gets its own folder and one
        /// test's workbook can't reach the next.
        /// </summary>
        string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        static string Template = Path.Combine("C:", "intex.w", "Report", "ZENVAREL", "ZENVARELSummaryReport.xls");
        /// <summary>
        /// The expected file name carries today's date as yyyyMMdd.
        /// </summary>
        static string Workbook = Path.Combine("Purchase", "采购原料报表" + DateTime.Now.ToString("yyyyMMdd") + ".xls");

        public EK03ReportTests()
        {
            Directory.CreateDirectory(Path.Combine(work, Path.GetDirectoryName(Template)));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENVARELSummaryReport.xls"), Path.Combine(work, Template));
            Directory.SetCurrentDirectory(work);
        }

        public void Dispose()
        {
            // Puts the process back in the folder it started in, since the constructor moved it.
            Directory.SetCurrentDirectory(home);
        }

        // A query, then the report, as btnQuery_Click and btnReport_Click run them.
        static HSSFWorkbook Export()
        {
            Dictionary<string, object> dic = TestDb.Parameters(TestDb.Make(TestDb.Orders));
            EK03Data data = TestDb.Data(dic);
            DataSet setUI = new DataSet();
            setUI.Merge(data.BuildData(TestDb.Filter(data)));

            EK03Report rpt = new EK03Report(dic);
            // The report writes through the ExcelAgent of an EK03Data built from the same
            // dictionary.
            rpt.exAgent = new EK03Data(dic).exAgent;
            rpt.dsSource = setUI;
            rpt.REPORT2EXCEL("EXCEL");

            // Assert.Single fails if the export wrote no file or more than one.
            string file = Assert.Single(Directory.GetFiles("Purchase"));
            Assert.Equal(Path.GetFileName(Workbook), Path.GetFileName(file));
            using (FileStream stream = File.OpenRead(file))
            {
                return new HSSFWorkbook(stream);
            }
        }

        [Fact]
        public void ReportWritesRowsUnderTheHeaderOfANewSheet()
        {
            HSSFWorkbook workbook = Export();

            // The template's own sheet stays first, and the export appends its copy after it.
            Assert.Equal(2, workbook.NumberOfSheets);
            Assert.Equal("Purchase_Material_PO", workbook.GetSheetName(0));
            ISheet sheet = workbook.GetSheetAt(1);
            // Row index 0 is the header copied from the template sheet, so data starts at index 1.
            Assert.Equal("DES", sheet.GetRow(0).GetCell(3).StringCellValue);
            Assert.Equal("A", sheet.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal("红色棉纱", sheet.GetRow(1).GetCell(3).StringCellValue);
            Assert.Equal("K1", sheet.GetRow(1).GetCell(6).StringCellValue);
            // Row A's quantity 12.5 stays numeric because SetCellValue writes numeric type codes
            // as doubles.
            Assert.Equal(CellType.Numeric, sheet.GetRow(1).GetCell(11).CellType);
            Assert.Equal(12.5, sheet.GetRow(1).GetCell(11).NumericCellValue);
            Assert.Equal("B", sheet.GetRow(2).GetCell(0).StringCellValue);
            // Only A and B were inserted, so nothing follows the second data row.
            Assert.Null(sheet.GetRow(3));
        }

        [Fact]
        public void SecondExportOfTheDayAddsItsSheetToTheWorkbook()
        {
            HSSFWorkbook earlier;
            using (FileStream stream = File.OpenRead(Template))
            {
                earlier = new HSSFWorkbook(stream);
            }
            // A workbook for today with an extra sheet already exists, so the export must open it
            // instead of starting from the template.
            earlier.CreateSheet("earlier");
            Directory.CreateDirectory("Purchase");
            using (FileStream stream = File.Create(Workbook))
            {
                earlier.Write(stream);
            }

            HSSFWorkbook workbook = Export();

            // The order is the template sheet, the earlier sheet, then the new copy at the end.
            Assert.Equal(3, workbook.NumberOfSheets);
            Assert.Equal("earlier", workbook.GetSheetName(1));
            Assert.Equal("A", workbook.GetSheetAt(2).GetRow(1).GetCell(0).StringCellValue);
        }
    }
}
