// STAND-IN for the host program's PDF viewer that it hands in through IShowObjects: fetches the file
// from its vault and shows it in a plain window with its page count. See README.
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Nucleus_GateWay;
using PdfSharp.Pdf.IO;
using Shared;

namespace PdfViewer
{
    #region CLASS PdfObjectViewer
    public class PdfObjectViewer : IShowObjects
    {
        #region Global Variables
        private Tools oTools;
        #endregion

        #region Constructor
        public PdfObjectViewer(ref Tools roTools)
        {
            oTools = roTools;
        }
        #endregion

        #region Methods
        public int ViewFile(int iFileID, ref string rsErr)
        {
            try
            {
                DataSet oDs = new DataSet();
                cDocument oDocument = new cDocument(ref oTools);
                oDocument.GetSchema_Document(NucleusEnumerators.Document.Operations.File_Input, ref oDs, ref rsErr);
                oDs.Tables["INPUT_MAIN"].Rows.Add(1, iFileID, 0, null);
                if (oDocument.CopyDocument(ref oDs, ref rsErr) != NucleusEnumerators.ReturnCode_Nucleus.SUCCESS) throw new Exception(rsErr);
                string sURL = oDs.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString();
                string sFile = Path.Combine(Path.GetTempPath(), iFileID.ToString() + "_view.pdf");
                if (new cFileManager(ref oTools).DownloadFile(sURL, sFile, ref rsErr, iFileID) != 1) throw new Exception(rsErr);
                int iPages = PdfReader.Open(sFile, PdfDocumentOpenMode.Import).PageCount;
                Form oForm = new Form { Name = "frmPdfViewer", Text = "PDF viewer - " + Path.GetFileName(sURL), Size = new Size(500, 300) };
                oForm.Controls.Add(new Label { Name = "lblContent", Dock = DockStyle.Fill, Text = sFile + Environment.NewLine + iPages.ToString() + " page(s)" });
                oForm.Show();
                return 1;
            }
            catch (Exception e)
            {
                rsErr = e.Message;
                oTools.ErrorLog(e.ToString(), e.Message, "", "ViewFile", "PdfObjectViewer");
                return -1;
            }
        }
        #endregion
    }
    #endregion
}
