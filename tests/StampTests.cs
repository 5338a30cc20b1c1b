/*
 * Checks that stamping a PDF draws one image for each active stamp row, and that a PDF with no
 * stamps is refused. The helpers write a one-page PDF and solid-colour PNGs into the test folder
 * and store each one through FileManager.Save, which returns the new file id. The stamp test then
 * seeds DOC_INFO_ASSO, PDF_SIGNATURE and PDF_SIGNATURE_LOCATION rows keyed by the PDF's id. It
 * calls GetSignatures and AffixStamp, then reads the page's XObject resources back with PdfSharp.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace FileManager.Tests
{
    public class StampTests : TestBase
    {
        /// <summary>
        /// Fills a 16 by 16 bitmap with one colour and saves it as a PNG in the test folder, then
        /// stores it; a Save result of 1 leaves iFileID holding the id that the stamp rows refer
        /// to.
        /// </summary>
        private int SaveImage(string sName, Color oColor)
        {
            string sPath = Path.Combine(sWork, sName), sErr = string.Empty;
            using (Bitmap oBitmap = new Bitmap(16, 16))
            {
                using (Graphics oGraphics = Graphics.FromImage(oBitmap)) oGraphics.Clear(oColor);
                oBitmap.Save(sPath, ImageFormat.Png);
            }
            int iFileID = -1;
            Assert.Equal(1, oFileManager.Save(ref iFileID, sPath, ref sErr));
            return iFileID;
        }

        private int SavePdf(string sPath)
        {
            PdfDocument oDocument = new PdfDocument();
            oDocument.AddPage();
            oDocument.Save(sPath);
            int iFileID = -1;
            string sErr = string.Empty;
            Assert.Equal(1, oFileManager.Save(ref iFileID, sPath, ref sErr));
            return iFileID;
        }

        [Fact]
        public void AffixStampDrawsEachStampImageOnItsPage()
        {
            string sPdf = Path.Combine(sWork, "sheet.pdf");
            int iPdfID = SavePdf(sPdf), iRedID = SaveImage("red.png", Color.Red), iBlueID = SaveImage("blue.png", Color.Blue);
            // The PDF's own file id doubles as the spector id and as DOC_ID_ASSO, so every seeded
            // stamp row belongs to this PDF.
            int iSpector = iPdfID;
            Exec("INSERT INTO DOC_INFO_ASSO (DOC_ID_ASSO, FILE_ID) VALUES (@P0, @P0)", iSpector);
            // Three stamps on page 0: red at opacity 100, blue at 40, and a second blue one with
            // STATUS 0; the expected count of 2 shows that only the STATUS 1 rows come back.
            Exec("INSERT INTO PDF_SIGNATURE (STAMP_ID, SPECTOR_ID, SIGNATURE_FILE_ID, OPACITY, PAGE_NO, STATUS) VALUES (1, @P0, @P1, 100, 0, 1), (2, @P0, @P2, 40, 0, 1), (3, @P0, @P2, 100, 0, 0)", iSpector, iRedID, iBlueID);
            // Each stamp gets a 40 by 40 box at top 60, at its own left offset of 50, 200 or 300.
            Exec(@"INSERT INTO PDF_SIGNATURE_LOCATION (STAMP_ID, SPECTOR_ID, TYPE, ""LEFT"", ""TOP"", WIDTH, HEIGHT) VALUES (1, @P0, 1, 50, 60, 40, 40), (2, @P0, 1, 200, 60, 40, 40), (3, @P0, 1, 300, 60, 40, 40)", iSpector);
            System.Data.DataSet oDs = null;
            string sErr = string.Empty;
            Assert.Equal(1, oFileManager.GetSignatures(iPdfID, ref oDs, ref sErr));
            Assert.Equal(2, oDs.Tables[0].Rows.Count);
            Assert.Equal(1, oFileManager.AffixStamp(iPdfID, sPdf, ref sErr));
            // The stamped file is reopened in Import mode; the first page's /XObject dictionary
            // lists the objects drawn on it.
            PdfDictionary oXObjects = PdfReader.Open(sPdf, PdfDocumentOpenMode.Import).Pages[0].Resources.Elements.GetDictionary("/XObject");
            // Each entry is an indirect reference; resolving it and counting the dictionaries
            // whose /Subtype is /Image gives 2, one for each active stamp.
            Assert.Equal(2, oXObjects.Elements.Values.Select(v => ((PdfSharp.Pdf.Advanced.PdfReference)v).Value).OfType<PdfDictionary>().Count(d => d.Elements.GetName("/Subtype") == "/Image"));
        }

        [Fact]
        public void AFileWithNoStampsIsRefused()
        {
            string sPdf = Path.Combine(sWork, "plain.pdf"), sErr = string.Empty;
            // A freshly saved PDF has no PDF_SIGNATURE rows, so AffixStamp returns -1 with the
            // message below.
            Assert.Equal(-1, oFileManager.AffixStamp(SavePdf(sPdf), sPdf, ref sErr));
            Assert.Equal("There are no stamps available in the selected documents.", sErr);
        }
    }
}
