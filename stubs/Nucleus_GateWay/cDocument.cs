// STAND-IN for the product's application server and its client (Nucleus_GateWay): does the server's
// work directly on the database and the vaults of this machine. See README.
using System;
using System.Data;
using System.IO;
using MySqlConnector;
using Shared;
using SqlServer;
using ReturnCode_Nucleus = Shared.NucleusEnumerators.ReturnCode_Nucleus;
using Document = Shared.NucleusEnumerators.Document;

namespace Nucleus_GateWay
{
    #region CLASS cDocument
    public class cDocument
    {
        #region Global Variables
        private Tools oTools;
        #endregion

        #region Constructor
        public cDocument(ref Tools roTools)
        {
            oTools = roTools;
        }
        #endregion

        #region Schemas
        public ReturnCode_Nucleus GetSchema_Document(Document.Operations eOperation, ref DataSet oDs, ref string sErr)
        {
            oDs = new DataSet();
            if (eOperation == Document.Operations.File_Input)
            {
                AddTable(oDs, "INPUT_MAIN", "PROCESS_ID", typeof(int), "FILE_ID", typeof(int), "COPY_CORRESPONDENCE_AS_EML", typeof(int), "FILE_URL", typeof(string));
            }
            else
            {
                AddTable(oDs, "CHECKIN_MAIN", "REV_NO_INDEX", typeof(int), "FILE_ID", typeof(int), "TEMP_FILE_URL", typeof(string), "COMMENTS", typeof(string),
                    "SOURCE_LOCATION", typeof(string), "ORIGINAL_F_NAME", typeof(string), "FILE_TYPE", typeof(string), "FILE_LAST_MODIFIED_ON", typeof(DateTime),
                    "IS_ENCRYPTED", typeof(int), "FILE_COMPOSITION", typeof(int));
            }
            return ReturnCode_Nucleus.SUCCESS;
        }

        public ReturnCode_Nucleus GetSchemaDeleteFile(ref DataSet oDs, ref string sErr)
        {
            oDs = new DataSet();
            AddTable(oDs, "INPUT_MAIN", "PROCESS_ID", typeof(int), "FILE_ID", typeof(int));
            return ReturnCode_Nucleus.SUCCESS;
        }

        public ReturnCode_Nucleus GetSchemaCreateReplicationRequest(ref DataSet oDs, ref string sErr)
        {
            oDs = new DataSet();
            AddTable(oDs, "INPUT_MAIN", "PROCESS_ID", typeof(int), "FILE_ID", typeof(int), "SERVER_ID", typeof(int), "RAISED_FROM_MACHINE", typeof(string));
            return ReturnCode_Nucleus.CONST_SUCCESS;
        }

        /// <summary>Adds a table with the given pairs of column name and type.</summary>
        internal static void AddTable(DataSet oDs, string sName, params object[] arColumns)
        {
            DataTable oDt = oDs.Tables.Add(sName);
            for (int i = 0; i < arColumns.Length; i += 2) oDt.Columns.Add((string)arColumns[i], (Type)arColumns[i + 1]);
        }
        #endregion

        #region Files
        /// <summary>Registers an uploaded file: a new FILE_INDEX row when FileID &lt;= 0, else new content for that file.</summary>
        public ReturnCode_Nucleus ManageFile(ref int iFileID, string sFileName, string sVaultPath, string sSourcePath, int iEncrypted, ref string sLog, string sFileType, Document.DocumentType eDocType, int iProcess)
        {
            try
            {
                object oDocType = eDocType == Document.DocumentType.ERROR ? null : (object)(int)eDocType;
                StoreFile(ref iFileID, sVaultPath, sFileName, sFileType, iEncrypted, oDocType);
                return ReturnCode_Nucleus.SUCCESS;
            }
            catch (Exception e)
            {
                sLog = e.Message;
                oTools.ErrorLog(e.ToString(), e.Message, sFileName, "ManageFile", "cDocument");
                return ReturnCode_Nucleus.FAILURE;
            }
        }

