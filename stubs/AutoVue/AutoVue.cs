// STAND-IN for the AutoVue viewer (third-party): plain windows that show what they were asked to show. See README.
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Shared;

namespace AutoVue
{
    #region CLASS frmJview
    /// <summary>The web viewer window.</summary>
    public class frmJview : Form
    {
        #region Global Variables
        private Tools oTools;
        private TextBox txtContent = new TextBox { Name = "txtContent", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };
        #endregion

        #region Constructor
        public frmJview(string sURL, ref Tools roTools) : this(ref roTools)
        {
            Text = "Web viewer " + sURL;
        }

        public frmJview(ref Tools roTools)
        {
            oTools = roTools;
            Name = "frmJview";
            Text = "Web viewer";
            Size = new Size(600, 400);
            Controls.Add(txtContent);
        }
        #endregion

        #region Methods
        /// <summary>Shows the files of oDsFiles that the viewer server holds.</summary>
        public int ViewDocuments(int iFileID, int iViewerServerID, DataSet oDsFiles, ref string sErr)
        {
            StringBuilder oText = new StringBuilder("File " + iFileID.ToString() + " on server " + iViewerServerID.ToString() + Environment.NewLine);
            foreach (DataRow oDr in oDsFiles.Tables[0].Select("SERVER_ID = " + iViewerServerID.ToString()))
            {
                oText.AppendLine(oDr["FILE_ID"].ToString() + "  " + oDr["VAULT_PATH"].ToString());
            }
            txtContent.Text = oText.ToString();
            Show();
            return 1;
        }

        public int ViewHtml(string sCodeBase, string sServletDll, string sFile, ref string sErr)
        {
            txtContent.Text = "Code base: " + sCodeBase + Environment.NewLine + "Servlet: " + sServletDll + Environment.NewLine + "File: " + sFile;
            Show();
            return 1;
        }
        #endregion
    }
    #endregion

    #region CLASS AutoVueTools
    public class AutoVueTools
    {
        #region Global Variables
        private Tools oTools;
        internal static string sWaterMark = string.Empty;
        internal static bool bPrintEnabled = true;
        #endregion

        #region Constructor
        public AutoVueTools(ref Tools roTools)
        {
            oTools = roTools;
        }
        #endregion

        #region Methods
        public int SetAutoViewWaterMark(string sTopText, string sBottomText, ref string sMessage)
        {
            sWaterMark = (sTopText + " " + sBottomText).Trim();
            return 1;
        }

        /// <summary>Shows a file in a viewer window.</summary>
        public int View(string sFile, ref string sErr)
        {
            frmAutoView ofrmAutoView = new frmAutoView(ref oTools);
            ofrmAutoView.SourceFile = sFile;
            ofrmAutoView.Show();
            return 1;
        }

        /// <summary>Printing from the viewer follows the log-on user: a user name is needed to print.</summary>
        public int EnableDisablePrint(ref string sErr)
        {
            bPrintEnabled = !string.IsNullOrEmpty(oTools.LoginName);
            return 1;
        }
        #endregion
    }
    #endregion

    #region CLASS frmAutoView
    /// <summary>The AutoVue viewer window.</summary>
    public class frmAutoView : Form
    {
        #region Global Variables
        private Tools oTools;
        public int iDoc_Object_ID = -1;
        public string SourceFile = string.Empty;
        public bool LatestDoc = true;
        private Label lblContent = new Label { Name = "lblContent", Dock = DockStyle.Fill };
        #endregion

        #region Constructor
        public frmAutoView(ref Tools roTools)
        {
            oTools = roTools;
            Name = "frmAutoView";
            Text = "AutoVue";
            Size = new Size(600, 400);
            Controls.Add(lblContent);
        }
        #endregion

        #region Events
        protected override void OnLoad(EventArgs e)
        {
            Text = "AutoVue - " + SourceFile;
            lblContent.Text = "File: " + SourceFile + Environment.NewLine + "Document: " + iDoc_Object_ID.ToString() + (LatestDoc ? " (latest)" : string.Empty)
                + Environment.NewLine + "Watermark: " + AutoVueTools.sWaterMark + Environment.NewLine + "Printing " + (AutoVueTools.bPrintEnabled ? "enabled" : "disabled");
            base.OnLoad(e);
        }
        #endregion
    }
    #endregion
}
