/*
 * Lets a user pick a log file from a configured folder and view it in a grid. On first load the
 * file manager is rooted at the server's log path. Opening a file parses each comma-separated line
 * into a row of a DataTable held in session state, and the grid's DataBinding handler reads that
 * table back from session whenever it binds. Expanding a grid row copies the row's Detail text
 * into a memo inside the detail template.
 */
using System;
using System.Web.UI;
using DevExpress.Web;
using System.Data;
using System.IO;
using System.Text;

using DRAVEVEXGlobalCore;
using DRAVEVEXOmniSvrCore;

namespace PellaRio.LogViewer
{
    public partial class LogViewer : System.Web.UI.Page
    {
        #region ******************** Events ********************

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Clearing the session table on a fresh visit keeps the grid from showing a file
                // opened earlier in the same session.
                Session["LogData"] = null;
                ServerConfiguration sc = new ServerConfiguration();

                fileManager.Settings.RootFolder = sc.LogFilePath;
            }
        }

        protected void fileManager_SelectedFileOpened(object source, FileManagerFileOpenedEventArgs e)
        {
            try
            {
                // Create to a datatable and move on
                DataTable dt = new DataTable("Data");
                
                dt.Columns.Add("RowNum", typeof(int));
                dt.Columns.Add("DateTime", typeof(DateTime));                
				dt.Columns.Add("DeviceID", typeof(int));
                dt.Columns.Add("Alias", typeof(string));
                dt.Columns.Add("TerminalType", typeof(int));
                dt.Columns.Add("ClientVersion", typeof(string));
                dt.Columns.Add("ServerVersion", typeof(string));
				dt.Columns.Add("ThreadID", typeof(int));
                dt.Columns.Add("EntryType", typeof(string));
                dt.Columns.Add("EntryID", typeof(int));                
                dt.Columns.Add("Detail", typeof(string));


                // FileShare.ReadWrite lets the page read a log that another process still holds
                // open for writing.
                using (StreamReader stream = new StreamReader(new FileStream(Server.MapPath(fileManager.SelectedFile.FullName), System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    String strLine;
                    Int32 i = 0;
                    // The loop ends once ReadLine returns null at end of file; that null and any
                    // blank lines are skipped by the whitespace check.
                    do
                    {
                        strLine = stream.ReadLine();

                        if (false == string.IsNullOrWhiteSpace(strLine))
                        {
                            String strDetail = "";

                            String[] strArray = strLine.Split(',');

                            // Lines with fewer than ten fields are dropped entirely and don't use
                            // up a row number.
                            if (10 <= strArray.GetLength(0)) // There can be a variable number of columns based of the client version
                            {
                                StringBuilder sb = new StringBuilder(128);
                                // Fields from index 9 on are rejoined with commas, because the
                                // detail text can itself contain commas. If fields 9 to 11 are
                                // "a;b", "c" and "d", Detail becomes "a", a line break, then
                                // "b,c,d".
                                for (int z = 9; z < strArray.GetLength(0); z++)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append(",");
                                    }

                                    sb.Append(strArray[z]);
                                }

                                strDetail = sb.Replace(";", Environment.NewLine).ToString();// Replace the semicolons with cr/lf.

                                //Fill in the table
                                DataRow dr = dt.NewRow();

                                // If an assignment throws, the row is still added, with the
                                // columns not yet set left as DBNull.
                                try
                                {
                                    dr["RowNum"] = i++;
                                    dr["DateTime"] = GlobalHelpers.SafeDateTime(strArray[0]);
                                    dr["DeviceID"] = GlobalHelpers.SafeInt(strArray[1]);
                                    dr["Alias"] = strArray[2];
                                    dr["TerminalType"] = GlobalHelpers.SafeInt(strArray[3]);
                                    dr["ClientVersion"] = strArray[4];
                                    dr["ServerVersion"] = strArray[5];
									dr["ThreadID"] = GlobalHelpers.SafeInt(strArray[6]);
                                    dr["EntryType"] = GetEventLevel(strArray[7]);
                                    dr["EntryID"] = GlobalHelpers.SafeInt(strArray[8]);
                                    dr["Detail"] = strDetail;
                                }
                                catch
                                {
                                }

                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    while (null != strLine);
                }

                // Only reached when parsing succeeds; after an exception the session keeps its
                // previous table and the grid rebinds to that.
                Session["LogData"] = dt;
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }

            // Rebind only once per select.
            gvFileData.DataBind();
        }


        #endregion


        #region ******************** Private Routines ********************

        /// <summary>
        /// Maps 0 to "Info", 1 to "Warning" and 2 to "Error"; any other number the helper returns
        /// gives an empty string.
        /// </summary>
        String GetEventLevel(String strLevel)
        {
            String strRet = "";

            Int32 iLevel = GlobalHelpers.SafeInt(strLevel);

            String[] strLevels = { "Info", "Warning", "Error" };

            if (0 <= iLevel && iLevel <= 2)
            {
                strRet = strLevels[iLevel];
            }

            return strRet;
        }

        #endregion

        protected void gvFileData_DataBinding(object sender, EventArgs e)
        {
            // The grid gets its data only from session, so it can bind again on later requests
            // without the file being read again.
            gvFileData.DataSource = Session["LogData"];
        }

        protected void gvFileData_DetailRowExpandedChanged(object sender, ASPxGridViewDetailRowEventArgs e)
        {
            try
            {
                if (true == e.Expanded)
                {
                    // The template lookup and GetRowValues both use the visible index from the
                    // event, so the memo shows the Detail of the row just expanded. A missing memo
                    // or a non-string value leaves the memo unchanged.
                    ASPxMemo ctrl = gvFileData.FindDetailRowTemplateControl(e.VisibleIndex, "memoDetails") as ASPxMemo;
                    if (null != ctrl)
                    {
                        String strVal = gvFileData.GetRowValues(e.VisibleIndex, new string[] { "Detail" }) as String;

                        if (null != strVal)
                        {
                            ctrl.Text = strVal;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }
    }
}
