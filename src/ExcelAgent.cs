using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace WPFExcelReport
{
    /// <summary>
    /// Writes the reports into .xls workbooks made from a template, through NPOI.
    /// </summary>
    public class ExcelAgent
    {
        public string Company;
        public string strExcelFile;
        HSSFWorkbook template;
        HSSFWorkbook workbook;
        string workbookPath;
        ISheet sheet;

        // Paths come in Windows form; on other systems the backslashes become separators.
        static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        static HSSFWorkbook Load(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return new HSSFWorkbook(stream);
            }
        }

        public void Open(string templateFile)
        {
            template = Load(LocalPath(templateFile));
        }

        /// <summary>
        /// Opens the workbook, or starts it from the template when it doesn't exist yet, and
        /// copies its sheet templateSheet under the name newSheet, which is written from then on.
        /// </summary>
        public void CreateNewSheet(string workbookName, string templateSheet, string newSheet, string arg1, string arg2)
        {
            workbookPath = Path.GetFullPath(LocalPath(workbookName));
            workbook = File.Exists(workbookPath) ? Load(workbookPath) : template;
            workbook.CloneSheet(workbook.GetSheetIndex(templateSheet));
            workbook.SetSheetName(workbook.NumberOfSheets - 1, newSheet);
            sheet = workbook.GetSheetAt(workbook.NumberOfSheets - 1);
        }

        /// <summary>
        /// Sets the cell at (row, col), counted from 1; numbers stay numbers.
        /// </summary>
        public void SetCellValue(int row, int col, object value)
        {
            IRow sheetRow = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            ICell cell = sheetRow.GetCell(col - 1) ?? sheetRow.CreateCell(col - 1);
            TypeCode code = Convert.GetTypeCode(value);
            if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
            {
                cell.SetCellValue(Convert.ToDouble(value));
            }
            else
            {
                cell.SetCellValue(value.ToString());
            }
        }

        /// <summary>
        /// Saves the workbook at its own path, making its folder; the only caller passes "".
        /// </summary>
        public void Save(string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(workbookPath));
            using (FileStream stream = File.Create(workbookPath))
            {
                workbook.Write(stream);
            }
        }

        // Also runs after a failed report, when the workbook may not have been opened.
        public void Close()
        {
            if (workbook != null)
            {
                workbook.Close();
            }
            workbook = null;
            template = null;
            sheet = null;
        }
    }
}
