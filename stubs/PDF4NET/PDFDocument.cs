// STAND-IN for O2S.Components.PDF4NET (a commercial PDF library, not served): the work is handed on to
// PDFsharp. The licence stays in force: no serial number is valid, so every saved document carries a
// visible unlicensed (evaluation) mark. See README.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace O2S.Components.PDF4NET
{
    #region CLASS PDFDocument
    public class PDFDocument
    {
        #region Global Variables
        private PdfDocument oDocument;
        public List<PDFPage> Pages = new List<PDFPage>();
        public string SerialNumber = string.Empty;
        #endregion

        #region Constructor
        public PDFDocument(string sPath)
        {
            if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new SystemFontResolver();
            oDocument = PdfReader.Open(sPath, PdfDocumentOpenMode.Modify);
            foreach (PdfPage oPage in oDocument.Pages) Pages.Add(new PDFPage(oPage));
        }
        #endregion

        #region Methods
        /// <summary>No serial number is valid in this stand-in: the saved pages are marked as unlicensed evaluation work.</summary>
        public void Save(string sPath)
        {
            foreach (PDFPage oPage in Pages) oPage.Canvas.DrawEvaluationMark();
            oDocument.Save(sPath);
        }
        #endregion
    }
    #endregion

    #region CLASS PDFPage
    public class PDFPage
    {
        public PDFCanvas Canvas;

        public PDFPage(PdfPage oPage)
        {
            Canvas = new PDFCanvas(oPage);
        }
    }
    #endregion

    #region CLASS PDFCanvas
    public class PDFCanvas
    {
        #region Global Variables
        private PdfPage oPage;
        private int iTransparency = 0;
        #endregion

        #region Constructor
        public PDFCanvas(PdfPage voPage)
        {
            oPage = voPage;
        }
        #endregion

        #region Methods
        /// <summary>Transparency in percent of what is drawn next (0 = opaque).</summary>
        public void SetTransparency(int iPercent)
        {
            iTransparency = Math.Max(0, Math.Min(100, iPercent));
        }

        /// <summary>Draws an image at x, y (points from the top left) with the given width and height.</summary>
        public void DrawImage(string sImagePath, double dX, double dY, double dWidth, double dHeight)
        {
            string sTempImage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            try
            {
                using (FileStream oStream = File.OpenRead(sImagePath))
                using (Image oSource = Image.FromStream(oStream))
                using (Bitmap oBitmap = new Bitmap(oSource.Width, oSource.Height, PixelFormat.Format32bppArgb))
                {
                    using (Graphics oGraphics = Graphics.FromImage(oBitmap))
                    using (ImageAttributes oAttributes = new ImageAttributes())
                    {
                        oAttributes.SetColorMatrix(new ColorMatrix { Matrix33 = (100 - iTransparency) / 100f });
                        oGraphics.DrawImage(oSource, new Rectangle(0, 0, oSource.Width, oSource.Height), 0, 0, oSource.Width, oSource.Height, GraphicsUnit.Pixel, oAttributes);
                    }
                    oBitmap.Save(sTempImage, ImageFormat.Png);
                }
                using (XGraphics oGfx = XGraphics.FromPdfPage(oPage, XGraphicsPdfPageOptions.Append))
                using (XImage oImage = XImage.FromFile(sTempImage))
                {
                    oGfx.DrawImage(oImage, dX, dY, dWidth, dHeight);
                }
            }
            finally
            {
                File.Delete(sTempImage);
            }
        }

        internal void DrawEvaluationMark()
        {
            using (XGraphics oGfx = XGraphics.FromPdfPage(oPage, XGraphicsPdfPageOptions.Append))
            {
                oGfx.DrawString("UNLICENSED PDF4NET - EVALUATION", new XFont("DejaVu Sans", 10), XBrushes.Red, new XPoint(10, 15));
            }
        }
        #endregion
    }
    #endregion

    #region CLASS SystemFontResolver
    /// <summary>PDFsharp needs font files: every face is served by the system's DejaVu Sans.</summary>
    internal class SystemFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string sFamilyName, bool bBold, bool bItalic)
        {
            return new FontResolverInfo("DejaVuSans");
        }

        public byte[] GetFont(string sFaceName)
        {
            return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
        }
    }
    #endregion
}
