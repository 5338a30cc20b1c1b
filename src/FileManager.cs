/*
 * Stores, copies, duplicates, removes and displays documents kept in server vaults, and records
 * replication requests between servers. Every database query, file transfer and error log goes
 * through the Tools instance handed to the constructor, and upload, download, check-in and schema
 * work is handed to cFileManager and cDocument objects built on that same instance. A recurring
 * pattern picks the transfer route: when the file's server is the main or log-on server the Tools
 * call gets Type.Missing in the URL position, otherwise the server URL is validated and tried,
 * with the external URL as a second attempt. Viewing runs in two stages: a GetViewer overload
 * works out the viewer from SYS_CONFIG and FILE_TYPE_MASTER, then View_File copies the file to the
 * temp folder and View opens it. Public methods mostly return 1 for success and -1 for failure,
 * put the message in a ref string and log the exception through oTools.ErrorLog.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using Shared;
using Nucleus_GateWay;
using WBizLogics;
using WMsg;
using System.Windows.Forms;
using O2S.Components.PDF4NET;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using ReturnCode_Nucleus = Shared.NucleusEnumerators.ReturnCode_Nucleus;
using Document = Shared.NucleusEnumerators.Document;

namespace FileManager
{
    #region CLASS FileManager
    public class FileManager
    {
        #region Global Variables

        /// <summary>
        /// Shared helper received by reference in the constructor. All SQL, vault transfers,
        /// encryption, server details and error logging in this class go through it. The same
        /// instance is passed on to every cFileManager, cDocument, viewer form and nested
        /// FileManager created here, so any state cached on it, such as the shared drive letter and
        /// path, is seen by all of them.
        /// </summary>
        private Tools oTools;
        /// <summary>
        /// Win32 profile writer used only by Setprintervalues to put print options into the avx.ini
        /// file under the Windows folder; its return value is never checked.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        /// <summary>
        /// Backing store of LatestDoc. ShowFileInAutoView copies it onto each frmAutoView it opens.
        /// It starts as true, so callers that never set LatestDoc open files as the latest
        /// document.
        /// </summary>
        private bool bLatest = true;
        public IShowObjects oIShowObj = null;

        /// <summary>
        /// Document id that View uses in its print-setting subqueries and that ShowFileInAutoView
        /// passes to frmAutoView as iDoc_Object_ID. Callers set it before View so both refer to the
        /// right document; it starts at -1.
        /// </summary>
        public int iDocumenIdForViewing = -1;

        /// <summary>
        /// For IsViewerSet property used to check whether Viewer is set or not
        /// </summary>
        public bool IsviewerSet = false;

        /// <summary>
        /// For iUser_Viewer property, used to store viewer number
        /// </summary>
        public int iUser_Viewer = 0;
        /// <summary>
        /// Length of the "\system32" suffix, 9 characters. Setprintervalues cuts this many
        /// characters from the end of the system folder path to get the Windows folder, e.g.
        /// C:\Windows\system32 (19 characters) becomes C:\Windows.
        /// </summary>
        private int iSysFolderLength = @"\system32".Length;
        #endregion

        #region Constructor
        /// <summary>
        /// Keeps the caller's Tools reference; nothing is queried or transferred until a method
        /// runs.
        /// </summary>
        public FileManager(ref Tools roTools)
        {
            this.oTools = roTools;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Read through bLatest when ShowFileInAutoView opens frmAutoView, so a change affects only
        /// forms opened afterwards.
        /// </summary>
        public bool LatestDoc
        {
            get { return bLatest; }
            set { bLatest = value; }
        }
        #endregion

        #region FILE MANAGER FUNCTIONS

        #region Save Functions
        /// <summary>
        /// Uploads a local file through cFileManager, which returns the vault path and encryption
        /// flag, then registers it with cDocument.ManageFile under eDocType, passing FileID on by
        /// ref. An empty SourceFileName skips both steps and returns 1 with FileID untouched. On
        /// any failure FileID becomes -1, ErrorOnFailure receives the message after
        /// ParseFileUploadError and -1 is returned.
        /// </summary>
        public int Save(ref int FileID, string SourceFileName, ref string ErrorOnFailure, bool bGenerateNewNo = false, Document.DocumentType eDocType = Document.DocumentType.Uploaded_File_Type)
        {
            int iEncrypt = 0;
            string sVaultPath = string.Empty;
            string sUploadLog = string.Empty;
            string sUploadError = string.Empty;            
                        
            try
            {
                
                // A null SourceFileName throws here and ends in the catch with -1.
                if (SourceFileName.Length > 0)
                {
                    cFileManager FileMgr = new cFileManager(ref this.oTools);
                    // UploadFile reports failure with a value below 1; its log text becomes the
                    // exception message, which the catch passes through ParseFileUploadError so a
                    // time-out turns into the longer upload advice.
                    if (FileMgr.UploadFile(SourceFileName, ref sVaultPath, ref iEncrypt, ref sUploadLog, -1, null) < 1)
                    {
                        sUploadError = sUploadLog.ToString();
                        throw new Exception(sUploadError);
                    }
                    // The gateway object is created only after the upload succeeded and shares the
                    // same oTools.
                    cDocument objExecuteProcess = new cDocument(ref this.oTools);
                    string sOriginalFileName = string.Empty;
                    if (SourceFileName.Length > 0)
                    {
                        string sTempFilePath = string.Empty;
                        string sTempFileNameWithoutExtension = string.Empty;
                        // Only the second out value is kept. GetOriginalFileName fills that slot
                        // with the upper-cased extension of the trimmed path, so for
                        // c:\docs\plan.dwg the value sent to ManageFile in the original-name
                        // position is ".DWG".
                        GetOriginalFileName(SourceFileName, out sTempFilePath, out sOriginalFileName, out sTempFileNameWithoutExtension);
                    }
                    // ManageFile receives the bare file name, the vault path from the upload, the
                    // full source path, the encryption flag and the document type. A result other
                    // than SUCCESS copies its log into sUploadError.
                    if (!(objExecuteProcess.ManageFile(ref FileID, Path.GetFileName(SourceFileName), sVaultPath, SourceFileName, iEncrypt, ref sUploadLog, sOriginalFileName, eDocType, -1) == ReturnCode_Nucleus.SUCCESS))
                    {
                        sUploadError = sUploadLog.ToString();
                    }
                    // The exception is raised only when text was collected, so a non-SUCCESS
                    // result that leaves an empty log still reaches the return of 1.
                    if (sUploadError.Length > 0)
                    {
                        // A fixed first line is put in front of the log; ParseFileUploadError
                        // searches the whole text, so a time-out inside the log is still
                        // recognised.
                        throw new Exception( "File cannot be added.\n"+sUploadError);
                    }                   
                }

                return 1;
            }
            catch (Exception e)
            {
                FileID = -1;
                ErrorOnFailure = ParseFileUploadError(e.Message);
                // Logging is wrapped in its own try so a failing logger cannot replace the -1
                // result.
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "Save", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Writes a local file straight into a server vault and inserts its FILE_INDEX row itself,
        /// without the upload gateway. It picks the file id, decides from deny-replication rules
        /// which server receives the copy, encrypts the copy when IsGenoSecure returns 1, and
        /// records the row with UPLOAD_STATUS 2. DOC_TYPE is 31 when bForCN is true, otherwise
        /// iDocType. Returns 1, or -1 with FileID set to -1 and ErrorOnFailure filled.
        /// </summary>
        public int Save(ref int FileID, string SourceFileName, string sOriginalFileName, ref string ErrorOnFailure, bool bForCN, int iDocType, bool bGenerateNewNo = false)
        {
            int iEncrypt = 0;
            int iServerID = 0;
            string[] SQL = new string[1];
            int iRowCount = 0;
            System.Data.DataSet oDs = new System.Data.DataSet();
            System.Data.DataSet dsSatellite_Server = new System.Data.DataSet();
            bool bToBeTransferredToMainServer = true;

            try
            {
                // Checked before any id is drawn, so a missing source file uses up no number from
                // the counter.
                if (System.IO.File.Exists(SourceFileName) == false) throw new Exception("File does not exist.");
                if (FileID <= 0)
                {                   
                    // A non-positive FileID asks for a new number from the CONFIG_DOC counter;
                    // GetNextFileID throws on failure, which lands in the catch.
                    FileID = GetNextFileID();
                }
                else if (FileID > 0 && bGenerateNewNo)
                {
                    // For an existing id with bGenerateNewNo, this reads the server currently
                    // holding the file with its URL and vault path. oDs is kept because the
                    // deny-rule branch later takes SERVER_URL and SERVER_VAULT_PATH from it.
                    SQL[0] = @"*,select FI.SERVER_ID,SM.SERVER_DESC ,SM.SERVER_URL ,SM.SERVER_VAULT_PATH 
                                            FROM FILE_INDEX FI INNER JOIN SERVER_MST SM  ON SM.SERVER_ID =FI.SERVER_ID WHERE FI.FILE_ID="+ FileID.ToString();
                    iRowCount = oTools.GetData(oTools.Native, SQL, ref  oDs, ref ErrorOnFailure);
                    // Finding the row means the id is already taken, so a fresh id is drawn and
                    // the original FILE_INDEX row stays as it is; the server id below still comes
                    // from that original row.
                    if (iRowCount > 0 )
                    {
                        FileID = GetNextFileID();
                    }

                     // Without a row there is no server to place the file on, so the save fails
                     // here rather than going on with server 0.
                     if(oDs != null && oDs.Tables.Count>0 && oDs.Tables[0].Rows.Count>0)
                    {
                        // A SERVER_ID that does not parse leaves iServerID at 0.
                        int.TryParse(oDs.Tables[0].Rows[0]["SERVER_ID"].ToString(),out iServerID) ;
                    }
                    else
                    {
                        throw new Exception("Failed to retrieve server information");
                    }
                }
                // With bGenerateNewNo, iServerID is the file's original server; when FileID was
                // not positive it is still 0, so the comparison and deny query below use server 0.
                if (bGenerateNewNo == true)
                {
                    if (this.oTools.LogOnServerID != iServerID)
                    {
                        // Looks for a deny rule in either direction between the file's server and
                        // the log-on server; when one exists, the copy stays on the original
                        // server.
                        SQL[0] = @"*,select SOURCE_SERVER_ID from DENY_REPLICATION_SERVER where (DEST_SERVER_ID=" + iServerID + @" and SOURCE_SERVER_ID=" +
                                 oTools.LogOnServerID + @" ) OR  (DEST_SERVER_ID=" +
                                        oTools.LogOnServerID + @" and SOURCE_SERVER_ID=" + iServerID + ")";
                        iRowCount = oTools.GetData(oTools.Native, SQL, ref  dsSatellite_Server, ref ErrorOnFailure);
                        // A result of 0 or below ends the save with GetData's error before the
                        // deny rows are inspected.
                        if (iRowCount <= 0) throw new Exception(ErrorOnFailure);                     
                        // Any returned row clears bToBeTransferredToMainServer, which switches
                        // both the destination and the SERVER_ID written below to the file's own
                        // server.
                        if (dsSatellite_Server != null) { if (dsSatellite_Server.Tables.Count > 0) { if (dsSatellite_Server.Tables[0].Rows.Count > 0) { bToBeTransferredToMainServer=false; } } }
                    }
                }
                string sServerName = string.Empty, sServerURL = string.Empty, sVaultPath = string.Empty, sExtServerURL = string.Empty;
                // Defaults from the log-on server: its name for messages, internal and external
                // URLs, and the vault path the file goes to unless a deny rule redirects it.
                this.oTools.GetLogOnServerDetails(ref sServerName, ref sServerURL, ref sExtServerURL, ref sVaultPath);
                string FileName = Path.GetFileName(SourceFileName);
                string sExt = Path.GetExtension(SourceFileName);
                // The name stem is cut to 120 characters and the extension put back, e.g. a
                // 150-character stem with .pdf keeps its first 120 characters followed by .pdf.
                FileName = Path.GetFileNameWithoutExtension(SourceFileName);
                if (FileName.Length > 120)
                {
                    FileName = FileName.Substring(0, 120);
                }
                FileName = FileName + sExt;
                // Vault path, id, underscore and name are joined with no separator added, so the
                // log-on vault path must already end with one; e.g. D:\Vault\, id 42 and plan.dwg
                // give D:\Vault\42_plan.dwg.
                string DestFileLocation = sVaultPath + FileID.ToString() + "_" + FileName;
              
                // The local write happens only when the transfer is allowed and the log-on server
                // is the main server; Type.Missing is passed in the URL position of the Tools
                // calls.
                if (bToBeTransferredToMainServer == true && (this.oTools.LogOnServerID == this.oTools.MainServerID))
                {
                    // An empty vault path leaves no destination to build, so the save stops with
                    // an administrator message.
                    if (sVaultPath.Equals(string.Empty)) throw new Exception("Server settings are missing or not yet configured, Please contact your administrator");
                    // Only a result of 1 encrypts; IsGenoSecure returns -1 on its own failure, and
                    // that case falls to a plain copy.
                    if (IsGenoSecure() == 1)
                    {
                        // FileEncrypt counts as failed below 1 while PutFile only counts as failed
                        // below 0, so a PutFile result of 0 is accepted.
                        if (this.oTools.FileEncrypt(SourceFileName, DestFileLocation, FileID, Type.Missing, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                        iEncrypt = 1;
                    }

                    else
                    {
                        if (this.oTools.PutFile(SourceFileName, DestFileLocation, Type.Missing, ref ErrorOnFailure) < 0) throw new Exception(ErrorOnFailure);
                    }
                }
                else
                {
                    // Deny-rule case: the URL and vault path of the file's original server from
                    // oDs replace the log-on values, a backslash is appended to the vault path,
                    // and the destination is rebuilt with the same id and name.
                    if (bToBeTransferredToMainServer == false)
                    {
                        sServerURL = oDs.Tables[0].Rows[0]["SERVER_URL"].ToString();
                        sVaultPath = oDs.Tables[0].Rows[0]["SERVER_VAULT_PATH"].ToString() + "\\";
                        DestFileLocation = sVaultPath + FileID.ToString() + "_" + FileName;
                    }

                    // One message covers every failure in this branch; it names the log-on server
                    // from sServerName even when the destination was redirected to the original
                    // server.
                    string sFileNotAvailableMessage = "Specified file needs to be saved in a satellite server [" + sServerName + "] and this server is not yet configured or not responding at this moment, Please contact your administrator";
                    
                    // An empty vault path or an invalid internal URL stops the save before any
                    // transfer is attempted.
                    if (sVaultPath.Equals(string.Empty)) throw new Exception(sFileNotAvailableMessage);
                    if (CustomRegularExpressions.IsValidURL(sServerURL) == false) throw new Exception(sFileNotAvailableMessage);

                    // When a valid external URL is configured it is tried first and the internal
                    // URL second; ErrorOnFailure holds the error of the last attempt for the final
                    // message.
                    if (!sExtServerURL.Equals(string.Empty) && CustomRegularExpressions.IsValidURL(sExtServerURL))
                    {
                        if (IsGenoSecure() == 1)
                        {
                            if (this.oTools.FileEncrypt(SourceFileName, DestFileLocation, FileID, sExtServerURL, ref ErrorOnFailure) < 1)
                            {
                                if (this.oTools.FileEncrypt(SourceFileName, DestFileLocation, FileID, sServerURL,  ref ErrorOnFailure) < 1)
                                {
                                    throw new Exception(sFileNotAvailableMessage + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                                }
                                // iEncrypt is set after whichever attempt succeeds, so the
                                // FILE_INDEX row records the copy as encrypted.
                                iEncrypt = 1;
                            }
                            else
                            {
                                iEncrypt = 1;
                            }

                        }
                        else
                        {
                            if (this.oTools.PutFile(SourceFileName, DestFileLocation, sExtServerURL,  ref ErrorOnFailure) < 0)
                            {
                                if (this.oTools.PutFile(SourceFileName, DestFileLocation, sServerURL,  ref ErrorOnFailure) < 0)
                                {
                                    throw new Exception(sFileNotAvailableMessage + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                                }
                                
                            }
                        }

                    }
                    else
                    {
                        // Without a usable external URL a single attempt is made over the internal
                        // URL.
                        if (IsGenoSecure() == 1)
                        {
                            if (this.oTools.FileEncrypt(SourceFileName, DestFileLocation, FileID, sServerURL, ref ErrorOnFailure) < 1)
                            {
                                throw new Exception(sFileNotAvailableMessage + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                            }
                            iEncrypt = 1;
                        }

                        else
                        {
                            if (this.oTools.PutFile(SourceFileName, DestFileLocation, sServerURL,  ref ErrorOnFailure) < 0) {

                                throw new Exception(sFileNotAvailableMessage + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                            }
                        }
                    }
                }
                // PDF_CREATION_STATUS is 2 for a .pdf source and 0 otherwise; the extension is
                // upper-cased first, so .Pdf also counts.
                int iFileComposition = 0;

                if (sExt.ToUpper() == ".PDF") iFileComposition = 2; else iFileComposition = 0;
                string[] SQL1 = new string[1];
                // Four INSERT forms: SERVER_ID is the log-on server when the copy was transferred,
                // otherwise the file's original server; DOC_TYPE is 31 for bForCN, otherwise
                // iDocType. The two pairs list ORIGINAL_F_NAME and PDF_CREATION_STATUS in
                // different orders, and each value list follows its own column list.
                if (bToBeTransferredToMainServer == true)
                {
                    if (bForCN)
                    {
                        // Text values go through CompileSQL and are written as N'...' literals, so
                        // the vault path, original name and login name keep non-ASCII characters.
                        SQL1[0] = "INSERT INTO FILE_INDEX (FILE_ID, VAULT_PATH, SERVER_ID,IS_ENCRYPTED,ORIGINAL_F_NAME,PDF_CREATION_STATUS,LOGIN_NAME,UPLOAD_STATUS,DOC_TYPE) VALUES("
                            + FileID.ToString() + ",  N'" + oTools.CompileSQL(DestFileLocation)
                            + "', " + oTools.LogOnServerID.ToString() +
                            "," + iEncrypt.ToString() + ", N'" + oTools.CompileSQL(sOriginalFileName) + "'," + iFileComposition.ToString() + ", N'" + oTools.CompileSQL(oTools.LoginName) + "',2,31)";

                    }
                    else
                    {
                        SQL1[0] = "INSERT INTO FILE_INDEX (FILE_ID, VAULT_PATH, SERVER_ID,IS_ENCRYPTED,ORIGINAL_F_NAME,PDF_CREATION_STATUS,LOGIN_NAME,UPLOAD_STATUS,DOC_TYPE) VALUES("
                            + FileID.ToString() + ",  N'" + oTools.CompileSQL(DestFileLocation)
                            + "', " + oTools.LogOnServerID.ToString() +
                            "," + iEncrypt.ToString() + ", N'" + oTools.CompileSQL(sOriginalFileName) + "'," + iFileComposition.ToString() + ", N'" + oTools.CompileSQL(oTools.LoginName) + "',2," + iDocType.ToString() + ")";
                    }
                }
                else
                {
                    if (bForCN)
                    {
                        SQL1[0] = "INSERT INTO FILE_INDEX (FILE_ID, VAULT_PATH, SERVER_ID,IS_ENCRYPTED,PDF_CREATION_STATUS,ORIGINAL_F_NAME,LOGIN_NAME,UPLOAD_STATUS,DOC_TYPE) VALUES("
                            + FileID.ToString() + ",  N'" + oTools.CompileSQL(DestFileLocation)
                            + "', " + iServerID.ToString() +
                            "," + iEncrypt.ToString() + "," + iFileComposition.ToString() + ", N'" + oTools.CompileSQL(sOriginalFileName) + "', N'" + oTools.CompileSQL(oTools.LoginName) + "',2,31)";
                    }
                    else
                    {
                        SQL1[0] = "INSERT INTO FILE_INDEX (FILE_ID, VAULT_PATH, SERVER_ID,IS_ENCRYPTED,PDF_CREATION_STATUS,ORIGINAL_F_NAME,LOGIN_NAME,UPLOAD_STATUS,DOC_TYPE) VALUES("
                            + FileID.ToString() + ",  N'" + oTools.CompileSQL(DestFileLocation)
                            + "', " + iServerID.ToString() +
                            "," + iEncrypt.ToString() + "," + iFileComposition.ToString() + ", N'" + oTools.CompileSQL(sOriginalFileName) + "', N'" + oTools.CompileSQL(oTools.LoginName) + "',2," + iDocType.ToString() + ")";
                    }
                }

                string[] arResult = new string[1];
                if (oTools.ExecuteSQL(oTools.Native, SQL1, ref arResult, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                return 1;
            }
            catch (Exception e)
            {
                // FileID is reset to -1 on failure even when a new id had been drawn, so the id
                // must not be reused after a -1 result.
                FileID = -1;
                ErrorOnFailure = ParseFileUploadError(e.Message);
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        #endregion

        #region Copy Functions
        /// <summary>
        /// Copies a stored file to a local path. It checks copy rights with
        /// CanCopyFileToLocalServer, checks the destination folder and path length, asks
        /// cDocument.CopyDocument for a download URL through an INPUT_MAIN row and downloads with
        /// cFileManager. Returns 1 on success or when no URL comes back, 0 when
        /// ValidateCopyFileToLocalServer returns -1, and -1 on failure with ErrorOnFailure set.
        /// iIsEmlFile goes into COPY_CORRESPONDENCE_AS_EML.
        /// </summary>
        public int Copy(int FileID, string DestinationFileName, ref string ErrorOnFailure, int? iIsEmlFile = 0)
        {
            int IsValid = -1;
            try
            {
                // Any result other than 1 is a refusal; its message comes from
                // CanCopyFileToLocalServer.
                IsValid = oTools.CanCopyFileToLocalServer(FileID, ref ErrorOnFailure);
                if (IsValid != 1)
                {
                    throw new Exception(ErrorOnFailure);
                }
                // Path.GetDirectoryName of a bare file name gives an empty string, for which
                // Directory.Exists is false, so a destination without a folder is refused here.
                if (!Directory.Exists(Path.GetDirectoryName(DestinationFileName))) throw new Exception("Given destination directory does not exists");

                // Longer paths are refused up front; 259 characters keeps the path within the
                // classic 260-character Windows limit that counts the terminator.
                if (DestinationFileName.Length > 259)
                {
                    throw new Exception("The file path of the selected file is too long. Please select another location.");
                }
                string sErrMsg = string.Empty;
                string sDownloadUrl = string.Empty;
                int can_view = -1;
                int can_copy = -1;
                System.Data.DataSet ods_FileInputMain = new System.Data.DataSet();
                System.Data.DataRow oDr;
                cDocument obj_Document = new cDocument(ref this.oTools);
                ReturnCode_Nucleus eRetCode = ReturnCode_Nucleus.FAILURE;
                // The schema call supplies a DataSet with an INPUT_MAIN table; one row with
                // PROCESS_ID 1, the file id and the EML flag describes the request, and
                // AcceptChanges commits the added row before CopyDocument receives it.
                eRetCode = obj_Document.GetSchema_Document(Document.Operations.File_Input, ref ods_FileInputMain, ref sErrMsg);
                if (eRetCode != ReturnCode_Nucleus.SUCCESS)
                {
                    throw new Exception(sErrMsg);
                }
                oDr = ods_FileInputMain.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["FILE_ID"] = FileID;
                oDr["COPY_CORRESPONDENCE_AS_EML"] = iIsEmlFile;
                ods_FileInputMain.Tables["INPUT_MAIN"].Rows.Add(oDr);
                ods_FileInputMain.AcceptChanges();

                
                // When validation answers -1 the method stops with 0 before contacting the
                // gateway, so nothing is written to the destination.
                if (oTools.ValidateCopyFileToLocalServer(FileID) == -1 ) return 0;


                eRetCode = obj_Document.CopyDocument(ref ods_FileInputMain, ref sErrMsg);
                // Only NUCLEUS_GW_FAILURE aborts here; other return codes carry on, and the
                // outcome then depends on whether FILE_URL was filled.
                if (eRetCode == ReturnCode_Nucleus.NUCLEUS_GW_FAILURE)
                {
                    throw new Exception(sErrMsg);
                }

                // No table, no row or an empty FILE_URL skips the download and still returns 1.
                if (ods_FileInputMain != null && ods_FileInputMain.Tables.Count > 0 &&
                    ods_FileInputMain.Tables.Contains("INPUT_MAIN") &&
                    ods_FileInputMain.Tables["INPUT_MAIN"].Rows.Count > 0 &&
                    ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString().Trim().Length > 0)
                {
                    // FILE_URL is kept as sent; it is only trimmed when passed to DownloadFile.
                    sDownloadUrl = ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString();

                    // Permission columns are read only when both exist. int.TryParse leaves 0 for
                    // a missing or non-numeric value, so an empty CAN_VIEW counts as no view right
                    // and throws with the gateway's message.
                    if (ods_FileInputMain.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY") && ods_FileInputMain.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW"))
                    {
                        int.TryParse(ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"].ToString(), out can_copy);
                        int.TryParse(ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"].ToString(), out can_view);
                        if (can_view == 0)
                        {
                            throw new Exception(sErrMsg);
                        }
                        if (can_copy == 0 && can_view == 1)
                        {

                            if (Cryptography.Decrypt_String(sDownloadUrl, ref sDownloadUrl, ref ErrorOnFailure) != 1) throw new Exception(ErrorOnFailure);
                            sDownloadUrl = sDownloadUrl.Replace("\0", "");

                            if (sDownloadUrl.Contains(@"http:\\"))
                            {
                                sDownloadUrl = sDownloadUrl.Replace(@"\", "/");
                            }
                        }
                    }

                    cFileManager FileMgr = new cFileManager(ref this.oTools);                
                    // DownloadFile must return exactly 1; the file id goes with the request.
                    if (FileMgr.DownloadFile(sDownloadUrl.Trim(), DestinationFileName, ref sErrMsg, FileID) != 1)
                    {                        
                        throw new Exception(sErrMsg);
                    }                    
                }
                return 1;
            }
            catch (Exception e)
            {
                // Unlike the save methods, the message is not passed through ParseFileUploadError.
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Same request-and-download flow as Copy, but with no CanCopyFileToLocalServer check, no
        /// COPY_CORRESPONDENCE_AS_EML value and validation through
        /// ValidateCopyBinFileToLocalServer; View_RecycleBinFile uses it to fetch files for
        /// viewing. Returns 1, 0 when validation answers -1, or -1 on failure.
        /// </summary>
        public int CopyBinFile(int FileID, string DestinationFileName, ref string ErrorOnFailure)
        {            

            try
            {
                // Destination and length checks match Copy and run before any gateway call.
                if (!Directory.Exists(Path.GetDirectoryName(DestinationFileName))) throw new Exception("Given destination directory does not exists");
                if (DestinationFileName.Length > 259)
                {
                    throw new Exception("The file path of the selected file is too long. Please select another location.");
                }
                string sErrMsg = string.Empty;
                string sDownloadUrl = string.Empty;
                int can_view = -1;
                int can_copy = -1;
                System.Data.DataSet ods_FileInputMain = new System.Data.DataSet();
                System.Data.DataRow oDr;
                cDocument obj_Document = new cDocument(ref this.oTools);
                ReturnCode_Nucleus eRetCode = ReturnCode_Nucleus.FAILURE;
                eRetCode = obj_Document.GetSchema_Document(Document.Operations.File_Input, ref ods_FileInputMain, ref sErrMsg);
                if (eRetCode != ReturnCode_Nucleus.SUCCESS)
                {
                    throw new Exception(sErrMsg);
                }
                oDr = ods_FileInputMain.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["FILE_ID"] = FileID;
                ods_FileInputMain.Tables["INPUT_MAIN"].Rows.Add(oDr);
                ods_FileInputMain.AcceptChanges();


                // A -1 from the recycle-bin validation returns 0 without any download.
                if (oTools.ValidateCopyBinFileToLocalServer(FileID) == -1) return 0;


                eRetCode = obj_Document.CopyDocument(ref ods_FileInputMain, ref sErrMsg);
                if (eRetCode == ReturnCode_Nucleus.NUCLEUS_GW_FAILURE)
                {
                    throw new Exception(sErrMsg);
                }

                if (ods_FileInputMain != null && ods_FileInputMain.Tables.Count > 0 &&
                    ods_FileInputMain.Tables.Contains("INPUT_MAIN") &&
                    ods_FileInputMain.Tables["INPUT_MAIN"].Rows.Count > 0 &&
                    ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString().Trim().Length > 0)
                {
                    sDownloadUrl = ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString();

                    if (ods_FileInputMain.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY") && ods_FileInputMain.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW"))
                    {
                        int.TryParse(ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"].ToString(), out can_copy);
                        int.TryParse(ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"].ToString(), out can_view);
                        // As in Copy, a missing or zero CAN_VIEW throws the gateway's message, and
                        // copy denied with view allowed sends the URL through decryption and
                        // clean-up before the download.
                        if (can_view == 0)
                        {
                            throw new Exception(sErrMsg);
                        }
                        if (can_copy == 0 && can_view == 1)
                        {

                            if (Cryptography.Decrypt_String(sDownloadUrl, ref sDownloadUrl, ref ErrorOnFailure) != 1) throw new Exception(ErrorOnFailure);
                            sDownloadUrl = sDownloadUrl.Replace("\0", "");

                            if (sDownloadUrl.Contains(@"http:\\"))
                            {
                                sDownloadUrl = sDownloadUrl.Replace(@"\", "/");
                            }
                        }
                    }

                    cFileManager FileMgr = new cFileManager(ref this.oTools);
                    if (FileMgr.DownloadFile(sDownloadUrl.Trim(), DestinationFileName, ref sErrMsg, FileID) != 1)
                    {
                        throw new Exception(sErrMsg);
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message,"CopyBinFile", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Copy variant with the destination first and no EML flag. Permission handling differs:
        /// with copy denied and view allowed, a non-empty message from CopyDocument is thrown as an
        /// ApplicationException before the URL is decrypted, and a zero CAN_VIEW on its own does
        /// not stop the download. Returns 1, 0 or -1 like the other Copy.
        /// </summary>
        public int Copy(string DestinationFileName, int FileID, ref string ErrorOnFailure)
        {
            int IsValid = -1;
            try
            {
                IsValid = oTools.CanCopyFileToLocalServer(FileID, ref ErrorOnFailure);
                if (IsValid != 1)
                {                    
                    throw new Exception(ErrorOnFailure);
                }
                if (!Directory.Exists(Path.GetDirectoryName(DestinationFileName))) throw new Exception("Given destination directory does not exists");

                if (DestinationFileName.Length > 259)
                {
                    throw new Exception("The file path of the selected file is too long. Please select another location.");
                }
                string sErrMsg = string.Empty;
                string sDownloadUrl = string.Empty;
                int can_view = -1;
                int can_copy = -1;
                System.Data.DataSet ods_FileInputMain = new System.Data.DataSet();
                System.Data.DataRow oDr;
                cDocument obj_Document = new cDocument(ref this.oTools);
                ReturnCode_Nucleus eRetCode = ReturnCode_Nucleus.FAILURE;
                eRetCode = obj_Document.GetSchema_Document(Document.Operations.File_Input, ref ods_FileInputMain, ref sErrMsg);
                if (eRetCode != ReturnCode_Nucleus.SUCCESS)
                {
                    throw new Exception(sErrMsg);
                }
                oDr = ods_FileInputMain.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["FILE_ID"] = FileID;
                ods_FileInputMain.Tables["INPUT_MAIN"].Rows.Add(oDr);
                ods_FileInputMain.AcceptChanges();


                if (oTools.ValidateCopyFileToLocalServer(FileID) == -1 ) return 0;

                
                eRetCode = obj_Document.CopyDocument(ref ods_FileInputMain, ref sErrMsg);
                if (eRetCode == ReturnCode_Nucleus.NUCLEUS_GW_FAILURE)
                {
                    throw new Exception(sErrMsg);
                }

                if (ods_FileInputMain != null && ods_FileInputMain.Tables.Count > 0 &&
                    ods_FileInputMain.Tables.Contains("INPUT_MAIN") &&
                    ods_FileInputMain.Tables["INPUT_MAIN"].Rows.Count > 0 &&
                    ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString().Trim().Length > 0)
                {
                    sDownloadUrl = ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString();

                    if (ods_FileInputMain.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY") && ods_FileInputMain.Tables["INPUT_MAIN"].Columns.Contains("CAN_VIEW"))
	                	{
		                    int.TryParse(ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"].ToString(),out can_copy);
                            int.TryParse(ods_FileInputMain.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"].ToString(),out can_view);
		                    if (can_copy == 0 && can_view == 1)
		                    {
		                        // Any text left in sErrMsg by CopyDocument stops the copy here; an
		                        // empty message lets decryption and the download go ahead.
		                        if (sErrMsg.Length > 0) throw new ApplicationException(sErrMsg); 
		                    }		
		                    if (can_copy == 0 && can_view == 1)
		                    {
		
                                if (Cryptography.Decrypt_String(sDownloadUrl, ref sDownloadUrl, ref ErrorOnFailure) != 1) throw new Exception(ErrorOnFailure);
                                sDownloadUrl = sDownloadUrl.Replace("\0", "");
		                        
		                        if (sDownloadUrl.Contains(@"http:\\"))
		                        {
		                            sDownloadUrl = sDownloadUrl.Replace(@"\", "/");
		                        }
		                    }
					    }
                    cFileManager FileMgr = new cFileManager(ref this.oTools);
                    if (FileMgr.DownloadFile(sDownloadUrl.Trim(), DestinationFileName, ref sErrMsg, FileID) != 1)
                    {
                        throw new Exception(sErrMsg);
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }

        /// <summary>
        /// Draws every active stamp recorded for iFileId onto the PDF at sCopyOutPath.
        /// GetSignatures supplies one row per stamp placement; each stamp image is copied into the
        /// temp folder under its original name, then the PDF is opened, optionally made
        /// transparent, drawn on at LEFT, TOP, WIDTH, HEIGHT on page PAGE_NO and saved back to the
        /// same path, so placements accumulate row by row. Returns 1, or -1 with sErr set; failures
        /// are not logged.
        /// </summary>
        public int AffixStamp(int iFileId, string sCopyOutPath, ref string sErr)
        {
            int iResult = -1;
            string sTempFilePath = string.Empty;
            string sTempDirectory = string.Empty;
            FileManager oFileManager = new FileManager(ref this.oTools);
            int iOpacity = 0;
             int iLinkObjectIdFromDocInfoAsso = -1;
             int iDocManufacturerFromDocInfoAsso = -1;
             int iStampId = -1;
             int iStampType = -1;
             int iLeft = -1;
             int iTop = -1;
             int iWidth = -1;
             int iHeight = -1;
             int iPageNo = -1;            
             DataSet oDsStamp = new DataSet();
            try
            {
                iResult = GetSignatures(iFileId, ref oDsStamp, ref sErr);
                // GetSignatures returns 1 with sErr filled when no stamps exist, so the sErr
                // length test is what turns the empty case into -1 with that message.
                if (iResult != 1 || sErr.Length > 0) throw new Exception(sErr);

                sTempFilePath = System.IO.Path.GetTempPath();
                // Ensures the temp folder path ends with a backslash so the stamp file name can be
                // appended directly.
                if (!sTempFilePath[sTempFilePath.Length - 1].ToString().Equals("\\"))
                {
                    sTempFilePath += "\\";
                }
                sTempDirectory = sTempFilePath;
                if (oDsStamp != null && oDsStamp.Tables.Count > 0 && oDsStamp.Tables[0].Rows.Count > 0)
                {
                    // The first row's stamp file is downloaded before the loop so the loop's
                    // change test has a file to compare against.
                    int.TryParse(oDsStamp.Tables[0].Rows[0]["SIGNATURE_FILE_ID"].ToString().Trim(), out iLinkObjectIdFromDocInfoAsso);
                    sTempFilePath = sTempDirectory + GetFileName(iLinkObjectIdFromDocInfoAsso, ref sErr);
                    // A separate FileManager on the same Tools performs the copy with iIsEmlFile
                    // 0; a result below 1, including the 0 of a refused validation, ends the
                    // method with its message.
                    iResult = oFileManager.Copy(iLinkObjectIdFromDocInfoAsso, sTempFilePath, ref sErr, 0);
                    if (iResult < 1) throw new Exception(sErr);

                    for (int i = 0; i < oDsStamp.Tables[0].Rows.Count; i++)
                    {
                        // The previous stamp file id is remembered so consecutive rows using the
                        // same stamp file reuse the download; e.g. ids 7, 7, 9 download 7 once and
                        // 9 once, while 7, 9, 7 download three times.
                        iDocManufacturerFromDocInfoAsso = iLinkObjectIdFromDocInfoAsso;
                        int.TryParse(oDsStamp.Tables[0].Rows[i]["SIGNATURE_FILE_ID"].ToString().Trim(), out iLinkObjectIdFromDocInfoAsso);
                        if (iDocManufacturerFromDocInfoAsso != iLinkObjectIdFromDocInfoAsso)
                        {
                            sTempFilePath = sTempDirectory + GetFileName(iLinkObjectIdFromDocInfoAsso, ref sErr);
                            iResult = oFileManager.Copy(iLinkObjectIdFromDocInfoAsso, sTempFilePath, ref sErr, 0);
                            if (iResult < 1) throw new Exception(sErr);
                        }
                        // Parse failures leave 0 in the target, so a bad coordinate, size or page
                        // becomes 0 rather than an error.
                        int.TryParse(oDsStamp.Tables[0].Rows[i]["STAMP_ID"].ToString().Trim(), out iStampId);
                        int.TryParse(oDsStamp.Tables[0].Rows[i]["TYPE"].ToString().Trim(), out iStampType);
                        int.TryParse(oDsStamp.Tables[0].Rows[i]["LEFT"].ToString().Trim(), out iLeft);
                        int.TryParse(oDsStamp.Tables[0].Rows[i]["TOP"].ToString().Trim(), out iTop);
                        int.TryParse(oDsStamp.Tables[0].Rows[i]["WIDTH"].ToString().Trim(), out iWidth);
                        int.TryParse(oDsStamp.Tables[0].Rows[i]["HEIGHT"].ToString().Trim(), out iHeight);
                        int.TryParse(oDsStamp.Tables[0].Rows[i]["PAGE_NO"].ToString().Trim(), out iPageNo);
                        // The PDF is reopened from disk for every row, so each placement builds on
                        // the file saved by the previous iteration.
                        PDFDocument objPDFDoc = new PDFDocument(sCopyOutPath);

                        // OPACITY is inverted before use: a stored 30 becomes 70 for
                        // SetTransparency. An empty value leaves the canvas transparency untouched
                        // for this row.
                        if (oDsStamp.Tables[0].Rows[i]["OPACITY"].ToString().Trim() != string.Empty)
                        {
                            int.TryParse(oDsStamp.Tables[0].Rows[i]["OPACITY"].ToString().Trim(), out iOpacity);
                            iOpacity =100-  iOpacity ;
                           
                            objPDFDoc.Pages[iPageNo].Canvas.SetTransparency(iOpacity);
                        }

                        objPDFDoc.SerialNumber = "YOUR-PDF4NET-SERIAL-NUMBER";

                        // The image comes from the temp path of the current stamp file, which is
                        // only updated when the stamp file id changes.
                        objPDFDoc.Pages[iPageNo].Canvas.DrawImage(sTempFilePath, iLeft, iTop, iWidth, iHeight);
                        // Saving over sCopyOutPath after each row means a failure part-way leaves
                        // the stamps drawn so far in the file.
                        objPDFDoc.Save(sCopyOutPath);

                    }
                }
                iResult = 1;
            }
            catch (Exception exc)
            {
                iResult = -1;
                sErr = exc.Message;
            }

            return iResult;
        }
        /// <summary>
        /// Loads active stamp placements (PS.STATUS = 1) for one file by joining PDF_SIGNATURE to
        /// DOC_INFO_ASSO on the specter id and to PDF_SIGNATURE_LOCATION on stamp and specter id.
        /// oDsStamp is replaced by a new DataSet first. No rows is not a failure: the method
        /// returns 1 and leaves an explanatory message in sErr, which AffixStamp checks.
        /// </summary>
        public int GetSignatures(int iFileId, ref DataSet oDsStamp, ref string sErr)
        {
            int iResult = -1;

            string[] arResult = new string[1];
            StringBuilder oStr = new StringBuilder();
            oDsStamp = new DataSet();
            try
            {

                oStr.Append("*,SELECT PS.SIGNATURE_FILE_ID,PS.OPACITY,PS.PAGE_NO,DIA.FILE_ID AS SPECTER_FILE_ID,PSL.* ");
                oStr.Append(" FROM PDF_SIGNATURE PS ");                
                oStr.Append(" INNER JOIN DOC_INFO_ASSO DIA ON DIA.DOC_ID_ASSO = PS.SPECTOR_ID ");
                oStr.Append(" INNER JOIN PDF_SIGNATURE_LOCATION PSL ON PSL.STAMP_ID = PS.STAMP_ID AND PSL.SPECTOR_ID = PS.SPECTOR_ID ");
                oStr.Append(" WHERE  DIA.FILE_ID IN (" + iFileId.ToString() + ") ");
                oStr.Append(" AND PS.STATUS = 1 ");

                arResult[0] = oStr.ToString();                
                iResult = oTools.GetData(oTools.Native, arResult, ref oDsStamp, ref sErr);
                if (iResult < 1) throw new Exception(sErr);
                if (oDsStamp == null || oDsStamp.Tables.Count < 1 || oDsStamp.Tables[0].Rows.Count < 1)
                {
                    sErr = "There are no stamps available in the selected documents.";
                }
                iResult = 1;
            }
            catch (Exception exc)
            {
                iResult = -1;
                sErr = exc.Message;
            }
            return iResult;
        }
        /// <summary>
        /// Returns only the file-name part of ORIGINAL_F_NAME for the id, or an empty string when
        /// the query fails, finds no row or throws; exceptions are swallowed, though GetData may
        /// already have written to sErr.
        /// </summary>
        private string GetFileName(int iFileId, ref string sErr)
        {
            int iResult = -1;

            string[] arResult = new string[1];
            string sFileName = string.Empty;
            System.Data.DataSet oDataSet = new System.Data.DataSet();
            try
            {
                arResult[0] = "*,SELECT ORIGINAL_F_NAME FROM FILE_INDEX WHERE FILE_ID =  N'" + iFileId.ToString().Trim() + "' ";
                iResult = oTools.GetData(oTools.Native, arResult, ref oDataSet, ref sErr);
                if (iResult < 1) throw new Exception(sErr);
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    sFileName = Path.GetFileName(oDataSet.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString().Trim());
                }
            }
            catch (Exception)
            {

            }
            return sFileName;
        }

        /// <summary>
        /// Duplicates a stored file into a new vault entry on the current server and records it.
        /// The source row comes from FILE_INDEX or FILE_REPLICA for oTools.ServerID, the copy is
        /// made with CloneFile locally or over the file server's URLs, and a FILE_INDEX row is
        /// inserted carrying over DOC_TYPE, the original name, its extension and the encryption
        /// flag. Returns 1 with ClonedFileID set, or -1 with ClonedFileID -1.
        /// </summary>
        public int Clone(int FileID, ref int ClonedFileID, ref string ErrorOnFailure)
        {
            int iFileComposition = 0;
            try
            {
                string sServerName = string.Empty;
                string sServerURL = string.Empty;
                string sVaultPath = string.Empty;
                string sExtServerURL = string.Empty;
                int doctype = -1;
                oTools.GetLogOnServerDetails(ref sServerName, ref sServerURL, ref sExtServerURL, ref sVaultPath);
                string[] arResult = new string[1];
                System.Data.DataSet ds = new System.Data.DataSet();
                // UNION ALL returns the master row when oTools.ServerID holds the file and a
                // replica row when it holds a replica; only the first row is used, together with
                // that server's URLs and vault path.
                arResult[0] = string.Format(@"*,
                        SELECT	FI.VAULT_PATH, FI.SERVER_ID, SM.SERVER_URL,SM.EXT_SERVER_URL, SM.SERVER_VAULT_PATH,FI.DOC_TYPE,FI.ORIGINAL_F_NAME
                        FROM	FILE_INDEX FI
                        INNER	JOIN SERVER_MST SM ON FI.SERVER_ID = SM.SERVER_ID
                        WHERE	FI.FILE_ID = {0}
		                        AND FI.SERVER_ID = {1}
                        UNION	ALL
                        SELECT	FR.VAULT_PATH, FR.SERVER_ID, SM.SERVER_URL,SM.EXT_SERVER_URL, SM.SERVER_VAULT_PATH,FI.DOC_TYPE,FI.ORIGINAL_F_NAME
                        FROM	FILE_REPLICA FR
                        INNER JOIN FILE_INDEX FI ON FR.FILE_ID=FI.FILE_ID
                        INNER	JOIN SERVER_MST SM ON FR.SERVER_ID = SM.SERVER_ID
                        WHERE	FR.FILE_ID = {0}
		                        AND FR.SERVER_ID = {1}", FileID, oTools.ServerID);
                if (oTools.GetData(oTools.Native, arResult, ref ds, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                // No row means the current server holds neither the file nor a replica, so there
                // is nothing to clone from.
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) throw new Exception("Failed to read file details");
                string FileServerURL = ds.Tables[0].Rows[0]["SERVER_URL"].ToString();
                string FileExtServerURL = string.Empty;
                FileExtServerURL = ds.Tables[0].Rows[0]["EXT_SERVER_URL"].ToString();
                string SourceFilePath = ds.Tables[0].Rows[0]["VAULT_PATH"].ToString();
                string FileServerVaultPath = ds.Tables[0].Rows[0]["SERVER_VAULT_PATH"].ToString();
                string sOriginalFileName = ds.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                int.TryParse(ds.Tables[0].Rows[0]["DOC_TYPE"].ToString() , out doctype);

                // Adds a missing trailing backslash; an empty SERVER_VAULT_PATH makes the index
                // throw and the method return -1.
                if (!FileServerVaultPath[FileServerVaultPath.Length - 1].ToString().Equals(@"\")) FileServerVaultPath = FileServerVaultPath + @"\";
                // The new id is drawn before the copy, so a failed copy still uses up a number
                // from the counter.
                ClonedFileID = GetNextFileID();
                // The source file name is kept whole, including its own id prefix: cloning
                // D:\V\15_plan.dwg as id 88 gives D:\V\88_15_plan.dwg.
                string DestinationFilePath = FileServerVaultPath + ClonedFileID.ToString() + "_" + Path.GetFileName(SourceFilePath);
                int iServerID = oTools.ServerID;
                // A ServerIDOfLoginURL of 0 is taken as not yet resolved, so it is looked up once
                // before the comparison.
                if (oTools.ServerIDOfLoginURL.Equals(0))
                {
                    oTools.GetLoginServerIDUsingURL(ref ErrorOnFailure);
                }
                // The copy is made locally when the login URL's server is the one named by
                // oTools.ServerID; otherwise it goes over the network.
                if (oTools.ServerIDOfLoginURL == iServerID)
                {
                    if (oTools.CloneFile(SourceFilePath, DestinationFilePath, Type.Missing, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                }
                else
                {
                    if (CustomRegularExpressions.IsValidURL(FileServerURL) == false) throw new Exception("Specified file belongs to a satellite server [" + GetFileServerName(FileID) + "] and this server is not yet configured or not responding at this moment, Please contact your administrator");
                    // Here the internal URL is tried first and the external URL second, the
                    // reverse of Save; each failure keeps the latest error for the final message.
                    if (oTools.CloneFile(SourceFilePath, DestinationFilePath, FileServerURL, ref ErrorOnFailure) < 1)
                    {
                        if (!FileExtServerURL.Equals(string.Empty) && CustomRegularExpressions.IsValidURL(FileExtServerURL))
                        {
                            if (oTools.CloneFile(SourceFilePath, DestinationFilePath, FileExtServerURL, ref ErrorOnFailure) < 1)
                            {
                                throw new Exception("Specified file belongs to a satellite server [" + GetFileServerName(FileID) + "] and this server is not yet configured or not responding at this moment, Please contact your administrator" + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                            }
                        }
                        else throw new Exception("Specified file belongs to a satellite server [" + GetFileServerName(FileID) + "] and this server is not yet configured or not responding at this moment, Please contact your administrator" + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                    }
                }
                string[] SQLResult = new string[1];
                int iEncrypt = 0;
                 
                // PDF_CREATION_STATUS follows the same rule as Save: 2 for a .pdf vault file, else
                // 0.
                if (Path.GetExtension(SourceFilePath).ToUpper() == ".PDF") iFileComposition = 2; else iFileComposition = 0;
                // Only an IsFileSecure result of 1 writes IS_ENCRYPTED = 1; otherwise the column
                // is left out of the INSERT, including when IsFileSecure fails with -1.
                if (IsFileSecure(FileID) == 1)
                {
                    iEncrypt = 1;
                    arResult[0] = "INSERT INTO FILE_INDEX (FILE_ID, VAULT_PATH, SERVER_ID,IS_ENCRYPTED,PDF_CREATION_STATUS,LOGIN_NAME,UPLOAD_STATUS,ORIGINAL_F_NAME,FILE_TYPE,DOC_TYPE) VALUES("
                    + ClonedFileID.ToString() + ",  N'" + oTools.CompileSQL(DestinationFilePath)
                    + "', " + iServerID.ToString() +
                    "," + iEncrypt.ToString() + "," + iFileComposition.ToString() + ", N'" + oTools.CompileSQL(oTools.LoginName) + "',2, N'" + oTools.CompileSQL(sOriginalFileName) + "','" + oTools.CompileSQL(Path.GetExtension(sOriginalFileName)) + "'," + doctype.ToString() + ")";
                }
                else
                {
                    arResult[0] = "INSERT INTO FILE_INDEX (FILE_ID, VAULT_PATH, SERVER_ID,PDF_CREATION_STATUS,LOGIN_NAME,UPLOAD_STATUS,ORIGINAL_F_NAME,FILE_TYPE,DOC_TYPE) VALUES("
                    + ClonedFileID.ToString() + ",  N'" + oTools.CompileSQL(DestinationFilePath)
                    + "', " + iServerID.ToString() +
                    "," + iFileComposition.ToString() + ", N'" + oTools.CompileSQL(oTools.LoginName) + "',2, N'" + oTools.CompileSQL(sOriginalFileName) + "', N'" + oTools.CompileSQL(Path.GetExtension(sOriginalFileName)) + "'," + doctype.ToString() + ")";
                }
                if (oTools.ExecuteSQL(oTools.Native, arResult, ref SQLResult, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                return 1;
            }
            catch (Exception e)
            {
                ClonedFileID = -1;
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        #endregion

        #region Delete Functions
        /// <summary>
        /// Removes the physical vault file of FileID and turns its replicas into delete requests,
        /// but keeps its FILE_INDEX row. Replica cleanup runs first, so replica rows are already
        /// gone if removing the main file fails afterwards. Returns 1 or -1 with ErrorOnFailure
        /// set.
        /// </summary>
        public int DeleteFileOnly(int FileID, ref string ErrorOnFailure)
        {
            try
            {
                string sServerName = string.Empty;
                string sServerURL = string.Empty;
                string sVaultPath = string.Empty;
                string sExtServerURL = string.Empty;
                oTools.GetLogOnServerDetails(ref sServerName, ref sServerURL, ref sExtServerURL, ref sVaultPath);
                string[] sSQL = new string[1];
                System.Data.DataSet ods = new System.Data.DataSet();
                sSQL[0] = "*, SELECT FILE_INDEX.VAULT_PATH, FILE_INDEX.SERVER_ID, SERVER_MST.SERVER_URL ,SERVER_MST.EXT_SERVER_URL FROM FILE_INDEX INNER JOIN SERVER_MST ON FILE_INDEX.SERVER_ID = SERVER_MST.SERVER_ID WHERE FILE_INDEX.FILE_ID = " + FileID.ToString();
                if (oTools.GetData(oTools.Native, sSQL, ref ods, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                if (ods == null || ods.Tables.Count == 0 || ods.Tables[0].Rows.Count == 0) throw new Exception("Failed to read file details");
                string SourceFilePath = ods.Tables[0].Rows[0]["VAULT_PATH"].ToString();
                string FileServerURL = ods.Tables[0].Rows[0]["SERVER_URL"].ToString();
                string FileExtServerURL = string.Empty;                
                FileExtServerURL = ods.Tables[0].Rows[0]["EXT_SERVER_URL"].ToString();
                // GetFileServerID returns -1 on failure, which does not match a positive
                // MainServerID, so such a file goes down the URL route.
                int iServerIDOfFile = GetFileServerID(FileID);
                if (RemoveAndPostReplicationFileDeleteRequest(FileID, ref ErrorOnFailure) == -1) throw new Exception(ErrorOnFailure);
                // Main-server files are deleted with Type.Missing in the URL position; others go
                // through the file server's internal URL, then its external URL.
                if (oTools.MainServerID == iServerIDOfFile)
                {
                    if (oTools.KillFile(SourceFilePath, Type.Missing, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                }
                else
                {
                    if (CustomRegularExpressions.IsValidURL(FileServerURL) == false) throw new Exception("Specified file belongs to a satellite server [" + GetFileServerName(FileID) + "] and this server is not yet configured or not responding at this moment, Please contact your administrator");
                    // As in Clone, the internal URL goes first and the external URL is only used
                    // when it is non-empty and valid.
                    if (oTools.KillFile(SourceFilePath, FileServerURL, ref ErrorOnFailure) < 1)
                    {
                        if (!FileExtServerURL.Equals(string.Empty) && CustomRegularExpressions.IsValidURL(FileExtServerURL))
                        {
                            if (oTools.KillFile(SourceFilePath, FileExtServerURL, ref ErrorOnFailure) < 1)
                            {
                                throw new Exception("Specified file belongs to a satellite server [" + GetFileServerName(FileID) + "] and this server is not yet configured or not responding at this moment, Please contact your administrator" + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                            }
                        }
                        else throw new Exception("Specified file belongs to a satellite server [" + GetFileServerName(FileID) + "] and this server is not yet configured or not responding at this moment, Please contact your administrator" + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Deletes a file through the document gateway: the schema from GetSchemaDeleteFile
        /// receives one INPUT_MAIN row with PROCESS_ID 1 and FILE_ID, and DeleteFile does the work.
        /// Returns 1 only for SUCCESS, otherwise -1 with ErrorOnFailure set.
        /// </summary>
        public int Delete(int FileID, ref string ErrorOnFailure)
        {
            try
            {
                Nucleus_GateWay.cDocument ExecuteData = new Nucleus_GateWay.cDocument(ref this.oTools);
                Shared.NucleusEnumerators.ReturnCode_Nucleus eRetCode = 0;
                System.Data.DataSet dsDelSchema = new System.Data.DataSet();
                eRetCode = ExecuteData.GetSchemaDeleteFile(ref dsDelSchema, ref ErrorOnFailure);//fuction to get schema table
                if (eRetCode != Shared.NucleusEnumerators.ReturnCode_Nucleus.SUCCESS) throw new Exception(ErrorOnFailure);
                System.Data.DataRow oDr = dsDelSchema.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["FILE_ID"] = FileID;
                dsDelSchema.Tables["INPUT_MAIN"].Rows.Add(oDr);
                eRetCode = ExecuteData.DeleteFile(ref dsDelSchema, ref ErrorOnFailure);
                if (eRetCode != Shared.NucleusEnumerators.ReturnCode_Nucleus.SUCCESS)
                {
                    throw new System.Exception(ErrorOnFailure);
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        #endregion

        #region Overwrite Functions
        /// <summary>
        /// Same upload-then-ManageFile sequence as the first Save, but for an existing id passed
        /// through a local copy and with DocumentType.ERROR. FileID is a value parameter, so the -1
        /// assigned in the catch is not visible to the caller; the return value and ErrorOnFailure
        /// report the failure.
        /// </summary>
        public int Overwrite(int FileID, string SourceFileName, ref string ErrorOnFailure)
        {
            int iEncrypt = 0;
            int iFileID = -1; 
            string sVaultPath = string.Empty;
            string sUploadLog = string.Empty;
            string sUploadError = string.Empty;
            try
            {
                iFileID = FileID;
                if (SourceFileName.Length > 0)
                {
                    cFileManager FileMgr = new cFileManager(ref this.oTools);
                    if (FileMgr.UploadFile(SourceFileName, ref sVaultPath, ref iEncrypt, ref sUploadLog,-1,null) < 1)
                    {
                        sUploadError = sUploadLog.ToString();
                        throw new Exception(sUploadError);
                    }
                    cDocument objExecuteProcess = new cDocument(ref this.oTools);
                    string sOriginalFileName = string.Empty;
                    if (SourceFileName.Length > 0)
                    {
                        string sTempFilePath = string.Empty;
                        string sTempFileNameWithoutExtension = string.Empty;
                        GetOriginalFileName(SourceFileName, out sTempFilePath, out sOriginalFileName, out sTempFileNameWithoutExtension);
                    }
                    if (!(objExecuteProcess.ManageFile(ref iFileID, Path.GetFileName(SourceFileName), sVaultPath, SourceFileName, iEncrypt, ref sUploadLog, sOriginalFileName, Document.DocumentType.ERROR, -1) == ReturnCode_Nucleus.SUCCESS))
                    {
                        sUploadError = sUploadLog.ToString();
                    }
                    if (sUploadError.Length > 0)
                    {
                        throw new Exception("File cannot be added.\n" + sUploadError);
                    }
                }

                return 1;
            }
            catch (Exception e)
            {
                FileID = -1;
                ErrorOnFailure = ParseFileUploadError(e.Message);
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "Save", "FileManager");
                }
                catch { }
                return -1;
            }
        }

        /// <summary>
        /// Identical to Overwrite except that ManageFile receives DocumentType.Correspondence_Type.
        /// </summary>
        public int OverwriteCorrespondence(int FileID, string SourceFileName, ref string ErrorOnFailure)
        {
            int iEncrypt = 0;
            int iFileID = -1;
            string sVaultPath = string.Empty;
            string sUploadLog = string.Empty;
            string sUploadError = string.Empty;
            try
            {
                iFileID = FileID;
                if (SourceFileName.Length > 0)
                {
                    cFileManager FileMgr = new cFileManager(ref this.oTools);
                    if (FileMgr.UploadFile(SourceFileName, ref sVaultPath, ref iEncrypt, ref sUploadLog, -1, null) < 1)
                    {
                        sUploadError = sUploadLog.ToString();
                        throw new Exception(sUploadError);
                    }
                    cDocument objExecuteProcess = new cDocument(ref this.oTools);
                    string sOriginalFileName = string.Empty;
                    if (SourceFileName.Length > 0)
                    {
                        string sTempFilePath = string.Empty;
                        string sTempFileNameWithoutExtension = string.Empty;
                        GetOriginalFileName(SourceFileName, out sTempFilePath, out sOriginalFileName, out sTempFileNameWithoutExtension);
                    }
                    if (!(objExecuteProcess.ManageFile(ref iFileID, Path.GetFileName(SourceFileName), sVaultPath, SourceFileName, iEncrypt, ref sUploadLog, sOriginalFileName, Document.DocumentType.Correspondence_Type, -1) == ReturnCode_Nucleus.SUCCESS))
                    {
                        sUploadError = sUploadLog.ToString();
                    }
                    if (sUploadError.Length > 0)
                    {
                        throw new Exception("File cannot be added.\n" + sUploadError);
                    }
                }

                return 1;
            }
            catch (Exception e)
            {
                FileID = -1;
                ErrorOnFailure = ParseFileUploadError(e.Message);
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "Save", "FileManager");
                }
                catch { }
                return -1;
            }
        }        
        /// <summary>
        /// Normalizes a file path by trimming and upper-casing it and, for files that
        /// GetNativeApplication classifies as 2, drops a numeric last extension. Example:
        /// c:\out\plan.dwg.3 gives sClippedFilePath C:\OUT\PLAN.DWG, sFileType .DWG and
        /// sFileNameWithoutExtension PLAN.DWG; that last output keeps the extension despite its
        /// name. All three outputs are assigned on every path.
        /// </summary>
        public void GetOriginalFileName(string sFilePath, out string sClippedFilePath, out string sFileType, out string sFileNameWithoutExtension)
        {
            int iNativeFileApplication = 0;
            // GetNativeApplication may show a message box when the file cannot be read, so this
            // method can also raise UI.
            iNativeFileApplication = GetNativeApplication(sFilePath.Trim().ToUpper());//Checks whether the file is native file or geno printout
            if (iNativeFileApplication == 2)
            {
                string strFileTypeToken = System.IO.Path.GetExtension(sFilePath.Trim().ToUpper());
                int iPrintoutNo = 0;                
                // Only a purely numeric last extension is clipped, e.g. .3 parses to 3 and ".3" is
                // removed from the upper-cased path.
                if (int.TryParse(strFileTypeToken.Replace(".",""), out iPrintoutNo))
                {                    
                    sClippedFilePath = sFilePath.Trim().ToUpper().Replace("." + iPrintoutNo.ToString(), "");
                    sFileType = System.IO.Path.GetExtension(sClippedFilePath);     
                    sFileNameWithoutExtension = System.IO.Path.GetFileName(sClippedFilePath);
                }
                else
                {
                    // A non-numeric last extension leaves the path only trimmed and upper-cased.
                    sFileNameWithoutExtension = System.IO.Path.GetFileName(sFilePath.Trim().ToUpper());
                    sClippedFilePath = sFilePath.ToString().Trim().ToUpper();
                    sFileType = System.IO.Path.GetExtension(sClippedFilePath);
                }
                
            }
            else
            {
                // Files not classified as 2, including unreadable ones that return 0, are only
                // trimmed and upper-cased.
                sFileNameWithoutExtension = System.IO.Path.GetFileName(sFilePath.Trim().ToUpper());
                sClippedFilePath = sFilePath.ToString().Trim().ToUpper();
                sFileType = System.IO.Path.GetExtension(sClippedFilePath);
            }
        }
        /// <summary>
        /// Classifies a file by its first six bytes: it reads them, joins their decimal values into
        /// one string and compares it with a fixed digit string, returning 2 on a match and 1
        /// otherwise. It returns 0 when oTools.CanWrite refuses the path or reading throws; in the
        /// latter case a message box is shown, so the method has a UI side effect.
        /// </summary>
        public int GetNativeApplication(string sFilePath)
        {
            string sErr = string.Empty;
            try
            {
                if (oTools.CanWrite(sFilePath, ref sErr))
                {
                    // FileMode.Open without an access argument requests read and write access, so
                    // the file must be writable; the CanWrite check above tests that first.
                    FileStream oFileStream = new FileStream(sFilePath, FileMode.Open);
                    // A file shorter than six bytes leaves zeros in the unread positions, each
                    // adding "0" to the string.
                    byte[] buffer = new byte[6];
                    oFileStream.Read(buffer, 0, 6);
                    oFileStream.Close();
                    string sByteString = string.Empty;
                    foreach (byte bytValue in buffer)
                    {
                        sByteString += bytValue.ToString();
                    }
                    if (sByteString == "358571675850")
                    {
                        return 2;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(WMsg.MsgManager.GetMessage("M_4262") + exc.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 0;
            }
        }
        /// <summary>
        /// Uploads a replacement file, then checks it in against FileID through the gateway instead
        /// of ManageFile. The check-in row carries revision index 0, the vault path from the
        /// upload, the source path, the bare file name, the upper-cased extension, the last write
        /// time, the encryption flag and composition 0, and CheckIn is called with true. Returns 1,
        /// or -1 with ErrorOnFailure set.
        /// </summary>
        public int OverwriteCN(int FileID, string SourceFileName, ref string ErrorOnFailure)
        {
            int iEncrypt = 0;
            string sVaultPath = string.Empty;
            string sUploadLog = string.Empty;
            string sUploadError = string.Empty;
            DataSet oCheckInDs = new DataSet();
             string sMessage = string.Empty;
            try
            {
                if (SourceFileName.Length > 0)
                {
                    cFileManager FileMgr = new cFileManager(ref this.oTools);
                    if (FileMgr.UploadFile(SourceFileName, ref sVaultPath, ref iEncrypt, ref sUploadLog, -1, null) < 1)
                    {
                        sUploadError = sUploadLog.ToString();
                        throw new Exception(sUploadError);
                    }
                    cDocument obj_ExecuteData = new cDocument(ref this.oTools);
                    if (obj_ExecuteData.GetSchema_Document(Document.Operations.Doc_Info_Checkin_PreSchema, ref oCheckInDs, ref sMessage) !=  ReturnCode_Nucleus.SUCCESS)
                    {
                        throw new System.Exception(sMessage);
                    }

                    DataRow oDr = oCheckInDs.Tables[0].NewRow();
                    oDr["REV_NO_INDEX"] = 0;
                    oDr["FILE_ID"] = FileID;
                    // TEMP_FILE_URL receives the vault path that UploadFile returned, not the
                    // local path.
                    oDr["TEMP_FILE_URL"] = sVaultPath;
                    oDr["COMMENTS"] = "";
                    oDr["SOURCE_LOCATION"] = SourceFileName;
                    oDr["ORIGINAL_F_NAME"] = Path.GetFileName(SourceFileName);
                    oDr["FILE_TYPE"] = Path.GetExtension(SourceFileName.ToUpper().Trim());
                    oDr["FILE_LAST_MODIFIED_ON"] = File.GetLastWriteTime(SourceFileName);
                    oDr["IS_ENCRYPTED"] = iEncrypt;
                    oDr["FILE_COMPOSITION"] = 0;
                    oCheckInDs.Tables[0].Rows.Add(oDr);
                    oCheckInDs.AcceptChanges();

                     // Only the FAILURE code is treated as an error here; any other return code
                     // from CheckIn is accepted.
                     if (obj_ExecuteData.CheckIn(ref oCheckInDs, true, ref sUploadLog) == ReturnCode_Nucleus.FAILURE)
                    {
                        sMessage = sUploadLog;
                    }
                    if (sMessage.Length > 0)
                    {
                        throw new Exception("File cannot be added.\n" + sMessage);
                    }
                }

                return 1;
            }
            catch (Exception e)
            {
                FileID = -1;
                ErrorOnFailure = ParseFileUploadError(e.Message);
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "Save", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Sets IS_ENCRYPTED on one FILE_INDEX row, with the value written as an N'...' string
        /// literal. ErrorOnFailure is local, so a failure returns -1 with no message for the
        /// caller.
        /// </summary>
        public int UpdateIndex(int FileID, int iSecure)
        {
            string[] SQL = new string[1];
            string[] SQLResult = new string[1];
            string ErrorOnFailure = string.Empty;
            try
            {
                SQL[0] = "UPDATE FILE_INDEX SET IS_ENCRYPTED =  N'" + iSecure.ToString() + "' WHERE FILE_ID = " + FileID.ToString();
                if (oTools.ExecuteSQL(oTools.Native, SQL, ref SQLResult, ref ErrorOnFailure) < 1)
                {
                    return -1;
                }
                return 1;
            }
            catch (Exception e)
            {
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        #endregion

        #region View Functions
        /// <summary>
        /// Opens a stored file for viewing by id. It reads the original name, picks a viewer with
        /// GetViewer for its extension in Single mode, then dispatches: WrenchViewer asks
        /// GetFileAvilableServer for a viewer server and opens frmJview; AutoCAD, Native and
        /// NativeViewer download the file to the temp folder with Copy and open it with View;
        /// PDFXchangeViewer hands the id to oTools.oIShowObj. Other viewer values end with 1
        /// without showing anything.
        /// </summary>
        public int View_File(int viFileID, ref string rsErr)
        {
            int iResult = -1;
            int iReturn = -1;
            int iFileID = -1;
            string sTempPath = "";
            string sFileName = "";
            string[] sSQL = new string[1];
            System.Data.DataSet oDs = new System.Data.DataSet();
            // The lookup runs before the try, so an exception thrown by GetData itself reaches the
            // caller instead of being logged here.
            sSQL[0] = "*, Select FILE_ID, ORIGINAL_F_NAME From FILE_INDEX Where FILE_ID = " + viFileID.ToString();
            iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref rsErr);
            try
            {
                // Any result other than exactly 1 returns -1 with GetData's message.
                if (iResult != 1) return iReturn;
                if (oDs.Tables[0].Rows.Count == 0)
                {
                    // A missing FILE_INDEX row returns -1 with a formatted message from
                    // oTools.GetMessage.
                    rsErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_6004"), 2020150, true);
                    return iReturn;
                }
                iFileID = Convert.ToInt32(oDs.Tables[0].Rows[0]["FILE_ID"].ToString());
                sFileName = oDs.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                Shared.Enumerators.ControlSettings.ViewerSettings eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                // Only -1 from GetViewer is a failure; eViewerSetting starts as AutoCADViewer and
                // is overwritten by the call.
                iResult = GetViewer(Path.GetExtension(sFileName), Shared.Enumerators.ControlSettings.ViewMode.Single, ref eViewerSetting, ref rsErr);
                if (iResult == -1)
                {
                    throw new Exception(rsErr);
                }
                // WrenchViewer is handled entirely inside this block, which always returns.
                if (eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer)
                {
                    int iViewerServerID = -1;
                    System.Data.DataSet oDsFiles = new System.Data.DataSet();
                    System.Data.DataSet oDsFileStatus = new System.Data.DataSet();
                    try
                    {
                        // The DataSet was just created with no tables, so a table named "Table 0"
                        // with FILE_ID and ORIGINAL_F_NAME columns is built for
                        // GetFileAvilableServer, which reads FILE_ID from its first table.
                        if (oDsFiles == null || oDsFiles.Tables.Count == 0 || !oDsFiles.Tables[0].Columns.Contains("FILE_ID"))
                        {
                            oDsFiles = new System.Data.DataSet();
                            oDsFiles.Tables.Add("Table 0");
                            oDsFiles.Tables[0].Columns.Add("FILE_ID", typeof(int));
                            oDsFiles.Tables[0].Columns.Add("ORIGINAL_F_NAME", typeof(string));
                        }
                        System.Data.DataRow oDr = oDsFiles.Tables[0].NewRow();
                        oDr["FILE_ID"] = iFileID;
                        oDr["ORIGINAL_F_NAME"] = sFileName;
                        oDsFiles.Tables[0].Rows.Add(oDr);
                        oDsFiles.AcceptChanges();
                        // GetFileAvilableServer chooses the viewer server and returns every known
                        // location of the file in oDsFileStatus; a result below 1 is passed back
                        // unchanged.
                        iResult = GetFileAvilableServer(oDsFiles, ref oDsFileStatus, ref iViewerServerID, ref rsErr);
                        if (iResult < 1)
                        {
                            return iResult;
                        }
                        // No location rows means there is nothing to serve to the viewer, reported
                        // as M_5980.
                        if (oDsFileStatus == null || oDsFileStatus.Tables.Count == 0 || oDsFileStatus.Tables[0].Rows.Count == 0)
                        {
                            iResult = -1;
                            rsErr = WMsg.MsgManager.GetMessage("M_5980");
                            return iResult;
                        }
                        // The viewer form is built with the literal "surl"; the outcome of
                        // ViewDocuments is not checked, so this path returns 1 once the call
                        // returns.
                        AutoVue.frmJview ofrmJview = new AutoVue.frmJview("surl", ref this.oTools);
                        ofrmJview.ViewDocuments(viFileID, iViewerServerID, oDsFileStatus, ref rsErr);
                        iResult = 1;
                        return iResult;
                    }
                    catch (Exception exc)
                    {
                        rsErr = exc.Message;
                        try
                        {
                            oTools.ErrorLog(exc.ToString(), exc.Message, " ", "FileManager", " Document");
                        }
                        catch { }
                        iResult = -1;
                        return iResult;
                    }
                }
                // These three viewers need a local copy; View then opens it according to
                // iUser_Viewer or its own lookup.
                if (eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer ||
                    eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.Native ||
                    eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.NativeViewer)
                {
                    // The temp copy uses the original file name directly in the temp folder, so
                    // two stored files with the same name share one temp path.
                    sTempPath = Path.GetTempPath();
                    if (!sTempPath[sTempPath.Length - 1].ToString().Equals("\\"))
                    {
                        sTempPath += "\\";
                    }
                    sTempPath += Path.GetFileName(sFileName);
                    // Clears any AutoView watermark left from a previous document before this one
                    // is shown.
                    ResetWaterMark();
                    // Copy returns 0 when local-copy validation refuses, which is below 1 and so
                    // ends here as an error.
                    if (Copy(iFileID, sTempPath, ref rsErr, 0) < 1) throw new Exception(rsErr);
                    iResult = View(sTempPath, ref rsErr);
                    if (iResult != 1) return iReturn;
                }
                else if (eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.PDFXchangeViewer)
                {
                    // Viewed by id through the show-object on oTools; no temp copy is made.
                    if (oTools.oIShowObj.ViewFile(iFileID, ref rsErr) != 1) throw new Exception(rsErr);
                }
            }
            catch (Exception exc)
            {
                rsErr = exc.Message;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return iReturn;
            }
            iReturn = 1;
            return iReturn;
        }
        /// <summary>
        /// Same as View_File, except that the local copy for the AutoCAD, Native and NativeViewer
        /// viewers is fetched with CopyBinFile, which skips the copy-rights check and uses the
        /// recycle-bin validation.
        /// </summary>
        public int View_RecycleBinFile(int viFileID, ref string rsErr)
        {
            int iResult = -1;
            int iReturn = -1;
            int iFileID = -1;
            string sTempPath = "";
            string sFileName = "";
            string[] sSQL = new string[1];
            System.Data.DataSet oDs = new System.Data.DataSet();
            sSQL[0] = "*, Select FILE_ID, ORIGINAL_F_NAME From FILE_INDEX Where FILE_ID = " + viFileID.ToString();
            iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref rsErr);
            try
            {
                if (iResult != 1) return iReturn;
                if (oDs.Tables[0].Rows.Count == 0)
                {
                    rsErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_6004"), 2020150, true);
                    return iReturn;
                }
                iFileID = Convert.ToInt32(oDs.Tables[0].Rows[0]["FILE_ID"].ToString());
                sFileName = oDs.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                Shared.Enumerators.ControlSettings.ViewerSettings eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                iResult = GetViewer(Path.GetExtension(sFileName), Shared.Enumerators.ControlSettings.ViewMode.Single, ref eViewerSetting, ref rsErr);
                if (iResult == -1)
                {
                    throw new Exception(rsErr);
                }
                if (eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer)
                {
                    int iViewerServerID = -1;
                    System.Data.DataSet oDsFiles = new System.Data.DataSet();
                    System.Data.DataSet oDsFileStatus = new System.Data.DataSet();
                    try
                    {
                        if (oDsFiles == null || oDsFiles.Tables.Count == 0 || !oDsFiles.Tables[0].Columns.Contains("FILE_ID"))
                        {
                            oDsFiles = new System.Data.DataSet();
                            oDsFiles.Tables.Add("Table 0");
                            oDsFiles.Tables[0].Columns.Add("FILE_ID", typeof(int));
                            oDsFiles.Tables[0].Columns.Add("ORIGINAL_F_NAME", typeof(string));
                        }
                        System.Data.DataRow oDr = oDsFiles.Tables[0].NewRow();
                        oDr["FILE_ID"] = iFileID;
                        oDr["ORIGINAL_F_NAME"] = sFileName;
                        oDsFiles.Tables[0].Rows.Add(oDr);
                        oDsFiles.AcceptChanges();
                        iResult = GetFileAvilableServer(oDsFiles, ref oDsFileStatus, ref iViewerServerID, ref rsErr);
                        if (iResult < 1)
                        {
                            return iResult;
                        }
                        if (oDsFileStatus == null || oDsFileStatus.Tables.Count == 0 || oDsFileStatus.Tables[0].Rows.Count == 0)
                        {
                            iResult = -1;
                            rsErr = WMsg.MsgManager.GetMessage("M_5980");
                            return iResult;
                        }
                        AutoVue.frmJview ofrmJview = new AutoVue.frmJview("surl", ref this.oTools);
                        ofrmJview.ViewDocuments(viFileID, iViewerServerID, oDsFileStatus, ref rsErr);
                        iResult = 1;
                        return iResult;
                    }
                    catch (Exception exc)
                    {
                        rsErr = exc.Message;
                        try
                        {
                            oTools.ErrorLog(exc.ToString(), exc.Message, " ", "FileManager", " Document");
                        }
                        catch { }
                        iResult = -1;
                        return iResult;
                    }
                }
                if (eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer ||
                    eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.Native ||
                    eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.NativeViewer)
                {
                    sTempPath = Path.GetTempPath();
                    if (!sTempPath[sTempPath.Length - 1].ToString().Equals("\\"))
                    {
                        sTempPath += "\\";
                    }
                    sTempPath += Path.GetFileName(sFileName);
                    ResetWaterMark();
                    // CopyBinFile replaces Copy here; this is the only difference from View_File.
                    if (CopyBinFile(iFileID, sTempPath, ref rsErr) < 1) throw new Exception(rsErr);
                    iResult = View(sTempPath, ref rsErr);
                    if (iResult != 1) return iReturn;
                }
                else if (eViewerSetting == Shared.Enumerators.ControlSettings.ViewerSettings.PDFXchangeViewer)
                {
                    if (oTools.oIShowObj.ViewFile(iFileID, ref rsErr) != 1) throw new Exception(rsErr);
                }
            }
            catch (Exception exc)
            {
                rsErr = exc.Message;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return iReturn;
            }
            iReturn = 1;
            return iReturn;
        }
        /// <summary>
        /// Opens a local file in the viewer named by iUser_Viewer. It first loads print settings
        /// for iDocumenIdForViewing, then, unless IsviewerSet is true, works out the viewer from
        /// the file's extension and stores it in iUser_Viewer, where it stays for later calls on
        /// this instance. Native and NativeViewer start an application, AutoCADViewer opens the
        /// AutoView form, WrenchViewer opens the HTML viewer. Returns 1 or -1 with rsErr set.
        /// </summary>
        public int View(string sSourceFile, ref string rsErr)
        {
            int iResult = -1;
            int iReturn = -1;
            int iPrintSettings = -1;
            string sExtension = string.Empty;
            string sFilePath = string.Empty;
            string[] sPrintSQL = new string[3];
            System.Data.DataSet oDsPrint = null;
            WBizLogics.CWinAPI oWinAPI;
            string sApplicationName;
            try
            {
                // Three result tables in a fixed order that Setprintervalues indexes: 0 holds the
                // paper-size configuration for the document's sheet size and this extension, 1 the
                // SYS_CONFIG print options, 2 the document's sheet description and size.
                sPrintSQL[0] = "*,Select CONFIG_PRINT_PAPERSIZE.*,DOC_SIZE_MSTR.SHT_DESC,SHEETSIZE_STANDARDS.SHT_CODE from CONFIG_PRINT_PAPERSIZE inner join DOC_SIZE_MSTR on DOC_SIZE_MSTR.SHT_SIZE = CONFIG_PRINT_PAPERSIZE.SHEET_SIZE left join SHEETSIZE_STANDARDS on SHEETSIZE_STANDARDS.SHT_DESC =DOC_SIZE_MSTR.SHT_DESC  WHERE  SHEET_SIZE =(Select DOC_INFO.SHEET_SIZE From DOC_INFO WHERE IDOC_ID =" + iDocumenIdForViewing.ToString() + " AND FILE_TYPE =  N'" + oTools.CompileSQL(Path.GetExtension(sSourceFile)) + "')and CONFIG_PRINT_PAPERSIZE.FILE_TYPE= N'" + oTools.CompileSQL(Path.GetExtension(sSourceFile)) + "'";
                sPrintSQL[1] = " *,SELECT PRINTING_UNITS,PAGE_AREA,DOCUMENT_PAGES,NUMBER_COPIES, FORCE_COLOR_TOBLACK,OUTPUT_SINGLE_PAGE FROM SYS_CONFIG";
                sPrintSQL[2] = "*, Select DOC_SIZE_MSTR.SHT_DESC,DOC_SIZE_MSTR.SHT_SIZE  from DOC_SIZE_MSTR WHERE  DOC_SIZE_MSTR.SHT_SIZE =(Select DOC_INFO.SHEET_SIZE From DOC_INFO WHERE IDOC_ID =" + iDocumenIdForViewing.ToString() + ")";
                // iPrintSettings keeps GetData's result; only a value of 1 lets the AutoView
                // branches write the ini file.
                iPrintSettings = oTools.GetData(oTools.Native, sPrintSQL, ref oDsPrint, ref rsErr);
            }
            catch (Exception exc)
            {
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "View", "FileManager", "FileManage");
                }
                catch { }
                rsErr = exc.Message;
                return iReturn;
            }
            // With IsviewerSet true, iUser_Viewer is used as already set and no lookup is made.
            if (!IsviewerSet)
            {
                sExtension = Path.GetExtension(sSourceFile).ToUpper();
                sFilePath = sSourceFile;
                // While Tools.IsNumeric accepts the current extension, that many characters are
                // cut from the end and the next extension is taken, so a numeric suffix is peeled
                // off before the viewer lookup.
                while (Tools.IsNumeric(sExtension))
                {
                    sFilePath = sFilePath.Substring(0, sFilePath.Length - sExtension.Length);
                    sExtension = Path.GetExtension(sFilePath).ToUpper();
                }
                Shared.Enumerators.ControlSettings.ViewerSettings eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                iResult = GetViewer(sExtension, Shared.Enumerators.ControlSettings.ViewMode.Single, ref eViewerSetting, ref rsErr);
                if (iResult != 1) return iReturn;
                // The enum value is stored as an int in the public field; the switch below casts
                // it back.
                iUser_Viewer = (int)eViewerSetting;
            }
            oWinAPI = new WBizLogics.CWinAPI();
            sApplicationName = string.Empty;
            try
            {
                switch ((Shared.Enumerators.ControlSettings.ViewerSettings)iUser_Viewer)
                {
                    case Shared.Enumerators.ControlSettings.ViewerSettings.Native:
                        {
                            try
                            {
                                // GetApplicationName searches FILE_TYPE_MASTER for the extension
                                // and leaves sApplicationName empty when nothing matches.
                                GetApplicationName(ref sApplicationName, sSourceFile);
                                if (sApplicationName.Trim().Length > 0)
                                {
                                    // The file is made read-only before any application opens it;
                                    // every opening path in View does the same.
                                    File.SetAttributes(sSourceFile, FileAttributes.ReadOnly);
                                    ProcessStartInfo pStartInfo = new ProcessStartInfo(sApplicationName);
                                    pStartInfo.WorkingDirectory = Path.GetDirectoryName(sSourceFile);
                                    // The file name is quoted and the working directory is the
                                    // file's folder, so names with spaces reach the application as
                                    // one argument.
                                    pStartInfo.Arguments = "\"" + Path.GetFileName(sSourceFile) + "\"";
                                    Process.Start(pStartInfo);
                                }
                                else
                                {
                                    OpenWithAssociatedApplication(sSourceFile);
                                }
                            }
                            catch
                            {
                                // Reached when the named application or the association could not
                                // be started: the cached path in AppPathConfig.xml is tried first,
                                // then the registry, then the file association.
                                try
                                {
                                    bool bStarted = false;
                                    // The cache file lives next to the running executable.
                                    string sAppConfigFile = Application.StartupPath + "\\AppPathConfig.xml";
                                    DataSet oDsAppInfo = LoadApplicationPathConfig(sAppConfigFile);
                                    // The filter is built by concatenation; an apostrophe in the
                                    // name makes the expression invalid, which the outer catch
                                    // answers by opening the file with its associated application.
                                    DataRow[] oDrApp = oDsAppInfo.Tables["APPLICATION_INFO"].Select("APPLICATION_NAME = '" + sApplicationName + "'");
                                    if (oDrApp.Length != 0)
                                    {
                                        string sApplicationPath = oDrApp[0]["APPLICATION_PATH"].ToString();
                                        if (sApplicationPath.Length > 0)
                                        {
                                            try
                                            {
                                                File.SetAttributes(sSourceFile, FileAttributes.ReadOnly);
                                                ProcessStartInfo pStartInfo = new ProcessStartInfo(sApplicationPath);
                                                pStartInfo.WorkingDirectory = Path.GetDirectoryName(sSourceFile);
                                                pStartInfo.Arguments = "\"" + Path.GetFileName(sSourceFile) + "\"";
                                                Process.Start(pStartInfo);
                                                bStarted = true;
                                            }
                                            catch (Exception)
                                            {
                                                // A cached path that fails to start deletes the
                                                // whole cache file, so it is rebuilt from the
                                                // registry on a later call.
                                                File.Delete(sAppConfigFile);
                                                OpenWithAssociatedApplication(sSourceFile);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Scans installed programs under the machine's Uninstall
                                        // key for a subkey whose name contains the application
                                        // name up to its last dot, compared upper-case; e.g.
                                        // viewer.exe matches any subkey name containing VIEWER.
                                        using (RegistryKey oUninstallKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                                        {
                                            foreach (string sSubKeyName in oUninstallKey.GetSubKeyNames())
                                            {
                                                using (RegistryKey oSubKey = oUninstallKey.OpenSubKey(sSubKeyName))
                                                {
                                                    // With an empty or dot-less name LastIndexOf gives
                                                    // -1 and Substring throws; the outer catch then
                                                    // opens the file with its associated application.
                                                    if (oSubKey.Name.ToString().ToUpper().Contains(sApplicationName.Substring(0, sApplicationName.LastIndexOf('.')).ToUpper()))
                                                    {
                                                        try
                                                        {
                                                            if (oSubKey.GetValue("InstallLocation") != null)
                                                            {
                                                                // InstallLocation and the application file name are
                                                                // joined as they are, and the result is cached in
                                                                // AppPathConfig.xml before it is started.
                                                                string sInstalledApplication = oSubKey.GetValue("InstallLocation").ToString() + sApplicationName;
                                                                // Values follow the column order created by
                                                                // LoadApplicationPathConfig: name first, then path.
                                                                oDsAppInfo.Tables["APPLICATION_INFO"].Rows.Add(new object[] { sApplicationName, sInstalledApplication });
                                                                oDsAppInfo.AcceptChanges();
                                                                oDsAppInfo.WriteXml(sAppConfigFile);
                                                                sApplicationName = sInstalledApplication;
                                                                ProcessStartInfo pStartInfo = new ProcessStartInfo(sApplicationName);
                                                                pStartInfo.WorkingDirectory = Path.GetDirectoryName(sSourceFile);
                                                                pStartInfo.Arguments = "\"" + Path.GetFileName(sSourceFile) + "\"";
                                                                Process.Start(pStartInfo);
                                                                bStarted = true;
                                                                // Stops at the first subkey whose program starts.
                                                                break;
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            // A start failure on a matching subkey opens the
                                                            // associated application but the scan continues; if
                                                            // no later subkey starts, the call after the loop
                                                            // opens it again.
                                                            OpenWithAssociatedApplication(sSourceFile);
                                                        }
                                                    }
                                                }
                                            }
                                            if (!bStarted)
                                            {
                                                OpenWithAssociatedApplication(sSourceFile);
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    OpenWithAssociatedApplication(sSourceFile);
                                }
                            }
                        }
                        break;
                    case Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer:
                        {
                            // The ini file is written only when the print query succeeded.
                            if (iPrintSettings == 1)
                            {
                                Setprintervalues(ref oDsPrint);
                            }
                            string sAutoViewErr = string.Empty;
                            // ShowFileInAutoView reports failure through sAutoViewErr instead of
                            // throwing, so a non-empty string is rethrown here.
                            ShowFileInAutoView(sSourceFile, ref sAutoViewErr);
                            if (sAutoViewErr != "")
                            {
                                throw new Exception(sAutoViewErr);
                            }
                        }
                        break;
                    // NativeViewer tries the FILE_TYPE_MASTER application first, with the cache
                    // and registry as fallbacks when it fails to start. Without a named
                    // application it opens the file with its association when CWinAPI reports one,
                    // else with AutoView when AutoCAD is installed, else fails with M_7454. The
                    // catch below repeats those three checks for any error in this branch.
                    case Shared.Enumerators.ControlSettings.ViewerSettings.NativeViewer:
                        {
                            try
                            {
                                GetApplicationName(ref sApplicationName, sSourceFile);
                                if (sApplicationName.Trim().Length > 0)
                                {
                                    try
                                    {
                                        File.SetAttributes(sSourceFile, FileAttributes.ReadOnly);
                                        ProcessStartInfo pStartInfo = new ProcessStartInfo(sApplicationName);
                                        pStartInfo.WorkingDirectory = Path.GetDirectoryName(sSourceFile);
                                        pStartInfo.Arguments = "\"" + Path.GetFileName(sSourceFile) + "\"";
                                        Process.Start(pStartInfo);
                                    }
                                    catch
                                    {
                                        bool bStarted = false;
                                        string sAppConfigFile = Application.StartupPath + "\\AppPathConfig.xml";
                                        DataSet oDsAppInfo = LoadApplicationPathConfig(sAppConfigFile);
                                        DataRow[] oDrApp = oDsAppInfo.Tables["APPLICATION_INFO"].Select("APPLICATION_NAME = '" + sApplicationName + "'");
                                        if (oDrApp.Length != 0)
                                        {
                                            string sApplicationPath = oDrApp[0]["APPLICATION_PATH"].ToString();
                                            if (sApplicationPath.Length > 0)
                                            {
                                                File.SetAttributes(sSourceFile, FileAttributes.ReadOnly);
                                                ProcessStartInfo pStartInfo = new ProcessStartInfo(sApplicationPath);
                                                pStartInfo.WorkingDirectory = Path.GetDirectoryName(sSourceFile);
                                                pStartInfo.Arguments = "\"" + Path.GetFileName(sSourceFile) + "\"";
                                                Process.Start(pStartInfo);
                                                bStarted = true;
                                            }
                                        }
                                        else
                                        {
                                            using (RegistryKey oUninstallKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                                            {
                                                foreach (string sSubKeyName in oUninstallKey.GetSubKeyNames())
                                                {
                                                    using (RegistryKey oSubKey = oUninstallKey.OpenSubKey(sSubKeyName))
                                                    {
                                                        // Unlike the Native branch, this comparison is
                                                        // case-sensitive.
                                                        if (oSubKey.Name.ToString().Contains(sApplicationName.Substring(0, sApplicationName.LastIndexOf('.'))))
                                                        {
                                                            try
                                                            {
                                                                if (oSubKey.GetValue("InstallLocation") != null)
                                                                {
                                                                    string sInstalledApplication = oSubKey.GetValue("InstallLocation").ToString() + sApplicationName;
                                                                    oDsAppInfo.Tables["APPLICATION_INFO"].Rows.Add(new object[] { sApplicationName, sInstalledApplication });
                                                                    oDsAppInfo.AcceptChanges();
                                                                    oDsAppInfo.WriteXml(sAppConfigFile);
                                                                    sApplicationName = sInstalledApplication;
                                                                    ProcessStartInfo pStartInfo = new ProcessStartInfo(sApplicationName);
                                                                    pStartInfo.WorkingDirectory = Path.GetDirectoryName(sSourceFile);
                                                                    pStartInfo.Arguments = "\"" + Path.GetFileName(sSourceFile) + "\"";
                                                                    Process.Start(pStartInfo);
                                                                    bStarted = true;
                                                                    break;
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                                OpenWithAssociatedApplication(sSourceFile);
                                                            }
                                                        }
                                                    }
                                                }
                                                if (!bStarted)
                                                {
                                                    OpenWithAssociatedApplication(sSourceFile);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (oWinAPI.NativeApplication_Exists(sSourceFile, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                {
                                    // Reached only when no application name was found and CWinAPI
                                    // reports an application for the file.
                                    OpenWithAssociatedApplication(sSourceFile);
                                }
                                else if (oTools.Is_ApplicationExists(Tools.ExternalApplication.AutoCAD))
                                {
                                    if (iPrintSettings == 1) Setprintervalues(ref oDsPrint);
                                    string sAutoViewErr = string.Empty;
                                    ShowFileInAutoView(sSourceFile, ref sAutoViewErr);
                                    if (sAutoViewErr != "")
                                    {
                                        throw new Exception(sAutoViewErr);
                                    }
                                }
                                else
                                {
                                    rsErr = WMsg.MsgManager.GetMessage("M_7454");
                                    throw new Exception(rsErr);
                                }
                            }
                            catch
                            {
                                // Errors from the branch above, including the M_7454 exception
                                // thrown there, come back through the same three checks, so that
                                // case throws M_7454 again to the outer handler.
                                if (oWinAPI.NativeApplication_Exists(sSourceFile, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                {
                                    OpenWithAssociatedApplication(sSourceFile);
                                }
                                else if (oTools.Is_ApplicationExists(Tools.ExternalApplication.AutoCAD))
                                {
                                    if (iPrintSettings == 1) Setprintervalues(ref oDsPrint);
                                    string sAutoViewErr = string.Empty;
                                    ShowFileInAutoView(sSourceFile, ref sAutoViewErr);
                                    if (sAutoViewErr != "")
                                    {
                                        throw new Exception(sAutoViewErr);
                                    }
                                }
                                else
                                {
                                    rsErr = WMsg.MsgManager.GetMessage("M_7454");
                                    throw new Exception(rsErr);
                                }
                            }
                        }
                        break;
                    // Reads the servlet and codebase settings for oTools.ServerID from
                    // CONFIG_JVUE; a missing row or a null VUESERVLET_DLL fails, and the outcome
                    // of ViewHtml is not checked.
                    case Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer:
                        {
                            string sCodeBase = string.Empty;
                            string sServletDll = string.Empty;
                            string[] sSQL = new string[1];
                            System.Data.DataSet oDsViewer = new System.Data.DataSet();
                            AutoVue.frmJview ofrmJview = new AutoVue.frmJview(ref this.oTools);
                            sSQL[0] = "*, SELECT  VUESERVLET_DLL,JVUE_CODEBASE  FROM CONFIG_JVUE WHERE SERVER_ID =  " + oTools.ServerID.ToString();
                            iResult = oTools.GetData(oTools.Native, sSQL, ref oDsViewer, ref rsErr);
                            if (iResult != 1)
                            {
                                throw new Exception(rsErr);
                            }
                            if (oDsViewer != null && oDsViewer.Tables.Count > 0 && oDsViewer.Tables[0].Rows.Count > 0 && oDsViewer.Tables[0].Rows[0]["VUESERVLET_DLL"] != DBNull.Value)
                            {
                                sServletDll = oDsViewer.Tables[0].Rows[0]["VUESERVLET_DLL"].ToString();
                                sCodeBase = oDsViewer.Tables[0].Rows[0]["JVUE_CODEBASE"].ToString();
                                ofrmJview.ViewHtml(sCodeBase, sServletDll, sSourceFile, ref rsErr);
                            }
                            else
                            {
                                throw new Exception("Failed to get viewer details.");
                            }
                        }
                        break;
                    // Viewer values not handled above, including Default, fail with M_7454.
                    default:
                        rsErr = WMsg.MsgManager.GetMessage("M_7454");
                        throw new Exception(rsErr);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Access errors, such as File.SetAttributes on a protected file, return -1 with
                // M_4707 and are not logged.
                rsErr = WMsg.MsgManager.GetMessage("M_4707");
                return iReturn;
            }
            catch (Exception exc)
            {
                // The class-not-registered text is only recognised when it does not start the
                // message, since IndexOf must be above 0; when found it is replaced by M_7454.
                if (exc.Message.IndexOf("REGDB_E_CLASSNOTREG") > 0) rsErr = WMsg.MsgManager.GetMessage("M_7454"); else rsErr = exc.Message;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "DocumentTools", "Utilities");
                }
                catch { }
                return iReturn;
            }
            iReturn = 1;
            return iReturn;
        }
        /// <summary>
        /// Marks the file read-only and starts it by bare file name with the file's folder as
        /// working directory, relying on shell execution to open it with the program associated
        /// with its extension. Exceptions are not caught here and reach the caller's handler.
        /// </summary>
        private void OpenWithAssociatedApplication(string sSourceFile)
        {
            File.SetAttributes(sSourceFile, FileAttributes.ReadOnly);
            ProcessStartInfo pStartInfo = new ProcessStartInfo();
            pStartInfo.WorkingDirectory = Path.GetDirectoryName(sSourceFile);
            pStartInfo.FileName = Path.GetFileName(sSourceFile);
            Process.Start(pStartInfo);
        }
        /// <summary>
        /// Returns a DataSet with one APPLICATION_INFO table of two string columns, loaded from the
        /// XML cache when it exists. When it does not, the empty table is written out first so
        /// later calls find a file; a read or write error propagates to the caller.
        /// </summary>
        private DataSet LoadApplicationPathConfig(string sAppConfigFile)
        {
            DataSet oDsAppInfo = new DataSet();
            oDsAppInfo.Tables.Add("APPLICATION_INFO");
            if (!oDsAppInfo.Tables["APPLICATION_INFO"].Columns.Contains("APPLICATION_NAME")) oDsAppInfo.Tables["APPLICATION_INFO"].Columns.Add("APPLICATION_NAME", typeof(string));
            if (!oDsAppInfo.Tables["APPLICATION_INFO"].Columns.Contains("APPLICATION_PATH")) oDsAppInfo.Tables["APPLICATION_INFO"].Columns.Add("APPLICATION_PATH", typeof(string));
            // ReadXml loads rows into the existing two-column table.
            if (File.Exists(sAppConfigFile))
            {
                oDsAppInfo.ReadXml(sAppConfigFile);
            }
            else
            {
                oDsAppInfo.WriteXml(sAppConfigFile);
            }
            return oDsAppInfo;
        }
        /// <summary>
        /// Chooses the application name for a file from FILE_TYPE_MASTER rows of its upper-cased
        /// extension. One row gives its name. With several rows, the file's byte signature from
        /// GetSignature selects the row with that SIGNATURE when no row has an empty SIGNATURE (no
        /// match gives an empty name); when some row has an empty SIGNATURE, or no signature could
        /// be read, the first row wins. No rows, a failed query or an exception leave
        /// sApplicationName as passed in.
        /// </summary>
        private void GetApplicationName(ref string sApplicationName, string sFileLocation)
        {
            string[] sSQL = new string[1];
            string sErr = string.Empty;
            System.Data.DataSet oDs = new System.Data.DataSet();
            int iResult = -1;
            try
            {
                sSQL[0] = "*,SELECT FTM.APPLICATION_NAME, FS.SIGNATURE FROM FILE_TYPE_MASTER AS FTM LEFT OUTER JOIN FILE_SIGNATURES AS FS ON FTM.SIGNATURE_ID = FS.SIGNATURE_ID WHERE FTM.FILE_TYPE =  N'" + oTools.CompileSQL(Path.GetExtension(sFileLocation).ToUpper()) + "'";
                iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref sErr);
                // The signature logic needs a result other than -1 and more than one row in the
                // first table.
                if (iResult != -1 && oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 1)
                {
                    // Rows whose SIGNATURE is NULL from the outer join do not match = '' in a
                    // DataTable filter; only stored empty strings count.
                    DataRow[] oDrNoSignature = oDs.Tables[0].Select("SIGNATURE = ''");
                    string sSignatureErr = string.Empty;
                    string sSignature = GetSignature(sFileLocation, ref sSignatureErr);
                    if (sSignature != "" && sSignature != null)
                    {
                        if (oDrNoSignature.Length == 0)
                        {
                            // The signature is a digit string from GetSignature, quoted straight
                            // into the filter.
                            DataRow[] oDrSignature = oDs.Tables[0].Select("SIGNATURE = '" + sSignature + "'");
                            if (oDrSignature.Length != 0) sApplicationName = oDrSignature[0]["APPLICATION_NAME"].ToString(); else sApplicationName = "";
                        }
                        else
                        {
                            sApplicationName = oDs.Tables[0].Rows[0]["APPLICATION_NAME"].ToString();
                        }
                    }
                    else sApplicationName = oDs.Tables[0].Rows[0]["APPLICATION_NAME"].ToString();
                }
                else if (iResult != -1 && oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count == 1)
                {
                    sApplicationName = oDs.Tables[0].Rows[0]["APPLICATION_NAME"].ToString();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes the AutoView print options into the AvPrintOptions section of avx.ini in the
        /// Windows folder, using the three tables loaded by View. Table 0 supplies the paper form,
        /// size code and scaling factors, table 1 the SYS_CONFIG units, area, pages and colour
        /// options, and table 2 the sheet size used to look up a printer name in WrenchConfig.xml.
        /// Each table is only used when it has rows; the printer lookup swallows its errors.
        /// </summary>
        private void Setprintervalues(ref System.Data.DataSet oDssheet)
        {
            string sSystemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // E.g. a system folder of C:\Windows\system32 minus 9 characters gives C:\Windows, so
            // the ini file is C:\Windows\avx.ini.
            string sWindowsFolder = sSystemFolder.Substring(0, sSystemFolder.Length - iSysFolderLength);
            string sIniFile = sWindowsFolder + "\\avx.ini";
            // Attributes are reset to Normal so a read-only ini file can be written.
            if (File.Exists(sIniFile)) File.SetAttributes(sIniFile, FileAttributes.Normal);
            if (oDssheet != null && oDssheet.Tables != null && oDssheet.Tables[0].Rows.Count > 0)
            {
                WritePrivateProfileString("AvPrintOptions", "PaperFormName", oDssheet.Tables[0].Rows[0]["SHT_DESC"].ToString(), sIniFile);
                // The size code is written only when SHT_CODE is not null, which the left join
                // allows; otherwise the PaperSize value already in the file stays.
                if (oDssheet.Tables[0].Rows[0]["SHT_CODE"] != DBNull.Value) WritePrivateProfileString("AvPrintOptions", "PaperSize", oDssheet.Tables[0].Rows[0]["SHT_CODE"].ToString(), sIniFile);
                // Scaling is always written as 1; Factor1 and Factor2 come from the paper-size
                // configuration's UNITS and PER_MILLIMETER.
                WritePrivateProfileString("AvPrintOptions", "Scaling", "1", sIniFile);
                WritePrivateProfileString("AvPrintOptions", "Factor1", oDssheet.Tables[0].Rows[0]["UNITS"].ToString(), sIniFile);
                WritePrivateProfileString("AvPrintOptions", "Factor2", oDssheet.Tables[0].Rows[0]["PER_MILLIMETER"].ToString(), sIniFile);
            }
            if (oDssheet != null && oDssheet.Tables != null && oDssheet.Tables[1].Rows.Count > 0)
            {
                WritePrivateProfileString("AvPrintOptions", "Units", oDssheet.Tables[1].Rows[0]["PRINTING_UNITS"].ToString(), sIniFile);
                WritePrivateProfileString("AvPrintOptions", "Area", oDssheet.Tables[1].Rows[0]["PAGE_AREA"].ToString(), sIniFile);
                WritePrivateProfileString("AvPrintOptions", "Pages", oDssheet.Tables[1].Rows[0]["DOCUMENT_PAGES"].ToString(), sIniFile);
                WritePrivateProfileString("AvPrintOptions", "ForceToBlack", oDssheet.Tables[1].Rows[0]["FORCE_COLOR_TOBLACK"].ToString(), sIniFile);
                WritePrivateProfileString("AvPrintOptions", "PrintOnly1stPrPg", oDssheet.Tables[1].Rows[0]["OUTPUT_SINGLE_PAGE"].ToString(), sIniFile);
            }
            if (oDssheet != null && oDssheet.Tables != null && oDssheet.Tables[2].Rows.Count > 0)
            {
                try
                {
                    string sPrinterName = string.Empty;
                    string sSheetSize = oDssheet.Tables[2].Rows[0]["SHT_SIZE"].ToString();
                    int iRead = -1;
                    string sErr = "";
                    string sConfigFile = Application.StartupPath;
                    if (!sConfigFile[sConfigFile.Length - 1].ToString().Equals("\\"))
                    {
                        sConfigFile += "\\";
                    }
                    sConfigFile += "WrenchConfig.xml";
                    // The printer name is looked up under SEETPRINTERSETTINGS with the sheet size
                    // as key and written only when ReadData returns 1.
                    iRead = Shared.Manager.ReadData("SEETPRINTERSETTINGS", sSheetSize, ref sPrinterName, sConfigFile, ref sErr);
                    if (iRead == 1) WritePrivateProfileString("AvPrintOptions", "PrinterName", sPrinterName, sIniFile);
                }
                catch { }
            }
        }
        #endregion

        #region Replication Functions
        /// <summary>
        /// Performs replication of file to target server
        /// </summary>
        /// <param name="FileID">Specify file id which needs to be replicated</param>
        /// <param name="TargetServerID">Specify target server id, on which the file needs to be rpelicated</param>
        /// <param name="bNeedLiveReplication">Pass False,if you do not want replication to occur at once rather than to happen on schedule</param>
        /// <param name="ErrorOnFailure">Pass empty string parameter. On exception this argument returns exception message</param>
        /// <returns> 0 - If file already available on target file server OR If the selected server is containing the file , 1 - if replication successful, -1 - Replication not successful (check argument ErrorOnFailure for details)</returns>
        public int RaiseReplicationRequest(int FileID, int TargetServerID, bool bNeedLiveReplication,bool bisForceReplicate, string sDestinationFileName,int iFileEncrypted, ref string ErrorOnFailure)
        {
            try
            {
                int isValid = -1;
                string[] SQL = new string[4];
                System.Data.DataSet DS = new DataSet();
                // A copy-rights refusal returns 4 with the message set by
                // CanCopyFileToLocalServer, before any replication table is read.
                isValid = oTools.CanCopyFileToLocalServer(FileID, ref ErrorOnFailure);
                if (isValid != 1)
                {
                    return 4;
                }
                // Three checks in one call: whether the target already holds the master file,
                // whether it already has a replica row, and the target's DISABLED and
                // ALLOW_REPLICATION flags.
                SQL[0] = "*, SELECT COUNT(*) AS ICOUNT FROM FILE_INDEX WHERE FILE_ID = " + FileID.ToString() + " AND SERVER_ID = " + TargetServerID.ToString();
                SQL[1] = "*, SELECT COUNT(*) AS ICOUNT FROM FILE_REPLICA WHERE FILE_ID = " + FileID.ToString() + " AND SERVER_ID = " + TargetServerID.ToString();
                SQL[2] = "*, SELECT DISABLED, ALLOW_REPLICATION FROM SERVER_MST WHERE SERVER_ID = " + TargetServerID.ToString();
                if (oTools.GetData(oTools.Native, SQL, ref DS, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                // Any missing table or row, or an empty count or flag, is treated as a failure.
                if (DS == null || DS.Tables.Count == 0 || DS.Tables[0].Rows.Count == 0 || DS.Tables[1].Rows.Count == 0 || DS.Tables[2].Rows.Count == 0 || DS.Tables[0].Rows[0]["ICOUNT"].ToString().Equals(string.Empty) || DS.Tables[1].Rows[0]["ICOUNT"].ToString().Equals(string.Empty) || DS.Tables[2].Rows[0]["DISABLED"].ToString().Equals(string.Empty) || DS.Tables[2].Rows[0]["ALLOW_REPLICATION"].ToString().Equals(string.Empty)) throw new Exception("Failed to get file details");
                // A master copy already on the target returns 0; a count other than exactly 1
                // carries on.
                if (Convert.ToInt32(DS.Tables[0].Rows[0]["ICOUNT"].ToString()) == 1)
                { return 0; }
                // bDisabled is true when DISABLED is 0, so bDisabled == false below means the
                // target is disabled; bAllowRep is true only for ALLOW_REPLICATION 1.
                bool bDisabled = (Convert.ToInt32(DS.Tables[2].Rows[0]["DISABLED"].ToString()) == 0);
                bool bAllowRep = (Convert.ToInt32(DS.Tables[2].Rows[0]["ALLOW_REPLICATION"].ToString()) == 1);
                if (!bisForceReplicate)
                {

                    // Without forcing, a disabled target or one not open to replication returns 0
                    // with no message, and so does a deny rule below.
                    if (bDisabled == false || bAllowRep == false) return 0;

                    SQL = null;
                    SQL = new string[1];
                    // Joins the deny list to the file's FILE_INDEX row, so only a rule whose
                    // source is the server holding the file counts.
                    SQL[0] = @"*,SELECT DRS.SOURCE_SERVER_ID  FROM DENY_REPLICATION_SERVER DRS INNER JOIN 
                                FILE_INDEX FI ON FI.SERVER_ID =DRS.SOURCE_SERVER_ID WHERE DRS.DEST_SERVER_ID =" +
                                TargetServerID.ToString() +" and FILE_ID =" +FileID.ToString();
                    DataSet oDsdata = new DataSet();
                    if (oTools.GetData(oTools.Native, SQL, ref oDsdata, ref ErrorOnFailure) != 1) throw new Exception(ErrorOnFailure);
                    if (oDsdata != null && oDsdata.Tables.Count > 0 && oDsdata.Tables[0].Rows.Count > 0)
                    {
                        return 0;
                    }
                }
                else
                {
                     // Forcing skips ALLOW_REPLICATION and deny rules; only a disabled target
                     // stops it, returning 0 with a message.
                     if (bDisabled == false)
                     {
                         //In forceReplicate rows are not updated or bloked when server is in disabled state 
                         ErrorOnFailure = "The server you are trying to connect is disabled.";
                         return 0;
                     }
                }
                
                SQL = null;
                SQL = new string[1];
                string[] SQLResult = new string[1];
                // Timestamp from the database server, falling back to the local clock, in the
                // fixed format written to LAST_ACCESSED.
                string sCurrentServerDateTime = GetServerDateTime();              
                // An existing replica row only gets its hit count raised and LAST_ACCESSED
                // refreshed; otherwise a new row is inserted with a NULL vault path, hit count 1,
                // STATUS 1 and the remark 'Replication Raised'.
                if (Convert.ToInt32(DS.Tables[1].Rows[0]["ICOUNT"].ToString()) == 1)
                {
                    SQL[0] = "UPDATE FILE_REPLICA SET HIT_COUNT = HIT_COUNT + 1, LAST_ACCESSED =  N'" + sCurrentServerDateTime + "' WHERE FILE_ID = " + FileID.ToString() + " AND SERVER_ID = " + TargetServerID.ToString();
                }
                else
                {
                    SQL[0] = "INSERT INTO FILE_REPLICA (FILE_ID, SERVER_ID, VAULT_PATH, HIT_COUNT, LAST_ACCESSED,PROCESSED_ON,STATUS,REMARKS) VALUES(" + FileID.ToString() + ", " + TargetServerID.ToString() + ", NULL, 1,  N'" + sCurrentServerDateTime + "',NULL,1,'Replication Raised')";
                }
                if (oTools.ExecuteSQL(oTools.Native, SQL, ref SQLResult, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                // Live replication returns CopyBetweenServers' result directly; otherwise the
                // recorded row stays as the pending request and 1 is returned.
                if (bNeedLiveReplication)
                {
                    return oTools.CopyBetweenServers(FileID, TargetServerID, sDestinationFileName,iFileEncrypted, ref ErrorOnFailure);
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Batch form that lets the user pick target servers for the files in oDtFileID. Enabled
        /// replication servers are loaded, marked with REPLICATE = 1, the log-on server is filtered
        /// out, and frmPostReplicationRequest is shown modally with the files and servers. Returns
        /// 1 once the dialog closes, whatever the user chose, or -1 when the input or server list
        /// is unusable.
        /// </summary>
        public int RaiseReplicationRequest(System.Data.DataTable oDtFileID, ref string ErrorOnFailure)
        {
            try
            {
                // The table must have rows and a FILE_ID column.
                if (oDtFileID == null || oDtFileID.Rows.Count == 0 || !oDtFileID.Columns.Contains("FILE_ID")) throw new Exception("The data supplied for repliation request is not valid");
                string[] SQL = new string[1];
                System.Data.DataSet ds = new DataSet();
                SQL[0] = "*, SELECT SERVER_ID, SERVER_DESC, REMARKS FROM SERVER_MST WHERE DISABLED = 0 AND ALLOW_REPLICATION = 1 ORDER BY SERVER_DESC";
                if (oTools.GetData(oTools.Native, SQL, ref ds, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                if (ds == null || ds.Tables.Count == 0) throw new Exception("Failed to get server details");
                if (ds.Tables[0].Rows.Count == 0) throw new Exception("There are no servers are ready for replication at this moment, request cancelled");
                // REPLICATE is added and set to 1 on every row before the table reaches the
                // dialog.
                ds.Tables[0].Columns.Add("REPLICATE", Type.GetType("System.Int32"));
                foreach (DataRow dr in ds.Tables[0].Rows) dr["REPLICATE"] = 1;
                ds.AcceptChanges();
                System.Data.DataTable dtRep = new DataTable();
                // DefaultView.RowFilter with ToTable gives dtRep a filtered copy; ds.Tables[0]
                // still holds every server.
                ds.Tables[0].DefaultView.RowFilter = "SERVER_ID <> " + this.oTools.LogOnServerID;
                dtRep = ds.Tables[0].DefaultView.ToTable();
                frmPostReplicationRequest oSendReplicationReq = new frmPostReplicationRequest(ref this.oTools, oDtFileID, dtRep);
                oSendReplicationReq.ShowDialog();
                return 1;

            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        public int MakeReplicationObsolete(int FileID, ref string ErrorOnFailure)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Turns all replicas of a file into deletion requests in one batch: the first statement
        /// deletes every FILE_REPLICA row of the file, including rows without a vault path, and one
        /// INSERT per replica that has a vault path queues its server and path in
        /// FILE_REPLICA_DEL_REQUEST. With no such replicas the batch is the DELETE alone. Returns 1
        /// or -1.
        /// </summary>
        public int RemoveAndPostReplicationFileDeleteRequest(int FileID, ref string ErrorOnFailure)
        {
            try
            {
                string[] SQL = new string[1];
                System.Data.DataSet ds = new DataSet();
                SQL[0] = "*, SELECT SERVER_ID, VAULT_PATH FROM FILE_REPLICA WHERE FILE_ID = " + FileID.ToString() + " AND VAULT_PATH IS NOT NULL";
                if (oTools.GetData(oTools.Native, SQL, ref ds, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                if (ds == null || ds.Tables.Count == 0) throw new Exception("Failed to retrive file replication details");
                int iCounter = 0;
                SQL = null;
                // Array size is the replica count plus one for the DELETE; e.g. two replicas give
                // three statements, with the DELETE at index 0.
                SQL = new string[ds.Tables[0].Rows.Count + 1];
                string[] SQLResult = new string[ds.Tables[0].Rows.Count + 1];
                SQL[0] = "DELETE FROM FILE_REPLICA WHERE FILE_ID = " + FileID.ToString();
                iCounter++;
                string strInsert = "INSERT INTO FILE_REPLICA_DEL_REQUEST (FILE_ID, SERVER_ID, VAULT_PATH) VALUES(";
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Each replica's vault path goes through CompileSQL before being quoted.
                    SQL[iCounter] = strInsert + FileID.ToString() + ", " + dr["SERVER_ID"].ToString() + ",  N'" + oTools.CompileSQL(dr["VAULT_PATH"].ToString()) + "')";
                    iCounter++;

                }
                if (oTools.ExecuteSQL(oTools.Native, SQL, ref SQLResult, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                return 1;
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Shows frmAssignServersForProject for one order, listing enabled replication servers with
        /// an ENABLED column that is 1 when ORDER_REPLICA_SERVER_CONFIG already links the server to
        /// the order. ErrorOnFailure is passed by value, so the caller sees only the return value:
        /// 1 after the dialog closes, -1 on failure.
        /// </summary>
        public int AssignServersForOrder(int OrderID, string ErrorOnFailure)
        {
            try
            {
                string[] SQL = new string[3];
                System.Data.DataSet ds = new DataSet();
                SQL[0] = "*, SELECT ORDER_NO FROM ORDER_MASTER WHERE ORDER_ID = " + OrderID.ToString();
                SQL[1] = "*, SELECT * FROM SERVER_MST WHERE DISABLED = 0 AND ALLOW_REPLICATION = 1 ORDER BY SERVER_DESC ";
                SQL[2] = "*, SELECT SERVER_ID, ORDER_ID FROM ORDER_REPLICA_SERVER_CONFIG WHERE ORDER_ID = " + OrderID.ToString();
                if (oTools.GetData(oTools.Native, SQL, ref ds, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows.Count == 0) throw new Exception("Failed to get project/server details");
                string sOrderNo = ds.Tables[0].Rows[0]["ORDER_NO"].ToString();
                DataTable oDtServers = ds.Tables[1].Copy();
                oDtServers.Columns.Add("ENABLED", Type.GetType("System.Int32"));
                DataTable oDtEnabledServers = ds.Tables[2].Copy();
                // Each server's flag comes from a Select over the order's configuration rows; e.g.
                // server 5 with a row (5, OrderID) gets 1, servers without a row get 0.
                foreach (DataRow dr in oDtServers.Rows) dr["ENABLED"] = ds.Tables[2].Select("SERVER_ID = " + dr["SERVER_ID"].ToString() + " AND ORDER_ID = " + OrderID.ToString()).Length == 0 ? 0 : 1;
                oDtServers.AcceptChanges();
                frmAssignServersForProject ofrmAssignServersForProject = new frmAssignServersForProject(OrderID, sOrderNo, oDtServers, oDtEnabledServers, ref this.oTools);
                ofrmAssignServersForProject.ShowDialog();
                return 1;
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }

        /// <summary>
        /// Picks a publishing server for a set of files and returns every known location of them.
        /// The query yields table 0, each file's master location with STATUS 2 plus replicas that
        /// have a vault path; table 1, per enabled server with a live PUBLISH_MST entry, how many
        /// of those locations it holds; table 2, all such publish servers. The choice is the log-on
        /// server if it publishes, else the table 1 server with the highest count, else the first
        /// publish server by id. Returns 1 with iViewerServerID set, or -1 with M_7085 or M_6822.
        /// </summary>
        public int GetFileAvilablePDFServers(DataSet roDsDocDetails, ref DataSet roDsDocStatusDetails, ref int iViewerServerID, ref string rsErr)
        {
            int iRetval = -1;
            string sFileIDs = string.Empty;
            DataSet oDs = new DataSet();
            string[] arResult = new string[1];
            try
            {
                if (roDsDocDetails != null && roDsDocDetails.Tables.Count > 0 && roDsDocDetails.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow roDr in roDsDocDetails.Tables[0].Rows)
                    {
                        // Builds a comma list of ids, e.g. rows 10 and 11 give "10,11".
                        if (sFileIDs == string.Empty) sFileIDs = roDr["FILE_ID"].ToString();
                        else sFileIDs = sFileIDs + "," + roDr["FILE_ID"].ToString();
                    }
                    arResult[0] = "*, SELECT FILE_ID,VAULT_PATH,SERVER_ID ,IS_ENCRYPTED ,2AS STATUS  FROM FILE_INDEX  WHERE FILE_ID in( " + sFileIDs + ")  UNION  SELECT FILE_REPLICA.FILE_ID,FILE_REPLICA.VAULT_PATH,FILE_REPLICA.SERVER_ID , FILE_INDEX.IS_ENCRYPTED,FILE_REPLICA.STATUS from FILE_REPLICA  INNER JOIN FILE_INDEX ON FILE_REPLICA.FILE_ID=FILE_INDEX.FILE_ID  WHERE FILE_REPLICA.VAULT_PATH IS NOT NULL  AND FILE_REPLICA. FILE_ID in ( " + sFileIDs + ") ; SELECT COUNT (FILE_ID) COUNT  ,TableView.SERVER_ID  from (  SELECT FILE_ID,VAULT_PATH,SERVER_ID ,IS_ENCRYPTED  FROM FILE_INDEX  WHERE FILE_ID in( " + sFileIDs + ")  UNION  SELECT FILE_REPLICA.FILE_ID,FILE_REPLICA.VAULT_PATH,FILE_REPLICA.SERVER_ID , FILE_INDEX.IS_ENCRYPTED from FILE_REPLICA  INNER JOIN FILE_INDEX ON FILE_REPLICA.FILE_ID=FILE_INDEX.FILE_ID  WHERE FILE_REPLICA.VAULT_PATH IS NOT NULL  AND FILE_REPLICA. FILE_ID in ( " + sFileIDs + ") ) AS  TableView inner join PUBLISH_MST on PUBLISH_MST.SERVER_ID = TableView.SERVER_ID AND PUBLISH_MST.IS_DELETED=0  inner join SERVER_MST on SERVER_MST.SERVER_ID = TableView.SERVER_ID   AND   DISABLED = 0  group by TableView.SERVER_ID ; SELECT PUBLISH_MST.SERVER_ID,DOC_PUBLISH_FOLDER,PDF_PUBLISH_FOLDER FROM PUBLISH_MST INNER JOIN SERVER_MST ON SERVER_MST.SERVER_ID = PUBLISH_MST.SERVER_ID AND DISABLED = 0  WHERE PUBLISH_MST.IS_DELETED=0 ORDER BY SERVER_ID ";
                    if (oTools.GetData(oTools.Native, arResult, ref oDs, ref rsErr) < 1) throw new Exception(rsErr);
                    if (oDs == null || oDs.Tables.Count < 3) throw new Exception("Failed to get server details");
                    roDsDocStatusDetails = new System.Data.DataSet();
                    // A copy of table 0 is returned as the status details before the server
                    // checks, so callers get locations even when -1 follows.
                    roDsDocStatusDetails.Tables.Add(oDs.Tables[0].Copy());
                    if (oDs == null || oDs.Tables.Count < 3 || oDs.Tables[2].Rows.Count == 0)
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_7085");
                        iRetval = -1;
                        return iRetval;
                    }

                    // The log-on server wins whenever it is among the publish servers.
                    System.Data.DataRow[] dr = oDs.Tables[2].Select("SERVER_ID = " + oTools.LogOnServerID + "");
                    if (dr != null && dr.Length > 0 && dr[0]["SERVER_ID"].ToString() != string.Empty)
                    {
                        Int32.TryParse(dr[0]["SERVER_ID"].ToString(), out iViewerServerID);
                         iRetval = 1;
                        return iRetval;
                    }

                    if (oDs.Tables[1].Rows.Count > 0)
                    {
                        // MAX(COUNT) is evaluated over the whole table, so this selects the
                        // servers holding the most locations; with ties, the first row Select
                        // returns is used.
                        System.Data.DataRow[] oDrs = oDs.Tables[1].Select(" COUNT = MAX(COUNT)");
                        if (oDrs != null && oDrs.Length > 0 && oDrs[0]["SERVER_ID"].ToString() != string.Empty)
                        {
                            Int32.TryParse(oDrs[0]["SERVER_ID"].ToString(), out iViewerServerID);
                            iRetval = 1;
                            return iRetval;
                        }
                    }
                    else
                    {
                        // Table 1 is empty when no publish server holds any location, and the
                        // first publish server is used. If table 1 has rows but none yields an id,
                        // the method falls through to 1 without setting iViewerServerID.
                        if (oDs.Tables[2].Rows.Count > 0)
                        {
                            Int32.TryParse(oDs.Tables[2].Rows[0]["SERVER_ID"].ToString(), out iViewerServerID);
                            iRetval = 1;
                            return iRetval;
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_7085");
                            iRetval = -1;
                            return iRetval;
                        }
                    }

                    iRetval = 1;
                }
                else
                {
                    iRetval = -1;
                    rsErr = WMsg.MsgManager.GetMessage("M_6822");
                    return iRetval;
                }
            }
            catch (Exception ex)
            {
                iRetval = -1;
                rsErr = ex.Message;
                return iRetval;
            }
            return iRetval;
        }


        /// <summary>
        /// Same selection as GetFileAvilablePDFServers, but over enabled servers with a CONFIG_JVUE
        /// entry: the log-on server if configured, else the one holding the most file locations,
        /// else the first configured server, failing with M_7398 or M_6822. View_File and
        /// View_RecycleBinFile use it for WrenchViewer.
        /// </summary>
        public int GetFileAvilableServer(DataSet roDsDocDetails, ref DataSet roDsDocStatusDetails, ref int iViewerServerID, ref string rsErr)
        {
            int iRetval = -1;
            string sFileIDs = string.Empty;
            DataSet oDs = new DataSet();
            string[] arResult = new string[1];
            try
            {
                if (roDsDocDetails != null && roDsDocDetails.Tables.Count > 0 && roDsDocDetails.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow roDr in roDsDocDetails.Tables[0].Rows)
                        sFileIDs = sFileIDs + roDr["FILE_ID"].ToString() + ",";

                    // The trailing comma is cut, e.g. "10,11," becomes "10,11".
                    if (sFileIDs != string.Empty) sFileIDs = sFileIDs.Substring(0, sFileIDs.Length - 1);
                    arResult[0] = "*, SELECT FILE_ID,VAULT_PATH,SERVER_ID ,IS_ENCRYPTED ,2AS STATUS  FROM FILE_INDEX  WHERE FILE_ID in( " + sFileIDs + ")  UNION  SELECT FILE_REPLICA.FILE_ID,FILE_REPLICA.VAULT_PATH,FILE_REPLICA.SERVER_ID , FILE_INDEX.IS_ENCRYPTED,FILE_REPLICA.STATUS from FILE_REPLICA  INNER JOIN FILE_INDEX ON FILE_REPLICA.FILE_ID=FILE_INDEX.FILE_ID  WHERE FILE_REPLICA.VAULT_PATH IS NOT NULL  AND FILE_REPLICA. FILE_ID in ( " + sFileIDs + ") ; SELECT COUNT (FILE_ID) COUNT  ,TableView.SERVER_ID  from (  SELECT FILE_ID,VAULT_PATH,SERVER_ID ,IS_ENCRYPTED  FROM FILE_INDEX  WHERE FILE_ID in( " + sFileIDs + ")  UNION  SELECT FILE_REPLICA.FILE_ID,FILE_REPLICA.VAULT_PATH,FILE_REPLICA.SERVER_ID , FILE_INDEX.IS_ENCRYPTED from FILE_REPLICA  INNER JOIN FILE_INDEX ON FILE_REPLICA.FILE_ID=FILE_INDEX.FILE_ID  WHERE FILE_REPLICA.VAULT_PATH IS NOT NULL  AND FILE_REPLICA. FILE_ID in ( " + sFileIDs + ") ) AS  TableView inner join config_jvue on config_jvue.SERVER_ID = TableView.SERVER_ID  inner join SERVER_MST on SERVER_MST.SERVER_ID = TableView.SERVER_ID   AND   DISABLED = 0  group by TableView.SERVER_ID ;  SELECT CONFIG_JVUE.SERVER_ID FROM CONFIG_JVUE INNER JOIN SERVER_MST ON SERVER_MST.SERVER_ID = CONFIG_JVUE.SERVER_ID AND DISABLED = 0  ORDER BY SERVER_ID ";
                    if (oTools.GetData(oTools.Native, arResult, ref oDs, ref rsErr) < 1) throw new Exception(rsErr);
                    if (oDs == null || oDs.Tables.Count < 3) throw new Exception("Failed to get server details");
                    roDsDocStatusDetails = new System.Data.DataSet();
                    roDsDocStatusDetails.Tables.Add(oDs.Tables[0].Copy());
                    if (oDs == null || oDs.Tables.Count < 3 || oDs.Tables[2].Rows.Count == 0)
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_7398");
                        iRetval = -1;
                        return iRetval;
                    }

                    System.Data.DataRow[] dr = oDs.Tables[2].Select("SERVER_ID = " + oTools.LogOnServerID + "");
                    if (dr != null && dr.Length > 0 && dr[0]["SERVER_ID"].ToString() != string.Empty)
                    {
                        Int32.TryParse(dr[0]["SERVER_ID"].ToString(), out iViewerServerID);
                        iRetval = 1;
                        return iRetval;
                    }

                        // Here a failed most-locations match goes on to the first configured
                        // server instead of returning.
                        System.Data.DataRow[] oDrs = oDs.Tables[1].Select(" COUNT = MAX(COUNT)");
                        if (oDrs != null && oDrs.Length > 0 && oDrs[0]["SERVER_ID"].ToString() != string.Empty)
                        {
                            Int32.TryParse(oDrs[0]["SERVER_ID"].ToString(), out iViewerServerID);
                            iRetval = 1;
                            return iRetval;
                        }

                        if (oDs.Tables[2].Rows.Count > 0)
                        {
                            Int32.TryParse(oDs.Tables[2].Rows[0]["SERVER_ID"].ToString(), out iViewerServerID);
                            iRetval = 1;
                            return iRetval;
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_7398");
                            iRetval = -1;
                            return iRetval;
                        }
                }
                else
                {
                    iRetval = -1;
                    rsErr = WMsg.MsgManager.GetMessage("M_6822");
                    return iRetval;
                    
                }
                
            }
            catch (Exception ex)
            {
                iRetval = -1;
                rsErr = ex.Message;
                return iRetval;
            }
        }
        /// <summary>
        /// Lists the servers with CONFIG_JVUE entries. On success it returns GetData's own result,
        /// not a fixed 1; no rows is reported as -1 with a configuration message.
        /// </summary>
        public int GetWebViewerList(ref DataSet roDsViewerList, ref string rsErr)
        {
            int iRetval = -1;
            string[] arResult = new string[1];
            try
            {

                arResult[0] = "*,  SELECT SERVER_ID FROM CONFIG_JVUE ORDER BY SERVER_ID";

                iRetval = oTools.GetData(oTools.Native, arResult, ref roDsViewerList, ref rsErr);
                if (iRetval < 1) throw new Exception(rsErr);
                if (roDsViewerList == null || roDsViewerList.Tables.Count == 0 || roDsViewerList.Tables[0].Rows.Count==0)
                {
                    throw new Exception(@"Web viewer is not yet configured please contact your Administrator");
                }
            }
            catch (Exception ex)
            {
                iRetval = -1;
                rsErr = ex.Message;
                return iRetval;
            }
            return iRetval;
        }
        #endregion

        #region Other Functions
        /// <summary>
        /// Returns IS_ENCRYPTED of the file as an int; no row, a null value or a query failure
        /// makes it log and return -1. Callers test for 1, so -1 behaves like not encrypted.
        /// </summary>
        public int IsFileSecure(int iFileID)
        {
            try
            {
                int iResult = 0;
                string ErrorOnFailure = string.Empty;
                string[] SQL = new string[1];
                System.Data.DataSet ds = new DataSet();
                SQL[0] = "*, SELECT IS_ENCRYPTED FROM FILE_INDEX WHERE FILE_ID = " + iFileID.ToString();
                if (oTools.GetData(oTools.Native, SQL, ref ds, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                iResult = Convert.ToInt32(ds.Tables[0].Rows[0]["IS_ENCRYPTED"].ToString());
                return iResult;
            }
            catch (Exception e)
            {
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Reads DOC_ENCRYPTION for oTools.GenoKey from DP_LEVEL_DOC: no row gives 0 and an error
        /// gives -1; Save encrypts only on 1.
        /// </summary>
        public int IsGenoSecure()
        {
            try
            {
                int iResult = 0;
                string ErrorOnFailure = string.Empty;
                string[] SQL = new string[1];
                System.Data.DataSet ds = new DataSet();
                SQL[0] = @"*, SELECT DOC_ENCRYPTION FROM DP_LEVEL_DOC WHERE GENO_KEY =  N'" + oTools.GenoKey.ToString() + "'";
                if (oTools.GetData(oTools.Native, SQL, ref ds, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) iResult = Convert.ToInt32(ds.Tables[0].Rows[0]["DOC_ENCRYPTION"].ToString());
                return iResult;
            }
            catch (Exception e)
            {
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// True when at least one server is enabled and open to replication; any failure gives
        /// false.
        /// </summary>
        public bool IsReplicationReadyServersExists()
        {
            string ErrorOnFailure = string.Empty;
            string[] SQL = new string[1];
            System.Data.DataSet ds = null;
            try
            {
                SQL[0] = "*, SELECT COUNT(*) AS ICOUNT FROM SERVER_MST WHERE DISABLED = 0 AND ALLOW_REPLICATION = 1";
                if (oTools.GetData(oTools.Native, SQL, ref ds, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) throw new Exception("Failed to get server details");
                if (Convert.ToInt32(ds.Tables[0].Rows[0]["ICOUNT"].ToString()) > 0) return true;
                return false;
            }
            catch { return false; }
            finally { SQL = null; }
        }
        /// <summary>
        /// Removes auto-attached association rows (ASSOCIATION_TYPE 4, LINK_OBJECT_TYPE 0,
        /// AUTO_ATTACH 1) that link to the document revision and version holding iFileId. Only the
        /// first DOC_INFO row for the file is used, failures are logged but never reported, and the
        /// DELETE's own result is not checked.
        /// </summary>
        public void RemoveAutoAttachSpecter(int iFileId)
        {
            string[] arSql = null;
            string sErr = string.Empty;
            DataSet oDsDocInfo = null;
            int iDocId = -1;
            int iIntRevNo = -1;
            int iVersionNo = -1;

            string[] sSqlStat = null;
            try
            {
                arSql = new string[1];
                oDsDocInfo = new DataSet();
                arSql[0] = @"*,SELECT IDOC_ID,INT_REV_NO,VERSION_NO FROM DOC_INFO WHERE FILE_ID=" + iFileId.ToString();
                if (oTools.GetData(oTools.Native, arSql, ref oDsDocInfo, ref sErr) == 1)
                {
                    if (oDsDocInfo != null && oDsDocInfo.Tables.Count > 0 && oDsDocInfo.Tables[0].Rows.Count > 0)
                    {
                        arSql[0] = string.Empty;
                        // A value that fails to parse becomes 0, not the -1 it started with, and
                        // the DELETE then targets that 0.
                        int.TryParse(oDsDocInfo.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iDocId);
                        int.TryParse(oDsDocInfo.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                        int.TryParse(oDsDocInfo.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);

                        sSqlStat = new string[1];
                        arSql[0] = "DELETE FROM DOC_INFO_ASSO WHERE ASSOCIATION_TYPE= 4 AND LINK_OBJECT_TYPE =0 AND AUTO_ATTACH=1 AND LINK_OBJECT_ID=" + iDocId.ToString() + " AND LINK_OBJECT_INT_REV_NO =" + iIntRevNo.ToString() + " AND LINK_OBJECT_VER_NO=" + iVersionNo.ToString();
                        oTools.ExecuteSQL(oTools.Native, arSql, ref sSqlStat, ref sErr);

                    }
                }
            }
            catch (Exception exc)
            {
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "FileManager", "FileManager");
                }
                catch { }
            }
            finally
            {
                arSql = null;
                oDsDocInfo = null;
                sSqlStat = null;
            }
        }
        /// <summary>
        /// Copies the PDF rendition of a stored file, which lives in a WRENCHPDF folder beside the
        /// vault file with the same stem and a .pdf extension, e.g. D:\V\42_plan.dwg maps to
        /// D:\V\WRENCHPDF\42_plan.pdf. The copy is decrypted when the source file is marked
        /// encrypted. Main-server files are fetched with Type.Missing, others over the internal URL
        /// then the external URL. Returns 1 or -1 with ErrorOnFailure set.
        /// </summary>
        public int CopyPDF(int FileID, string DestinationFileName, ref string ErrorOnFailure)
        {
            // The local IsFileSecure hides the method of the same name, hence this.IsFileSecure;
            // it runs before the try, and its -1 on failure leads to a plain copy below.
            int IsFileSecure = this.IsFileSecure(FileID);
            string sServerName = string.Empty;
            string sServerURL = string.Empty;
            string sVaultPath = string.Empty;
            string sExtServerURL = string.Empty;
            string[] arResult = new string[1];
            string FileCompFile, FileServerURL, FileExtServerURL;
            System.Data.DataSet ds = null;
            int IsValid = -1;
            try
            {
                IsValid = oTools.CanCopyFileToLocalServer(FileID, ref ErrorOnFailure);
                if (IsValid != 1)
                {
                    throw new Exception(ErrorOnFailure);
                }
                if (!Directory.Exists(Path.GetDirectoryName(DestinationFileName))) throw new Exception("Given destination directory does not exists");

                if (DestinationFileName.Length > 259)
                {
                    throw new Exception("The file path of the selected file is too long. Please select another location.");
                }

                this.oTools.GetLogOnServerDetails(ref sServerName, ref sServerURL, ref sExtServerURL, ref sVaultPath);
                arResult[0] = "*, SELECT FILE_INDEX.VAULT_PATH, FILE_INDEX.SERVER_ID, SERVER_MST.SERVER_URL, SERVER_MST.EXT_SERVER_URL FROM FILE_INDEX INNER JOIN SERVER_MST ON FILE_INDEX.SERVER_ID = SERVER_MST.SERVER_ID WHERE FILE_INDEX.FILE_ID = " + FileID.ToString();
                if (oTools.GetData(oTools.Native, arResult, ref ds, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) throw new Exception("Failed to read file details");
                FileCompFile = Path.GetDirectoryName(ds.Tables[0].Rows[0]["VAULT_PATH"].ToString()) + @"\WRENCHPDF\" + Path.GetFileNameWithoutExtension(ds.Tables[0].Rows[0]["VAULT_PATH"].ToString()) + ".pdf";
                FileServerURL = ds.Tables[0].Rows[0]["SERVER_URL"].ToString();
                FileExtServerURL = ds.Tables[0].Rows[0]["EXT_SERVER_URL"].ToString();
                if (this.oTools.MainServerID == GetFileServerID(FileID))
                {
                    if (IsFileSecure == 1) { if (oTools.FileDecrypt(FileCompFile, DestinationFileName, FileID, Type.Missing, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure); }
                    else { if (oTools.GetFile(FileCompFile, DestinationFileName, Type.Missing, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure); }
                }
                else
                {
                    if (CustomRegularExpressions.IsValidURL(FileServerURL) == false) throw new Exception("Specified file belongs to a satellite server [" + GetFileServerName(FileID) + "] and this server is not yet configured or not responding at this moment, Please contact your administrator");
                    if (IsFileSecure == 1)
                    {
                        if (oTools.FileDecrypt(FileCompFile, DestinationFileName, FileID, FileServerURL, ref ErrorOnFailure) < 1)
                        {
                            if (oTools.FileDecrypt(FileCompFile, DestinationFileName, FileID, FileExtServerURL, ref ErrorOnFailure) < 1)
                            {
                                throw new Exception("Specified file belongs to a satellite server [" + GetFileServerName(FileID) + "] and this server is not yet configured or not responding at this moment, Please contact your administrator" + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                            }
                        }
                    }
                    else
                    {
                        if (oTools.GetFile(FileCompFile, DestinationFileName, FileServerURL , ref ErrorOnFailure) < 1)
                        {
                            if (oTools.GetFile(FileCompFile, DestinationFileName, FileExtServerURL, ref ErrorOnFailure) < 1)
                            {
                                throw new Exception("Specified file belongs to a satellite server [" + GetFileServerName(FileID) + "] and this server is not yet configured or not responding at this moment, Please contact your administrator" + Environment.NewLine + Environment.NewLine + "SYSTEM ERROR: " + ErrorOnFailure);
                            }
                        }
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
            finally
            {
                arResult = null;
                sServerName = null;
                sServerURL = null;
                sVaultPath = null;
                sExtServerURL = null;
                ds = null;
            }
        }
        /// <summary>
        /// Computes where the backup of a file lives: a BACKUP folder beside it with the same file
        /// name, with the drive letter then mapped to the shared path. Nothing is checked on disk
        /// and the mapping's own result is ignored. E.g. X:\Proj\a.dwg gives X:\Proj\BACKUP\a.dwg,
        /// which becomes \\host\share\Proj\BACKUP\a.dwg when X maps to \\host\share.
        /// </summary>
        public int GetBackupFileFromSharedDrive(string originalFilePath,ref string backupFilePath, ref string sErr)
        {
            string sSourceDirectory = string.Empty;
            string sTargetDirectory = string.Empty;
            string sFilename = string.Empty;
            try
            {
                
                sSourceDirectory = Directory.GetParent(originalFilePath).FullName;
                sFilename = Path.GetFileName(originalFilePath);
                sTargetDirectory = Path.Combine(sSourceDirectory, "BACKUP");
                backupFilePath = Path.Combine(sTargetDirectory, sFilename);
                replaceDriveLetterWithSharedPath(ref backupFilePath, ref sErr);
               

                return 1;
            }
            catch (Exception exc)
            {
                sErr = exc.Message;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "GetBackupFileInSharedDrive", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Rewrites a local path to its shared form using the server's drive letter and shared
        /// path, e.g. X:\Proj\a.dwg becomes \\host\share\Proj\a.dwg for letter X and path
        /// \\host\share. Both values are cached on oTools after a lookup; while either cache entry
        /// is empty they are read from SERVER_MST for oTools.ServerID. Returns 1 even when nothing
        /// is replaced.
        /// </summary>
        public int replaceDriveLetterWithSharedPath(ref string localPath, ref string sErr)
        {
            string[] sSQL = new string[2];
            DataSet oDataSet = new DataSet();
            int iResult = -1;
            string sDriveLetter = string.Empty;
            string sSharedPath = string.Empty;
            try
            {
                if (oTools.sharedDriveLetter.Equals(string.Empty) || oTools.sharedPath.Equals(string.Empty))
                {
                    // Two queries, so table 0 holds the shared path and table 1 the letter;
                    // replaceSharedPathWithDriveLetter asks in the opposite order.
                    sSQL[0] = string.Format(@"*,SELECT WRENCH_DRIVE_SHARED_PATH FROM SERVER_MST WHERE SERVER_ID = {0}", oTools.ServerID);
                    sSQL[1] = string.Format(@"*,SELECT WRENCH_DRIVE_LETTER FROM SERVER_MST WHERE SERVER_ID = {0}", oTools.ServerID);
                    iResult = oTools.GetData(oTools.Native, sSQL, ref oDataSet, ref sErr);
                    if (iResult > 0 && oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                    {
                        if(oDataSet.Tables.Count>0 && oDataSet.Tables[1].Rows.Count >0)
                        sDriveLetter = oDataSet.Tables[1].Rows[0]["WRENCH_DRIVE_LETTER"].ToString().TrimEnd();
                        // Whatever was read, even empty, is stored on oTools; empty values make
                        // the next call query again.
                        sSharedPath = oDataSet.Tables[0].Rows[0]["WRENCH_DRIVE_SHARED_PATH"].ToString().TrimEnd();
                        oTools.sharedDriveLetter = sDriveLetter;
                        oTools.sharedPath = sSharedPath;

                    }
                }
                else
                {
                    sDriveLetter = oTools.sharedDriveLetter;
                    sSharedPath =   oTools.sharedPath;
                }
                // The test looks for the letter alone, but only the letter followed by a colon is
                // replaced.
                if (localPath.Contains(sDriveLetter))
                {
                    localPath = localPath.Replace(sDriveLetter + ":", sSharedPath); 
                }

                return 1;
            }
            catch (Exception exc)
            {
                sErr = exc.Message;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "replaceDriveLetterWithSharedPath", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Reverse of replaceDriveLetterWithSharedPath: replaces the shared path with the drive
        /// letter and colon, e.g. \\host\share\Proj\a.dwg becomes X:\Proj\a.dwg. It reads the cache
        /// on oTools when both entries are set but never writes it, and returns 1 even when nothing
        /// was replaced.
        /// </summary>
        public int replaceSharedPathWithDriveLetter(ref string sharedPath, ref string sErr)
        {
            string[] sSQL = new string[2];
            DataSet oDataSet = new DataSet();
            int iResult = -1;
            string sDriveLetter = string.Empty;
            string sSharedPath = string.Empty;
            try
            {
                if (oTools.sharedDriveLetter.Equals(string.Empty) || oTools.sharedPath.Equals(string.Empty))
                {
                    sSQL[0] = string.Format(@"*,SELECT WRENCH_DRIVE_LETTER FROM SERVER_MST WHERE SERVER_ID = {0}", oTools.ServerID);
                    sSQL[1] = string.Format(@"*,SELECT WRENCH_DRIVE_SHARED_PATH FROM SERVER_MST WHERE SERVER_ID = {0}", oTools.ServerID);
                    iResult = oTools.GetData(oTools.Native, sSQL, ref oDataSet, ref sErr);
                    if (iResult > 0 && oDataSet != null && oDataSet.Tables.Count > 1 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[1].Rows.Count > 0)
                    {
                        sDriveLetter = oDataSet.Tables[0].Rows[0]["WRENCH_DRIVE_LETTER"].ToString().Trim();
                        sSharedPath = oDataSet.Tables[1].Rows[0]["WRENCH_DRIVE_SHARED_PATH"].ToString().Trim();
                    }
                }
                else
                {
                    sDriveLetter = oTools.sharedDriveLetter;
                    sSharedPath = oTools.sharedPath;
                }
                if (sharedPath.Contains(sSharedPath))
                {
                    sharedPath = sharedPath.Replace(sSharedPath,sDriveLetter+":" );
                }

                return 1;
            }
            catch (Exception exc)
            {
                sErr = exc.Message;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "GetBackupFileInSharedDrive", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Draws the next file number from the NEXT_FILE_ID counter in CONFIG_DOC through
        /// oTools.GetNextID and throws on failure, so callers must call it inside a try.
        /// </summary>
        public int GetNextFileID()
        {
            int iOut = 0;
            string sErr = string.Empty;
            if (this.oTools.GetNextID("NEXT_FILE_ID", "CONFIG_DOC", ref iOut, ref sErr) < 1) throw new Exception(sErr);
            return iOut;
        }
        /// <summary>
        /// Copies a file into a BACKUP folder beside it, creating the folder through oTools when
        /// missing and calling ApplyWindowsSecurityToDirectory on it with 4 and Allow. An existing
        /// backup is made writable and deleted first, so the copy always replaces it. The new
        /// backup then gets ApplyWindowsSecurityToDirectory with 0 and Deny. Returns 1 when the
        /// backup exists afterwards, else -1 with sErr set.
        /// </summary>
        public int CreateBackupFileInSharedDrive(string filePath, ref string sErr)
        {
            string sSourceDirectory = string.Empty;
            string sTargetDirectory = string.Empty;
            string sFilename = string.Empty;
            string sLocalPath = string.Empty;
            

            try
            {
               
                sSourceDirectory = Directory.GetParent(filePath).FullName;
                sFilename = Path.GetFileName(filePath);
                sTargetDirectory = Path.Combine(sSourceDirectory, "BACKUP");
                replaceDriveLetterWithSharedPath(ref sLocalPath, ref sErr);
                if (!Directory.Exists(sTargetDirectory))
                {
                    oTools.CreateDirectoryInServer(sTargetDirectory,ref sErr);
                }
                oTools.ApplyWindowsSecurityToDirectory(sTargetDirectory, 4, AccessControlType.Allow, ref sErr, true);

                sLocalPath = Path.Combine(sTargetDirectory, sFilename);
                if (File.Exists(sLocalPath))
                {
                    // Normal attributes are set first because File.Delete fails on a read-only
                    // file.
                    File.SetAttributes(sLocalPath, FileAttributes.Normal);
                    File.Delete(sLocalPath);
                }
                File.Copy(filePath, sLocalPath);

                if (File.Exists(sLocalPath))
                {
                    oTools.ApplyWindowsSecurityToDirectory(sLocalPath, 0, AccessControlType.Deny, ref sErr, true);
                    return 1;
                }
                else
                {
                    
                    throw new Exception(string.Format("Failed to create the backup file ({0}) ",sLocalPath));
                }
            }
            catch (Exception exc)
            {
                sErr = exc.Message;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "CheckInToSharedDrive", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
        }
        /// <summary>
        /// Returns the SERVER_ID of the file's FILE_INDEX row, or -1 when the query fails, finds no
        /// row or the value is empty; the message is only logged.
        /// </summary>
        private int GetFileServerID(int FileID)
        {
            string ErrorOnFailure = string.Empty;
            string[] SQL = new string[1];
            System.Data.DataSet ods = null;
            try
            {
                SQL[0] = "*, SELECT SERVER_ID FROM FILE_INDEX WHERE FILE_ID = " + FileID.ToString();
                if (oTools.GetData(oTools.Native, SQL, ref ods, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                if (ods == null || ods.Tables.Count == 0 || ods.Tables[0].Rows.Count == 0 || ods.Tables[0].Rows[0]["SERVER_ID"].ToString().Trim().Equals(string.Empty)) throw new Exception("Failed to retrive file details from server");
                return Convert.ToInt32(ods.Tables[0].Rows[0]["SERVER_ID"].ToString().Trim());
            }
            catch (Exception e)
            {
                ErrorOnFailure = e.Message;
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "FileManager", "FileManager");
                }
                catch { }
                return -1;
            }
            finally
            {
                SQL = null;
                ods = null;
            }
        }
        /// <summary>
        /// Returns the file server's description with "-remarks" appended when remarks exist, e.g.
        /// description Site A and remark Backup give "Site A-Backup". Any failure gives an empty
        /// string, so the satellite messages then show empty brackets.
        /// </summary>
        private string GetFileServerName(int FileID)
        {
            try
            {
                string ErrorOnFailure = string.Empty;
                string[] SQL = new string[1];
                System.Data.DataSet ds = new DataSet();
                SQL[0] = "*, SELECT SERVER_MST.SERVER_DESC, SERVER_MST.REMARKS FROM FILE_INDEX INNER JOIN SERVER_MST ON FILE_INDEX.SERVER_ID = SERVER_MST.SERVER_ID WHERE FILE_INDEX.FILE_ID = " + FileID.ToString();
                if (oTools.GetData(oTools.Native, SQL, ref ds, ref ErrorOnFailure) < 1) throw new Exception(ErrorOnFailure);
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0]["SERVER_DESC"].ToString().Trim().Equals(string.Empty)) throw new Exception("Failed to retrive file details from server");
                string FileServerDescription = ds.Tables[0].Rows[0]["SERVER_DESC"].ToString().Trim();
                string FileServerRemark = ds.Tables[0].Rows[0]["REMARKS"].ToString().Trim();
                if (!FileServerRemark.Equals(string.Empty)) FileServerDescription = FileServerDescription + "-" + FileServerRemark;
                return FileServerDescription;
            }
            catch { return string.Empty; }
        }
        /// <summary>
        /// Returns the database server's date and time formatted with "yyyy/MM/dd HH:mm:sss" for
        /// en-US. When GetDate fails the local clock is formatted with the current culture, and
        /// when parsing throws the local clock is formatted for en-US.
        /// </summary>
        private string GetServerDateTime()
        {
            string sServerDate = string.Empty;
            string DateErrorMessage = string.Empty;
            string formatSpecification = "yyyy/MM/dd HH:mm:sss";
            System.IFormatProvider formatProvider = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            try
            {
                if (oTools.GetDate(ref sServerDate, ref DateErrorMessage) < 1) return DateTime.Now.ToString(formatSpecification);
                return Convert.ToDateTime(sServerDate).ToString(formatSpecification,formatProvider);
            }
            catch { return DateTime.Now.ToString(formatSpecification, formatProvider); }
        }
        /// <summary>
        /// Replaces any error containing "THE OPERATION HAS TIMED OUT", in any letter case, with a
        /// long explanation of the synchronous and asynchronous upload modes; other messages pass
        /// through unchanged.
        /// </summary>
        private string ParseFileUploadError(string ErrorString)
        {
            try
            {
                string sFTimeOutError = "OPERATION FAILED: Synchronous (Continuous and Direct server connection) file uploading failed due to low bandwidth between your computer and the WRENCH server. " + Environment.NewLine + Environment.NewLine + "SOLUTION:  You can try the Asynchronous file upload method, and to select this please go to 'Utilities --> Personal Preferences' and in 'General' options click on 'Configure' button. There on file upload method change the upload mode from 'Synchronous' to 'Asynchronous' and click on 'OK' and try again with the file upload. " + Environment.NewLine + Environment.NewLine + "ADMINISTRATIVE SOLUTION: Still the problem persists please ask your administrator to reduce the 'File upload chunk size' in control settings" + Environment.NewLine + Environment.NewLine + "NOTE:  Asynchronous file upload is always slower than Synchronous connection and when the band width is better or you are working on a high speed LAN please change back the file upload mode setting to 'Synchronous' for a better performance.";
                if (ErrorString.ToUpper().Contains("THE OPERATION HAS TIMED OUT")) return sFTimeOutError;
                return ErrorString;
            }
            catch { return ErrorString; }
        }
        /// <summary>
        /// Clears the AutoView watermark by setting empty text through AutoVueTools; failures are
        /// only logged, so viewing continues.
        /// </summary>
        private void ResetWaterMark()
        {
            try
            {
                string sMessage = string.Empty;
                AutoVue.AutoVueTools oAVTools = new AutoVue.AutoVueTools(ref this.oTools);
                oAVTools.SetAutoViewWaterMark(string.Empty, string.Empty, ref sMessage);
            }
            catch (Exception e)
            {
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "","FileManager.cs", "FileManager");
                }
                catch { }
            }
        }
        /// <summary>
        /// Shows a file in AutoView: .JT files go to AutoVueTools.View, and every other extension
        /// opens a maximized, non-modal frmAutoView after EnableDisablePrint succeeds, carrying
        /// iDocumenIdForViewing and LatestDoc. Errors are returned in sErr, not thrown.
        /// </summary>
        private void ShowFileInAutoView(string vsSourceFile, ref string sErr)
        {
            int iRetval = -1;
            sErr = "";
            string FileExtension = "";
             
            try
            {
                AutoVue.AutoVueTools oAViewer = new AutoVue.AutoVueTools(ref this.oTools);
                FileExtension = Path.GetExtension(vsSourceFile);
                FileExtension = FileExtension.ToUpper();
                
                // The extension is compared upper-cased, so .jt and .JT both go to
                // AutoVueTools.View.
                if (FileExtension.Equals(".JT"))
                {
                    iRetval = oAViewer.View(vsSourceFile, ref sErr);
                    if (iRetval != 1)
                    {
                        throw new Exception(sErr);
                    }
                }
                else
                {
                    iRetval = oAViewer.EnableDisablePrint(ref sErr);
                    if (iRetval != 1) throw new Exception(sErr);
                    AutoVue.frmAutoView objfrmAutoView = new AutoVue.frmAutoView(ref this.oTools);
                    objfrmAutoView.iDoc_Object_ID = iDocumenIdForViewing;                    
                    objfrmAutoView.SourceFile = vsSourceFile;
                    objfrmAutoView.LatestDoc = bLatest;                    
                    objfrmAutoView.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                    objfrmAutoView.Show();
                }
            }
            catch (Exception exc)
            {
                // As in View, the class-not-registered text maps to M_7454 only when it is not at
                // position 0.
                if (exc.Message.IndexOf("REGDB_E_CLASSNOTREG") > 0) sErr = WMsg.MsgManager.GetMessage("M_7454"); else sErr = exc.Message;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "FileManager", "FileManager");
                }
                catch { }
            }
            finally
            {
                FileExtension = null;
                // The forced collection and wait for finalizers run on every call, success or not.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
        /// <summary>
        /// Returns an integer viewer code for a document, revision or version: the IS_WIN_SETTING
        /// of its file type when that query returns a non-empty value, otherwise USE_VIEWER from
        /// SYS_CONFIG. The -1 values of iRevNo and iVerNo select which tables are searched, falling
        /// back from version to revision to the current document. Returns 1 with iViewer set, or -1
        /// with iViewer -1.
        /// </summary>
        public int GetViewer(int iDocID,int iRevNo,int iVerNo,ref int iViewer,ref string rsErr)
        {
            string[] sSQL = new string[3];
            int iResult = -1;
            int iRetVal = -1;
            iViewer = -1;
            System.Data.DataSet oDs = null;
            oDs = new DataSet();
            try
            {
                // Both -1: the current DOC_INFO row. Revision only: DOC_INFO_REV for that
                // revision, with sSQL[2] ending at a DOC_INFO row whose VERSION_NO equals iRevNo.
                // Both set: DOC_INFO_VER, then DOC_INFO_REV, then DOC_INFO. A version without a
                // revision builds no query.
                if (iVerNo == -1 && iRevNo == -1)
                {
                    sSQL[0] = "*, SELECT USE_VIEWER FROM SYS_CONFIG ; SELECT FTM.IS_WIN_SETTING FROM DOC_INFO DI INNER JOIN FILE_INDEX FI ON DI.FILE_ID = FI.FILE_ID INNER JOIN FILE_TYPE_MASTER FTM ON  FI.FILE_TYPE = FTM.FILE_TYPE WHERE DI.IDOC_ID = " + iDocID.ToString().Trim();
                    sSQL[2] = "*, SELECT FILE_TYPE,FILE_COMPOSITION,DOC_NO FROM DOC_INFO INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO.FILE_ID WHERE IDOC_ID= " + iDocID.ToString().Trim() + "";
                }
                else if (iVerNo == -1 && iRevNo != -1)
                {
                    sSQL[0] = "*, SELECT USE_VIEWER FROM SYS_CONFIG ; If Exists( select FILE_TYPE from DOC_INFO_REV INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + ") SELECT FTM.IS_WIN_SETTING, FTM.FILE_TYPE FROM   FILE_TYPE_MASTER FTM INNER JOIN FILE_INDEX FI ON FI.FILE_TYPE = FTM.FILE_TYPE INNER JOIN DOC_INFO_REV DIR ON FI.FILE_ID =  DIR.FILE_ID WHERE  DIR.IDOC_ID = " + iDocID.ToString().Trim() + "  And DIR.INT_REV_NO = " + iRevNo.ToString().Trim() + " ELSE SELECT FTM.IS_WIN_SETTING, FTM.FILE_TYPE FROM   FILE_TYPE_MASTER FTM INNER JOIN FILE_INDEX FI ON FI.FILE_TYPE = FTM.FILE_TYPE INNER JOIN DOC_INFO_REV DIR ON FI.FILE_ID =  DIR.FILE_ID WHERE  DIR.IDOC_ID = " + iDocID.ToString().Trim() + "  And DIR.INT_REV_NO = " + iRevNo.ToString().Trim();
                    sSQL[2] = "*, If Exists(select FILE_TYPE,FILE_COMPOSITION,DOC_NO from DOC_INFO INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID  = DOC_INFO.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + ") SELECT  FILE_TYPE,FILE_COMPOSITION,DOC_NO  FROM DOC_INFO INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID  = DOC_INFO.FILE_ID  Where  IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " ELSE If Exists( select FILE_TYPE,FILE_COMPOSITION,DOC_NO from DOC_INFO_REV  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID  = DOC_INFO_REV.FILE_ID  Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + ") SELECT  FILE_TYPE,FILE_COMPOSITION,DOC_NO  FROM DOC_INFO_REV  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID  = DOC_INFO_REV.FILE_ID   Where  IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " ELSE SELECT FILE_TYPE,FILE_COMPOSITION,DOC_NO  FROM DOC_INFO  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID  = DOC_INFO.FILE_ID   Where IDOC_ID = " + iDocID.ToString().Trim() + " And  VERSION_NO = " + iRevNo.ToString().Trim() + "";
                }
                else if (iVerNo != -1 && iRevNo != -1)
                {
                    sSQL[0] = "*, SELECT USE_VIEWER FROM SYS_CONFIG ; If Exists( SELECT FILE_INDEX.FILE_TYPE   from DOC_INFO_VER INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_VER.FILE_ID  Where IDOC_ID =" + iDocID.ToString().Trim() + "And  INT_REV_NO =" + iRevNo.ToString().Trim() + "And  VERSION_NO =" + iVerNo.ToString().Trim() + ")SELECT file_type_master.is_win_setting FROM   doc_info_ver INNER JOIN FILE_INDEX ON  FILE_INDEX.FILE_ID = DOC_INFO_VER.FILE_ID INNER JOIN FILE_TYPE_MASTER ON FILE_TYPE_MASTER.FILE_TYPE = FILE_INDEX.FILE_TYPE  Where IDOC_ID =" + iDocID.ToString().Trim() + "And  INT_REV_NO =" + iRevNo.ToString().Trim() + "And  VERSION_NO =" + iVerNo.ToString().Trim() + " ELSE If Exists( select FILE_TYPE from DOC_INFO_REV INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO =" + iVerNo.ToString().Trim() + ")SELECT file_type_master.is_win_setting, file_type_master.file_type FROM   file_type_master  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_TYPE = FILE_TYPE_MASTER.FILE_TYPE  INNER JOIN doc_info_rev ON doc_info_rev.FILE_ID = FILE_INDEX.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO =" + iVerNo.ToString().Trim() + " ELSE SELECT file_type_master.is_win_setting,file_type_master.file_type FROM   file_type_master INNER JOIN FILE_INDEX ON FILE_TYPE_MASTER.FILE_TYPE = file_type_master.FILE_TYPE  INNER JOIN doc_info  ON doc_info.FILE_ID = FILE_INDEX.FILE_ID  Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO = " + iVerNo.ToString().Trim();
                    sSQL[2] = "*, If Exists( SELECT FILE_INDEX.FILE_TYPE,FILE_COMPOSITION,DOC_NO   from DOC_INFO_VER INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_VER.FILE_ID   Where IDOC_ID =" + iDocID.ToString().Trim() + "And  INT_REV_NO =" + iRevNo.ToString().Trim() + "And  VERSION_NO =" + iVerNo.ToString().Trim() + ") SELECT FILE_INDEX.FILE_TYPE,FILE_COMPOSITION,DOC_NO   from DOC_INFO_VER  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_VER.FILE_ID  Where IDOC_ID =" + iDocID.ToString().Trim() + "And  INT_REV_NO =" + iRevNo.ToString().Trim() + "And  VERSION_NO =" + iVerNo.ToString().Trim() + " ELSE If Exists( select FILE_TYPE,FILE_COMPOSITION,DOC_NO from DOC_INFO_REV INNER JOIN FILE_INDEX ON  FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO =" + iVerNo.ToString().Trim() + ") select FILE_TYPE,FILE_COMPOSITION,DOC_NO from DOC_INFO_REV  INNER JOIN FILE_INDEX ON  FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO =" + iVerNo.ToString().Trim() + " ELSE SELECT  FILE_TYPE,FILE_COMPOSITION,DOC_NO  FROM DOC_INFO INNER JOIN FILE_INDEX ON  FILE_INDEX.FILE_ID = DOC_INFO.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO = " + iVerNo.ToString().Trim() + "";
                }
                iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref rsErr);
                if (iResult == -1)
                {
                    return iResult;
                }
                if (oDs == null && oDs.Tables == null && oDs.Tables.Count == 0)
                {
                    iResult = -1;
                    rsErr = WMsg.MsgManager.GetMessage("M_6017");
                    return iResult;
                }

                // Table 1 comes from the second statement in sSQL[0]; its first column decides
                // when present, otherwise table 0's USE_VIEWER is used.
                if (oDs.Tables[1] != null && oDs.Tables[1].Rows != null && oDs.Tables[1].Rows.Count != 0 && oDs.Tables[1].Rows[0][0] != DBNull.Value && oDs.Tables[1].Rows[0][0] != string.Empty)
                    iViewer = Convert.ToInt32(oDs.Tables[1].Rows[0]["IS_WIN_SETTING"].ToString());
                else
                {
                    iViewer = Convert.ToInt32(oDs.Tables[0].Rows[0]["USE_VIEWER"].ToString());

                }
                iRetVal = 1;

            }
            catch (Exception exc)
            {
                rsErr = exc.Message;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "FileManager", "FileManager");
                }
                catch { }
            }
            return iRetVal;
        }
        /// <summary>
        /// Works out the ViewerSettings value for a document in three modes. Single mode combines
        /// the file type's IS_WIN_SETTING (or SYS_CONFIG USE_VIEWER) with SYS_CONFIG VIEWER_TYPE
        /// and FILE_COMPOSITION, and checks installed software by creating empty probe files in the
        /// temp folder and asking CWinAPI whether an application opens them. Multiple mode maps
        /// VIEWER_TYPE alone. Any other mode picks WrenchViewer when CONFIG_JVUE has a
        /// FILE_VIEW_URL for the log-on server, else AutoCADViewer.
        /// </summary>
        public int GetViewer(int iDocID, int iRevNo, int iVerNo,Shared.Enumerators.ControlSettings.ViewMode eViewMode,ref  Shared.Enumerators.ControlSettings.ViewerSettings eViewerSetting, ref string rsErr)
        {
            string[] sSQL = new string[3];
            int iResult = -1;
             int iIsWinSetting = -1;
             int iViewerType = -1;
             System.Data.DataSet oDs = null, oDsConfig = null; 
            oDs = new DataSet();
            int iFile_Composition = 0;
            WBizLogics.CWinAPI oWinAPI = null; 
            string sMessage = string.Empty;
            try
            {
                if( eViewMode == Shared.Enumerators.ControlSettings.ViewMode.Single)
	                {
		                // The version and revision combinations choose tables as in the other
		                // document overload; a version without a revision builds no query.
		                if (iVerNo == -1 && iRevNo == -1)
		                {		                    
		                    sSQL[0] = "*, SELECT USE_VIEWER,VIEWER_TYPE FROM SYS_CONFIG; SELECT FTM.IS_WIN_SETTING,FTM.FILE_TYPE,FILE_SIGNATURES.SIGNATURE,FI.ORIGINAL_F_NAME  FROM DOC_INFO DI INNER JOIN FILE_INDEX FI ON DI.FILE_ID = FI.FILE_ID  INNER JOIN FILE_TYPE_MASTER FTM ON FI.FILE_TYPE = FTM.FILE_TYPE  LEFT OUTER JOIN FILE_SIGNATURES ON FTM.SIGNATURE_ID =  FILE_SIGNATURES.SIGNATURE_ID  WHERE DI.IDOC_ID = " + iDocID.ToString().Trim() + "";
		                    sSQL[2] = "*, SELECT FILE_TYPE,FILE_COMPOSITION,DOC_NO FROM DOC_INFO  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO.FILE_ID WHERE IDOC_ID= " + iDocID.ToString().Trim() + "";
		                }
		                else if (iVerNo == -1 && iRevNo != -1)
		                {
		                    sSQL[0] = "*, SELECT USE_VIEWER,VIEWER_TYPE FROM SYS_CONFIG ; If Exists(select FILE_TYPE from DOC_INFO_REV  INNER JOIN FILE_INDEX ON  FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID   Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + ") SELECT FILE_TYPE_MASTER.IS_WIN_SETTING ,FILE_TYPE_MASTER.FILE_TYPE,FILE_SIGNATURES.SIGNATURE,FILE_INDEX.ORIGINAL_F_NAME  FROM FILE_TYPE_MASTER  INNER JOIN FILE_INDEX ON  FILE_INDEX.file_type = file_type_master.file_type INNER JOIN doc_info_rev  ON doc_info_rev.file_ID = FILE_INDEX.file_ID  LEFT OUTER JOIN FILE_SIGNATURES ON FILE_TYPE_MASTER.SIGNATURE_ID =  FILE_SIGNATURES.SIGNATURE_ID Where  IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " ELSE  SELECT FTM.IS_WIN_SETTING, FTM.FILE_TYPE, FS.SIGNATURE, FI.ORIGINAL_F_NAME FROM   FILE_TYPE_MASTER FTM INNER JOIN FILE_INDEX FI ON FI.FILE_TYPE = FTM.FILE_TYPE INNER JOIN DOC_INFO  ON DOC_INFO.FILE_ID = FI.FILE_ID LEFT OUTER JOIN FILE_SIGNATURES FS ON FTM.SIGNATURE_ID =  FS.SIGNATURE_ID WHERE  IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim(); 
		                    sSQL[2] = "*, If Exists( SELECT FILE_TYPE,FILE_COMPOSITION,DOC_NO FROM DOC_INFO INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO.FILE_ID WHERE IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + ") SELECT  FILE_TYPE,FILE_COMPOSITION,DOC_NO  FROM DOC_INFO  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO.FILE_ID Where  IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " ELSE  If Exists( select FILE_TYPE,FILE_COMPOSITION,DOC_NO from DOC_INFO_REV INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID   Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + ") SELECT  FILE_TYPE,FILE_COMPOSITION,DOC_NO  FROM DOC_INFO_REV  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID  Where  IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " ELSE  SELECT FILE_TYPE,FILE_COMPOSITION,DOC_NO  FROM DOC_INFO INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + " And  VERSION_NO = " + iRevNo.ToString().Trim() + "";
		                }
		                else if (iVerNo != -1 && iRevNo != -1)
		                {
		                    sSQL[0] = "*, SELECT USE_VIEWER,VIEWER_TYPE FROM SYS_CONFIG ;If Exists( SELECT FILE_INDEX.FILE_TYPE   from DOC_INFO_VER  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_VER.FILE_ID Where IDOC_ID =" + iDocID.ToString().Trim() + "And  INT_REV_NO =" + iRevNo.ToString().Trim() + "And  VERSION_NO =" + iVerNo.ToString().Trim() + ") SELECT FTM.IS_WIN_SETTING, FTM.FILE_TYPE, FS.SIGNATURE, FI.ORIGINAL_F_NAME FROM   DOC_INFO_VER DIV INNER JOIN FILE_INDEX FI ON FI.FILE_ID = DIV.FILE_ID INNER JOIN FILE_TYPE_MASTER FTM ON FI.FILE_TYPE = FTM.FILE_TYPE  LEFT OUTER JOIN FILE_SIGNATURES FS  ON FTM.SIGNATURE_ID = FS.SIGNATURE_ID WHERE  IDOC_ID = " + iDocID.ToString().Trim() + "And  INT_REV_NO =" + iRevNo.ToString().Trim() + "And  VERSION_NO =" + iVerNo.ToString().Trim() + " ELSE  If Exists(SELECT FILE_TYPE FROM DOC_INFO_REV INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID WHERE IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO =" + iVerNo.ToString().Trim() + ")SELECT FTM.IS_WIN_SETTING, FTM.FILE_TYPE, FTM.FILE_TYPE, FS.SIGNATURE, FI.ORIGINAL_F_NAME FROM   FILE_TYPE_MASTER FTM INNER JOIN FILE_INDEX FI ON FI.FILE_TYPE = FTM.FILE_TYPE  INNER JOIN DOC_INFO_REV ON DOC_INFO_REV.FILE_ID = FI.FILE_ID LEFT OUTER JOIN FILE_SIGNATURES  FS   ON FTM.SIGNATURE_ID =  FS.SIGNATURE_ID WHERE  IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO =" + iVerNo.ToString().Trim() +" ELSE  SELECT FTM.IS_WIN_SETTING, FTM.FILE_TYPE, FTM.FILE_TYPE, FS.SIGNATURE, FI.ORIGINAL_F_NAME FROM   FILE_TYPE_MASTER  FTM INNER JOIN FILE_INDEX FI ON FI.FILE_TYPE = FTM.FILE_TYPE INNER JOIN DOC_INFO DI ON DI.FILE_ID = FI.FILE_ID LEFT OUTER JOIN FILE_SIGNATURES  FS ON FTM.SIGNATURE_ID = FS.SIGNATURE_ID WHERE  IDOC_ID =  " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO = " + iVerNo.ToString().Trim();
		                    sSQL[2] = "*, If Exists( SELECT FILE_INDEX.FILE_TYPE,FILE_COMPOSITION,DOC_NO   from DOC_INFO_VER  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_VER.FILE_ID  Where IDOC_ID =" + iDocID.ToString().Trim() + "And  INT_REV_NO =" + iRevNo.ToString().Trim() + "And  VERSION_NO =" + iVerNo.ToString().Trim() + ") SELECT FILE_INDEX.FILE_TYPE,FILE_COMPOSITION,DOC_NO   from DOC_INFO_VER  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_VER.FILE_ID  Where IDOC_ID =" + iDocID.ToString().Trim() + "And  INT_REV_NO =" + iRevNo.ToString().Trim() + "And  VERSION_NO =" + iVerNo.ToString().Trim() + " ELSE If Exists( select FILE_TYPE,FILE_COMPOSITION,DOC_NO from DOC_INFO_REV  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO =" + iVerNo.ToString().Trim() + ") select FILE_TYPE,FILE_COMPOSITION,DOC_NO from DOC_INFO_REV  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_REV.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO =" + iVerNo.ToString().Trim() + " ELSE SELECT  FILE_TYPE,FILE_COMPOSITION,DOC_NO  FROM DOC_INFO  INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO.FILE_ID Where IDOC_ID = " + iDocID.ToString().Trim() + "  And  INT_REV_NO = " + iRevNo.ToString().Trim() + " And  VERSION_NO = " + iVerNo.ToString().Trim() + "";		                    
		                }
		                iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref rsErr);
		                if (iResult == -1)
		                {
		                    return iResult;
		                }
		                if (oDs == null && oDs.Tables == null && oDs.Tables.Count == 0)
		                {
		                    iResult = -1;
		                    rsErr = WMsg.MsgManager.GetMessage("M_6017");
		                    return iResult;
		                }

                        // When SYS_CONFIG has no row iViewerType stays -1; a value that does not
                        // parse becomes 0.
                        if (oDs.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(oDs.Tables[0].Rows[0]["VIEWER_TYPE"].ToString(),out iViewerType);
                        }
                        if (oDs.Tables[1] != null && oDs.Tables[1].Rows != null && oDs.Tables[1].Rows.Count != 0 && oDs.Tables[1].Rows[0][0] != DBNull.Value && oDs.Tables[1].Rows[0][0] != string.Empty)
                        {
                            // Several FILE_TYPE_MASTER rows are narrowed by file signature as in
                            // GetApplicationName: the original name, with spaces as underscores,
                            // is looked for in a WRENCHTEMP folder under the temp path, and a
                            // missing file yields no signature so the first row's IS_WIN_SETTING
                            // is used.
                            DataRow[] oDrNoSignature = oDs.Tables[1].Select("SIGNATURE = ''");
                            string sTempFile = System.IO.Path.GetTempPath() + "WRENCHTEMP\\" + System.IO.Path.GetFileName(oDs.Tables["TS_Table01"].Rows[0]["ORIGINAL_F_NAME"].ToString().Trim().Replace(" ", "_"));
                            string sSignatureErr = string.Empty;
                            string sSignature = GetSignature(sTempFile, ref sSignatureErr);
                            if (sSignature != "" && sSignature != null)
                            {
                                if (oDrNoSignature.Length == 0)
                                {
                                    DataRow[] oDrSignature = oDs.Tables[1].Select("SIGNATURE = '" + sSignature + "'");
                                    if (oDrSignature.Length != 0) iIsWinSetting = Convert.ToInt32(oDrSignature[0]["IS_WIN_SETTING"].ToString());
                                    else iIsWinSetting = Convert.ToInt32(oDs.Tables[1].Rows[0]["IS_WIN_SETTING"].ToString());
                                }
                                else
                                {
                                    iIsWinSetting = Convert.ToInt32(oDs.Tables[1].Rows[0]["IS_WIN_SETTING"].ToString());
                                }
                            }
                            else iIsWinSetting = Convert.ToInt32(oDs.Tables[1].Rows[0]["IS_WIN_SETTING"].ToString());
                        }
                        else
                        {
                            iIsWinSetting = Convert.ToInt32(oDs.Tables[0].Rows[0]["USE_VIEWER"].ToString());
                        }
                        // FILE_COMPOSITION comes from the third result; it stays 0 without a row,
                        // and a value of 1 steers many branches below to ViewerSettings.Default.
                        if (oDs.Tables.Count >= 2 && oDs.Tables[2].Rows.Count > 0)
                        {                            
                            Int32.TryParse(oDs.Tables[2].Rows[0]["FILE_COMPOSITION"].ToString(), out iFile_Composition);
                        }

                         string sPath =string.Empty;

                    // The outer key is the file type's viewer family and the inner one SYS_CONFIG
                    // VIEWER_TYPE; availability checks turn the pair into the viewer actually
                    // used.
                    switch (iIsWinSetting)
                    {
                        case (int)Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer: //Wrench Viewer

                            // WrenchViewer with the web type needs at least one CONFIG_JVUE row;
                            // that query replaces oDs.
                            if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.WebViewer)  //Web
                            {
                                    sSQL = new string[1];
                                    sSQL[0] = "*,select * from CONFIG_JVUE";
                                    iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref rsErr);
                                    if (iResult == -1)
                                    {
                                        return iResult;
                                    }
                                    if (oDs == null || oDs.Tables == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                                    {
                                        iResult = -1;
                                        rsErr = WMsg.MsgManager.GetMessage("M_6999");
                                        return iResult;
                                    }
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer;
                            }
                            else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.PDFXchangeViewer)  // PDFXchange
                            {

                                    oWinAPI = new CWinAPI();
                                    // One empty Testtemp.pdf in the temp folder is created once
                                    // and reused as the probe for whether a PDF application is
                                    // registered.
                                    sPath = oTools.RemoveIllegalCharacters_In_FileNames(System.IO.Path.GetTempPath() + "Testtemp.pdf");
                                    if (!System.IO.File.Exists(sPath))
                                        System.IO.File.Create(sPath).Dispose();
                                    if (oWinAPI.NativeApplication_Exists(sPath, ref sMessage) == CEnum.ReturnCodes.SUCCESS)
                                    {
                                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.PDFXchangeViewer;
                                    }
                                    else
                                    {
                                        iResult = -1;
                                        rsErr = WMsg.MsgManager.GetMessage("M_6999");
                                        return iResult;
                                    }
                                
                            }
                            else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.NativeViewer) // Native viewer
                            {
                                    // The native type falls back to AutoCADViewer only when
                                    // AutoCAD is installed; otherwise M_6999.
                                    if (oTools.Is_ApplicationExists(Tools.ExternalApplication.AutoCAD) == true)
                                    {
                                            eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                                    }
                                    else
                                    {
                                        iResult = -1;
                                        rsErr = WMsg.MsgManager.GetMessage("M_6999");  
                                        return iResult;
                                    }
                                
                            }
                            else
                            {
                                // A VIEWER_TYPE outside the three known types fails with M_7453.
                                iResult = -1;
                                rsErr = WMsg.MsgManager.GetMessage("M_7453");
                                return iResult;
                            }
                            break;
                        case (int)Shared.Enumerators.ControlSettings.ViewerSettings.Native: //Native

                            // Native family with the web type: a CONFIG_JVUE row means
                            // WrenchViewer; without one, composition 1 gives Default, else a probe
                            // file for the file type decides between Native and M_6999.
                            if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.WebViewer)  //Web
                            {
                                    sSQL = new string[1];
                                    sSQL[0] = "*,select * from CONFIG_JVUE";
                                    iResult = oTools.GetData(oTools.Native, sSQL, ref oDsConfig, ref rsErr);
                                    if (iResult == -1)
                                    {
                                        return iResult;
                                    }
                                    if (oDsConfig == null || oDsConfig.Tables == null || oDsConfig.Tables.Count == 0 || oDsConfig.Tables[0].Rows.Count == 0)
                                    {
                                        if (iFile_Composition == 1)
                                        {
                                            eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Default;
                                        }
                                        else
                                        {
                                            // The probe name contains the current date and time,
                                            // passed through RemoveIllegalCharacters_In_FileNames,
                                            // so each call creates a new empty file in the temp
                                            // folder; table 2's first column is the file type.
                                            sPath = oTools.RemoveIllegalCharacters_In_FileNames(System.IO.Path.GetTempPath() + "Testtemp" + System.DateTime.Now.ToString() + oDs.Tables[2].Rows[0][0].ToString());
                                            if (!System.IO.File.Exists(sPath))
                                                System.IO.File.Create(sPath).Dispose();
                                            oWinAPI = new CWinAPI();
                                            if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                            {
                                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                                            }
                                            else
                                            {
                                                iResult = -1;
                                                rsErr = WMsg.MsgManager.GetMessage("M_6999");  
                                                return iResult;
                                            }
                                        }
                                    }
                                    else eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer;


                            }
                            else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.PDFXchangeViewer)  // PDFXchange
                            {                                   
                                    sPath = oTools.RemoveIllegalCharacters_In_FileNames(System.IO.Path.GetTempPath() + "Testtemp.pdf");
                                    if (!System.IO.File.Exists(sPath))
                                        System.IO.File.Create(sPath).Dispose();
                                    oWinAPI = new CWinAPI();
                                    if (oWinAPI.NativeApplication_Exists(sPath, ref sMessage) == CEnum.ReturnCodes.SUCCESS)
                                    {
                                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.PDFXchangeViewer;
                                    }
                                    else
                                    {
                                            // When no PDF application is registered, composition 1
                                            // still falls back to Default.
                                            if (iFile_Composition == 1)
                                            {
                                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Default;
                                            }
                                            else
                                            {
                                                iResult = -1;
                                                rsErr = WMsg.MsgManager.GetMessage("M_6999");  
                                                return iResult;
                                            }
                                    }
                            }
                            else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.NativeViewer) // Native viewer
                            {                                
                                        if (oTools.Is_ApplicationExists(Tools.ExternalApplication.AutoCAD) == true)
                                        {
                                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                                        }
                                        else
                                        {
                                            // Without AutoCAD the native family returns Default
                                            // for composition 1 and Native otherwise, without
                                            // probing.
                                            if (iFile_Composition == 1)
                                            {
                                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Default;
                                            }
                                            else
                                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                                        }
                            }
                            else
                            {
                                // Unknown VIEWER_TYPE in the native family: Default for
                                // composition 1, otherwise a probe for the file type decides.
                                if (iFile_Composition == 1)
                                {
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Default;
                                }
                                else
                                {
                                    sPath = oTools.RemoveIllegalCharacters_In_FileNames(System.IO.Path.GetTempPath() + "Testtemp" + oDs.Tables[2].Rows[0][0].ToString());
                                    if (!System.IO.File.Exists(sPath))
                                        System.IO.File.Create(sPath).Dispose(); 
                                    oWinAPI = new CWinAPI();
                                     if (oWinAPI.NativeApplication_Exists(sPath, ref sMessage) == CEnum.ReturnCodes.SUCCESS)
                                    {
                                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                                    }
                                    else
                                    {
                                        iResult = -1;
                                        rsErr = WMsg.MsgManager.GetMessage("M_6999");  
                                        return iResult;
                                    }
                                }
                            }
                            break;

                        case (int)Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer: // AutoCAD 
                            // AutoCAD family: composition 1 gives Default; otherwise a probe file
                            // is created but not checked, and the result is Native.
                            if (iFile_Composition == 1)
                            {
                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Default;
                            }
                            else
                            {
                                if (oDs.Tables.Count >= 2 && oDs.Tables[2].Rows.Count > 0)
                                {
                                    sPath = System.IO.Path.GetTempPath() + "Testtemp" + oDs.Tables[2].Rows[0]["FILE_TYPE"].ToString();
                                }
                                if (!System.IO.File.Exists(sPath))
                                    System.IO.File.Create(sPath).Dispose();
                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                            }
                            break;
                        case (int)Shared.Enumerators.ControlSettings.ViewerSettings.NativeViewer: // Native Viewer

                            // NativeViewer family with the web type: a registered application
                            // gives Default or Native by composition, none gives WrenchViewer.
                            if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.WebViewer)  //Web
                            {
                                sPath = oTools.RemoveIllegalCharacters_In_FileNames(System.IO.Path.GetTempPath() + "Testtemp" + System.DateTime.Now.ToString() + oDs.Tables[2].Rows[0][0].ToString());
                                if (!System.IO.File.Exists(sPath))
                                    System.IO.File.Create(sPath).Dispose();                                
                                oWinAPI = new CWinAPI();
                                 if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                {
                                    if (iFile_Composition == 1)
                                    {
                                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Default;
                                    }
                                    else
                                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                                }
                                else
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer;

                            }
                            else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.PDFXchangeViewer)  // PDFXchange
                            {
                                // With the PDF type a registered application gives Default or
                                // Native by composition, and none gives PDFXchangeViewer.
                                sPath = oTools.RemoveIllegalCharacters_In_FileNames(System.IO.Path.GetTempPath() + "Testtemp" + oDs.Tables[2].Rows[0][0].ToString());
                                if (!System.IO.File.Exists(sPath))
                                    System.IO.File.Create(sPath).Dispose();                                
                                oWinAPI = new CWinAPI();
                                if (oWinAPI.NativeApplication_Exists(sPath, ref sMessage) == CEnum.ReturnCodes.SUCCESS)
                                {
                                    if (iFile_Composition == 1)
                                    {
                                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Default;

                                    }
                                    else
                                    {
                                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                                    }
                                }
                                else
                                {
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.PDFXchangeViewer;
                                }
                            }
                            else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.NativeViewer) // Native viewer
                            {
                                // The native type keeps NativeViewer unless composition is 1.
                                if (iFile_Composition == 1)
                                {
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Default;
                                }
                                else
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.NativeViewer;
                            }
                            else
                            {
                                sPath = oTools.RemoveIllegalCharacters_In_FileNames(System.IO.Path.GetTempPath() + "Testtemp" + oDs.Tables[2].Rows[0][0].ToString());
                                if (!System.IO.File.Exists(sPath))
                                    System.IO.File.Create(sPath).Dispose();
                                oWinAPI = new CWinAPI();
                                if (oWinAPI.NativeApplication_Exists(sPath, ref sMessage) == CEnum.ReturnCodes.SUCCESS)
                                {
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                                }
                                else
                                {
                                    iResult = -1;
                                    rsErr = WMsg.MsgManager.GetMessage("M_6999");
                                    return iResult;
                                }
                            }
                            break;

                        // Any other IS_WIN_SETTING value gives AutoCADViewer.
                        default:

                            eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                            break;
                    }
	                }
                else if(eViewMode == Shared.Enumerators.ControlSettings.ViewMode.Multiple)
	                {
	                    // Multiple mode reads only VIEWER_TYPE: web maps to PDFXchangeViewer,
	                    // native to Native and PDF-exchange to AutoCADViewer; any other value
	                    // leaves eViewerSetting as the caller passed it, and GetData's result is
	                    // returned.
	                    sSQL[0] = "*, SELECT USE_VIEWER,VIEWER_TYPE FROM SYS_CONFIG ;";
                        System.Data.DataSet dsData = new DataSet();
	                    iResult = oTools.GetData(oTools.Native, sSQL, ref dsData, ref rsErr);
	                    if (iResult == -1)
	                    {
	                        return iResult;
	                    }

                        if (dsData.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(dsData.Tables[0].Rows[0]["VIEWER_TYPE"].ToString(), out iViewerType);
                        }
                        if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.WebViewer)  //Web
                        {
                            eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.PDFXchangeViewer;
                        }
                        if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.NativeViewer)  //Native
                        {
                            eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                        }
                        if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.PDFXchangeViewer)  // PDFXchange
                        {
                            eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                        }
                    }
	            else 
	                {
                        // Other modes depend only on whether the log-on server has a non-empty
                        // FILE_VIEW_URL in CONFIG_JVUE.
                        sSQL = new string[1];
                        sSQL[0] = "*, SELECT  FILE_VIEW_URL FROM CONFIG_JVUE WHERE SERVER_ID = " + oTools.LogOnServerID.ToString();
	                    iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref rsErr);
	                    if (iResult == -1)
	                    {
	                        return iResult;
	                    }
	                    if(oDs == null || oDs.Tables == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0 || oDs.Tables[0].Rows[0]["FILE_VIEW_URL"].ToString() == "" )
		                {

                            eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
		                    iResult = 1;
		                    return iResult;
		                }

                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer;
                        iResult = 1;
                        return iResult;
	                }
             }
            catch (Exception exc)
            {
                iResult = -1;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "FileManager", "FileManager");
                }
                catch { }
                rsErr = exc.Message;
            }
            finally
            {
                oDs = null;
                sSQL = null;
                oWinAPI = null;
            }
            return iResult;
        }
        /// <summary>
        /// Works out the viewer for a file extension the way the document overload does in Single
        /// mode, without composition or signature checks: the IS_WIN_SETTING of the extension's
        /// FILE_TYPE_MASTER row, or SYS_CONFIG USE_VIEWER, combined with VIEWER_TYPE and probes of
        /// temp files named Testtemp plus the extension. View_File, View_RecycleBinFile and View
        /// call it. Returns GetData's result on success, or -1 with rsErr set.
        /// </summary>
        public int GetViewer(string sFileExtension, Shared.Enumerators.ControlSettings.ViewMode eViewMode, ref Shared.Enumerators.ControlSettings.ViewerSettings eViewerSetting, ref string rsErr)
        {
            string[] sSQL = new string[3];
            int iResult = -1;
            int iIsWinSetting = -1;
            int iViewerType = -1;
             System.Data.DataSet oDs = new DataSet();
            WBizLogics.CWinAPI oWinAPI = null;
            string sPath = string.Empty;
            try
            {
                // sSQL[0] holds two statements: table 0 is SYS_CONFIG and table 1 the
                // FILE_TYPE_MASTER row for the extension.
                sSQL[0] = "*, SELECT USE_VIEWER,VIEWER_TYPE FROM SYS_CONFIG; SELECT IS_WIN_SETTING FROM FILE_TYPE_MASTER WHERE FILE_TYPE= N'" + oTools.CompileSQL(sFileExtension) + " '";
                iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref rsErr);
                if (iResult == -1)
                {
                    return iResult;
                }
                if (oDs == null && oDs.Tables == null && oDs.Tables.Count == 0 && oDs.Tables[0].Rows.Count == 0)
                {
                    iResult = -1;
                    rsErr = WMsg.MsgManager.GetMessage("M_6017");
                    return iResult;
                }
                             
                              
                if (oDs.Tables[1] != null && oDs.Tables[1].Rows != null && oDs.Tables[1].Rows.Count != 0 && oDs.Tables[1].Rows[0][0] != DBNull.Value && oDs.Tables[1].Rows[0][0] != string.Empty)
                    iIsWinSetting = Convert.ToInt32(oDs.Tables[1].Rows[0]["IS_WIN_SETTING"].ToString());
                else
                    iIsWinSetting = Convert.ToInt32(oDs.Tables[0].Rows[0]["USE_VIEWER"].ToString());

                 // A VIEWER_TYPE that does not parse becomes 0.
                 Int32.TryParse(oDs.Tables[0].Rows[0]["VIEWER_TYPE"].ToString(), out iViewerType);

                switch (iIsWinSetting)
                {
                    case (int)Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer: //Wrench Viewer

                        // The web type needs a CONFIG_JVUE row; that query replaces oDs.
                        if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.WebViewer)  //Web
                        {
                                sSQL = new string[1];
                                sSQL[0] = "*,select * from CONFIG_JVUE";
                                iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref rsErr);
                                if (iResult == -1)
                                {
                                    return iResult;
                                }
                                if (oDs == null || oDs.Tables == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                                {
                                    iResult = -1;
                                    rsErr = WMsg.MsgManager.GetMessage("M_6999");
                                    return iResult;
                                }
                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer;

                        }
                        else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.PDFXchangeViewer)  // PDFXchange
                        {
                                oWinAPI = new CWinAPI();
                                sPath = System.IO.Path.GetTempPath() + "Testtemp.pdf";
                                if (!System.IO.File.Exists(sPath)) System.IO.File.Create(sPath).Dispose();
                                oWinAPI = new CWinAPI();
                                if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                {
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.PDFXchangeViewer;
                                }
                                else
                                {
                                    iResult = -1;
                                    rsErr = WMsg.MsgManager.GetMessage("M_6999");
                                    return iResult;
                                }

                        }
                        else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.NativeViewer) // Native viewer
                        {                                
                                if (oTools.Is_ApplicationExists(Tools.ExternalApplication.AutoCAD) == true)
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                                else
                                {
                                    iResult = -1;
                                    rsErr = WMsg.MsgManager.GetMessage("M_6999");  
                                    return iResult;
                                }

                        }
                        else
                        {
                            iResult = -1;
                            rsErr = WMsg.MsgManager.GetMessage("M_7453");
                            return iResult;
                        }
                        break;
                    case (int)Shared.Enumerators.ControlSettings.ViewerSettings.Native: //Native

                        // Native family with the web type: a CONFIG_JVUE row gives WrenchViewer;
                        // without one a time-stamped probe file decides between Native and M_6999.
                        if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.WebViewer)  //Web
                        {
                                sSQL = new string[1];
                                sSQL[0] = "*,select * from CONFIG_JVUE";
                                iResult = oTools.GetData(oTools.Native, sSQL, ref oDs, ref rsErr);
                                if (iResult == -1)
                                {
                                    return iResult;
                                }
                                if (oDs == null || oDs.Tables == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                                {
                                    oWinAPI = new CWinAPI();
                                    sPath = oTools.RemoveIllegalCharacters_In_FileNames(System.IO.Path.GetTempPath() + "Testtemp" + System.DateTime.Now.ToString() + sFileExtension);
                                    if (!System.IO.File.Exists(sPath))
                                        System.IO.File.Create(sPath).Dispose();
                                    oWinAPI = new CWinAPI();
                                    if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                    {
                                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                                    }
                                    else
                                    {
                                        iResult = -1;
                                        rsErr = WMsg.MsgManager.GetMessage("M_6999");
                                        return iResult;
                                    }
                                }
                                else eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer;
                        }
                        else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.PDFXchangeViewer)  // PDFXchange
                        {

                            oWinAPI = new CWinAPI();
                            sPath = System.IO.Path.GetTempPath() + "Testtemp.pdf";
                            if (!System.IO.File.Exists(sPath))
                                System.IO.File.Create(sPath).Dispose();
                            oWinAPI = new CWinAPI();
                            if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                            {
                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.PDFXchangeViewer;
                            }
                            else
                            {
                                iResult = -1;
                                rsErr = WMsg.MsgManager.GetMessage("M_6999");
                                return iResult;
                            }

                        }
                        else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.NativeViewer) // Native viewer
                        {
                           
                            // The native type picks AutoCADViewer when AutoCAD is installed, else
                            // Native, without probing.
                            if (oTools.Is_ApplicationExists(Tools.ExternalApplication.AutoCAD) == true)
                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                            else
                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;

                        }
                        else
                        {
                                oWinAPI = new CWinAPI();
                                sPath = System.IO.Path.GetTempPath() + "Testtemp" + sFileExtension;
                                if (!System.IO.File.Exists(sPath))
                                    System.IO.File.Create(sPath).Dispose();
                                oWinAPI = new CWinAPI();
                                if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                {
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                                }
                                else
                                {
                                    iResult = -1;
                                    rsErr = WMsg.MsgManager.GetMessage("M_6999");  
                                    return iResult;
                                }
                        }                            
                        break;
                    // The AutoCAD family here requires a registered application for the extension
                    // and answers Native, unlike the document overload, which creates the probe
                    // without checking it.
                    case (int)Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer: // AutoCAD 
                        oWinAPI = new CWinAPI();
                        sPath = System.IO.Path.GetTempPath() + "Testtemp" + sFileExtension;
                        if (!System.IO.File.Exists(sPath))
                            System.IO.File.Create(sPath).Dispose();
                        oWinAPI = new CWinAPI();
                        if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                            eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                        else
                        {
                            iResult = -1;
                            rsErr = WMsg.MsgManager.GetMessage("M_6999");
                            return iResult;
                        }
                        break;

                    case (int)Shared.Enumerators.ControlSettings.ViewerSettings.NativeViewer: // Native Viewer

                        // NativeViewer family: with the web or PDF type a registered application
                        // gives Native, otherwise WrenchViewer or PDFXchangeViewer respectively.
                        if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.WebViewer) 
                        {
                                oWinAPI = new CWinAPI();
                                sPath = System.IO.Path.GetTempPath() + "Testtemp" + sFileExtension;
                                if (!System.IO.File.Exists(sPath))
                                    System.IO.File.Create(sPath).Dispose();
                                oWinAPI = new CWinAPI();
                                if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                                else
                                    eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.WrenchViewer;
                        }
                        else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.PDFXchangeViewer)  // PDFXchange
                        {
                            oWinAPI = new CWinAPI();
                            sPath = System.IO.Path.GetTempPath() + "Testtemp" + sFileExtension;
                            if (!System.IO.File.Exists(sPath))
                                System.IO.File.Create(sPath).Dispose();
                            oWinAPI = new CWinAPI();
                            if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                            else
                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.PDFXchangeViewer;

                        }
                        else if (iViewerType == (int)Shared.Enumerators.ControlSettings.ViewerSettingsType.NativeViewer) // Native viewer
                            eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.NativeViewer;
                        else
                        {
                            // An unknown VIEWER_TYPE probes the shared .pdf file rather than the
                            // file's own extension.
                            oWinAPI = new CWinAPI();
                            sPath = System.IO.Path.GetTempPath() + "Testtemp.pdf";
                            if (!System.IO.File.Exists(sPath))
                                System.IO.File.Create(sPath).Dispose();
                            oWinAPI = new CWinAPI();
                            if (oWinAPI.NativeApplication_Exists(sPath, ref rsErr) == CEnum.ReturnCodes.SUCCESS)
                                eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.Native;
                            else
                            {
                                iResult = -1;
                                rsErr = WMsg.MsgManager.GetMessage("M_6999");
                                return iResult;
                            }
                        }
                        break;
                    default:

                        eViewerSetting = Shared.Enumerators.ControlSettings.ViewerSettings.AutoCADViewer;
                        break;
                }                
                     
            }
            catch (Exception exc)
            {
                iResult = -1;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "FileManager", "FileManager");
                }
                catch { }
                rsErr = exc.Message;
            }
            finally
            {
                oDs.Dispose();
                sSQL = null;
                oWinAPI = null;
            }
            return iResult;
        }
        /// <summary>
        /// For every server that already holds a replica of the main document's file, raises a
        /// replication request for iFileID with live and forced replication switched off. Each
        /// request's result overwrites iRetval and is then discarded, so the method returns 1
        /// whenever the lookup succeeds, and rsErrorOnFailure may still hold the last request's
        /// message.
        /// </summary>
        public int CheckAndRaiseReplicationRequest(int iMainDocId, int iFileID, bool bNeedLiveReplication, bool bisForceReplicate, string sDestinationFileName, int iFileEncrypted, ref string rsErrorOnFailure)
        {
            int iRetval = 0;
            string[] arSql = new string[1];
            System.Data.DataSet oDs = new DataSet();
            int iServerId = 0;
            try
            {
                arSql[0] = "*,SELECT SERVER_ID FROM FILE_REPLICA FR INNER JOIN DOC_INFO DI ON FR.FILE_ID=DI.FILE_ID WHERE DI.IDOC_ID =  N'" + iMainDocId.ToString() + "'";
                if (oTools.GetData(oTools.Native, arSql, ref oDs, ref rsErrorOnFailure) < 1) throw new Exception(rsErrorOnFailure);
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in oDs.Tables[0].Rows )
                    {
                        int.TryParse(dr["SERVER_ID"].ToString(), out iServerId);
                        iRetval = RaiseReplicationRequest(iFileID, iServerId, false, false, sDestinationFileName, iFileEncrypted, ref rsErrorOnFailure);
                    }
                }
                iRetval = 1;
            }
            catch (Exception exc)
            {
                iRetval = -1;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "FileManager", "FileManager");
                }
                catch { }
                rsErrorOnFailure = exc.Message;
            }
            finally
            {
                arSql = null;
            }
            return iRetval;
        }

        /// <summary>
        /// Raises a request for iFileID, with live and forced replication switched off and
        /// iFileEncrypted 0, to every enabled replication server except the log-on server.
        /// Per-server results are discarded; 1 is returned whenever the server list loads.
        /// </summary>
        public int RaiseReplicationRequestWithoutProjectRef(int iFileID, string sDestinationFileName, ref string rsErrorOnFailure)
        {
            int iRetval = -1;
            string[] arSql = new string[1];
            System.Data.DataSet oDs = new DataSet();
            int iServerId = 0;
            try
            {
                arSql[0] = "*,SELECT SERVER_ID, SERVER_DESC, REMARKS FROM SERVER_MST WHERE DISABLED = 0 AND ALLOW_REPLICATION = 1 AND SERVER_ID <>  N'" + oTools.LogOnServerID.ToString() + "' ORDER BY SERVER_DESC";
                if (oTools.GetData(oTools.Native, arSql, ref oDs, ref rsErrorOnFailure) < 1) throw new Exception(rsErrorOnFailure);
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in oDs.Tables[0].Rows)
                    {
                        int.TryParse(dr["SERVER_ID"].ToString(), out iServerId);
                        iRetval = RaiseReplicationRequest(iFileID, iServerId, false, false, sDestinationFileName, 0, ref rsErrorOnFailure);
                    }
                }
                iRetval = 1;
            }
            catch (Exception exc)
            {
                iRetval = -1;
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "FileManager", "FileManager");
                }
                catch { }
                rsErrorOnFailure = exc.Message;
            }
            finally
            {
                arSql = null;
            }
            return iRetval;
        }

        /// <summary>
        /// Builds a signature string from a file's leading bytes for six extensions: 6 bytes for
        /// .ASM and .DWG, 16 for .DOC and .XLS, 14 for .DOCX and .XLSX. Each byte is appended as
        /// its decimal value with no separator, e.g. bytes 1, 2, 30 give "1230". A missing file
        /// sets M_6235, a read error M_5669 and any other extension a fixed message; each of those
        /// returns an empty string, which callers treat as no signature.
        /// </summary>
        public string GetSignature(string sFilePath, ref string sErr)
        {
            string sSignature = string.Empty;
            if (Path.GetExtension(sFilePath).ToUpper() == ".ASM")
            {
                if (File.Exists(sFilePath))
                {
                    try
                    {
                        // FileMode.Open alone requests read and write access, so a read-only or
                        // locked file ends in the catch with M_5669; bytes a short file does not
                        // fill stay 0 and add "0" each.
                        System.IO.FileStream oFileStream = new FileStream(sFilePath, FileMode.Open);
                        byte[] oBytSignature = new byte[6];
                        oFileStream.Read(oBytSignature, 0, 6);
                        oFileStream.Flush();
                        oFileStream.Close();
                        oFileStream.Dispose();

                        foreach (byte bytValue in oBytSignature)
                        {
                            sSignature += bytValue.ToString();
                        }
                        return sSignature;
                    }
                    catch (System.Exception)
                    {
                        sErr = MsgManager.GetMessage("M_5669");
                        return sSignature;
                    }
                }
                else
                {
                    sErr = MsgManager.GetMessage("M_6235");
                    return sSignature;
                }
            }
            else if (Path.GetExtension(sFilePath).ToUpper() == ".DOC")
            {
                if (File.Exists(sFilePath))
                {
                    try
                    {
                        System.IO.FileStream oFileStream = new FileStream(sFilePath, FileMode.Open);
                        byte[] oBytSignature = new byte[16];
                        oFileStream.Read(oBytSignature, 0, 16);
                        oFileStream.Close();

                        foreach (byte bytValue in oBytSignature)
                        {
                            sSignature += bytValue.ToString();
                        }
                        return sSignature;
                    }
                    catch (System.Exception)
                    {
                        sErr = MsgManager.GetMessage("M_5669");
                        return sSignature;
                    }
                }
                else
                {
                    sErr = MsgManager.GetMessage("M_6235");
                    return sSignature;
                }
            }
            else if (Path.GetExtension(sFilePath).ToUpper() == ".XLS")
            {
                if (File.Exists(sFilePath))
                {
                    try
                    {
                        System.IO.FileStream oFileStream = new FileStream(sFilePath, FileMode.Open);
                        byte[] oBytSignature = new byte[16];
                        oFileStream.Read(oBytSignature, 0, 16);
                        oFileStream.Close();

                        foreach (byte bytValue in oBytSignature)
                        {
                            sSignature += bytValue.ToString();
                        }
                        return sSignature;
                    }
                    catch (System.Exception)
                    {
                        sErr = MsgManager.GetMessage("M_5669");
                        return sSignature;
                    }
                }
                else
                {
                    sErr = MsgManager.GetMessage("M_6235");
                    return sSignature;
                }
            }
            else if (Path.GetExtension(sFilePath).ToUpper() == ".DOCX")
            {
                if (File.Exists(sFilePath))
                {
                    try
                    {
                        System.IO.FileStream oFileStream = new FileStream(sFilePath, FileMode.Open);
                        byte[] oBytSignature = new byte[14];
                        oFileStream.Read(oBytSignature, 0, 14);
                        oFileStream.Close();

                        foreach (byte bytValue in oBytSignature)
                        {
                            sSignature += bytValue.ToString();
                        }
                        return sSignature;
                    }
                    catch (System.Exception)
                    {
                        sErr = MsgManager.GetMessage("M_5669");
                        return sSignature;
                    }
                }
                else
                {
                    sErr = MsgManager.GetMessage("M_6235");
                    return sSignature;
                }
            }
            else if (Path.GetExtension(sFilePath).ToUpper() == ".XLSX")
            {
                if (File.Exists(sFilePath))
                {
                    try
                    {
                        System.IO.FileStream oFileStream = new FileStream(sFilePath, FileMode.Open);
                        byte[] oBytSignature = new byte[14];
                        oFileStream.Read(oBytSignature, 0, 14);
                        oFileStream.Close();

                        foreach (byte bytValue in oBytSignature)
                        {
                            sSignature += bytValue.ToString();
                        }
                        return sSignature;
                    }
                    catch (System.Exception)
                    {
                        sErr = MsgManager.GetMessage("M_5669");
                        return sSignature;
                    }
                }
                else
                {
                    sErr = MsgManager.GetMessage("M_6235");
                    return sSignature;
                }
            }
            else if (Path.GetExtension(sFilePath).ToUpper() == ".DWG")
            {
                if (File.Exists(sFilePath))
                {
                    try
                    {
                        System.IO.FileStream oFileStream = new FileStream(sFilePath, FileMode.Open);
                        byte[] oBytSignature = new byte[6];
                        oFileStream.Read(oBytSignature, 0, 6);
                        oFileStream.Close();

                        foreach (byte bytValue in oBytSignature)
                        {
                            sSignature += bytValue.ToString();
                        }
                        return sSignature;
                    }
                    catch (System.Exception)
                    {
                        sErr = MsgManager.GetMessage("M_5669");
                        return sSignature;
                    }
                }
                else
                {
                    sErr = MsgManager.GetMessage("M_6235");
                    return sSignature;
                }
            }
            else
            {
                // For other extensions GetApplicationName and GetViewer get an empty signature and
                // fall back to the first matching row.
                sErr = "Cannot check Specified Filetype's Signature.";
                return sSignature;
            }
        }
        #endregion

        #endregion
    }
    #endregion
}