        /// <summary>Stores the uploaded content of each row for its FILE_ID.</summary>
        public ReturnCode_Nucleus CheckIn(ref DataSet oDs, bool bOverwrite, ref string sLog)
        {
            try
            {
                foreach (DataRow oDr in oDs.Tables[0].Rows)
                {
                    int iFileID = Convert.ToInt32(oDr["FILE_ID"]);
                    if (iFileID <= 0) throw new Exception("A check-in needs the FILE_ID of an existing file");
                    StoreFile(ref iFileID, oDr["TEMP_FILE_URL"].ToString(), oDr["ORIGINAL_F_NAME"].ToString(), oDr["FILE_TYPE"].ToString(), Convert.ToInt32(oDr["IS_ENCRYPTED"]), null);
                }
                return ReturnCode_Nucleus.SUCCESS;
            }
            catch (Exception e)
            {
                sLog = e.Message;
                oTools.ErrorLog(e.ToString(), e.Message, "", "CheckIn", "cDocument");
                return ReturnCode_Nucleus.FAILURE;
            }
        }

        /// <summary>Hands out where each file of INPUT_MAIN can be fetched (FILE_URL).</summary>
        public ReturnCode_Nucleus CopyDocument(ref DataSet oDs, ref string sErr)
        {
            try
            {
                foreach (DataRow oDr in oDs.Tables["INPUT_MAIN"].Rows)
                {
                    DataTable oDt = TSql.Query(oTools.Native, "SELECT VAULT_PATH FROM FILE_INDEX WHERE FILE_ID = @P0", oDr["FILE_ID"]);
                    if (oDt.Rows.Count == 0) throw new Exception("File " + oDr["FILE_ID"].ToString() + " does not exist");
                    oDr["FILE_URL"] = oDt.Rows[0]["VAULT_PATH"];
                }
                oDs.AcceptChanges();
                return ReturnCode_Nucleus.SUCCESS;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                oTools.ErrorLog(e.ToString(), e.Message, "", "CopyDocument", "cDocument");
                return ReturnCode_Nucleus.NUCLEUS_GW_FAILURE;
            }
        }

        /// <summary>Removes each file of INPUT_MAIN: its vault file, its replicas and its index row.</summary>
        public ReturnCode_Nucleus DeleteFile(ref DataSet oDs, ref string sErr)
        {
            try
            {
                foreach (DataRow oDr in oDs.Tables["INPUT_MAIN"].Rows)
                {
                    DataTable oDt = TSql.Query(oTools.Native, "SELECT VAULT_PATH FROM FILE_INDEX WHERE FILE_ID = @P0 UNION ALL SELECT VAULT_PATH FROM FILE_REPLICA WHERE FILE_ID = @P0 AND VAULT_PATH IS NOT NULL", oDr["FILE_ID"]);
                    if (oDt.Rows.Count == 0) throw new Exception("File " + oDr["FILE_ID"].ToString() + " does not exist");
                    using (MySqlConnection oConn = oTools.Native)
                    {
                        oConn.Open();
                        using (MySqlTransaction oTrans = oConn.BeginTransaction())
                        {
                            TSql.Execute(oTrans, "DELETE FROM FILE_REPLICA WHERE FILE_ID = @P0", oDr["FILE_ID"]);
                            TSql.Execute(oTrans, "DELETE FROM FILE_INDEX WHERE FILE_ID = @P0", oDr["FILE_ID"]);
                            oTrans.Commit();
                        }
                    }
                    foreach (DataRow oPath in oDt.Rows)
                    {
                        if (oTools.KillFile(oPath["VAULT_PATH"].ToString(), Type.Missing, ref sErr) < 1) throw new Exception(sErr);
                    }
                }
                return ReturnCode_Nucleus.SUCCESS;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                oTools.ErrorLog(e.ToString(), e.Message, "", "DeleteFile", "cDocument");
                return ReturnCode_Nucleus.FAILURE;
            }
        }

