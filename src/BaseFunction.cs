using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Windows.Controls;

namespace WPFExcelReport
{
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public OracleCommand orlReadCommand;
        public DataSet dsResult;
        public ExcelAgent exAgent;

        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        /// <summary>
        /// Hands the command's text and parameters to the report service, which runs it on the
        /// company's database.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (OracleParameter parameter in command.Parameters)
            {
                parameters[parameter.ParameterName] = parameter.Value;
            }
            return proxy.GetDataSet(command.CommandText, parameters);
        }

        /// <summary>
        /// The picker's date as yyyyMMdd, the form of ORDERDATE and INCOMEDATE; "" when cleared.
        /// </summary>
        public string GetDate(object sender)
        {
            DateTime? date = ((DatePicker)sender).SelectedDate;
            return date.HasValue ? date.Value.ToString("yyyyMMdd") : "";
        }

        public string Right(string text, int length)
        {
            return text.Length <= length ? text : text.Substring(text.Length - length);
        }
    }
}
