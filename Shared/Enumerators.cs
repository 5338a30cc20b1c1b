/*
 * Shared constants and small helpers for the host: return-code and setting enums, the viewer
 * interface, a URL pattern check, decryption of a protected string, a lookup in an XML settings
 * file, a message lookup and a registry check for a file type's opening application. None of them
 * keeps state between calls. The helpers that can fail catch their exceptions and pass the message
 * back by ref. Decrypt_String and ReadData return 1 on success and -1 on error, the same numbers
 * as SUCCESS and FAILURE in both return-code enums.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Shared
{
    #region Enumerators
    public static class NucleusEnumerators
    {
        /// <summary>
        /// SUCCESS and CONST_SUCCESS share the value 1, and FAILURE and CONST_ERROR share -1, so
        /// they compare equal and a value of 1 may print as either name.
        /// </summary>
        public enum ReturnCode_Nucleus { SUCCESS = 1, FAILURE = -1, NUCLEUS_GW_FAILURE = -2, CONST_SUCCESS = 1, CONST_ERROR = -1, CONST_INFORMATION = 2 }

        public class Document
        {
            /// <summary>Stored as FILE_INDEX.DOC_TYPE.</summary>
            public enum DocumentType { ERROR = -1, Uploaded_File_Type = 1, Correspondence_Type = 2 }
            public enum Operations { File_Input, Doc_Info_Checkin_PreSchema }
        }
    }

    public static class Enumerators
    {
        public static class ControlSettings
        {
            /// <summary>SYS_CONFIG.USE_VIEWER and FILE_TYPE_MASTER.IS_WIN_SETTING hold these values.</summary>
            public enum ViewerSettings { Default = 0, AutoCADViewer = 1, Native = 2, WrenchViewer = 3, NativeViewer = 4, PDFXchangeViewer = 5 }
            /// <summary>SYS_CONFIG.VIEWER_TYPE holds these values.</summary>
            public enum ViewerSettingsType { WebViewer = 1, PDFXchangeViewer = 2, NativeViewer = 3 }
            public enum ViewMode { Single, Multiple }
        }
    }
    #endregion

    #region Interfaces
    /// <summary>Shows a file in the PDF viewer of the host program.</summary>
    public interface IShowObjects
    {
        int ViewFile(int iFileID, ref string rsErr);
    }
    #endregion

    #region CLASS CustomRegularExpressions
    public static class CustomRegularExpressions
    {
        public static bool IsValidURL(string sURL)
        {
            return sURL != null && Regex.IsMatch(sURL.Trim(), @"^(https?|ftp)://[^\s/?#]+[^\s]*$", RegexOptions.IgnoreCase);
        }
    }
    #endregion

    #region CLASS Cryptography
    public static class Cryptography
    {
        /// <summary>Decrypts a protected string (Base64 of IV + AES cipher text under the application key).</summary>
        public static int Decrypt_String(string sInput, ref string sOutput, ref string sErr)
        {
            try
            {
                // The first 16 decoded bytes are the IV and the rest is the cipher text; input
                // that isn't Base64 or decodes to fewer than 16 bytes throws here or at the copy,
                // and the catch turns that into -1 with sOutput untouched.
                byte[] arData = Convert.FromBase64String(sInput);
                using (Aes oAes = Aes.Create())
                using (SHA256 oSha = SHA256.Create())
                {
                    // The key is the 32-byte SHA-256 hash of a fixed string, so this is AES-256
                    // with the library's default CBC mode and PKCS7 padding; a string written
                    // under another key, layout or mode fails to decrypt.
                    oAes.Key = oSha.ComputeHash(Encoding.UTF8.GetBytes("FileManager"));
                    byte[] arIV = new byte[16];
                    Array.Copy(arData, arIV, 16);
                    oAes.IV = arIV;
                    using (ICryptoTransform oDecryptor = oAes.CreateDecryptor())
                    {
                        sOutput = Encoding.UTF8.GetString(oDecryptor.TransformFinalBlock(arData, 16, arData.Length - 16));
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                return -1;
            }
        }
    }
    #endregion

    #region CLASS Manager
    public static class Manager
    {
        /// <summary>Reads the value of an element &lt;section key="..." value="..."/&gt; of an XML settings file; 1 = found, 0 = not found, -1 = error.</summary>
        public static int ReadData(string sSection, string sKey, ref string sValue, string sXmlFile, ref string sErr)
        {
            try
            {
                XmlDocument oXml = new XmlDocument();
                oXml.Load(sXmlFile);
                // Loads the file again on every call and matches elements by tag name anywhere in
                // the document, comparing the key attribute case-sensitively; the first match
                // wins, so a duplicate key later in the file is never read, and 0 leaves sValue as
                // passed.
                foreach (XmlElement oElement in oXml.GetElementsByTagName(sSection))
                {
                    if (oElement.GetAttribute("key") != sKey) continue;
                    sValue = oElement.GetAttribute("value");
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                sErr = e.Message;
                return -1;
            }
        }
    }
    #endregion
}

namespace WMsg
{
    #region CLASS MsgManager
    public static class MsgManager
    {
        /// <summary>The product's message catalogue is not part of this project: the id stands for its text.</summary>
        public static string GetMessage(string sMessageID)
        {
            return sMessageID;
        }
    }
    #endregion
}

namespace WBizLogics
{
    #region CLASS CEnum
    public class CEnum
    {
        public enum ReturnCodes { SUCCESS = 1, FAILURE = -1 }
    }
    #endregion

    #region CLASS CWinAPI
    public class CWinAPI
    {
        /// <summary>SUCCESS when HKEY_CLASSES_ROOT associates the file's type with an application that opens it.</summary>
        public CEnum.ReturnCodes NativeApplication_Exists(string sFile, ref string sErr)
        {
            try
            {
                string sExtension = Path.GetExtension(sFile);
                // Opens the extension key, for example HKEY_CLASSES_ROOT\.pdf; its default value,
                // when present, names the program id whose shell\open\command key decides the
                // result, and when empty the command is looked for under the extension key itself.
                using (Microsoft.Win32.RegistryKey oExtension = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sExtension))
                {
                    if (oExtension != null)
                    {
                        string sProgID = oExtension.GetValue("") as string;
                        using (Microsoft.Win32.RegistryKey oCommand = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey((string.IsNullOrEmpty(sProgID) ? sExtension : sProgID) + @"\shell\open\command"))
                        {
                            if (oCommand != null) return CEnum.ReturnCodes.SUCCESS;
                        }
                    }
                }
                sErr = "No application is associated with the file type " + sExtension;
            }
            catch (Exception e)
            {
                sErr = e.Message;
            }
            return CEnum.ReturnCodes.FAILURE;
        }
    }
    #endregion
}