        /// <summary>Places an uploaded file in the log-on server's vault as FileID_name (encrypted when asked) and indexes it.</summary>
        private void StoreFile(ref int iFileID, string sUploadPath, string sFileName, string sFileType, int iEncrypted, object oDocType)
        {
            string sErr = string.Empty;
            string sOldPath = null;
            if (iFileID > 0)
            {
                DataTable oDt = TSql.Query(oTools.Native, "SELECT VAULT_PATH FROM FILE_INDEX WHERE FILE_ID = @P0", iFileID);
                if (oDt.Rows.Count == 0)
                {
                    oTools.KillFile(sUploadPath, Type.Missing, ref sErr);
                    throw new Exception("File " + iFileID.ToString() + " does not exist");
                }
                sOldPath = oDt.Rows[0]["VAULT_PATH"].ToString();
            }
            else if (oTools.GetNextID("NEXT_FILE_ID", "CONFIG_DOC", ref iFileID, ref sErr) < 1) throw new Exception(sErr);
            string sName = string.Empty, sURL = string.Empty, sExtURL = string.Empty, sVault = string.Empty;
            oTools.GetLogOnServerDetails(ref sName, ref sURL, ref sExtURL, ref sVault);
            string sPath = sVault + iFileID.ToString() + "_" + sFileName;
            int iResult = iEncrypted == 1 ? oTools.FileEncrypt(sUploadPath, sPath, iFileID, Type.Missing, ref sErr) : oTools.PutFile(sUploadPath, sPath, Type.Missing, ref sErr);
            if (iResult < 1) throw new Exception(sErr);
            oTools.KillFile(sUploadPath, Type.Missing, ref sErr);
            if (sOldPath != null && sOldPath != sPath) oTools.KillFile(sOldPath, Type.Missing, ref sErr);
            using (MySqlConnection oConn = oTools.Native)
            {
                oConn.Open();
                using (MySqlTransaction oTrans = oConn.BeginTransaction())
                {
                    if (sOldPath == null)
                    {
                        TSql.Execute(oTrans, "INSERT INTO FILE_INDEX (FILE_ID, VAULT_PATH, SERVER_ID, IS_ENCRYPTED, ORIGINAL_F_NAME, FILE_TYPE, LOGIN_NAME, UPLOAD_STATUS, DOC_TYPE) VALUES (@P0, @P1, @P2, @P3, @P4, @P5, @P6, 2, @P7)",
                            iFileID, sPath, oTools.LogOnServerID, iEncrypted, sFileName, sFileType, oTools.LoginName, oDocType);
                    }
                    else
                    {
                        TSql.Execute(oTrans, "UPDATE FILE_INDEX SET VAULT_PATH = @P1, SERVER_ID = @P2, IS_ENCRYPTED = @P3, ORIGINAL_F_NAME = @P4, FILE_TYPE = @P5, DOC_TYPE = COALESCE(@P6, DOC_TYPE) WHERE FILE_ID = @P0",
                            iFileID, sPath, oTools.LogOnServerID, iEncrypted, sFileName, sFileType, oDocType);
                    }
                    oTrans.Commit();
                }
            }
        }
        #endregion

