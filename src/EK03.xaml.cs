/*
 * Builds a purchased-material report screen. The view gathers filter values into a one-row table.
 * EK03Data turns that row into a parameterized query against PURCHASE_MATERIAL_REPORT, sent
 * through Connect2Proxy, and re-decodes its text columns. EK03Report writes the resulting EKPOS
 * table into an Excel workbook opened from a template. SetUp must run before either button
 * handler, because it assigns the connection, proxy, data helper and report object they use. The
 * query result lives in setUI, which both the grid binding and the report read, so a query has to
 * run before a report can find its table.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.OracleClient;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Database;

using Microsoft.Win32;
using ReflectionStudio.Components.UserControls;

namespace WPFExcelReport
{
    public partial class EK03 : DocumentBase
    {
        // Ready the Oracle Connection.
        public OracleConnection OracleDB;

        // Get the INTEXDataSet
        INTEXDataSet iNTEXDataSet;

        // Get the Proxy
        public IntexReptServBLClient proxy = null;

        /// <summary>
        /// Kept from SetUp so btnReport_Click can build a fresh EK03Data with the same global
        /// parameters.
        /// </summary>
        Dictionary<string, object> dicParamater;

        // Ready the Oracle Command and the DataSet to save the results.
        public OracleCommand orlReadCommand = new OracleCommand();

        /// <summary>
        /// Replaced in InitDataBinding by the "setUI" resource when one exists; each query refills
        /// it, and the report reads it as its source.
        /// </summary>
        public DataSet setUI = new DataSet();

        public DataSet dsResult;

        /// <summary>
        /// m_Data runs the queries; m_DataX is rebuilt on every report click, and only its exAgent
        /// is handed to the report.
        /// </summary>
        EK03Data      m_Data;
        EK03Data      m_DataX;
        EK03Report    m_rpt;
        public DataSet dsParamaters;

        /// <summary>
        /// A detached row of tbUI that is never added to the table; it only carries the filter
        /// values to BuildData and is overwritten on each query.
        /// </summary>
        private DataRow     dwUI;
        private DataTable   tbUI;

        string m_GSART;
        string m_GSVAR;
        string m_GSCOLOR;
        string m_Supplier;
        /// <summary>
        /// Each date stays empty until its picker fires; Oracle treats an empty string as NULL, so
        /// an unset date lets the matching IS NULL branch in BuildData pass.
        /// </summary>
        string fromorderdate = "";
        string endorderdate  = "";
        string fromincomedate= "";
        string endincomedate = "";

        public EK03()
        {
            this.InitializeComponent();
            this.Name = "采购原料报表";
        }

        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            // Base setup runs first, before the parameter dictionary is read by key; a missing key
            // throws KeyNotFoundException out of SetUp.
            base.SetUp(dicParamater);
            this.InitializeComponent();

            this.dicParamater = dicParamater;
            // get OracleDB
            OracleDB = (OracleConnection)dicParamater["OracleDB"];

            dsParamaters = (DataSet)dicParamater["dsParamaters"];
            // get proxy
            proxy = (IntexReptServBLClient)dicParamater["proxy"];

            // Ready the Oracle Command and the DataSet to save the results.
            orlReadCommand = OracleDB.CreateCommand();
            // This command belongs to the view; BuildData and GetGSDAT create their own commands
            // from OracleDB.
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

            // new the Parent Class object
            m_Data = new EK03Data();
            // BuildData calls OracleDB.CreateCommand and Connect2Proxy, so both fields must be set
            // before the first query.
            m_Data.OracleDB = OracleDB;
            m_Data.proxy = proxy;
            // The report constructor reads the "Company" and "ExcelFile" keys, so the dictionary
            // must hold both.
            m_rpt = new EK03Report(dicParamater);

            using (LongOperation lo = new LongOperation(this, "读取符合条件的记录"))
            {
                this.InitDataBinding();
            }
        }
        

        private void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        
        private void InitDataBinding()
        {
            try
            {
                // set the global data context
                iNTEXDataSet = ((INTEXDataSet)this.FindResource("iNTEXDataSet"));
                // TryFindResource returns null instead of throwing, so a fresh DataSet covers a
                // missing resource.
                setUI = (DataSet)TryFindResource("setUI");
                if (setUI == null)
                {
                    setUI = new DataSet();
                }

                // Column names match the keys that btnQuery_Click writes and BuildData reads;
                // renaming one side breaks the other.
                tbUI = new DataTable("TableUI");
                tbUI.Columns.Add("ART"    , typeof(string));
                tbUI.Columns.Add("KRS"    , typeof(string));
                tbUI.Columns.Add("LFD"    , typeof(string));
                tbUI.Columns.Add("POS"    , typeof(string));
                tbUI.Columns.Add("FROMORDERDATE"        , typeof(string));
                tbUI.Columns.Add("ENDORDERDATE"         , typeof(string));
                tbUI.Columns.Add("FROMINCOMEDATE"       , typeof(string));
                tbUI.Columns.Add("ENDINCOMEDATE"        , typeof(string));
                dwUI = tbUI.NewRow();
                setUI.Tables.Clear();
                iNTEXDataSet.Merge(setUI);

            }
            catch (Exception ex)
            {
                // Errors are only logged; if this fails before dwUI is created, the next query
                // throws a NullReferenceException, which btnQuery_Click then reports.
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        // <Method 事件驅動>
        private void FromOrderDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The picked date is held as the string returned by m_Data.GetDate and sent to the
                // query unchanged as NVarChar text.
                fromorderdate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void EndOrderDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                endorderdate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void FromIncomeDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                fromincomedate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void EndIncomeDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                endincomedate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string chrPOS;

                using (LongOperation lo = new LongOperation(this, "读取符合条件的记录"))
                {
                    // Every filter is trimmed; an empty article box gives a LIKE pattern of just
                    // '%', and empty order parts reach Oracle as NULL, so those conditions drop
                    // out.
                    dwUI["ART"]             = txtArticle.Text.ToString().Trim();
                    dwUI["KRS"]             = txtKRS.Text.ToString().Trim();
                    dwUI["LFD"]             = txtLFD.Text.ToString().Trim();
                    chrPOS                  = txtPOS.Text.ToString().Trim();
                    // The padded three-character value is what the query compares with AUFPOS; the
                    // query treats '000' as no position filter.
                    dwUI["POS"]             = m_Data.Right("000" + chrPOS, 3);
                    dwUI["FROMORDERDATE"]   = fromorderdate;
                    dwUI["ENDORDERDATE"]    = endorderdate;
                    dwUI["FROMINCOMEDATE"]  = fromincomedate;
                    dwUI["ENDINCOMEDATE"]   = endincomedate;

                    // A failure in BuildData is rethrown and lands in the catch below, which shows
                    // the message to the user.
                    DataSet dsResult= m_Data.BuildData(dwUI);
                    // DataSet.Clear removes the rows but keeps the table schema, so the merge
                    // replaces the previous result instead of appending to it.
                    setUI.Clear();
                    setUI.Merge(dsResult);

                    // The grid is rebound to setUI after every query so it shows the new rows.
                    this.MasterData.DataContext = setUI;
                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
                MessageBox.Show(ex.Message);
            }
        }
        
        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new helper built from the global parameters supplies the exAgent that the
                // report writes through.
                m_DataX = new  EK03Data(dicParamater);
                m_DataX.OracleDB = OracleDB;
                m_DataX.proxy = proxy;

                m_rpt.exAgent = m_DataX.exAgent;
                // The report looks for the EKPOS table in setUI, which exists only after a query
                // has returned a table.
                m_rpt.dsSource = setUI;
                m_rpt.REPORT2EXCEL("EXCEL");
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
                MessageBox.Show(ex.Message);
            }
        }
        // </Method 事件驅動>
    }

    /// <summary>
    /// Runs queries through the inherited OracleDB, orlReadCommand and Connect2Proxy members and
    /// returns their results as named tables.
    /// </summary>
    public class EK03Data : BaseFunction
    {
    // <Class>
        public EK03Data()
        {
        }

        /// <summary>
        /// Passes the global parameter dictionary to BaseFunction.
        /// </summary>
        public EK03Data(Dictionary<string,object> DicGlobalPara)
            : base(DicGlobalPara)
        {
        }
        // </Class>
        
        /// <summary>
        /// GetGSDAT()
        /// </summary>
        // <MethodGetGSDAT>
        public DataSet GetGSDAT()
        {
            // Collects up to three lookup tables; a query that returns no table is skipped, so
            // callers must check which of GSDAT, GSCOLOR and LIEFDAT are present.
            DataSet dsReturn = new DataSet();

            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT distinct GSART,GSVAR FROM INTEX.GSDAT WHERE GSMANDANT='00' ORDER BY 1";
                // Each call replaces the inherited dsResult, so its table is renamed and merged
                // before the next query reuses the command.
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "GSDAT";
                    dsReturn.Merge(dsResult);
                }

                orlReadCommand.CommandText = "SELECT distinct GSCART,GSCVAR,GSCFARBE,GSCBEZ FROM INTEX.GSCOLOR  WHERE GSCMANDANT='00' ORDER BY 1";
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "GSCOLOR";
                    dsReturn.Merge(dsResult);
                }

                orlReadCommand.CommandText = "SELECT distinct LSLIEFNR,LSLIEFNA,LSNAME1 FROM INTEX.LIEFDAT WHERE LSMANDANT='00' ORDER BY 1";
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "LIEFDAT";
                    dsReturn.Merge(dsResult);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
                // The exception is logged and then rethrown, leaving error display to the caller.
                throw;
            }

            return dsReturn;
        }
        // </MethodGetGSDAT>

        /// <summary>
        /// BuildData(DataRow dwThis)
        /// </summary>
        // <MethodBuildData>
        public DataSet BuildData(DataRow dwThis)
        {
            // This local dsResult shadows the inherited field, so the query result is not left in
            // shared state.
            DataSet dsReturn = new DataSet();
            DataSet dsResult = new DataSet();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                // Each filter is paired with an "OR :param IS NULL" test (or '000' for position),
                // so an unset value disables that condition; ART is matched as a prefix, for
                // example "AB" becomes LIKE 'AB%'.
                orlReadCommand.CommandText = @"SELECT * "
                                             + "FROM PURCHASE_MATERIAL_REPORT "
                                             + "  WHERE (AUFKRS = :FKRS OR :FKRS IS NULL)"
                                             + "  AND (AUFLFD = :FLFD OR :FLFD IS NULL)"
                                             + "  AND (AUFPOS = :FPOS OR :FPOS ='000') "
                                             + "  AND ( ORDERDATE >= :FROMORDERDATE OR :FROMORDERDATE IS NULL)"
                                             + "  AND (ORDERDATE <= :ENDORDERDATE OR :ENDORDERDATE IS NULL)"
                                             + "  AND (INCOMEDATE >= :FROMINCOMEDATE OR :FROMINCOMEDATE IS NULL)"
                                             + "  AND (INCOMEDATE <= :ENDINCOMEDATE OR :ENDINCOMEDATE IS NULL)"
                                             + "  AND ART LIKE :FART || '%' ";
                // Parameters are bound by name, so a name used twice in the SQL is satisfied by
                // one parameter.
                orlReadCommand.Parameters.Add("FKRS", OracleType.NVarChar).Value = dwThis["KRS"];
                orlReadCommand.Parameters.Add("FLFD", OracleType.NVarChar).Value = dwThis["LFD"];
                orlReadCommand.Parameters.Add("FPOS", OracleType.NVarChar).Value = dwThis["POS"];
                orlReadCommand.Parameters.Add("FROMORDERDATE", OracleType.NVarChar).Value = dwThis["FROMORDERDATE"];
                orlReadCommand.Parameters.Add("ENDORDERDATE", OracleType.NVarChar).Value = dwThis["ENDORDERDATE"];
                orlReadCommand.Parameters.Add("FROMINCOMEDATE", OracleType.NVarChar).Value = dwThis["FROMINCOMEDATE"];
                orlReadCommand.Parameters.Add("ENDINCOMEDATE", OracleType.NVarChar).Value = dwThis["ENDINCOMEDATE"];
                orlReadCommand.Parameters.Add("FART", OracleType.NVarChar).Value = dwThis["ART"].ToString();
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    byte[] buff;
                    string str, strField;
                    // BaseReport.REPORT2EXCEL looks the table up by this name.
                    dsResult.Tables[0].TableName = "EKPOS";
                    foreach (DataRow row in dsResult.Tables["EKPOS"].Rows)
                    {
                        strField = "DES";
                        // ISO-8859-1 maps each character 0–255 to one byte, so the bytes come back
                        // unchanged and are re-read as GB2312 text; DES, COLOR and SUPPLIER must
                        // exist in the result, or the indexer throws.
                        buff = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(row[strField].ToString().Trim());
                        str = System.Text.Encoding.GetEncoding("gb2312").GetString(buff);
                        row[strField] = str;

                        strField = "COLOR";
                        buff = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(row[strField].ToString().Trim());
                        str = System.Text.Encoding.GetEncoding("gb2312").GetString(buff);
                        row[strField] = str;

                        strField = "SUPPLIER";
                        buff = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(row[strField].ToString().Trim());
                        str = System.Text.Encoding.GetEncoding("gb2312").GetString(buff);
                        row[strField] = str;
                    }
                }
                // Merging an empty result still returns a DataSet, so an empty query leaves the
                // caller with no EKPOS table rather than null; a failed one throws to the caller.
                dsReturn.Merge(dsResult);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
                // Rethrowing lets btnQuery_Click show the error after it has been logged here.
                throw;
            }

            return dsReturn;
        }
        // </MethodBuildData>
    }

    /// <summary>
    /// Writes the EKPOS rows into a copy of an Excel template through the exAgent assigned by the
    /// view.
    /// </summary>
    public class EK03Report : BaseReport
    {
        string strCompany = "ZENVAREL";
        string strExcelFile = "";

        public EK03Report()
            : base()
        {
            AssignColumns();
        }

        public EK03Report(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            // Both keys must be present in the dictionary, and their values are trimmed.
            strCompany = (dicParamater["Company"]).ToString().Trim();
            strExcelFile = (dicParamater["ExcelFile"]).ToString().Trim();
            AssignColumns();
        }

        /// <summary>
        /// Sets which result columns FillInData receives, and in what order; each call clears the
        /// list first, so it can be rebuilt without duplicates.
        /// </summary>
        private void AssignColumns()
        {
            columns.Clear();
            columns.Add("CODE");
            columns.Add("ART");
            columns.Add("VAR");
            columns.Add("DES");
            columns.Add("FARBE");
            columns.Add("COLOR");
            columns.Add("AUFKRS");
            columns.Add("AUFLFD");
            columns.Add("AUFPOS");
            columns.Add("LIEFNR");
            columns.Add("SUPPLIER");
            columns.Add("ORDERQTY");
            columns.Add("UNIT");
            columns.Add("PRICE");
            columns.Add("ORDERDATE");
            columns.Add("STARTDATE");
            columns.Add("ENDDATE");
            columns.Add("INCOMEDATE");
            columns.Add("BATCH");
            columns.Add("SUPPLIERBATCH");
            columns.Add("WEI");
            columns.Add("DIFF");
            columns.Add("DIFF1");
        }

        public void REPORT2EXCEL(string fileType)
        {
            System.Collections.Queue queue = new System.Collections.Queue();
            string strWorkBookName = "";
            string strSheetName1 = "";
            string strSheetName2 = "Purchase_Material_PO";

            // The workbook path is fixed here and replaces any value taken from the dictionary.
            strExcelFile = "ZENVAREL\\ZENVARELSummaryReport.xls";
            string strTemplate = @"C:\intex.w\Report\" + strExcelFile;
            // Open runs before the try block, so if it throws, the finally block's Close is not
            // reached.
            exAgent.Open(strTemplate);
            try
            {
                exAgent.Company = "";
                exAgent.strExcelFile = strExcelFile;

                // The date goes into the workbook name, and the short time with its colons removed
                // becomes the sheet name, for example "14:05" becomes "1405".
                string today = DateTime.Now.ToString("yyyyMMdd");
                strWorkBookName = @"Purchase\采购原料报表" + today + ".xls";
                strSheetName1 = DateTime.Now.ToShortTimeString().Replace(":", "");
                exAgent.CreateNewSheet(strWorkBookName, strSheetName2, strSheetName1, "", "");

                this.FillInData(columns, dsSource.Tables["EKPOS"], 2, 1);

                if (exAgent != null)
                {
                    exAgent.Save("");
                }
            }
            finally
            {
                // Close runs whether filling or saving succeeds or throws.
                exAgent.Close();
            }
        }
    }
}
