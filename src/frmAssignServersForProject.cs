/*
 * Shows the servers for an order in a tree list with a tick column, and on OK turns each row into
 * an add or remove entry sent in a single project update. The constructor only stores the caller's
 * tables. The Load event binds the server table's default view and registers the form with
 * CWEIManager. AssignServers gets a schema dataset from cProject, fills INPUT_MAIN,
 * ADD_REPLICATION_SERVER and REMOVE_REPLICATION_SERVER, and calls UpdateProject. When the return
 * is not a success, it shows any PROCESS_DETAILS rows through cUtilities. The form closes unless
 * an exception was raised along the way.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

using WMsg;
using Shared;
using Nucleus_GateWay;

namespace FileManager
{
    public partial class frmAssignServersForProject : Form
    {
        #region Variables
        /// <summary>
        /// Helper handed in by reference by the caller, used for status text, error logging, the
        /// application name and integer conversion.
        /// </summary>
        private Shared.Tools oTools;
        /// <summary>
        /// Server rows bound to xtlServer; the tick editor writes 1 when checked and 0 when
        /// unchecked into ENABLED, which AssignServers reads back.
        /// </summary>
        private DataTable oDtServerList = null;
        /// <summary>
        /// Servers assigned before the dialog opened; only searched by SERVER_ID, so that a ticked
        /// server already present is not queued again.
        /// </summary>
        private DataTable oDtOldServerDetails = null;
        private int OrderID = 0;
        private string OrderNumber = "";
        #endregion

        #region Constructor
        /// <summary>
        /// The tables are stored as references, so ticks made in the grid change the caller's
        /// voDtServerList itself.
        /// </summary>
        public frmAssignServersForProject(int viOrderID, String vsOrderName, DataTable voDtServerList, DataTable voDtOldServerDetails, ref Tools roTools)
        {
            InitializeComponent();
            OrderID = viOrderID;
            OrderNumber = vsOrderName;
            oDtServerList = voDtServerList;
            oDtOldServerDetails = voDtOldServerDetails;
            oTools = roTools;
        }
        #endregion

        #region Events
        /// <summary>
        /// Binds the data first, then registers the form with CWEIManager; a failed or throwing
        /// registration is ignored and the dialog still opens.
        /// </summary>
        private void frmAssignServersForProject_Load(object sender, EventArgs e)
        {
            try
            {
                HandleLoad();

                CWEIManager oCweiObj = null;
                object voParent = null;
                oCweiObj = new CWEIManager(ref oTools);
                voParent = this;
                string sErrDesc = string.Empty;
                if (oCweiObj.Initialise(Assembly.GetExecutingAssembly().ManifestModule.Name, this.Name, ref voParent, ref sErrDesc) != (int)NucleusEnumerators.ReturnCode_Nucleus.CONST_SUCCESS)
                { /* Just swallow the error */ }
            }
            catch (Exception)
            { /* Just swallow the error */ }
        }

        /// <summary>
        /// AssignServers closes the form itself only when no exception is raised, so the dialog
        /// stays open after a reported error.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            AssignServers();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception)
            { /* Just swallow the error */ }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the order number in the read-only box and binds the table's default view; on
        /// failure the user sees the message, the error is logged and the form is disposed.
        /// </summary>
        private void HandleLoad()
        {
            try
            {
                txtOrderNo.Text = OrderNumber;

                xtlServer.KeyFieldName = "SERVER_Id";
                xtlServer.DataSource = oDtServerList.DefaultView;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
                try
                {
                   oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "FileManager");
                }
                catch (Exception) { /* Just swallow the error */ }
                this.Dispose();                
            }
        }

        private void AssignServers()
        {
            try
            {
                oTools.Msg("Processing...");
                // Commits a tick still in edit, so its value reaches ENABLED before the rows are
                // read below.
                xtlServer.EndCurrentEdit();

                string sErrDesc = string.Empty;

                cUtilities oUtility;
                cProject oAssignProjects = null;
                NucleusEnumerators.ReturnCode_Nucleus eServerRetCode = (NucleusEnumerators.ReturnCode_Nucleus)(-1);
                DataSet oDsProject = null;
                DataSet oDsNewProjectDetails = null;
                DataRow oDRow = null;
                int[] oProcessTypes = new int[1];
                int serverOption = -1;
                int iRetVal = -1;
                int iReportingDocumentID = -1;

                string sMessage = string.Empty;
                string sErrorMessage = string.Empty;

                oAssignProjects = new cProject(ref oTools);
                // Requests the update schema for the single process type 6; the tables used below
                // are then read from the filled dataset by name.
                oProcessTypes[0] = 6;

                 if (oAssignProjects.GetSchemaUpdateProject(ref oDsProject, oProcessTypes, ref sErrDesc) !=
                   NucleusEnumerators.ReturnCode_Nucleus.CONST_SUCCESS)
                {
                    throw (new Exception(sErrDesc));
                }

                oDRow = null;
                // One INPUT_MAIN row links PROCESS_ID 1 to this order; every add and remove row
                // below carries the same PROCESS_ID 1.
                oDRow = oDsProject.Tables["INPUT_MAIN"].NewRow();
                oDRow["PROCESS_ID"] = 1;
                oDRow["ORDER_ID"] = OrderID;
                oDsProject.Tables["INPUT_MAIN"].Rows.Add(oDRow);
                oDsProject.AcceptChanges();

                for (int i = 0; i < oDtServerList.Rows.Count; i++)
                {
                    // A null or non-numeric ENABLED makes TryParse fail and set serverOption to 0,
                    // so such a row takes the remove branch.
                    Int32.TryParse(oDtServerList.Rows[i]["ENABLED"].ToString(), out serverOption);
                    if (serverOption == 1)
                    {
                        // Looks the ticked server up in the old assignments; for SERVER_ID 7 the
                        // filter is "SERVER_ID =7", and any match means nothing is queued for it.
                        DataRow[] foundOldServerRows = oDtOldServerDetails.Select("SERVER_ID =" + oTools.ConvertToInt(oDtServerList.Rows[i]["SERVER_ID"].ToString()));
                        if (foundOldServerRows.Length == 0)
                        {
                            oDRow = null;
                            oDRow = oDsProject.Tables["ADD_REPLICATION_SERVER"].NewRow();
                            oDRow["PROCESS_ID"] = 1;
                            oDRow["SERVER_ID"] = oDtServerList.Rows[i]["SERVER_ID"];
                            oDsProject.Tables["ADD_REPLICATION_SERVER"].Rows.Add(oDRow);
                            oDsProject.AcceptChanges();
                        }
                    }
                    else
                    {
                        // Every unticked row is queued for removal, whether or not it appears in
                        // the old assignments.
                        oDRow = null;
                        oDRow = oDsProject.Tables["REMOVE_REPLICATION_SERVER"].NewRow();
                        oDRow["PROCESS_ID"] = 1;
                        oDRow["SERVER_ID"] = oDtServerList.Rows[i]["SERVER_ID"];
                        oDsProject.Tables["REMOVE_REPLICATION_SERVER"].Rows.Add(oDRow);
                        oDsProject.AcceptChanges();
                    }
                }
                // Sends the whole dataset in one call; the return code and the PROCESS_DETAILS
                // table left in oDsProject decide which branch follows.
                eServerRetCode = (NucleusEnumerators.ReturnCode_Nucleus)oAssignProjects.UpdateProject(ref oDsProject, ref sErrDesc);
                if(eServerRetCode != NucleusEnumerators.ReturnCode_Nucleus.CONST_SUCCESS)
                {
                    oUtility = new cUtilities(ref oTools);
                    // With an error code, the details window opens when PROCESS_DETAILS has a row.
                    // Otherwise control falls through to the plain sErrDesc check below.
                    if (eServerRetCode == NucleusEnumerators.ReturnCode_Nucleus.CONST_ERROR && oDsProject != null && oDsProject.Tables.Count > 1 &&
                    oDsProject.Tables.Contains("PROCESS_DETAILS") && oDsProject.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                    {
                        oDsNewProjectDetails = new DataSet();
                        // Only PROCESS_DETAILS is copied into a new dataset, which is then passed
                        // by reference to CreateErrorTable.
                        oDsNewProjectDetails.Merge(oDsProject.Tables["PROCESS_DETAILS"]);
                        sMessage = "Sever Not added or removed";
                        iRetVal = oUtility.CreateErrorTable(ref oDsNewProjectDetails, ref sErrorMessage);
                        // CreateErrorTable aborts the flow only when it returns an error together
                        // with a message; otherwise the window is still tried with whatever the
                        // dataset holds.
                        if (iRetVal == (int)NucleusEnumerators.ReturnCode_Nucleus.CONST_ERROR && sErrorMessage.Length > 0)
                        {
                            throw (new Exception(sErrorMessage));
                        }
                        if (oDsNewProjectDetails != null && oDsNewProjectDetails.Tables.Count > 0 && oDsNewProjectDetails.Tables[0].Rows.Count > 0)
                        {
                            oUtility.ShowHelpWindow(oDsNewProjectDetails, sMessage, 0, ref iReportingDocumentID);
                        }
                    }
                    else if (eServerRetCode == NucleusEnumerators.ReturnCode_Nucleus.CONST_INFORMATION && oDsProject != null && oDsProject.Tables.Count > 1 &&
                        oDsProject.Tables.Contains("PROCESS_DETAILS") && oDsProject.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                    {
                        // An informational return shows the same details window under a different
                        // caption, and the form then closes as usual.
                        oDsNewProjectDetails = new DataSet();
                        oDsNewProjectDetails.Merge(oDsProject.Tables["PROCESS_DETAILS"]);
                        sMessage = "Following servers are not added or deleted";
                        iRetVal = oUtility.CreateErrorTable(ref oDsNewProjectDetails, ref sErrorMessage);
                        if (iRetVal == (int)NucleusEnumerators.ReturnCode_Nucleus.CONST_ERROR && sErrorMessage.Length > 0)
                        {
                            throw (new Exception(sErrorMessage));
                        }
                        if (oDsNewProjectDetails != null && oDsNewProjectDetails.Tables.Count > 0 && oDsNewProjectDetails.Tables[0].Rows.Count > 0)
                        {
                            oUtility.ShowHelpWindow(oDsNewProjectDetails, sMessage, 0, ref iReportingDocumentID);
                        }
                    }
                    else if (eServerRetCode == NucleusEnumerators.ReturnCode_Nucleus.CONST_ERROR && sErrDesc.Length > 0)
                    {
                        // Reached for an error without usable details. If sErrDesc is also empty,
                        // nothing is shown and the form closes, as it does for any other
                        // non-success code.
                        throw (new Exception(sErrDesc));
                    }
                }
                this.Close();
            }
            catch (Exception ex)
            {
                // An exception leaves the form open so the selection can be changed and sent
                // again; a failure while logging is ignored.
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "FileManager");
                }
                catch (Exception) { /* Just swallow the error */ }
            }
            finally
            {
                // Clears the status text on every path.
                oTools.Msg();
            }
        }
        #endregion
    }
}