        #region Replication
        /// <summary>Records each INPUT_MAIN row as a replication request in FILE_REPLICA (a repeated request counts a hit).</summary>
        public ReturnCode_Nucleus CreateReplicationRequest(ref DataSet oDs, ref string sErr)
        {
            try
            {
                using (MySqlConnection oConn = oTools.Native)
                {
                    oConn.Open();
                    using (MySqlTransaction oTrans = oConn.BeginTransaction())
                    {
                        foreach (DataRow oDr in oDs.Tables["INPUT_MAIN"].Rows)
                        {
                            string sRemarks = "Replication Raised" + (oDr["RAISED_FROM_MACHINE"] == DBNull.Value ? string.Empty : " from " + oDr["RAISED_FROM_MACHINE"].ToString());
                            TSql.Execute(oTrans, "INSERT INTO FILE_REPLICA (FILE_ID, SERVER_ID, VAULT_PATH, HIT_COUNT, LAST_ACCESSED, STATUS, REMARKS) VALUES (@P0, @P1, NULL, 1, NOW(), 1, @P2) ON DUPLICATE KEY UPDATE HIT_COUNT = HIT_COUNT + 1, LAST_ACCESSED = NOW()",
                                oDr["FILE_ID"], oDr["SERVER_ID"], sRemarks);
                        }
                        oTrans.Commit();
                    }
                }
                return ReturnCode_Nucleus.CONST_SUCCESS;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                oTools.ErrorLog(e.ToString(), e.Message, "", "CreateReplicationRequest", "cDocument");
                return ReturnCode_Nucleus.CONST_ERROR;
            }
        }
        #endregion
    }
    #endregion

    #region CLASS cFileManager
    public class cFileManager
    {
        #region Global Variables
        private Tools oTools;
        #endregion

        #region Constructor
        public cFileManager(ref Tools roTools)
        {
            oTools = roTools;
        }
        #endregion

        #region Transfers
        /// <summary>Uploads a file into the log-on server's vault; iEncrypted tells whether DP_LEVEL_DOC wants it encrypted when it is stored.</summary>
        public int UploadFile(string sSourceFile, ref string sVaultPath, ref int iEncrypted, ref string sLog, int iChunkSize, object oProgress)
        {
            try
            {
                if (!File.Exists(sSourceFile)) throw new Exception("File does not exist: " + sSourceFile);
                string sName = string.Empty, sURL = string.Empty, sExtURL = string.Empty, sVault = string.Empty;
                oTools.GetLogOnServerDetails(ref sName, ref sURL, ref sExtURL, ref sVault);
                if (sVault.Length == 0) throw new Exception("Server settings are missing or not yet configured, Please contact your administrator");
                sVaultPath = sVault + "UPLOAD_" + Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(sSourceFile);
                if (oTools.PutFile(sSourceFile, sVaultPath, Type.Missing, ref sLog) < 0) throw new Exception(sLog);
                DataTable oDt = TSql.Query(oTools.Native, "SELECT DOC_ENCRYPTION FROM DP_LEVEL_DOC WHERE GENO_KEY = @P0", oTools.GenoKey);
                iEncrypted = oDt.Rows.Count > 0 && Convert.ToInt32(oDt.Rows[0]["DOC_ENCRYPTION"]) == 1 ? 1 : 0;
                return 1;
            }
            catch (Exception e)
            {
                sLog = e.Message;
                oTools.ErrorLog(e.ToString(), e.Message, sSourceFile, "UploadFile", "cFileManager");
                return -1;
            }
        }

        /// <summary>Fetches a file the server handed out (decrypted when it is stored encrypted).</summary>
        public int DownloadFile(string sURL, string sDestination, ref string sErr, int iFileID)
        {
            try
            {
                DataTable oDt = TSql.Query(oTools.Native, "SELECT IS_ENCRYPTED FROM FILE_INDEX WHERE FILE_ID = @P0", iFileID);
                if (oDt.Rows.Count == 0) throw new Exception("File " + iFileID.ToString() + " does not exist");
                bool bEncrypted = oDt.Rows[0]["IS_ENCRYPTED"].ToString() == "1";
                int iResult = bEncrypted ? oTools.FileDecrypt(sURL, sDestination, iFileID, Type.Missing, ref sErr) : oTools.GetFile(sURL, sDestination, Type.Missing, ref sErr);
                return iResult < 1 ? -1 : 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                oTools.ErrorLog(e.ToString(), e.Message, sURL, "DownloadFile", "cFileManager");
                return -1;
            }
        }
        #endregion
    }
    #endregion
}
