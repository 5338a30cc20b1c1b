// STAND-IN for the product's application server and its client (Nucleus_GateWay): project (order) settings,
// the details window and the window initialiser. See README.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MySqlConnector;
using Shared;
using SqlServer;
using ReturnCode_Nucleus = Shared.NucleusEnumerators.ReturnCode_Nucleus;

namespace Nucleus_GateWay
{
    #region CLASS cProject
    public class cProject
    {
        #region Global Variables
        private Tools oTools;
        #endregion

        #region Constructor
        public cProject(ref Tools roTools)
        {
            oTools = roTools;
        }
        #endregion

        #region Methods
        /// <summary>Process type 6: the replication servers of an order.</summary>
        public ReturnCode_Nucleus GetSchemaUpdateProject(ref DataSet oDs, int[] arProcessTypes, ref string sErr)
        {
            oDs = new DataSet();
            foreach (int iType in arProcessTypes)
            {
                if (iType != 6)
                {
                    sErr = "Process type " + iType.ToString() + " is not supported";
                    return ReturnCode_Nucleus.CONST_ERROR;
                }
                cDocument.AddTable(oDs, "INPUT_MAIN", "PROCESS_ID", typeof(int), "ORDER_ID", typeof(int));
                cDocument.AddTable(oDs, "ADD_REPLICATION_SERVER", "PROCESS_ID", typeof(int), "SERVER_ID", typeof(int));
                cDocument.AddTable(oDs, "REMOVE_REPLICATION_SERVER", "PROCESS_ID", typeof(int), "SERVER_ID", typeof(int));
            }
            return ReturnCode_Nucleus.CONST_SUCCESS;
        }

        /// <summary>
        /// Adds and removes the order's replication servers. A server that is unknown (CONST_ERROR) or disabled or closed to
        /// replication (CONST_INFORMATION) is not added and comes back in PROCESS_DETAILS.
        /// </summary>
        public int UpdateProject(ref DataSet oDs, ref string sErr)
        {
            DataTable oDtDetails = new DataTable("PROCESS_DETAILS");
            oDtDetails.Columns.Add("PROCESS_ID", typeof(int));
            oDtDetails.Columns.Add("SERVER_ID", typeof(int));
            oDtDetails.Columns.Add("RETURN_CODE", typeof(int));
            oDtDetails.Columns.Add("MESSAGE", typeof(string));
            ReturnCode_Nucleus eResult = ReturnCode_Nucleus.CONST_SUCCESS;
            try
            {
                using (MySqlConnection oConn = oTools.Native)
                {
                    oConn.Open();
                    using (MySqlTransaction oTrans = oConn.BeginTransaction())
                    {
                        foreach (DataRow oDrMain in oDs.Tables["INPUT_MAIN"].Rows)
                        {
                            object oOrderID = oDrMain["ORDER_ID"];
                            if (TSql.Query(oTools.Native, "SELECT ORDER_ID FROM ORDER_MASTER WHERE ORDER_ID = @P0", oOrderID).Rows.Count == 0) throw new Exception("Order " + oOrderID.ToString() + " does not exist");
                            foreach (DataRow oDr in oDs.Tables["ADD_REPLICATION_SERVER"].Select("PROCESS_ID = " + oDrMain["PROCESS_ID"].ToString()))
                            {
                                DataTable oDtServer = TSql.Query(oTools.Native, "SELECT DISABLED, ALLOW_REPLICATION FROM SERVER_MST WHERE SERVER_ID = @P0", oDr["SERVER_ID"]);
                                ReturnCode_Nucleus eRow = oDtServer.Rows.Count == 0 ? ReturnCode_Nucleus.CONST_ERROR :
                                    (oDtServer.Rows[0]["DISABLED"].ToString() != "0" || oDtServer.Rows[0]["ALLOW_REPLICATION"].ToString() != "1") ? ReturnCode_Nucleus.CONST_INFORMATION : ReturnCode_Nucleus.CONST_SUCCESS;
                                if (eRow == ReturnCode_Nucleus.CONST_SUCCESS)
                                {
                                    TSql.Execute(oTrans, "INSERT IGNORE INTO ORDER_REPLICA_SERVER_CONFIG (ORDER_ID, SERVER_ID) VALUES (@P0, @P1)", oOrderID, oDr["SERVER_ID"]);
                                    continue;
                                }
                                oDtDetails.Rows.Add(oDr["PROCESS_ID"], oDr["SERVER_ID"], (int)eRow, eRow == ReturnCode_Nucleus.CONST_ERROR ? "Server " + oDr["SERVER_ID"].ToString() + " does not exist" : "Server " + oDr["SERVER_ID"].ToString() + " is disabled or does not allow replication");
                                if (eResult != ReturnCode_Nucleus.CONST_ERROR) eResult = eRow;
                            }
                            foreach (DataRow oDr in oDs.Tables["REMOVE_REPLICATION_SERVER"].Select("PROCESS_ID = " + oDrMain["PROCESS_ID"].ToString()))
                            {
                                TSql.Execute(oTrans, "DELETE FROM ORDER_REPLICA_SERVER_CONFIG WHERE ORDER_ID = @P0 AND SERVER_ID = @P1", oOrderID, oDr["SERVER_ID"]);
                            }
                        }
                        oTrans.Commit();
                    }
                }
                if (oDtDetails.Rows.Count > 0) oDs.Tables.Add(oDtDetails);
                return (int)eResult;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                oTools.ErrorLog(e.ToString(), e.Message, "", "UpdateProject", "cProject");
                return (int)ReturnCode_Nucleus.CONST_ERROR;
            }
        }
        #endregion
    }
    #endregion

