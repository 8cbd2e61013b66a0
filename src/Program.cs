/*
 * Starts the desktop program. It fills the parameter dictionary that report screens take,
 * including a service client whose target comes from the IntexDatabase app setting. It hands that
 * dictionary to one EK03 screen and runs the screen as a window's content.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using System.Windows;

namespace WPFExcelReport
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            // The connection only creates the commands; the report service runs them.
            dicParamater["OracleDB"] = new OracleConnection();
            dicParamater["dsParamaters"] = new DataSet();
            dicParamater["proxy"] = new IntexReptServBLClient(ConfigurationManager.AppSettings["IntexDatabase"]);
            dicParamater["Company"] = "ZENVAREL";
            dicParamater["ExcelFile"] = "";

            EK03 document = new EK03();
            // The screen gets its parameters before Run shows it, and the window takes its title
            // from the screen's Name.
            document.SetUp(dicParamater);
            new Application().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
