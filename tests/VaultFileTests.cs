/*
 * Exercises FileManager's vault operations: clone, delete with and without the index row,
 * overwrite, and copy from the vault, the bin or the PDF rendition folder. It also covers index
 * facts such as the secure flag and the next file id. Each test stores files through the base
 * helpers. It then checks the outcome through FILE_INDEX, FILE_REPLICA and
 * FILE_REPLICA_DEL_REQUEST queries and by copying content back out. VaultPath reads a file's
 * stored location, so tests can delete the file or place others beside it on disk.
 */
using System.IO;
using Xunit;

namespace FileManager.Tests
{
    public class VaultFileTests : TestBase
    {
        /// <summary>
        /// Returns null once the FILE_INDEX row is gone, which the delete test relies on.
        /// </summary>
        private string VaultPath(int iFileID)
        {
            return Scalar("SELECT VAULT_PATH FROM FILE_INDEX WHERE FILE_ID = @P0", iFileID);
        }

        [Fact]
        public void CloneOfAnEncryptedFileKeepsItsFactsAndContent()
        {
            // With document encryption on, the saved file is marked encrypted; the clone's
            // IS_ENCRYPTED value of 1 checked below comes from this.
            Exec("UPDATE DP_LEVEL_DOC SET DOC_ENCRYPTION = 1");
            int iFileID = -1, iClonedID = -1;
            string sErr = string.Empty;
            // The expected "2|drawing.txt|1" shows that Correspondence_Type is stored as DOC_TYPE
            // 2 and carries over to the clone together with the original name.
            Assert.Equal(1, oFileManager.Save(ref iFileID, MakeFile("drawing.txt", "clone me"), ref sErr, false, Shared.NucleusEnumerators.Document.DocumentType.Correspondence_Type));
            Assert.Equal(1, oFileManager.Clone(iFileID, ref iClonedID, ref sErr));
            Assert.NotEqual(iFileID, iClonedID);
            Assert.Equal("2|drawing.txt|1", Scalar("SELECT CONCAT(DOC_TYPE, '|', ORIGINAL_F_NAME, '|', IS_ENCRYPTED) FROM FILE_INDEX WHERE FILE_ID = @P0", iClonedID));
            // Copying the clone out returns the plain text, so the clone's encrypted content is
            // still readable.
            Assert.Equal("clone me", CopyOut(iClonedID));
        }

        [Fact]
        public void CloneOfAnUnknownFileFails()
        {
            int iClonedID = 0;
            string sErr = string.Empty;
            // An id with no FILE_INDEX row fails with the read-details message.
            Assert.Equal(-1, oFileManager.Clone(876543, ref iClonedID, ref sErr));
            Assert.Equal("Failed to read file details", sErr);
            int iFileID = SaveFile("lost.txt", "x");
            // The vault file is deleted, and a second FileManager is built on Tools with a
            // different URL; its Clone fails with a message naming the main server.
            File.Delete(VaultPath(iFileID));
            oTools = new Shared.Tools(sConnection, "tester", "DEFAULT", 1, 1, "http://localhost/satellite");
            Assert.Equal(-1, new FileManager(ref oTools).Clone(iFileID, ref iClonedID, ref sErr));
            Assert.StartsWith("Specified file belongs to a satellite server [MAIN-Main server]", sErr);
        }

