/*
 * Shared base for the FileManager tests. Each test instance builds a Tools and a FileManager
 * against the configured MySQL database and gets its own temporary folder. It resets a fixed set
 * of server, encryption and viewer settings both before and after the test. Static helpers run SQL
 * through TSql, each Exec in its own committed transaction, and read results back as tables or
 * single strings. Other helpers store text files through FileManager and copy them out again. The
 * assembly attribute turns off parallel runs because every test works on the same database rows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Shared;
using SqlServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileManager.Tests
{
    /// <summary>Each test works on the database of db/start.sh (FM_CONNECTION overrides it) and its own folder.</summary>
    public abstract class TestBase : IDisposable
    {
        /// <summary>
        /// When FM_CONNECTION is set, it replaces the whole default string.
        /// TreatTinyAsBoolean=false makes MySqlConnector read tiny integer columns as numbers
        /// rather than booleans.
        /// </summary>
        protected static readonly string sConnection = Environment.GetEnvironmentVariable("FM_CONNECTION")
            ?? "Server=127.0.0.1;Port=3307;Database=filemanager;User ID=filemanager;Password=filemanager;TreatTinyAsBoolean=false";
        protected Tools oTools;
        protected FileManager oFileManager;
        protected string sWork;

        protected TestBase()
        {
            oTools = new Tools(sConnection, "tester", "DEFAULT", 1, 1, "http://localhost/main");
            oFileManager = new FileManager(ref oTools);
            // A GUID without dashes makes the folder name unique to this test instance, so tests
            // that use the same file names never collide.
            sWork = Path.Combine(Path.GetTempPath(), "fmtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sWork);
            // Resetting here as well as in Dispose also covers a previous run that stopped before
            // its Dispose.
            ResetSettings();
        }

        public void Dispose()
        {
            // The recursive delete removes every file the test wrote. ResetSettings then undoes
            // changes such as turning encryption on or disabling server 1.
            Directory.Delete(sWork, true);
            ResetSettings();
        }

        /// <summary>The seed's settings, so every test (and the example afterwards) starts from them.</summary>
        private static void ResetSettings()
        {
            Exec("UPDATE DP_LEVEL_DOC SET DOC_ENCRYPTION = 0");
            Exec("UPDATE SERVER_MST SET DISABLED = 0, ALLOW_REPLICATION = 1, WRENCH_DRIVE_LETTER = NULL, WRENCH_DRIVE_SHARED_PATH = NULL");
            // This keeps only servers 1 and 2, removing any that AddServer inserted with a higher
            // id.
            Exec("DELETE FROM SERVER_MST WHERE SERVER_ID > 2");
            Exec("DELETE FROM DENY_REPLICATION_SERVER");
            Exec("UPDATE SYS_CONFIG SET USE_VIEWER = 2, VIEWER_TYPE = 3");
        }

        protected string MakeFile(string sName, string sContent)
        {
            string sPath = Path.Combine(sWork, sName);
            File.WriteAllText(sPath, sContent);
            return sPath;
        }

        /// <summary>
        /// Writes the text into the test folder and stores it, returning the id that Save assigned;
        /// the assert fails the test on any return other than 1.
        /// </summary>
        protected int SaveFile(string sName, string sContent)
        {
            int iFileID = -1;
            string sErr = string.Empty;
            Assert.Equal(1, oFileManager.Save(ref iFileID, MakeFile(sName, sContent), ref sErr));
            return iFileID;
        }

        /// <summary>
        /// Copies the stored file to a fresh unique path and returns its text; sErr is the assert's
        /// message, so a failed copy shows its reason.
        /// </summary>
        protected string CopyOut(int iFileID)
        {
            string sErr = string.Empty;
            string sPath = Path.Combine(sWork, "out_" + Guid.NewGuid().ToString("N"));
            Assert.True(oFileManager.Copy(iFileID, sPath, ref sErr) == 1, sErr);
            return File.ReadAllText(sPath);
        }

        protected static void Exec(string sSQL, params object[] arValues)
        {
            // Each call opens its own connection and commits before returning, so the change is in
            // the database when the code under test reads it.
            using (MySqlConnector.MySqlConnection oConn = new MySqlConnector.MySqlConnection(sConnection))
            {
                oConn.Open();
                using (MySqlConnector.MySqlTransaction oTrans = oConn.BeginTransaction())
                {
                    TSql.Execute(oTrans, sSQL, arValues);
                    oTrans.Commit();
                }
            }
        }

        protected static DataTable Query(string sSQL, params object[] arValues)
        {
            return TSql.Query(new MySqlConnector.MySqlConnection(sConnection), sSQL, arValues);
        }

        protected static string Scalar(string sSQL, params object[] arValues)
        {
            DataTable oDt = Query(sSQL, arValues);
            // An empty result gives null, which lets tests assert that a row is gone; a DBNull
            // value becomes an empty string through ToString.
            return oDt.Rows.Count == 0 ? null : oDt.Rows[0][0].ToString();
        }

        protected static T Field<T>(object oOwner, string sName)
        {
            // Reads a non-public instance field by name through reflection; a wrong name makes
            // GetField return null and this call throw.
            return (T)oOwner.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oOwner);
        }

        protected static void AddServer(int iServerID, int iDisabled)
        {
            // SERVER_DESC becomes "SERVER" followed by the id. The new server points at the second
            // vault folder and allows replication, and DISABLED comes from the argument.
            Exec("INSERT INTO SERVER_MST (SERVER_ID, SERVER_DESC, SERVER_URL, EXT_SERVER_URL, SERVER_VAULT_PATH, DISABLED, ALLOW_REPLICATION, REMARKS) VALUES (@P0, @P1, 'http://localhost/s', '', '/tmp/filemanager/vault2/', @P2, 1, 'test')",
                iServerID, "SERVER" + iServerID, iDisabled);
        }

        /// <summary>Closes the message box shown by the code under test and returns its text.</summary>
        protected static string CloseMessageBox()
        {
            // Finds the first open form whose type name contains MessageBox and concatenates every
            // non-public string field on it; fields of other types add nothing because "as string"
            // yields null.
            Form oBox = Application.OpenForms.Cast<Form>().First(f => f.GetType().Name.Contains("MessageBox"));
            string sText = string.Concat(oBox.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(f => f.GetValue(oBox) as string));
            oBox.Close();
            return sText;
        }

        /// <summary>Runs onShown on the first visible form of type T once it is open (from within its modal loop).</summary>
        protected static void WhenShown<T>(Action<T> onShown) where T : Form
        {
            // Polls every 300 ms because the form opens inside a modal loop that blocks the
            // caller; the Windows Forms timer still ticks on that loop's message pump.
            Timer oTimer = new Timer { Interval = 300 };
            oTimer.Tick += (s, e) =>
            {
                T oForm = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (oForm == null) return;
                // The timer is stopped before the callback so that the callback cannot run a
                // second time if it opens another modal loop.
                oTimer.Stop();
                oTimer.Dispose();
                onShown(oForm);
            };
            oTimer.Start();
        }
    }
}