    #region CLASS cUtilities
    public class cUtilities
    {
        #region Global Variables
        private Tools oTools;
        #endregion

        #region Constructor
        public cUtilities(ref Tools roTools)
        {
            oTools = roTools;
        }
        #endregion

        #region Methods
        /// <summary>Turns the PROCESS_DETAILS rows into the table the details window lists (TYPE, SERVER_ID, DESCRIPTION).</summary>
        public int CreateErrorTable(ref DataSet oDs, ref string sErr)
        {
            if (oDs == null || oDs.Tables.Count == 0)
            {
                sErr = "There are no details to list";
                return (int)ReturnCode_Nucleus.CONST_ERROR;
            }
            DataTable oDtErrors = new DataTable("ERROR_DETAILS");
            oDtErrors.Columns.Add("TYPE", typeof(string));
            oDtErrors.Columns.Add("SERVER_ID", typeof(int));
            oDtErrors.Columns.Add("DESCRIPTION", typeof(string));
            foreach (DataRow oDr in oDs.Tables[0].Rows)
            {
                oDtErrors.Rows.Add(Convert.ToInt32(oDr["RETURN_CODE"]) == (int)ReturnCode_Nucleus.CONST_INFORMATION ? "Information" : "Error", oDr["SERVER_ID"], oDr["MESSAGE"]);
            }
            oDs = new DataSet();
            oDs.Tables.Add(oDtErrors);
            return (int)ReturnCode_Nucleus.CONST_SUCCESS;
        }

        /// <summary>A window that lists the rows of the first table under the message.</summary>
        public void ShowHelpWindow(DataSet oDs, string sMessage, int iMode, ref int iReportingDocumentID)
        {
            using (Form oForm = new Form())
            {
                oForm.Name = "frmHelpWindow";
                oForm.Text = oTools.ApplicationName;
                oForm.Size = new Size(520, 300);
                DataGridView oGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = oDs.Tables[0] };
                Label oLabel = new Label { Name = "lblMessage", Text = sMessage, Dock = DockStyle.Top, Height = 30 };
                oForm.Controls.Add(oGrid);
                oForm.Controls.Add(oLabel);
                oForm.ShowDialog();
            }
        }
        #endregion
    }
    #endregion

    #region CLASS CWEIManager
    public class CWEIManager
    {
        #region Global Variables
        private Tools oTools;
        #endregion

        #region Constructor
        public CWEIManager(ref Tools roTools)
        {
            oTools = roTools;
        }
        #endregion

        #region Methods
        /// <summary>Initialises a window of a module; the server keeps no window settings here, so only the window is checked.</summary>
        public int Initialise(string sModule, string sForm, ref object oParent, ref string sErr)
        {
            if (oParent is Form) return (int)ReturnCode_Nucleus.CONST_SUCCESS;
            sErr = sForm + " of " + sModule + " is not a window";
            return (int)ReturnCode_Nucleus.CONST_ERROR;
        }
        #endregion
    }
    #endregion
}
