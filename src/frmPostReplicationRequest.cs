/*
 * Lets the user tick servers and, on OK, raises a replication request for each selected file on
 * each ticked server. It also raises one for each associated document found in DOC_INFO_ASSO. The
 * constructor only stores the caller's file and server tables. Load binds the server table to the
 * tree list and registers the form with CWEIManager, ignoring failures. PostRequests queries the
 * associations for the files' IDOC_ID values, fills INPUT_MAIN of the schema from cDocument, sends
 * it in one CreateReplicationRequest call, and closes only on success.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

using Shared;
using Nucleus_GateWay;

namespace FileManager
{
    public partial class frmPostReplicationRequest : Form
    {
        #region Variables
        private Shared.Tools oTools;
        /// <summary>
        /// Files to replicate; each row must supply IDOC_ID for the association query and a numeric
        /// FILE_ID for the request rows.
        /// </summary>
        private DataTable oDtFileList = null;
        /// <summary>
        /// Server rows bound to xtlServer; the tick editor writes 1 or 0 into REPLICATE, which
        /// selects the target servers.
        /// </summary>
        private DataTable oDtServers = null;
        #endregion

        #region Constructor
        public frmPostReplicationRequest(ref Tools roTools, DataTable voDtFileList, DataTable voDtServers)
        {
            InitializeComponent();
            oTools = roTools;
            oDtFileList = voDtFileList;
            oDtServers = voDtServers;
        }
        #endregion

        #region Events
        private void frmPostReplicationRequest_Load(object sender, EventArgs e)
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
        /// PostRequests closes the form itself only on success.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            PostRequests();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Binds the server table directly; on failure the error is shown and logged, and the form
        /// is disposed.
        /// </summary>
        private void HandleLoad()
        {
            try
            {
                xtlServer.KeyFieldName = "SERVER_Id";
                xtlServer.DataSource = oDtServers;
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

        private void PostRequests()
        {
            oTools.Msg("Processing your requests, Please wait...");
            cDocument oDocument = new cDocument(ref oTools);
            DataSet oDsPostReplicationRequest = new DataSet();
            string sErrDesc = string.Empty;
            DataRow oDrNew;
            string sMachineName = string.Empty;
            string sMachineIP = string.Empty;
            int iRetVal = -1;
            try
            {
                // Commits a tick still in edit so the REPLICATE filters below see it.
                xtlServer.EndCurrentEdit();   
                string sErrMsg = string.Empty;

                // An empty selection goes through the common catch as a message, leaving the
                // dialog open.
                if (oDtServers.Select("REPLICATE = 1").Length == 0)
                { throw (new Exception("You need to select atleast one server to raise the request")); }
               int iProcessed = 1;
               int iTotalFileSelected =  oDtFileList.Rows.Count;
               int iTotalServerSelected =  oDtServers.Select("REPLICATE = 1").Length;
               // Total for the progress text; for example 3 files and 2 servers give 6.
               // Association rows are added without counting toward it.
               int iTotalRequests = iTotalFileSelected *  iTotalServerSelected;
               string sDocumentIDs = string.Empty;
                string[] sSQL = new string[1];
                DataSet oDsAssoFileList = new DataSet();

                // Builds a list such as " N'12', N'15'" from each IDOC_ID passed through
                // CompileSQL; the trailing comma is then cut off.
                foreach(DataRow oDr in oDtFileList.Rows)
                { sDocumentIDs = sDocumentIDs + " N'" + oTools.CompileSQL(oDr["IDOC_ID"].ToString()) + "'," ; }

                if (!sDocumentIDs.Equals(string.Empty)) 
                { sDocumentIDs = sDocumentIDs.Substring(0, sDocumentIDs.Length - 1); }

                // Association types 10 and 11 are left out of the query.
                sSQL[0] = "*" + "," + "SELECT * FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID " +
                                     "in (" + sDocumentIDs + ") AND ASSOCIATION_TYPE NOT IN (10,11)";

                // A result below 1 is treated as failure, and sErrMsg then carries the message.
                if (oTools.GetData(oTools.Native, sSQL, ref oDsAssoFileList, ref sErrMsg) < 1)
                    throw new Exception(sErrMsg);

                // Rows are added below only when this dataset contains INPUT_MAIN; if it does not,
                // both loops add nothing.
                oDocument.GetSchemaCreateReplicationRequest(ref oDsPostReplicationRequest, ref sErrDesc);
                // PROCESS_ID counts up by one across every request row for all servers, starting
                // at 1.
                int iProcessId = 1;

                // Only the IP is used; when it comes back empty, RAISED_FROM_MACHINE stays unset
                // on every row.
                iRetVal = oTools.GetMachineNameAndIp(ref sMachineIP, ref sMachineName, ref sErrDesc);

                // For each ticked server, file rows are added first, then association rows; 2
                // files, 1 association and 2 servers give 6 rows with PROCESS_IDs 1 to 6.
                foreach(DataRow oServerDr in oDtServers.Select("REPLICATE = 1"))
                {
                    foreach (DataRow oFileDr in oDtFileList.Rows)
                    {
                        oTools.Msg("Processing request " + iProcessed.ToString() + "/" + iTotalRequests.ToString());
                        iProcessed++;
                        if (oDsPostReplicationRequest != null && oDsPostReplicationRequest.Tables.Count > 0 && oDsPostReplicationRequest.Tables.Contains("INPUT_MAIN"))
                        {
                            oDrNew = null;
                            oDrNew = oDsPostReplicationRequest.Tables["INPUT_MAIN"].NewRow();
                            oDrNew["PROCESS_ID"] = iProcessId++;
                            // FILE_ID is parsed from its text, so a null or non-numeric value
                            // throws and stops the whole post before anything is sent.
                            oDrNew["FILE_ID"] = Convert.ToInt32(oFileDr["FILE_ID"].ToString());    
                            oDrNew["SERVER_ID"] = Convert.ToInt32(oServerDr["SERVER_ID"].ToString());
                            
                            if (sMachineIP != string.Empty)
                            { oDrNew["RAISED_FROM_MACHINE"] = sMachineIP; }

                            oDsPostReplicationRequest.Tables["INPUT_MAIN"].Rows.Add(oDrNew);
                        }
                    }

                    foreach(DataRow oAssFiles in oDsAssoFileList.Tables[0].Rows)
                     {
                        if (oDsPostReplicationRequest != null && oDsPostReplicationRequest.Tables.Count > 0 && oDsPostReplicationRequest.Tables.Contains("INPUT_MAIN"))
                        {
                            oDrNew = null;
                            oDrNew = oDsPostReplicationRequest.Tables["INPUT_MAIN"].NewRow();
                            oDrNew["PROCESS_ID"] = iProcessId++;
                            oDrNew["FILE_ID"] = Convert.ToInt32(oAssFiles["FILE_ID"].ToString());    
                            oDrNew["SERVER_ID"] = Convert.ToInt32(oServerDr["SERVER_ID"].ToString());

                            if (sMachineIP != string.Empty)
                            { oDrNew["RAISED_FROM_MACHINE"] = sMachineIP; }

                            oDsPostReplicationRequest.Tables["INPUT_MAIN"].Rows.Add(oDrNew);
                        }
                     }
                }
                // A non-success return raises sErrDesc as the message and keeps the dialog open.
                if(oDocument.CreateReplicationRequest(ref oDsPostReplicationRequest,ref sErrDesc) != NucleusEnumerators.ReturnCode_Nucleus.CONST_SUCCESS)
                { throw (new Exception(sErrDesc)); }

                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "FileManager");
                }
                catch (Exception) { /* Just swallow the error */ }
            }
            finally
            {
              // Clears the progress text whether or not the post succeeded.
              oTools.Msg();   
            }
        }      
        #endregion
    }
}