        [Fact]
        public void DeleteFileOnlyRemovesTheVaultFileAndPostsReplicaDeletes()
        {
            int iFileID = SaveFile("gone.txt", "x");
            string sVault = VaultPath(iFileID);
            // Two replica rows: server 2 with a path and STATUS 2, and server 3 with no path and
            // STATUS 1. Only the first becomes a delete request, as the count of 1 below checks.
            Exec("INSERT INTO FILE_REPLICA (FILE_ID, SERVER_ID, VAULT_PATH, STATUS) VALUES (@P0, 2, '/tmp/filemanager/vault2/r.txt', 2), (@P0, 3, NULL, 1)", iFileID);
            string sErr = string.Empty;
            // Afterwards the vault file and all replica rows are gone, and one request carrying
            // server 2's path is posted.
            Assert.Equal(1, oFileManager.DeleteFileOnly(iFileID, ref sErr));
            Assert.False(File.Exists(sVault));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM FILE_REPLICA WHERE FILE_ID = @P0", iFileID));
            Assert.Equal("2|/tmp/filemanager/vault2/r.txt", Scalar("SELECT CONCAT(SERVER_ID, '|', VAULT_PATH) FROM FILE_REPLICA_DEL_REQUEST WHERE FILE_ID = @P0", iFileID));
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM FILE_REPLICA_DEL_REQUEST WHERE FILE_ID = @P0", iFileID));
        }

        [Fact]
        public void DeleteRemovesTheFileItsIndexRowAndReplicas()
        {
            int iFileID = SaveFile("delete.txt", "x");
            // The replica is placed in the second vault folder as id_name, and a real file is
            // written there so Delete has something to remove.
            string sVault = VaultPath(iFileID), sReplica = "/tmp/filemanager/vault2/" + iFileID + "_delete.txt";
            File.WriteAllText(sReplica, "x");
            Exec("INSERT INTO FILE_REPLICA (FILE_ID, SERVER_ID, VAULT_PATH, STATUS) VALUES (@P0, 2, @P1, 2)", iFileID, sReplica);
            string sErr = string.Empty;
            Assert.Equal(1, oFileManager.Delete(iFileID, ref sErr));
            Assert.False(File.Exists(sVault) || File.Exists(sReplica));
            Assert.Null(VaultPath(iFileID));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM FILE_REPLICA WHERE FILE_ID = @P0", iFileID));
            // A second Delete of the same id returns -1 now that its index row is gone.
            Assert.Equal(-1, oFileManager.Delete(iFileID, ref sErr));
        }

        [Fact]
        public void OverwritesGiveTheNewContent()
        {
            int iFileID = SaveFile("old.txt", "old");
            string sErr = string.Empty;
            // Overwrite keeps the id and DOC_TYPE 1, while OverwriteCorrespondence also switches
            // DOC_TYPE to 2; each replaces the content read back.
            Assert.Equal(1, oFileManager.Overwrite(iFileID, MakeFile("new.txt", "new"), ref sErr));
            Assert.Equal("new", CopyOut(iFileID));
            Assert.Equal("1", Scalar("SELECT DOC_TYPE FROM FILE_INDEX WHERE FILE_ID = @P0", iFileID));
            Assert.Equal(1, oFileManager.OverwriteCorrespondence(iFileID, MakeFile("mail.txt", "mail"), ref sErr));
            Assert.Equal("mail", CopyOut(iFileID));
            Assert.Equal("2", Scalar("SELECT DOC_TYPE FROM FILE_INDEX WHERE FILE_ID = @P0", iFileID));
            Assert.Equal(1, oFileManager.OverwriteCN(iFileID, MakeFile("cn.txt", "checked in"), ref sErr));
            Assert.Equal("checked in", CopyOut(iFileID));
        }

        [Fact]
        public void OverwriteOfAnUnknownFileReportsTheFailure()
        {
            string sErr = string.Empty;
            Assert.Equal(-1, oFileManager.OverwriteCN(765432, MakeFile("cn.txt", "x"), ref sErr));
            // OverwriteCN prefixes "File cannot be added." and a newline to the missing-file
            // message, while the Overwrite check only requires the message to contain it.
            Assert.Equal("File cannot be added.\nFile 765432 does not exist", sErr);
            Assert.Equal(-1, oFileManager.Overwrite(765432, MakeFile("o.txt", "x"), ref sErr));
            Assert.Contains("File 765432 does not exist", sErr);
        }

