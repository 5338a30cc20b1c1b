/*
 * Checks that a file saved into the vault comes back unchanged when copied out: plain, saved for
 * correspondence, and encrypted. It also checks that Save and Copy return -1 with a message for a
 * missing source or an unknown file ID. The vault path stored in FILE_INDEX is read so that the
 * test can look at the stored bytes directly.
 */
using System.IO;
using Xunit;

namespace FileManager.Tests
{
    public class SaveCopyTests : TestBase
    {
        [Fact]
        public void SaveThenCopyGivesTheSameBytes()
        {
            int iFileID = SaveFile("plain.txt", "plain content");
            Assert.Equal("plain content", CopyOut(iFileID));
            // An unencrypted file is stored as it is, so the vault file holds the same text.
            Assert.Equal("plain content", File.ReadAllText(Scalar("SELECT VAULT_PATH FROM FILE_INDEX WHERE FILE_ID = @P0", iFileID)));
        }

        [Fact]
        public void SaveForCorrespondenceThenCopyGivesTheSameBytes()
        {
            int iFileID = -1;
            string sErr = string.Empty;
            // iFileID starts at -1, and Save writes the new ID back through the ref argument,
            // which the following lines use. With true and 5 as the last arguments, DOC_TYPE 31 is
            // expected.
            Assert.Equal(1, oFileManager.Save(ref iFileID, MakeFile("letter.txt", "letter"), "LETTER.TXT", ref sErr, true, 5));
            Assert.Equal("31", Scalar("SELECT DOC_TYPE FROM FILE_INDEX WHERE FILE_ID = @P0", iFileID));
            Assert.Equal("letter", CopyOut(iFileID));
        }

        [Fact]
        public void EncryptedSavesDifferInTheVaultAndCopyBackTheOriginal()
        {
            // Turning on DOC_ENCRYPTION for every row makes both saves below store encrypted
            // bytes, whether through SaveFile or through Save directly. IS_ENCRYPTED is then 1 and
            // the vault files lack the plain word, yet copying back still gives the original text.
            Exec("UPDATE DP_LEVEL_DOC SET DOC_ENCRYPTION = 1");
            int iFileID = SaveFile("secret.txt", "secret content");
            int iOtherID = -1;
            string sErr = string.Empty;
            Assert.Equal(1, oFileManager.Save(ref iOtherID, MakeFile("secret2.txt", "second secret"), "SECRET2.TXT", ref sErr, false, 1));
            foreach (int iID in new[] { iFileID, iOtherID })
            {
                Assert.Equal("1", Scalar("SELECT IS_ENCRYPTED FROM FILE_INDEX WHERE FILE_ID = @P0", iID));
                Assert.DoesNotContain("secret", File.ReadAllText(Scalar("SELECT VAULT_PATH FROM FILE_INDEX WHERE FILE_ID = @P0", iID)));
            }
            Assert.Equal("secret content", CopyOut(iFileID));
            Assert.Equal("second secret", CopyOut(iOtherID));
        }

        [Fact]
        public void CopyOfAnUnknownFileFailsWithAMessage()
        {
            string sErr = string.Empty;
            Assert.Equal(-1, oFileManager.Copy(987654, Path.Combine(sWork, "x.txt"), ref sErr));
            // The error text names the file ID that was not found.
            Assert.Contains("987654", sErr);
        }

        [Fact]
        public void SaveOfAMissingFileFails()
        {
            int iFileID = 0;
            string sErr = string.Empty;
            // A source path that does not exist gives -1 and this message.
            Assert.Equal(-1, oFileManager.Save(ref iFileID, Path.Combine(sWork, "none.txt"), "NONE.TXT", ref sErr, false, 1));
            Assert.Equal("File does not exist.", sErr);
        }
    }
}
