/*
 * Gives the rest of the program one object for database work, error logging and status text,
 * server lookups, vault file copies with optional per-file encryption, and a few machine and
 * file-system checks. Database helpers either open a fresh connection from Native or take one from
 * the caller and dispose it when done, and multi-statement writes share one transaction. Vault
 * transfers read the whole source into memory, decrypt and/or encrypt it with an AES key made from
 * GenoKey and a file id, then write the result, creating folders as needed. Most methods catch
 * failures, log them to a file in the temp folder and return -1 or false.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;
using MySqlConnector;
using SqlServer;

namespace Shared
{
    #region CLASS Tools
    /// <summary>
    /// The host's tool box: database access, log-on values and vault transfers. Every vault of this
    /// installation lives on this machine, so a server URL only names the server and paths are used directly.
    /// </summary>
    public class Tools
    {
        #region Global Variables
        public enum ExternalApplication { AutoCAD }
        /// <summary>
        /// Header at the start of every file Transfer encrypts; IsEncrypted compares a file's first
        /// bytes with it, and the 16-byte IV follows directly after it.
        /// </summary>
        private static readonly byte[] arEncryptedMark = Encoding.ASCII.GetBytes("FMAES1");
        private string sConnectionString;
        private string sLoginURL;
        public string LoginName;
        public string ApplicationName = "FileManager";
        public string GenoKey;
        public int LogOnServerID;
        public int MainServerID;
        public int ServerID;
        public int ServerIDOfLoginURL = 0;
        public string sharedDriveLetter = string.Empty;
        public string sharedPath = string.Empty;
        /// <summary>
        /// Assigned by the host after construction; Program sets a PDF viewer here before it
        /// creates FileManager.
        /// </summary>
        public IShowObjects oIShowObj = null;
        #endregion

        #region Constructor
        public Tools(string vsConnectionString, string vsLoginName, string vsGenoKey, int viLogOnServerID, int viMainServerID, string vsLoginURL)
        {
            sConnectionString = vsConnectionString;
            LoginName = vsLoginName;
            GenoKey = vsGenoKey;
            LogOnServerID = viLogOnServerID;
            // ServerID starts equal to the log-on server and, being public, may be changed later
            // by callers.
            ServerID = viLogOnServerID;
            MainServerID = viMainServerID;
            sLoginURL = vsLoginURL;
        }
        #endregion

        #region Database Functions
        /// <summary>A new connection to the database on every call (pooled by the client).</summary>
        public MySqlConnection Native
        {
            // Callers own the connection they get: they dispose it themselves or hand it to
            // GetData or ExecuteSQL, which dispose it.
            get { return new MySqlConnection(sConnectionString); }
        }

        /// <summary>
        /// Each entry has the form flag,SQL: a flag of '*' before the first comma loads rows (for
        /// example "*,SELECT * FROM FILE_INDEX"), any other flag loads only the column schema, and
        /// every statement TSql.Split yields from the rest becomes one table. The passed connection
        /// is disposed at the end and can't be reused.
        /// </summary>
        public int GetData(MySqlConnection oConn, string[] arSQL, ref DataSet ds, ref string sErr)
        {
            try
            {
                ds = new DataSet();
                using (oConn)
                {
                    oConn.Open();
                    foreach (string sEntry in arSQL)
                    {
                        if (sEntry == null) continue;
                        // With no comma this is -1, so the whole entry is taken as SQL, but
                        // Substring(0, -1) below then throws and the call returns -1.
                        int iComma = sEntry.IndexOf(',');
                        foreach (string sStatement in TSql.Split(sEntry.Substring(iComma + 1)))
                        {
                            string sSQL = TSql.Translate(oConn, sStatement);
                            // Statements that translate to blank text are skipped before a table
                            // is created, so they use up no table number.
                            if (sSQL.Trim().Length == 0) continue;
                            // Tables are numbered by position across all entries, TS_Table00,
                            // TS_Table01 and so on; from the 100th on the number simply grows
                            // (TS_Table100).
                            DataTable oDt = new DataTable("TS_Table" + ds.Tables.Count.ToString("00"));
                            using (MySqlDataAdapter oDa = new MySqlDataAdapter(sSQL, oConn))
                            {
                                if (sEntry.Substring(0, iComma).Trim() == "*") oDa.Fill(oDt); else oDa.FillSchema(oDt, SchemaType.Source);
                            }
                            ds.Tables.Add(oDt);
                        }
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, string.Join(";", arSQL), "GetData", "Tools");
                return -1;
            }
        }

        public int ExecuteSQL(MySqlConnection oConn, string[] arSQL, ref string[] arResult, ref string sErr)
        {
            try
            {
                using (oConn)
                {
                    oConn.Open();
                    // All statements share this transaction: any exception skips Commit, and
                    // disposing the uncommitted transaction rolls every statement back. arResult
                    // lines up with arSQL by index, and null or blank entries keep a null result.
                    using (MySqlTransaction oTrans = oConn.BeginTransaction())
                    {
                        arResult = new string[arSQL.Length];
                        for (int i = 0; i < arSQL.Length; i++)
                        {
                            if (arSQL[i] != null && arSQL[i].Trim().Length > 0) arResult[i] = TSql.Execute(oTrans, arSQL[i]).ToString();
                        }
                        oTrans.Commit();
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, string.Join(";", arSQL), "ExecuteSQL", "Tools");
                return -1;
            }
        }

        /// <summary>Makes a value safe inside N'...'.</summary>
        public string CompileSQL(string sValue)
        {
            // Only doubles each single quote, so "it's" becomes "it''s"; the surrounding quotes
            // are not added, and a null value throws.
            return sValue.Replace("'", "''");
        }

        /// <summary>Takes the next number from a counter column and advances it.</summary>
        public int GetNextID(string sColumn, string sTable, ref int iID, ref string sErr)
        {
            try
            {
                using (MySqlConnection oConn = Native)
                {
                    oConn.Open();
                    using (MySqlTransaction oTrans = oConn.BeginTransaction())
                    {
                        // FOR UPDATE locks the counter row until Commit, so another caller doing
                        // the same waits and then reads the advanced value.
                        using (MySqlCommand oCmd = new MySqlCommand("SELECT " + sColumn + " FROM " + sTable + " FOR UPDATE", oConn, oTrans))
                        {
                            // The number handed out is the one before the increment: a counter at
                            // 41 gives iID 41 and leaves 42. An empty table gives null here, which
                            // converts to 0.
                            iID = Convert.ToInt32(oCmd.ExecuteScalar());
                        }
                        // The update has no WHERE clause, so the table must hold a single counter
                        // row; with several, every row is advanced.
                        TSql.Execute(oTrans, "UPDATE " + sTable + " SET " + sColumn + " = " + sColumn + " + 1");
                        oTrans.Commit();
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, sColumn, "GetNextID", "Tools");
                return -1;
            }
        }

        /// <summary>The database server's date and time.</summary>
        public int GetDate(ref string sDate, ref string sErr)
        {
            try
            {
                // The invariant culture and 24-hour pattern keep the text independent of the
                // machine's regional settings.
                sDate = Convert.ToDateTime(TSql.Query(Native, "SELECT NOW()").Rows[0][0]).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, "", "GetDate", "Tools");
                return -1;
            }
        }
        #endregion

        #region Messages
        public void ErrorLog(string sDetails, string sMessage, string sExtra, string sModule, string sClass)
        {
            // Each call appends the time, [Class.Module], the message and the extra text on one
            // line, then the full details on the next. There is no try here, so a failure to write
            // the log escapes from the catch block that called it.
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "FileManager_Error.log"), string.Format("{0:u} [{1}.{2}] {3} {4}{5}{6}{5}", DateTime.Now, sClass, sModule, sMessage, sExtra, Environment.NewLine, sDetails));
        }

        public string GetMessage(string sMessage, int iCode, bool bWithCode)
        {
            // With bWithCode the code goes in brackets: ("Not found", 3, true) gives "Not found
            // (3)".
            return bWithCode ? sMessage + " (" + iCode.ToString() + ")" : sMessage;
        }

        /// <summary>Shows the status text; there is no host window here, so it goes to the console.</summary>
        public void Msg(string sText)
        {
            // Empty text prints nothing, so Msg() without arguments leaves the console unchanged;
            // null text throws.
            if (sText.Length > 0) Console.WriteLine(sText);
        }

        public void Msg()
        {
            Msg(string.Empty);
        }
        #endregion

        #region Servers
        public int GetLoginServerIDUsingURL(ref string sErr)
        {
            try
            {
                // The first matching row wins; with none, the thrown exception is caught and
                // ServerIDOfLoginURL keeps its previous value.
                DataTable oDt = TSql.Query(Native, "SELECT SERVER_ID FROM SERVER_MST WHERE SERVER_URL = @P0", sLoginURL);
                if (oDt.Rows.Count == 0) throw new Exception("No server has the login URL " + sLoginURL);
                ServerIDOfLoginURL = Convert.ToInt32(oDt.Rows[0]["SERVER_ID"]);
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, "", "GetLoginServerIDUsingURL", "Tools");
                return -1;
            }
        }

        public void GetLogOnServerDetails(ref string sServerName, ref string sServerURL, ref string sExtServerURL, ref string sVaultPath)
        {
            try
            {
                DataTable oDt = TSql.Query(Native, "SELECT SERVER_DESC, SERVER_URL, EXT_SERVER_URL, SERVER_VAULT_PATH FROM SERVER_MST WHERE SERVER_ID = @P0", LogOnServerID);
                // A missing row or a failed query leaves the ref values as the caller passed them,
                // and the caller can't tell, since errors are only logged.
                if (oDt.Rows.Count == 0) return;
                sServerName = oDt.Rows[0]["SERVER_DESC"].ToString();
                sServerURL = oDt.Rows[0]["SERVER_URL"].ToString();
                sExtServerURL = oDt.Rows[0]["EXT_SERVER_URL"].ToString();
                sVaultPath = oDt.Rows[0]["SERVER_VAULT_PATH"].ToString().Trim();
                // Adds one separator when the path doesn't end in one: on Windows "D:\Vault"
                // becomes "D:\Vault\", while an empty path stays empty.
                if (sVaultPath.Length > 0 && !sVaultPath.EndsWith("/") && !sVaultPath.EndsWith("\\")) sVaultPath += Path.DirectorySeparatorChar;
            }
            catch (Exception e)
            {
                ErrorLog(e.ToString(), e.Message, "", "GetLogOnServerDetails", "Tools");
            }
        }

        /// <summary>1 when FILE_INDEX holds the file, so it may be copied here.</summary>
        public int CanCopyFileToLocalServer(int iFileID, ref string sErr)
        {
            try
            {
                // Checks only that the id is listed in FILE_INDEX, not whether its server is
                // enabled or its vault file is present.
                if (TSql.Query(Native, "SELECT FILE_ID FROM FILE_INDEX WHERE FILE_ID = @P0", iFileID).Rows.Count == 0) throw new Exception("File " + iFileID.ToString() + " does not exist");
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, "", "CanCopyFileToLocalServer", "Tools");
                return -1;
            }
        }

        /// <summary>1 when an enabled server holds the file (its own server or a finished replica), else -1: it can't be copied.</summary>
        public int ValidateCopyFileToLocalServer(int iFileID)
        {
            // @P0 is used in both halves of the UNION; a replica counts only once its VAULT_PATH
            // is set, as CopyBetweenServers does.
            string sSQL = @"SELECT FI.FILE_ID FROM FILE_INDEX FI INNER JOIN SERVER_MST SM ON SM.SERVER_ID = FI.SERVER_ID WHERE FI.FILE_ID = @P0 AND SM.DISABLED = 0
                UNION SELECT FR.FILE_ID FROM FILE_REPLICA FR INNER JOIN SERVER_MST SM ON SM.SERVER_ID = FR.SERVER_ID WHERE FR.FILE_ID = @P0 AND FR.VAULT_PATH IS NOT NULL AND SM.DISABLED = 0";
            return ValidateCopy(sSQL, iFileID);
        }

        /// <summary>1 when FILE_INDEX holds a vault path for the file, whatever the state of its server, else -1.</summary>
        public int ValidateCopyBinFileToLocalServer(int iFileID)
        {
            return ValidateCopy("SELECT FILE_ID FROM FILE_INDEX WHERE FILE_ID = @P0 AND VAULT_PATH IS NOT NULL", iFileID);
        }

        private int ValidateCopy(string sSQL, int iFileID)
        {
            try
            {
                // A query error also gives -1, so callers can't tell a failed check from a file
                // that can't be copied.
                return TSql.Query(Native, sSQL, iFileID).Rows.Count > 0 ? 1 : -1;
            }
            catch (Exception e)
            {
                ErrorLog(e.ToString(), e.Message, "", "ValidateCopy", "Tools");
                return -1;
            }
        }

        /// <summary>Live replication: copies the file into the target server's vault and records the replica's vault path.</summary>
        public int CopyBetweenServers(int iFileID, int iTargetServerID, string sDestinationFileName, int iFileEncrypted, ref string sErr)
        {
            try
            {
                // Each table is filtered to one row, so a row comes back only when both the file
                // and the target server exist.
                DataTable oDt = TSql.Query(Native, "SELECT FI.VAULT_PATH, SM.SERVER_VAULT_PATH FROM FILE_INDEX FI, SERVER_MST SM WHERE FI.FILE_ID = @P0 AND SM.SERVER_ID = @P1", iFileID, iTargetServerID);
                if (oDt.Rows.Count == 0) throw new Exception("File " + iFileID.ToString() + " or server " + iTargetServerID.ToString() + " does not exist");
                string sSource = oDt.Rows[0]["VAULT_PATH"].ToString();
                // Only the file-name part is kept: vault "D:\V" and source "C:\A\12_plan.pdf" give
                // "D:\V/12_plan.pdf". The bytes are copied unchanged, so an encrypted file stays
                // under the key of its own file id.
                string sTarget = oDt.Rows[0]["SERVER_VAULT_PATH"].ToString().TrimEnd('/', '\\') + "/" + GetFileNamePart(string.IsNullOrEmpty(sDestinationFileName) ? sSource : sDestinationFileName);
                // The file is written before the database update, so if the update fails the copy
                // stays in the target vault while -1 is returned.
                WriteFile(sTarget, File.ReadAllBytes(sSource));
                using (MySqlConnection oConn = Native)
                {
                    oConn.Open();
                    using (MySqlTransaction oTrans = oConn.BeginTransaction())
                    {
                        // Only an existing FILE_REPLICA row for this file and server changes; when
                        // there is none, nothing is recorded and 1 is still returned.
                        TSql.Execute(oTrans, "UPDATE FILE_REPLICA SET VAULT_PATH = @P0, PROCESSED_ON = NOW(), STATUS = 2, REMARKS = 'Replicated' WHERE FILE_ID = @P1 AND SERVER_ID = @P2", sTarget, iFileID, iTargetServerID);
                        oTrans.Commit();
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, "", "CopyBetweenServers", "Tools");
                return -1;
            }
        }
        #endregion

        #region Vault Transfers
        public int PutFile(string sSource, string sDestination, object oURL, ref string sErr)
        {
            // A plain copy with no key involved, so an encrypted source arrives still encrypted.
            return Transfer(sSource, sDestination, 0, 0, ref sErr);
        }

        public int GetFile(string sSource, string sDestination, object oURL, ref string sErr)
        {
            return Transfer(sSource, sDestination, 0, 0, ref sErr);
        }

        public int FileEncrypt(string sSource, string sDestination, int iFileID, object oURL, ref string sErr)
        {
            // Encrypts under the key of iFileID and takes the source as plain data.
            return Transfer(sSource, sDestination, 0, iFileID, ref sErr);
        }

        public int FileDecrypt(string sSource, string sDestination, int iFileID, object oURL, ref string sErr)
        {
            // The source must start with the mark, or Transfer fails; the output is written as
            // plain data.
            return Transfer(sSource, sDestination, iFileID, 0, ref sErr);
        }

        /// <summary>Copies a vault file; an encrypted one is encrypted again under the id its new name starts with.</summary>
        public int CloneFile(string sSource, string sDestination, object oURL, ref string sErr)
        {
            if (!File.Exists(sSource) || !IsEncrypted(sSource)) return Transfer(sSource, sDestination, 0, 0, ref sErr);
            // The ids come from the file names, so "12_a.pdf" cloned to "15_a.pdf" is decrypted
            // with the key of 12 and encrypted with the key of 15. A name that doesn't start with
            // an integer before '_' makes int.Parse throw here, outside any catch, so the
            // exception reaches the caller.
            return Transfer(sSource, sDestination, GetFileIDPart(sSource), GetFileIDPart(sDestination), ref sErr);
        }

        public int KillFile(string sPath, object oURL, ref string sErr)
        {
            try
            {
                if (File.Exists(sPath))
                {
                    // Attributes are cleared first because File.Delete refuses a read-only file; a
                    // file that doesn't exist counts as success.
                    File.SetAttributes(sPath, FileAttributes.Normal);
                    File.Delete(sPath);
                }
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, "", "KillFile", "Tools");
                return -1;
            }
        }

        /// <summary>Copies a file, decrypting it with the key of iDecryptID and encrypting it with the key of iEncryptID (0 = as it is).</summary>
        private int Transfer(string sSource, string sDestination, int iDecryptID, int iEncryptID, ref string sErr)
        {
            try
            {
                byte[] arData = File.ReadAllBytes(sSource);
                if (iDecryptID > 0)
                {
                    if (!IsEncrypted(sSource)) throw new Exception("The file " + sSource + " is not encrypted");
                    using (Aes oAes = CreateAes(iDecryptID))
                    {
                        byte[] arIV = new byte[16];
                        // Encrypted layout: the 6-byte mark, the 16-byte IV, then the cipher text
                        // from offset 22 to the end.
                        Array.Copy(arData, arEncryptedMark.Length, arIV, 0, 16);
                        oAes.IV = arIV;
                        int iOffset = arEncryptedMark.Length + 16;
                        using (ICryptoTransform oDecryptor = oAes.CreateDecryptor()) arData = oDecryptor.TransformFinalBlock(arData, iOffset, arData.Length - iOffset);
                    }
                }
                // Decrypting before encrypting lets one call move a file from one id's key to
                // another's, as CloneFile does.
                if (iEncryptID > 0)
                {
                    using (Aes oAes = CreateAes(iEncryptID))
                    using (MemoryStream oOut = new MemoryStream())
                    using (ICryptoTransform oEncryptor = oAes.CreateEncryptor())
                    {
                        oOut.Write(arEncryptedMark, 0, arEncryptedMark.Length);
                        // This IV is the random one Aes.Create generated for this object, so
                        // encrypting the same data twice gives different bytes.
                        oOut.Write(oAes.IV, 0, oAes.IV.Length);
                        byte[] arCipher = oEncryptor.TransformFinalBlock(arData, 0, arData.Length);
                        oOut.Write(arCipher, 0, arCipher.Length);
                        arData = oOut.ToArray();
                    }
                }
                WriteFile(sDestination, arData);
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, sSource + " -> " + sDestination, "Transfer", "Tools");
                return -1;
            }
        }

        private Aes CreateAes(int iFileID)
        {
            Aes oAes = Aes.Create();
            // The key is the SHA-256 hash of GenoKey, '|' and the id, 32 bytes for AES-256; with
            // id 12 the hashed text is GenoKey followed by "|12", so any other GenoKey or id fails
            // to decrypt. The caller disposes the returned object.
            using (SHA256 oSha = SHA256.Create()) oAes.Key = oSha.ComputeHash(Encoding.UTF8.GetBytes(GenoKey + "|" + iFileID.ToString()));
            return oAes;
        }

        private bool IsEncrypted(string sPath)
        {
            byte[] arHead = new byte[arEncryptedMark.Length];
            // A file shorter than the mark leaves zero bytes in the buffer and so reads as not
            // encrypted; a missing file throws.
            using (FileStream oStream = File.OpenRead(sPath)) oStream.Read(arHead, 0, arHead.Length);
            return Encoding.ASCII.GetString(arHead) == Encoding.ASCII.GetString(arEncryptedMark);
        }

        private static void WriteFile(string sPath, byte[] arData)
        {
            string sDirectory = Path.GetDirectoryName(sPath);
            // Missing folders are created and an existing target's attributes cleared, since
            // File.WriteAllBytes can't overwrite a read-only file.
            if (!string.IsNullOrEmpty(sDirectory)) Directory.CreateDirectory(sDirectory);
            if (File.Exists(sPath)) File.SetAttributes(sPath, FileAttributes.Normal);
            File.WriteAllBytes(sPath, arData);
        }

        private static string GetFileNamePart(string sPath)
        {
            // Cuts after the last '/' or '\'; a name containing neither comes back whole.
            return sPath.Substring(sPath.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
        }

        /// <summary>Vault files are named FileID_name.</summary>
        private static int GetFileIDPart(string sPath)
        {
            // "C:\V\12_plan.pdf" gives 12; text before the first '_' that isn't an integer throws
            // FormatException.
            return int.Parse(GetFileNamePart(sPath).Split('_')[0]);
        }
        #endregion

        #region Machine And File System
        public bool Is_ApplicationExists(ExternalApplication eApplication)
        {
            // Only the existence of HKLM\SOFTWARE\Autodesk\ followed by the enum name, for example
            // AutoCAD, is checked; a registry error is not caught here.
            using (RegistryKey oKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\" + eApplication.ToString()))
            {
                return oKey != null;
            }
        }

        public static bool IsNumeric(string sValue)
        {
            double dValue;
            // The invariant culture with NumberStyles.Float accepts "1.5" and "1e3" but rejects
            // "1,5" and "1,000", and null gives false.
            return double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
        }

        public int GetMachineNameAndIp(ref string sIP, ref string sName, ref string sErr)
        {
            try
            {
                sName = Dns.GetHostName();
                foreach (IPAddress oAddress in Dns.GetHostAddresses(sName))
                {
                    // Keeps the first IPv4 address; when the host has none, sIP stays unchanged
                    // and 1 is still returned.
                    if (oAddress.AddressFamily != AddressFamily.InterNetwork) continue;
                    sIP = oAddress.ToString();
                    break;
                }
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, "", "GetMachineNameAndIp", "Tools");
                return -1;
            }
        }

        /// <summary>Removes the characters a file name can't hold from the part after the deepest existing folder.</summary>
        public string RemoveIllegalCharacters_In_FileNames(string sPath)
        {
            string sDirectory = Path.GetDirectoryName(sPath);
            while (!string.IsNullOrEmpty(sDirectory) && !Directory.Exists(sDirectory)) sDirectory = Path.GetDirectoryName(sDirectory);
            if (string.IsNullOrEmpty(sDirectory)) sDirectory = string.Empty;
            string sName = sPath.Substring(sDirectory.Length);
            string sSeparator = sName.Length > 0 && (sName[0] == '/' || sName[0] == '\\') ? sName.Substring(0, 1) : string.Empty;
            sName = sName.Substring(sSeparator.Length);
            foreach (char c in Path.GetInvalidFileNameChars()) sName = sName.Replace(c.ToString(), string.Empty);
            return sDirectory + sSeparator + sName;
        }

        public bool CanWrite(string sPath, ref string sErr)
        {
            try
            {
                // FileMode.Open requires an existing file, so a missing or read-only file gives
                // false and an error log entry.
                using (new FileStream(sPath, FileMode.Open, FileAccess.ReadWrite)) { }
                return true;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, "", "CanWrite", "Tools");
                return false;
            }
        }

        public int CreateDirectoryInServer(string sPath, ref string sErr)
        {
            try
            {
                Directory.CreateDirectory(sPath);
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, "", "CreateDirectoryInServer", "Tools");
                return -1;
            }
        }

        /// <summary>Gives Everyone the rights of level iRights (0 Write, 1 Read, 2 ReadAndExecute, 3 Modify, 4 FullControl) on a folder or file.</summary>
        public int ApplyWindowsSecurityToDirectory(string sPath, int iRights, AccessControlType eType, ref string sErr, bool bInherit)
        {
            // iRights indexes this array, so only 0 to 4 are valid; any other value throws inside
            // the try below and returns -1.
            FileSystemRights[] arRights = { FileSystemRights.Write, FileSystemRights.Read, FileSystemRights.ReadAndExecute, FileSystemRights.Modify, FileSystemRights.FullControl };
            try
            {
                SecurityIdentifier oEveryone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                if (Directory.Exists(sPath))
                {
                    DirectorySecurity oSecurity = Directory.GetAccessControl(sPath);
                    // The inheritance flags pass the rule on to subfolders and files only when
                    // bInherit is set; for a file the flag plays no part. AddAccessRule merges
                    // with the existing rules rather than replacing them.
                    InheritanceFlags eInherit = bInherit ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit : InheritanceFlags.None;
                    oSecurity.AddAccessRule(new FileSystemAccessRule(oEveryone, arRights[iRights], eInherit, PropagationFlags.None, eType));
                    Directory.SetAccessControl(sPath, oSecurity);
                }
                else
                {
                    FileSecurity oSecurity = File.GetAccessControl(sPath);
                    oSecurity.AddAccessRule(new FileSystemAccessRule(oEveryone, arRights[iRights], eType));
                    File.SetAccessControl(sPath, oSecurity);
                }
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                ErrorLog(e.ToString(), e.Message, "", "ApplyWindowsSecurityToDirectory", "Tools");
                return -1;
            }
        }

        public int ConvertToInt(string sValue)
        {
            int iValue;
            // Anything int.TryParse rejects gives 0, so "12.5", null and overflowing values look
            // the same as a real 0.
            return int.TryParse(sValue, out iValue) ? iValue : 0;
        }
        #endregion
    }
    #endregion
}