        [Fact]
        public void CopyBinFileCopiesWhatCopySkipsOnADisabledServer()
        {
            int iFileID = SaveFile("bin.txt", "binned");
            // Once server 1, where the file was saved, is disabled, Copy returns 0 and writes
            // nothing, while CopyBinFile still copies the stored content.
            Exec("UPDATE SERVER_MST SET DISABLED = 1 WHERE SERVER_ID = 1");
            string sErr = string.Empty, sOut = Path.Combine(sWork, "bin_out.txt");
            Assert.Equal(0, oFileManager.Copy(iFileID, sOut, ref sErr));
            Assert.False(File.Exists(sOut));
            Assert.Equal(1, oFileManager.CopyBinFile(iFileID, sOut, ref sErr));
            Assert.Equal("binned", File.ReadAllText(sOut));
        }

        [Fact]
        public void CopyPDFCopiesTheRenditionBesideTheVaultFile()
        {
            int iFileID = SaveFile("sheet.dwg", "drawing");
            // The rendition sits in a WRENCHPDF folder beside the vault file, named with the id,
            // an underscore and the source name given a .pdf extension; for example, file 12 saved
            // as sheet.dwg gives 12_sheet.pdf.
            string sRendition = Path.Combine(Path.GetDirectoryName(VaultPath(iFileID)), "WRENCHPDF", iFileID + "_sheet.pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(sRendition));
            File.WriteAllText(sRendition, "%PDF rendition");
            string sErr = string.Empty, sOut = Path.Combine(sWork, "sheet.pdf");
            Assert.Equal(1, oFileManager.CopyPDF(iFileID, sOut, ref sErr));
            Assert.Equal("%PDF rendition", File.ReadAllText(sOut));
            // A destination inside a folder that does not exist returns -1 with the message
            // asserted next.
            Assert.Equal(-1, oFileManager.CopyPDF(iFileID, Path.Combine(sWork, "no", "x.pdf"), ref sErr));
            Assert.Equal("Given destination directory does not exists", sErr);
            Exec("UPDATE DP_LEVEL_DOC SET DOC_ENCRYPTION = 1");
            int iSecureID = SaveFile("secure.dwg", "drawing");
            string sSecure = Path.Combine(Path.GetDirectoryName(VaultPath(iSecureID)), "WRENCHPDF", iSecureID + "_secure.pdf");
            // With encryption on, the rendition is written through Tools.FileEncrypt with the
            // file's own id, and CopyPDF still returns the plain text.
            Assert.Equal(1, oTools.FileEncrypt(MakeFile("secure.pdf", "%PDF secure"), sSecure, iSecureID, null, ref sErr));
            Assert.Equal(1, oFileManager.CopyPDF(iSecureID, sOut, ref sErr));
            Assert.Equal("%PDF secure", File.ReadAllText(sOut));
        }

        [Fact]
        public void IndexFactsAndFileNumbers()
        {
            int iFileID = SaveFile("facts.txt", "x");
            Assert.Equal(0, oFileManager.IsFileSecure(iFileID));
            // UpdateIndex with 1 turns IsFileSecure from 0 to 1; an id with no row gives -1.
            Assert.Equal(1, oFileManager.UpdateIndex(iFileID, 1));
            Assert.Equal(1, oFileManager.IsFileSecure(iFileID));
            Assert.Equal(-1, oFileManager.IsFileSecure(654321));
            // IsGenoSecure follows DOC_ENCRYPTION in DP_LEVEL_DOC: 0 before the update and 1 after
            // it.
            Assert.Equal(0, oFileManager.IsGenoSecure());
            Exec("UPDATE DP_LEVEL_DOC SET DOC_ENCRYPTION = 1");
            Assert.Equal(1, oFileManager.IsGenoSecure());
            // Each GetNextFileID call hands out a new id: the first is above the id just saved,
            // and the next call returns exactly one more.
            int iNext = oFileManager.GetNextFileID();
            Assert.True(iNext > iFileID);
            Assert.Equal(iNext + 1, oFileManager.GetNextFileID());
        }
    }
}
