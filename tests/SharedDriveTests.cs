/*
 * Tests FileManager's shared-drive helpers: swapping a drive letter for a server's shared path and
 * back, making and finding a backup copy in a BACKUP folder beside a file, and
 * RemoveAutoAttachSpecter on document links. The constructor gives server 1 the letter W and the
 * shared path /srv/share, which the swap test relies on.
 */
using System.IO;
using Xunit;

namespace FileManager.Tests
{
    public class SharedDriveTests : TestBase
    {
        public SharedDriveTests()
        {
            Exec("UPDATE SERVER_MST SET WRENCH_DRIVE_LETTER = 'W', WRENCH_DRIVE_SHARED_PATH = '/srv/share' WHERE SERVER_ID = 1");
        }

        [Fact]
        public void DriveLetterAndSharedPathSwap()
        {
            string sPath = "W:/docs/a.txt", sErr = string.Empty;
            Assert.Equal(1, oFileManager.replaceDriveLetterWithSharedPath(ref sPath, ref sErr));
            Assert.Equal("/srv/share/docs/a.txt", sPath);
            // The reverse swap on a new FileManager restores the W: path, so the two conversions
            // round-trip for server 1.
            Assert.Equal(1, new FileManager(ref oTools).replaceSharedPathWithDriveLetter(ref sPath, ref sErr));
            Assert.Equal("W:/docs/a.txt", sPath);
            Exec("UPDATE SERVER_MST SET WRENCH_DRIVE_LETTER = 'V', WRENCH_DRIVE_SHARED_PATH = '/srv/satellite' WHERE SERVER_ID = 2");
            // With 2 as its fourth argument, this Tools makes the FileManager use server 2's
            // letter V and path /srv/satellite, as the asserted result shows.
            Shared.Tools oSatelliteTools = new Shared.Tools(sConnection, "tester", "DEFAULT", 2, 1, "http://localhost/satellite");
            sPath = "/srv/satellite/docs/a.txt";
            Assert.Equal(1, new FileManager(ref oSatelliteTools).replaceSharedPathWithDriveLetter(ref sPath, ref sErr));
            Assert.Equal("V:/docs/a.txt", sPath);
        }

        [Fact]
        public void BackupGoesIntoTheBackupFolderBesideTheFile()
        {
            string sFile = MakeFile("doc.txt", "backup me"), sErr = string.Empty, sBackup = string.Empty;
            Assert.Equal(1, oFileManager.CreateBackupFileInSharedDrive(sFile, ref sErr));
            // The backup goes into BACKUP under the file's own folder with the same name, and
            // GetBackupFileFromSharedDrive returns that path. A missing source gives -1.
            Assert.Equal("backup me", File.ReadAllText(Path.Combine(sWork, "BACKUP", "doc.txt")));
            Assert.Equal(1, oFileManager.GetBackupFileFromSharedDrive(sFile, ref sBackup, ref sErr));
            Assert.Equal(Path.Combine(sWork, "BACKUP", "doc.txt"), sBackup);
            Assert.Equal(-1, oFileManager.CreateBackupFileInSharedDrive(Path.Combine(sWork, "none.txt"), ref sErr));
        }

        [Fact]
        public void RemoveAutoAttachSpecterDropsOnlyAutoAttachedLinksOfTheRevision()
        {
            int iFileID = SaveFile("spec.txt", "x");
            Exec("INSERT INTO DOC_INFO (IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID) VALUES (@P0, 2, 1, @P0)", iFileID);
            // Adds four links to revision 2, version 1 of this file. Offset 0 is type 4 and
            // auto-attached; offset 1 is not auto-attached, offset 2 is revision 1, and offset 3
            // is type 5. Only offset 0 is expected to be removed.
            Exec(@"INSERT INTO DOC_INFO_ASSO (DOC_ID_ASSO, ASSOCIATION_TYPE, LINK_OBJECT_TYPE, AUTO_ATTACH, LINK_OBJECT_ID, LINK_OBJECT_INT_REV_NO, LINK_OBJECT_VER_NO) VALUES
                (@P0 * 10, 4, 0, 1, @P0, 2, 1), (@P0 * 10 + 1, 4, 0, 0, @P0, 2, 1), (@P0 * 10 + 2, 4, 0, 1, @P0, 1, 1), (@P0 * 10 + 3, 5, 0, 1, @P0, 2, 1)", iFileID);
            oFileManager.RemoveAutoAttachSpecter(iFileID);
            // Subtracting iFileID * 10 turns the remaining DOC_ID_ASSO values back into the
            // offsets 0 to 3, so "1,2,3" means only offset 0 is gone.
            Assert.Equal("1,2,3", Scalar("SELECT GROUP_CONCAT(DOC_ID_ASSO - @P0 * 10 ORDER BY DOC_ID_ASSO) FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID = @P0", iFileID));
        }
    }
}
