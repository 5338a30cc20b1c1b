/*
 * Checks what FileManager reads from files on disk. GetNativeApplication gives a code for each
 * file, GetOriginalFileName rebuilds the name once a trailing number is clipped, and GetSignature
 * gives the leading bytes that are compared for each extension. Each test writes its own files and
 * compares the results with fixed values. It also checks the error text left in the ref argument
 * when a file is missing or its type is not one whose signature is checked.
 */
using System.IO;
using Xunit;

namespace FileManager.Tests
{
    public class FileFactsTests : TestBase
    {
        private static readonly byte[] arPrintout = { 35, 85, 71, 67, 58, 50, 1, 2 };

        [Fact]
        public void NumberedPrintoutLosesItsNumberInTheOriginalName()
        {
            // The code reads the file at its upper-cased path: on a case-sensitive file system the file lives there.
            string sFolder = Path.Combine(Path.GetPathRoot(sWork), "FMTEST_" + System.Guid.NewGuid().ToString("N").ToUpper());
            // The name ends in a number after the extension. GetOriginalFileName is expected to
            // drop ".3" from the upper-cased path and report the type and name without it, so
            // PART.DWG.3 gives ".DWG" and "PART.DWG".
            string sPrintout = Path.Combine(Directory.CreateDirectory(sFolder).FullName, "PART.DWG.3");
            File.WriteAllBytes(sPrintout, arPrintout);
            // The bytes of arPrintout make this file count as native (2). The plain-text file in
            // the next test gives 1, and a missing file gives 0.
            Assert.Equal(2, oFileManager.GetNativeApplication(sPrintout));
            string sClipped, sType, sName;
            oFileManager.GetOriginalFileName(sPrintout, out sClipped, out sType, out sName);
            Assert.Equal(sPrintout.ToUpper().Replace(".3", ""), sClipped);
            Assert.Equal(".DWG", sType);
            Assert.Equal("PART.DWG", sName);
            Directory.Delete(sFolder, true);
        }

        [Fact]
        public void OtherFilesKeepTheirNameAndMissingOnesAreNotNative()
        {
            string sFile = MakeFile("note.txt.3", "plain text");
            Assert.Equal(1, oFileManager.GetNativeApplication(sFile));
            string sClipped, sType, sName;
            oFileManager.GetOriginalFileName(sFile, out sClipped, out sType, out sName);
            // For a file that is not native the trailing number is kept: the reported type is
            // ".3", not ".TXT".
            Assert.Equal(".3", sType);
            Assert.Equal(0, oFileManager.GetNativeApplication(Path.Combine(sWork, "none.dwg")));
        }

        [Fact]
        public void SignaturesAreTheLeadingBytesOfEachType()
        {
            byte[] arData = new byte[20];
            for (int i = 0; i < arData.Length; i++) arData[i] = (byte)(i + 1);
            string sErr = string.Empty;
            foreach (string sExtension in new[] { ".ASM", ".DOC", ".XLS", ".DOCX", ".XLSX", ".DWG" })
            {
                string sFile = Path.Combine(sWork, "sig" + sExtension.ToLower());
                File.WriteAllBytes(sFile, arData);
                // The expected signature length depends on the extension: 6 bytes for .ASM and
                // .DWG, 16 for the four-letter .DOCX and .XLSX, and 14 for .DOC and .XLS. With
                // bytes 1 to 20 on disk, .DOC expects the joined digits "1234567891011121314".
                int iLength = sExtension == ".ASM" || sExtension == ".DWG" ? 6 : sExtension.Length == 4 ? 16 : 14;
                Assert.Equal(string.Concat(System.Linq.Enumerable.Range(1, iLength)), oFileManager.GetSignature(sFile, ref sErr));
            }
            // A missing file and an unchecked extension both give an empty signature, so only the
            // text left in sErr tells the two apart.
            Assert.Equal("", oFileManager.GetSignature(Path.Combine(sWork, "none.doc"), ref sErr));
            Assert.Equal("M_6235", sErr);
            Assert.Equal("", oFileManager.GetSignature(MakeFile("a.txt", "x"), ref sErr));
            Assert.Equal("Cannot check Specified Filetype's Signature.", sErr);
        }
    }
}
