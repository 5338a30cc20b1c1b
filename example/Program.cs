/*
 * Command-line example that builds Tools from the application settings, saves the first argument's
 * file through FileManager, copies it back into the second argument's folder, prints the result
 * and raises a replication request for the new file id. The first step not returning 1 ends the
 * run.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using PdfViewer;
using Shared;

namespace Example
{
    #region CLASS Program
    /// <summary>Saves a file into the vault, copies it back out and opens the replication-request dialog for it.</summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] arArgs)
        {
            // Exit codes: 2 for missing arguments, 1 for a failed step, 0 once every step
            // succeeds.
            if (arArgs.Length < 2)
            {
                Console.WriteLine("usage: Example.exe <file to save> <folder to copy it back into>");
                return 2;
            }
            // int.Parse throws on a missing or non-numeric server id setting, and nothing here
            // catches that.
            Tools oTools = new Tools(ConfigurationManager.AppSettings["ConnectionString"], ConfigurationManager.AppSettings["LoginName"], ConfigurationManager.AppSettings["GenoKey"],
                int.Parse(ConfigurationManager.AppSettings["LogOnServerID"]), int.Parse(ConfigurationManager.AppSettings["MainServerID"]), ConfigurationManager.AppSettings["LoginURL"]);
            oTools.oIShowObj = new PdfObjectViewer(ref oTools);
            FileManager.FileManager oFileManager = new FileManager.FileManager(ref oTools);
            string sErr = string.Empty;
            int iFileID = -1;
            if (oFileManager.Save(ref iFileID, Path.GetFullPath(arArgs[0]), ref sErr) != 1) return Fail(sErr);
            string sCopy = Path.Combine(Path.GetFullPath(arArgs[1]), Path.GetFileName(arArgs[0]));
            if (oFileManager.Copy(iFileID, sCopy, ref sErr) != 1) return Fail(sErr);
            Console.WriteLine("FileID: " + iFileID.ToString());
            Console.WriteLine("Saved:  " + Path.GetFullPath(arArgs[0]));
            Console.WriteLine("Copied: " + sCopy);
            // The request table holds one row per file with FILE_ID and IDOC_ID; here IDOC_ID is
            // 0.
            DataTable oDtFiles = new DataTable();
            oDtFiles.Columns.Add("FILE_ID", typeof(int));
            oDtFiles.Columns.Add("IDOC_ID", typeof(int));
            oDtFiles.Rows.Add(iFileID, 0);
            if (oFileManager.RaiseReplicationRequest(oDtFiles, ref sErr) != 1) return Fail(sErr);
            return 0;
        }

        private static int Fail(string sErr)
        {
            Console.WriteLine("Failed: " + sErr);
            return 1;
        }
    }
    #endregion
}
