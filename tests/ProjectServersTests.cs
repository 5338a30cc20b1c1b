/*
 * Drives the frmAssignServersForProject dialog that AssignServersForOrder opens and checks which
 * rows end up in ORDER_REPLICA_SERVER_CONFIG. The constructor creates a new order with server 3
 * already assigned, so every test starts from the set "3". Each test hands WhenShown a handler
 * that reads or changes the dialog's server grid and presses a button. It then calls
 * AssignServersForOrder and compares the stored server IDs through Assigned.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Xunit;

namespace FileManager.Tests
{
    public class ProjectServersTests : TestBase
    {
        private readonly int iOrderID;

        public ProjectServersTests()
        {
            // The number from GetNextFileID serves as the new order's ID and is also built into
            // its order number, "ORD-" plus the ID.
            iOrderID = oFileManager.GetNextFileID();
            Exec("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO) VALUES (@P0, @P1)", iOrderID, "ORD-" + iOrderID);
            AddServer(3, 0);
            Exec("INSERT INTO ORDER_REPLICA_SERVER_CONFIG (ORDER_ID, SERVER_ID) VALUES (@P0, 3)", iOrderID);
        }

        private string Assigned()
        {
            // GROUP_CONCAT with ORDER BY gives the assigned IDs sorted and comma-joined, such as
            // "2,3", or null when the order has no rows.
            return Scalar("SELECT GROUP_CONCAT(SERVER_ID ORDER BY SERVER_ID) FROM ORDER_REPLICA_SERVER_CONFIG WHERE ORDER_ID = @P0", iOrderID);
        }

        /// <summary>Ticks or unticks the rows of the dialog's servers (by SERVER_ID), then presses OK.</summary>
        private void TickAndPressOk(frmAssignServersForProject oForm, int iTick, int iUntick)
        {
            // Column 0 holds the SERVER_ID and column 3 the tick. Only the rows for iTick and
            // iUntick change, and a 0 matches none of the listed servers.
            foreach (DataGridViewRow oRow in Field<TreeList>(oForm, "xtlServer").Rows)
            {
                int iServerID = (int)oRow.Cells[0].Value;
                if (iServerID == iTick || iServerID == iUntick) oRow.Cells[3].Value = iServerID == iTick;
            }
            Field<Button>(oForm, "btnOk").PerformClick();
        }

        [Fact]
        public void TicksDecideTheOrdersServers()
        {
            string sOrderNo = null, sTicks = null;
            bool bReadOnly = false;
            WhenShown<frmAssignServersForProject>(oForm =>
            {
                TextBox txtOrderNo = Field<TextBox>(oForm, "txtOrderNo");
                sOrderNo = txtOrderNo.Text;
                bReadOnly = txtOrderNo.ReadOnly;
                // Records the grid as it opens, as "ID=tick" pairs, so the test can check that
                // only the already assigned server 3 starts ticked.
                sTicks = string.Join(",", Field<TreeList>(oForm, "xtlServer").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[3].Value));
                // Ticks server 2 and unticks server 3, so the stored set must change from "3" to
                // "2".
                TickAndPressOk(oForm, 2, 3);
            });
            Assert.Equal(1, oFileManager.AssignServersForOrder(iOrderID, ""));
            Assert.Equal("ORD-" + iOrderID, sOrderNo);
            // The order number is shown but cannot be edited in the dialog.
            Assert.True(bReadOnly);
            Assert.Equal("1=False,2=False,3=True", sTicks);
            Assert.Equal("2", Assigned());
        }

        [Fact]
        public void RefusedServerIsListedInTheDetailsWindow()
        {
            // Server 4 is added before the dialog loads so that it is listed and can be ticked;
            // the second case deletes it while the dialog is open.
            AddServer(4, 0);
            // Each case holds the server to tick, a statement that makes that server unusable once
            // the dialog is showing, and the message expected in the details window. A disabled
            // server and a deleted one give different messages.
            string[,] arCases = { { "2", "UPDATE SERVER_MST SET DISABLED = 1 WHERE SERVER_ID = 2", "Following servers are not added or deleted" },
                { "4", "DELETE FROM SERVER_MST WHERE SERVER_ID = 4", "Sever Not added or removed" } };
            for (int iCase = 0; iCase < arCases.GetLength(0); iCase++)
            {
                string sMessage = null;
                int iRows = 0;
                WhenShown<frmAssignServersForProject>(oForm =>
                {
                    // The change is made after the grid is filled, so the server is still listed
                    // and the refusal is met only when OK saves the ticks.
                    Exec(arCases[iCase, 1]);
                    // The details window opens after OK is pressed, so a timer started beforehand
                    // checks every 300 ms for a visible frmHelpWindow, keeps its message and row
                    // count, and closes it.
                    Timer oTimer = new Timer { Interval = 300 };
                    oTimer.Tick += (s, e) =>
                    {
                        Form oHelp = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "frmHelpWindow" && f.Visible);
                        if (oHelp == null) return;
                        oTimer.Stop();
                        sMessage = oHelp.Controls["lblMessage"].Text;
                        iRows = oHelp.Controls.OfType<DataGridView>().First().Rows.Count;
                        oHelp.Close();
                    };
                    oTimer.Start();
                    TickAndPressOk(oForm, int.Parse(arCases[iCase, 0]), 0);
                });
                // The call still returns 1, the window lists the one refused server, and the
                // assignment stays "3" because the only change was refused.
                Assert.Equal(1, oFileManager.AssignServersForOrder(iOrderID, ""));
                Assert.Equal(arCases[iCase, 2], sMessage);
                Assert.Equal(1, iRows);
                Assert.Equal("3", Assigned());
            }
        }

        [Fact]
        public void CancelChangesNothingAndAnUnknownOrderFails()
        {
            WhenShown<frmAssignServersForProject>(oForm =>
            {
                // Ticks the second row, server 2, and then cancels, so the stored set must stay
                // "3".
                Field<TreeList>(oForm, "xtlServer").Rows[1].Cells[3].Value = true;
                Field<Button>(oForm, "btnCancel").PerformClick();
            });
            Assert.Equal(1, oFileManager.AssignServersForOrder(iOrderID, ""));
            Assert.Equal("3", Assigned());
            // An order ID with no ORDER_MASTER row makes the call return -1.
            Assert.Equal(-1, oFileManager.AssignServersForOrder(-5, ""));
        }
    }
}
