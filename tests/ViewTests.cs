/*
 * Checks how FileManager picks a viewer for an extension or a document revision, opens files with
 * it, and chooses a server to view or publish from. The constructor clears FILE_TYPE_MASTER,
 * CONFIG_JVUE and PUBLISH_MST, sets USE_VIEWER 2 and VIEWER_TYPE 3, and deletes the registry keys
 * the tests create. Each test therefore starts with no file type rows, no web viewer servers and
 * no associations. Tests then change one input at a time: SYS_CONFIG through Viewers,
 * FILE_TYPE_MASTER or CONFIG_JVUE rows, or registry keys through Associate. They assert the viewer
 * or server returned, or find the form a viewer opened by its name.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Shared;
using WBizLogics;
using Xunit;
using Viewer = Shared.Enumerators.ControlSettings.ViewerSettings;
using Mode = Shared.Enumerators.ControlSettings.ViewMode;

namespace FileManager.Tests
{
    public class ViewTests : TestBase
    {
        public ViewTests()
        {
            Exec("DELETE FROM FILE_TYPE_MASTER");
            Exec("DELETE FROM CONFIG_JVUE");
            Exec("DELETE FROM PUBLISH_MST");
            Viewers(2, 3);
            // DeleteSubKeyTree with false does not throw when the key is missing, so this cleanup
            // also works on a registry that never had the key.
            Registry.ClassesRoot.DeleteSubKeyTree(".fmtest", false);
            Registry.ClassesRoot.DeleteSubKeyTree(".pdf", false);
            Registry.ClassesRoot.DeleteSubKeyTree(".txt", false);
            Registry.ClassesRoot.DeleteSubKeyTree(".TXT", false);
            Registry.ClassesRoot.DeleteSubKeyTree(".QQQ", false);
            // This key is removed because its presence alone changes the viewer chosen for .TXT,
            // as ViewerForAnExtension shows.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Autodesk", false);
        }

        private static void Viewers(int iUseViewer, int iViewerType)
        {
            Exec("UPDATE SYS_CONFIG SET USE_VIEWER = @P0, VIEWER_TYPE = @P1", iUseViewer, iViewerType);
        }

        private static void Associate(string sExtension)
        {
            // Gives the extension its own shell open command; the empty value name sets the key's
            // default value.
            Registry.ClassesRoot.CreateSubKey(sExtension + @"\shell\open\command").SetValue("", "cat %1");
        }

        private Viewer ViewerFor(string sExtension, Mode eMode, int iExpected, ref string sErr)
        {
            // Starts from an out-of-range value so that an unset result is visible. The helper
            // asserts GetViewer's return code and hands back the viewer it filled.
            Viewer eViewer = (Viewer)(-1);
            Assert.Equal(iExpected, oFileManager.GetViewer(sExtension, eMode, ref eViewer, ref sErr));
            return eViewer;
        }

        [Fact]
        public void NativeApplicationExistsAnswersFromTheRegistry()
        {
            string sErr = string.Empty;
            // Without a .fmtest key the lookup fails with a message naming the extension. Once the
            // extension points to a class with an open command, it succeeds, even when given a
            // full path.
            Assert.Equal(CEnum.ReturnCodes.FAILURE, new CWinAPI().NativeApplication_Exists("a.fmtest", ref sErr));
            Assert.Equal("No application is associated with the file type .fmtest", sErr);
            Registry.ClassesRoot.CreateSubKey(".fmtest").SetValue("", "FmTest.File");
            Registry.ClassesRoot.CreateSubKey(@"FmTest.File\shell\open\command").SetValue("", "cat %1");
            Assert.Equal(CEnum.ReturnCodes.SUCCESS, new CWinAPI().NativeApplication_Exists("/tmp/a.fmtest", ref sErr));
            // Deleting both keys makes the lookup fail again, so the answer is read from the
            // registry on every call.
            Registry.ClassesRoot.DeleteSubKeyTree(".fmtest");
            Registry.ClassesRoot.DeleteSubKeyTree("FmTest.File");
            Assert.Equal(CEnum.ReturnCodes.FAILURE, new CWinAPI().NativeApplication_Exists("a.fmtest", ref sErr));
        }

        [Fact]
        public void ViewerForAnExtension()
        {
            string sErr = string.Empty;
            // IS_WIN_SETTING 4 makes .TST resolve to NativeViewer. .TXT has no row and resolves to
            // Native until the LocalMachine key is created, after which it resolves to the viewer
            // tied to that key.
            Exec("INSERT INTO FILE_TYPE_MASTER (FILE_TYPE, IS_WIN_SETTING) VALUES ('.TST', 4), ('.QQQ', 2)");
            Assert.Equal(Viewer.NativeViewer, ViewerFor(".TST", Mode.Single, 1, ref sErr));
            Assert.Equal(Viewer.Native, ViewerFor(".TXT", Mode.Single, 1, ref sErr));
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Autodesk\AutoCAD");
            Assert.Equal(Viewer.AutoCADViewer, ViewerFor(".TXT", Mode.Single, 1, ref sErr));
            // Under USE_VIEWER 3 with VIEWER_TYPE 1, both .TXT and .QQQ first fail with M_6999.
            // .QQQ becomes Native once it has a shell association, and .TXT becomes WrenchViewer
            // once a CONFIG_JVUE row exists.
            Viewers(3, 1);
            ViewerFor(".TXT", Mode.Single, -1, ref sErr);
            Assert.Equal("M_6999", sErr);
            ViewerFor(".QQQ", Mode.Single, -1, ref sErr);
            Assert.Equal("M_6999", sErr);
            Associate(".QQQ");
            Assert.Equal(Viewer.Native, ViewerFor(".QQQ", Mode.Single, 1, ref sErr));
            Exec("INSERT INTO CONFIG_JVUE (SERVER_ID, VUESERVLET_DLL, JVUE_CODEBASE, FILE_VIEW_URL) VALUES (1, 'servlet', 'codebase', 'http://localhost/view')");
            Assert.Equal(Viewer.WrenchViewer, ViewerFor(".TXT", Mode.Single, 1, ref sErr));
            // With VIEWER_TYPE 0 under USE_VIEWER 3, .TXT fails with M_7453 even though the web
            // viewer is configured.
            Viewers(3, 0);
            ViewerFor(".TXT", Mode.Single, -1, ref sErr);
            Assert.Equal("M_7453", sErr);
            // Under USE_VIEWER 1, an extension without an association fails and gets Native once
            // it has one. USE_VIEWER 0 gives .TXT the viewer tied to the LocalMachine key again.
            Viewers(1, 3);
            ViewerFor(".fmtest", Mode.Single, -1, ref sErr);
            Associate(".fmtest");
            Assert.Equal(Viewer.Native, ViewerFor(".fmtest", Mode.Single, 1, ref sErr));
            Viewers(0, 3);
            Assert.Equal(Viewer.AutoCADViewer, ViewerFor(".TXT", Mode.Single, 1, ref sErr));
        }

        [Fact]
        public void ViewerForADocumentRevisionAndVersion()
        {
            int iDocFile = SaveFile("doc.txt", "x"), iRevFile = SaveFile("rev.dwg", "y"), iVerFile = SaveFile("ver.pdf", "z");
            // The document id reuses the first file's id. DOC_INFO holds revision 1, DOC_INFO_REV
            // revision 2, and DOC_INFO_VER revision 2 version 3, each pointing at a file of a
            // different type.
            int iDocID = iDocFile;
            Exec("INSERT INTO FILE_TYPE_MASTER (FILE_TYPE, IS_WIN_SETTING) VALUES ('.TXT', 4), ('.DWG', 1), ('.PDF', 0)");
            Exec("INSERT INTO DOC_INFO (IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID, DOC_NO) VALUES (@P0, 1, 1, @P1, 'D1')", iDocID, iDocFile);
            Exec("INSERT INTO DOC_INFO_REV (IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID, DOC_NO) VALUES (@P0, 2, 1, @P1, 'D1')", iDocID, iRevFile);
            Exec("INSERT INTO DOC_INFO_VER (IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID, DOC_NO) VALUES (@P0, 2, 3, @P1, 'D1')", iDocID, iVerFile);
            string sErr = string.Empty;
            // Each row gives revision, version, expected viewer and expected int result. -1,-1
            // picks the DOC_INFO file (.TXT, setting 4), 2,-1 the revision file (.DWG, 1), and 2,3
            // the version file (.PDF, 0). The int overload's result equals that file type's
            // IS_WIN_SETTING, for example 4 for .TXT.
            int[,] arCases = { { -1, -1, (int)Viewer.NativeViewer, 4 }, { 2, -1, (int)Viewer.Native, 1 }, { 2, 3, (int)Viewer.AutoCADViewer, 0 } };
            for (int i = 0; i < arCases.GetLength(0); i++)
            {
                Viewer eViewer = (Viewer)(-1);
                int iViewer = -1;
                Assert.True(oFileManager.GetViewer(iDocID, arCases[i, 0], arCases[i, 1], Mode.Single, ref eViewer, ref sErr) == 1, sErr);
                Assert.Equal((Viewer)arCases[i, 2], eViewer);
                Assert.Equal(1, oFileManager.GetViewer(iDocID, arCases[i, 0], arCases[i, 1], ref iViewer, ref sErr));
                Assert.Equal(arCases[i, 3], iViewer);
            }
            // With .TXT set to 2, USE_VIEWER 0 and VIEWER_TYPE 1, and an association in place, the
            // latest document file resolves to Native.
            Exec("UPDATE FILE_TYPE_MASTER SET IS_WIN_SETTING = 2 WHERE FILE_TYPE = '.TXT'");
            Viewers(0, 1);
            Associate(".TXT");
            Viewer eNative = (Viewer)(-1);
            Assert.True(oFileManager.GetViewer(iDocID, -1, -1, Mode.Single, ref eNative, ref sErr) == 1, sErr);
            Assert.Equal(Viewer.Native, eNative);
            // FILE_COMPOSITION 1 on the document's file makes the Single-mode lookup answer
            // Default.
            Exec("UPDATE FILE_INDEX SET FILE_COMPOSITION = 1 WHERE FILE_ID = @P0", iDocFile);
            Viewer eDefault = (Viewer)(-1);
            Assert.Equal(1, oFileManager.GetViewer(iDocID, -1, -1, Mode.Single, ref eDefault, ref sErr));
            Assert.Equal(Viewer.Default, eDefault);
            // In Multiple mode, VIEWER_TYPE 1, 2 and 3 give this array's entries in order.
            int[] arMultiple = { (int)Viewer.PDFXchangeViewer, (int)Viewer.AutoCADViewer, (int)Viewer.Native };
            for (int iType = 1; iType <= 3; iType++)
            {
                Viewers(0, iType);
                Assert.Equal(1, oFileManager.GetViewer(iDocID, -1, -1, Mode.Multiple, ref eDefault, ref sErr));
                Assert.Equal((Viewer)arMultiple[iType - 1], eDefault);
            }
        }

        [Fact]
        public void ViewFileOpensTheCopyWithTheNamedApplication()
        {
            string sMarker = Path.Combine(sWork, "viewed.txt");
            // The script copies whatever file it is given to the marker path, so the test can
            // check which content was opened.
            string sScript = MakeFile("viewer.sh", "#!/bin/sh\ncp \"$1\" " + sMarker + "\n");
            // The script is made executable so it can be started as the application.
            System.Diagnostics.Process.Start("chmod", "+x " + sScript).WaitForExit();
            // APPLICATION_NAME names the script for .TXT, with IS_WIN_SETTING 2.
            Exec("INSERT INTO FILE_TYPE_MASTER (FILE_TYPE, IS_WIN_SETTING, APPLICATION_NAME) VALUES ('.TXT', 2, @P0)", sScript);
            Viewers(2, 0);
            Associate(".txt");
            int iFileID = SaveFile("shown.txt", "shown content");
            string sErr = string.Empty;
            Assert.True(oFileManager.View_File(iFileID, ref sErr) == 1, sErr);
            // The viewer runs as a separate process, so the test polls up to 50 times at 100 ms,
            // about five seconds, for the marker.
            for (int i = 0; i < 50 && !File.Exists(sMarker); i++) Thread.Sleep(100);
            Assert.Equal("shown content", File.ReadAllText(sMarker));
            // With every type set to 4 under VIEWER_TYPE 3, a file whose name contains a space
            // still reaches the script, and its content arrives at the marker.
            Exec("UPDATE FILE_TYPE_MASTER SET IS_WIN_SETTING = 4");
            Viewers(2, 3);
            File.Delete(sMarker);
            Assert.True(oFileManager.View_File(SaveFile("shown copy.txt", "spaced name"), ref sErr) == 1, sErr);
            for (int i = 0; i < 50 && !File.Exists(sMarker); i++) Thread.Sleep(100);
            Assert.Equal("spaced name", File.ReadAllText(sMarker));
            // With server 1 disabled, View_RecycleBinFile still opens the first file's content.
            Exec("UPDATE SERVER_MST SET DISABLED = 1 WHERE SERVER_ID = 1");
            File.Delete(sMarker);
            Assert.True(oFileManager.View_RecycleBinFile(iFileID, ref sErr) == 1, sErr);
            for (int i = 0; i < 50 && !File.Exists(sMarker); i++) Thread.Sleep(100);
            Assert.Equal("shown content", File.ReadAllText(sMarker));
        }

        [Fact]
        public void ViewFileOfAnUnknownFileFails()
        {
            string sErr = string.Empty;
            Assert.Equal(-1, oFileManager.View_File(543210, ref sErr));
            // An unknown id fails in both calls with the same code and number.
            Assert.Equal("M_6004 (2020150)", sErr);
            Assert.Equal(-1, oFileManager.View_RecycleBinFile(543210, ref sErr));
            Assert.Equal("M_6004 (2020150)", sErr);
        }

        [Fact]
        public void WebViewerShowsTheFileAndItsServer()
        {
            // USE_VIEWER 3 with VIEWER_TYPE 1 and a CONFIG_JVUE row for server 1 sends View_File
            // to the frmJview form. Its text begins with the file id and the server.
            Viewers(3, 1);
            Exec("INSERT INTO CONFIG_JVUE (SERVER_ID, VUESERVLET_DLL, JVUE_CODEBASE, FILE_VIEW_URL) VALUES (1, 'servlet.dll', 'http://localhost/jvue', 'http://localhost/view')");
            int iFileID = SaveFile("web.txt", "x");
            string sErr = string.Empty;
            Assert.Equal(1, oFileManager.View_File(iFileID, ref sErr));
            Form oViewer = Application.OpenForms.Cast<Form>().Single(f => f.Name == "frmJview");
            Assert.StartsWith("File " + iFileID + " on server 1", oViewer.Controls["txtContent"].Text);
            oViewer.Close();
            // Setting IsviewerSet and iUser_Viewer directly makes View open a plain path in the
            // same form, which then shows the servlet name from CONFIG_JVUE.
            oFileManager.IsviewerSet = true;
            oFileManager.iUser_Viewer = (int)Viewer.WrenchViewer;
            Assert.Equal(1, oFileManager.View(MakeFile("page.txt", "x"), ref sErr));
            oViewer = Application.OpenForms.Cast<Form>().Single(f => f.Name == "frmJview");
            Assert.Contains("Servlet: servlet.dll", oViewer.Controls["txtContent"].Text);
            oViewer.Close();
        }

        [Fact]
        public void PdfViewerOfTheHostShowsTheFile()
        {
            // VIEWER_TYPE 2 with a .pdf association and a PdfObjectViewer on Tools opens
            // frmPdfViewer; its label ends with the page count of the one-page file.
            Viewers(3, 2);
            Associate(".pdf");
            oTools.oIShowObj = new PdfViewer.PdfObjectViewer(ref oTools);
            string sPdf = Path.Combine(sWork, "show.pdf");
            PdfSharp.Pdf.PdfDocument oDocument = new PdfSharp.Pdf.PdfDocument();
            oDocument.AddPage();
            oDocument.Save(sPdf);
            int iFileID = -1;
            string sErr = string.Empty;
            Assert.Equal(1, oFileManager.Save(ref iFileID, sPdf, ref sErr));
            Assert.True(oFileManager.View_File(iFileID, ref sErr) == 1, sErr);
            Form oViewer = Application.OpenForms.Cast<Form>().Single(f => f.Name == "frmPdfViewer");
            Assert.EndsWith("1 page(s)", oViewer.Controls["lblContent"].Text);
            oViewer.Close();
        }

        /// <summary>
        /// Builds the one-column FILE_ID table that the server lookups take, with one row for each
        /// id; with no ids the table is empty.
        /// </summary>
        private DataSet FilesOf(params int[] arFileIDs)
        {
            DataSet oDs = new DataSet();
            oDs.Tables.Add().Columns.Add("FILE_ID", typeof(int));
            foreach (int iFileID in arFileIDs) oDs.Tables[0].Rows.Add(iFileID);
            return oDs;
        }

        [Fact]
        public void ServerToViewFrom()
        {
            int iFirst = SaveFile("a.txt", "x"), iSecond = SaveFile("b.txt", "y");
            AddServer(3, 0);
            // Both files also get a STATUS 2 replica on server 3, which AddServer has just
            // inserted as enabled.
            Exec("INSERT INTO FILE_REPLICA (FILE_ID, SERVER_ID, VAULT_PATH, STATUS) VALUES (@P0, 3, '/tmp/filemanager/vault2/a', 2), (@P1, 3, '/tmp/filemanager/vault2/b', 2)", iFirst, iSecond);
            DataSet oDsStatus = null, oDsList = null;
            int iServerID = -1;
            string sErr = string.Empty;
            // With no CONFIG_JVUE row, both lookups fail. The choice then follows the configured
            // servers: 2 when only server 2 is configured, with 4 status rows for two files, then
            // 3 once server 3 is added, then 1 for the first file once server 1 is added.
            Assert.Equal(-1, oFileManager.GetFileAvilableServer(FilesOf(iFirst, iSecond), ref oDsStatus, ref iServerID, ref sErr));
            Assert.Equal("M_7398", sErr);
            Assert.Equal(-1, oFileManager.GetWebViewerList(ref oDsList, ref sErr));
            Exec("INSERT INTO CONFIG_JVUE (SERVER_ID) VALUES (2)");
            Assert.Equal(1, oFileManager.GetFileAvilableServer(FilesOf(iFirst, iSecond), ref oDsStatus, ref iServerID, ref sErr));
            Assert.Equal(2, iServerID);
            Assert.Equal(4, oDsStatus.Tables[0].Rows.Count);
            Exec("INSERT INTO CONFIG_JVUE (SERVER_ID) VALUES (3)");
            Assert.Equal(1, oFileManager.GetFileAvilableServer(FilesOf(iFirst, iSecond), ref oDsStatus, ref iServerID, ref sErr));
            Assert.Equal(3, iServerID);
            Exec("INSERT INTO CONFIG_JVUE (SERVER_ID) VALUES (1)");
            Assert.Equal(1, oFileManager.GetFileAvilableServer(FilesOf(iFirst), ref oDsStatus, ref iServerID, ref sErr));
            Assert.Equal(1, iServerID);
            Assert.Equal(1, oFileManager.GetWebViewerList(ref oDsList, ref sErr));
            Assert.Equal(3, oDsList.Tables[0].Rows.Count);
            // An empty file list fails with M_6822.
            Assert.Equal(-1, oFileManager.GetFileAvilableServer(FilesOf(), ref oDsStatus, ref iServerID, ref sErr));
            Assert.Equal("M_6822", sErr);
        }

        [Fact]
        public void PdfServerToViewFrom()
        {
            int iFileID = SaveFile("p.txt", "x");
            // The file gets a STATUS 2 replica on server 2; with no PUBLISH_MST row, the lookup
            // fails with M_7085.
            Exec("INSERT INTO FILE_REPLICA (FILE_ID, SERVER_ID, VAULT_PATH, STATUS) VALUES (@P0, 2, '/tmp/filemanager/vault2/p', 2)", iFileID);
            DataSet oDsStatus = null;
            int iServerID = -1;
            string sErr = string.Empty;
            Assert.Equal(-1, oFileManager.GetFileAvilablePDFServers(FilesOf(iFileID), ref oDsStatus, ref iServerID, ref sErr));
            Assert.Equal("M_7085", sErr);
            // Server 1's publish row is marked deleted, so server 2 is chosen. Clearing IS_DELETED
            // makes server 1 the answer.
            Exec("INSERT INTO PUBLISH_MST (SERVER_ID, IS_DELETED) VALUES (2, 0), (1, 1)");
            Assert.Equal(1, oFileManager.GetFileAvilablePDFServers(FilesOf(iFileID), ref oDsStatus, ref iServerID, ref sErr));
            Assert.Equal(2, iServerID);
            Exec("UPDATE PUBLISH_MST SET IS_DELETED = 0");
            Assert.Equal(1, oFileManager.GetFileAvilablePDFServers(FilesOf(iFileID), ref oDsStatus, ref iServerID, ref sErr));
            Assert.Equal(1, iServerID);
            Assert.Equal(-1, oFileManager.GetFileAvilablePDFServers(FilesOf(), ref oDsStatus, ref iServerID, ref sErr));
            Assert.Equal("M_6822", sErr);
        }
    }
}
