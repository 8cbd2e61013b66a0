using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    public class BaseReport
    {
        public List<string> columns = new List<string>();
        public ExcelAgent exAgent;
        public DataSet dsSource;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        /// <summary>
        /// Writes each row's values, in the order of columns, from (row, col) on, counted from 1
        /// as Excel's cells are, into the agent's current sheet.
        /// </summary>
        public void FillInData(List<string> columns, DataTable table, int row, int col)
        {
            foreach (DataRow dwData in table.Rows)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    exAgent.SetCellValue(row, col + i, dwData[columns[i]]);
                }
                row++;
            }
        }
    }
}
