/*
 * Exercises FileManager's replication requests. These cover RaiseReplicationRequest for one file
 * and server, the variants that take their servers from an old file's replicas or from every
 * server, and the frmPostReplicationRequest dialog that queues requests for a table of files.
 * Results are read back from FILE_REPLICA. The tests change SERVER_MST and DENY_REPLICATION_SERVER
 * rows to reach each refusal, and they drive the dialog through WhenShown handlers set up before
 * the call that opens it.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Xunit;

namespace FileManager.Tests
{
    public class ReplicationTests : TestBase
    {
        /// <summary>
        /// Passes "" and 0 for the two trailing arguments, so the tests vary only the file, the
        /// server and the live and force flags.
        /// </summary>
        private int Raise(int iFileID, int iServerID, bool bLive, bool bForce, ref string sErr)
        {
            return oFileManager.RaiseReplicationRequest(iFileID, iServerID, bLive, bForce, "", 0, ref sErr);
        }

        private string Replica(int iFileID, int iServerID)
        {
            // CONCAT gives "count|remarks", such as "1|Replication Raised", or null when there is
            // no FILE_REPLICA row for the pair.
            return Scalar("SELECT CONCAT(HIT_COUNT, '|', REMARKS) FROM FILE_REPLICA WHERE FILE_ID = @P0 AND SERVER_ID = @P1", iFileID, iServerID);
        }

        [Fact]
        public void RequestsThatAreNotRaised()
        {
            int iFileID = SaveFile("rules.txt", "x");
            string sErr = string.Empty;
            // A request for server 1 returns 0 and one for an unknown file ID returns 4. Each
            // later step adds one more setting that server 2's requests are expected to refuse.
            Assert.Equal(0, Raise(iFileID, 1, false, false, ref sErr));
            Assert.Equal(4, Raise(765432, 2, false, false, ref sErr));
            // These changes accumulate: the deny row stays in place while ALLOW_REPLICATION and
            // DISABLED are changed below.
            Exec("INSERT INTO DENY_REPLICATION_SERVER (SOURCE_SERVER_ID, DEST_SERVER_ID) VALUES (1, 2)");
            Assert.Equal(0, Raise(iFileID, 2, false, false, ref sErr));
            Exec("UPDATE SERVER_MST SET ALLOW_REPLICATION = 0 WHERE SERVER_ID = 2");
            Assert.Equal(0, Raise(iFileID, 2, false, false, ref sErr));
            Exec("UPDATE SERVER_MST SET ALLOW_REPLICATION = 1, DISABLED = 1 WHERE SERVER_ID = 2");
            Assert.Equal(0, Raise(iFileID, 2, false, false, ref sErr));
            // Forcing does not get past a disabled server: the call still returns 0 and sets sErr,
            // and no FILE_REPLICA row is written.
            Assert.Equal(0, Raise(iFileID, 2, false, true, ref sErr));
            Assert.Equal("The server you are trying to connect is disabled.", sErr);
            Assert.Null(Replica(iFileID, 2));
            Exec("UPDATE SERVER_MST SET DISABLED = 0 WHERE SERVER_ID = 2");
            // Once server 2 is enabled again, the forced request returns 1 even though the deny
            // row from server 1 to server 2 is still present.
            Assert.Equal(1, Raise(iFileID, 2, false, true, ref sErr));
        }

        [Fact]
        public void RaisedRequestIsRecordedAndCountsHits()
        {
            int iFileID = SaveFile("raise.txt", "x");
            string sErr = string.Empty;
            Assert.Equal(1, Raise(iFileID, 2, false, false, ref sErr));
            // The first request writes HIT_COUNT 1. Asking again for the same file and server
            // raises the count to 2 and keeps the remark, rather than adding a row or failing.
            Assert.Equal("1|Replication Raised", Replica(iFileID, 2));
            Assert.Equal(1, Raise(iFileID, 2, false, false, ref sErr));
            Assert.Equal("2|Replication Raised", Replica(iFileID, 2));
        }

        [Fact]
        public void LiveReplicationCopiesIntoTheTargetVault()
        {
            int iFileID = SaveFile("live.txt", "live content");
            string sErr = string.Empty;
            // With the live flag set, the copy is made during the call: FILE_REPLICA records a
            // path under server 2's vault, and the file there holds the saved text.
            Assert.Equal(1, Raise(iFileID, 2, true, false, ref sErr));
            string sReplica = Scalar("SELECT VAULT_PATH FROM FILE_REPLICA WHERE FILE_ID = @P0 AND SERVER_ID = 2", iFileID);
            Assert.StartsWith("/tmp/filemanager/vault2/", sReplica);
            Assert.Equal("live content", File.ReadAllText(sReplica));
        }

        [Fact]
        public void RequestsForTheDocumentsServersAndForEveryServer()
        {
            int iOldFileID = SaveFile("old.txt", "x"), iFileID = SaveFile("new.txt", "y");
            AddServer(3, 0);
            // The old file gets a DOC_INFO row and a replica on server 3 with STATUS 1.
            // CheckAndRaiseReplicationRequest is expected to raise the new file for that server
            // only, which gives "3".
            Exec("INSERT INTO DOC_INFO (IDOC_ID, FILE_ID) VALUES (@P0, @P0)", iOldFileID);
            Exec("INSERT INTO FILE_REPLICA (FILE_ID, SERVER_ID, STATUS) VALUES (@P0, 3, 1)", iOldFileID);
            string sErr = string.Empty;
            Assert.Equal(1, oFileManager.CheckAndRaiseReplicationRequest(iOldFileID, iFileID, false, false, "", 0, ref sErr));
            Assert.Equal("3", Scalar("SELECT GROUP_CONCAT(SERVER_ID) FROM FILE_REPLICA WHERE FILE_ID = @P0", iFileID));
            // The request without a project reference adds server 2 as well, so the new file ends
            // with rows for servers 2 and 3 but none for server 1.
            Assert.Equal(1, oFileManager.RaiseReplicationRequestWithoutProjectRef(iFileID, "", ref sErr));
            Assert.Equal("2,3", Scalar("SELECT GROUP_CONCAT(SERVER_ID ORDER BY SERVER_ID) FROM FILE_REPLICA WHERE FILE_ID = @P0", iFileID));
            Assert.True(oFileManager.IsReplicationReadyServersExists());
            // Disabling every server leaves none ready, so IsReplicationReadyServersExists turns
            // false.
            Exec("UPDATE SERVER_MST SET DISABLED = 1");
            Assert.False(oFileManager.IsReplicationReadyServersExists());
        }

        /// <summary>
        /// Builds the FILE_ID and IDOC_ID table that the dialog overload takes, using each file ID
        /// as its own document ID.
        /// </summary>
        private DataTable Files(params int[] arFileIDs)
        {
            DataTable oDt = new DataTable();
            oDt.Columns.Add("FILE_ID", typeof(int));
            oDt.Columns.Add("IDOC_ID", typeof(int));
            foreach (int iFileID in arFileIDs) oDt.Rows.Add(iFileID, iFileID);
            return oDt;
        }

        [Fact]
        public void DialogQueuesTickedServersForTheFilesAndTheirLinks()
        {
            int iFileID = SaveFile("dialog.txt", "x"), iLinkedID = SaveFile("linked.txt", "y"), iSkippedID = SaveFile("skipped.txt", "z");
            AddServer(3, 0);
            // Two association rows link to iFileID: one of type 4 whose FILE_ID is iLinkedID, and
            // one of type 10 for iSkippedID. Only the type 4 link is expected to be queued along
            // with the file.
            Exec("INSERT INTO DOC_INFO_ASSO (DOC_ID_ASSO, FILE_ID, ASSOCIATION_TYPE, LINK_OBJECT_ID) VALUES (@P0, @P1, 4, @P0), (@P2, @P2, 10, @P0)", iFileID, iLinkedID, iSkippedID);
            string sShown = null;
            WhenShown<frmPostReplicationRequest>(oForm =>
            {
                TreeList oGrid = Field<TreeList>(oForm, "xtlServer");
                // Servers 2 and 3 both start ticked. Unticking the second row, server 3, leaves
                // only server 2 queued for the file and for its linked file.
                sShown = string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<DataGridViewRow>(oGrid.Rows), r => r.Cells[0].Value + "=" + r.Cells[3].Value));
                oGrid.Rows[1].Cells[3].Value = false;
                Field<Button>(oForm, "btnOk").PerformClick();
            });
            string sErr = string.Empty;
            Assert.Equal(1, oFileManager.RaiseReplicationRequest(Files(iFileID), ref sErr));
            Assert.Equal("2=True,3=True", sShown);
            Assert.Equal("2", Scalar("SELECT GROUP_CONCAT(SERVER_ID) FROM FILE_REPLICA WHERE FILE_ID = @P0", iFileID));
            Assert.Equal("2", Scalar("SELECT GROUP_CONCAT(SERVER_ID) FROM FILE_REPLICA WHERE FILE_ID = @P0", iLinkedID));
            Assert.Null(Scalar("SELECT SERVER_ID FROM FILE_REPLICA WHERE FILE_ID = @P0", iSkippedID));
        }

        [Fact]
        public void DialogWithNoServerTickedStaysOpenAndCancelQueuesNothing()
        {
            int iFileID = SaveFile("none.txt", "x");
            string sMessage = null;
            bool bStillOpen = false;
            WhenShown<frmPostReplicationRequest>(oForm =>
            {
                // Unticks the first row, the only server listed here, so that OK is pressed with
                // nothing ticked.
                Field<TreeList>(oForm, "xtlServer").Rows[0].Cells[3].Value = false;
                // The message box appears during the OK click, so the timer that closes it and
                // keeps its text must be started before PerformClick. The form is then checked as
                // still open and cancelled.
                Timer oTimer = new Timer { Interval = 300 };
                oTimer.Tick += (s, e) => { oTimer.Stop(); sMessage = CloseMessageBox(); };
                oTimer.Start();
                Field<Button>(oForm, "btnOk").PerformClick();
                bStillOpen = oForm.Visible;
                Field<Button>(oForm, "btnCancel").PerformClick();
            });
            string sErr = string.Empty;
            // Cancel still gives 1, but no FILE_REPLICA row is written for the file.
            Assert.Equal(1, oFileManager.RaiseReplicationRequest(Files(iFileID), ref sErr));
            Assert.Contains("You need to select atleast one server to raise the request", sMessage);
            Assert.True(bStillOpen);
            Assert.Null(Scalar("SELECT SERVER_ID FROM FILE_REPLICA WHERE FILE_ID = @P0", iFileID));
        }

        [Fact]
        public void DialogNeedsAReadyServer()
        {
            // With every server disabled, the call returns -1 with this message in sErr and the
            // dialog is not shown.
            Exec("UPDATE SERVER_MST SET DISABLED = 1");
            string sErr = string.Empty;
            Assert.Equal(-1, oFileManager.RaiseReplicationRequest(Files(1), ref sErr));
            Assert.Equal("There are no servers are ready for replication at this moment, request cancelled", sErr);
        }
    }
}
