/*
 * Exercises the FTP client against a live server whose root directory can also be read on disk, so
 * uploads are checked by reading the files directly. Each test instance works in its own randomly
 * named remote folder and its own local folder. Failures are not thrown to the caller; the tests
 * read them back through GetErrorInfo, which stays empty after a clean run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NorlaLio;
using Xunit;

namespace Tests
{
    /// <summary>FTPClass against a real FTP server (pyftpdlib) whose root is $TEST_WORK/ftp.</summary>
    public class FtpTests
    {
        private readonly FTPClass ftp = new FTPClass();
        /// <summary>
        /// A GUID in "N" form, 32 hex digits without dashes, keeps the folder unique across tests
        /// and across theory cases.
        /// </summary>
        private readonly string remote = "/" + Guid.NewGuid().ToString("N");
        private readonly string local = Servers.NewFolder();

        private string LocalFile(string name, string text)
        {
            string path = Path.Combine(local, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static string OnServer(string remotePath)
        {
            // The leading slash is trimmed because Path.Combine returns a rooted second argument
            // as it is, which would ignore FtpRoot.
            return Path.Combine(Servers.FtpRoot, remotePath.TrimStart('/'));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UploadsListsRenamesDownloadsAndDeletes(bool passive)
        {
            ftp.Init("127.0.0.1:" + Servers.FtpPort, Servers.FtpUser, Servers.FtpPassword, passive);
            ftp.CreateDirectory(remote);
            ftp.Upload(remote + "/a.txt", LocalFile("a.txt", "first file\n"));
            // The listing ends with an empty entry after the last name.
            Assert.Equal(new[] { "a.txt", "" }, ftp.ListDirectory(remote));

            // The new name is given alone, without its folder.
            ftp.RenameFile(remote + "/a.txt", "b.txt");
            ftp.Download(remote + "/b.txt", Path.Combine(local, "back.txt"));
            Assert.Equal("first file\n", File.ReadAllText(Path.Combine(local, "back.txt")));

            ftp.DeleteFile(remote + "/b.txt");
            Assert.False(File.Exists(OnServer(remote + "/b.txt")));
            Assert.Equal("", ftp.GetErrorInfo());
        }

        [Fact]
        public void UploadCreatesAMissingPath()
        {
            ftp.Init("ftp://127.0.0.1:" + Servers.FtpPort, Servers.FtpUser, Servers.FtpPassword, true);
            // With this public field set, each missing level of the remote path, here year and
            // then month, is created before the upload.
            ftp.bAutoCreateDirectory = true;
            ftp.Upload(remote + "/year/month/report.txt", LocalFile("report.txt", "report"));
            Assert.Equal("report", File.ReadAllText(OnServer(remote + "/year/month/report.txt")));
            Assert.Equal("", ftp.GetErrorInfo());

            // A directory on the path that exists but is empty is taken as it is.
            ftp.CreateDirectory(remote + "/empty");
            ftp.Upload(remote + "/empty/note.txt", LocalFile("note.txt", "note"));
            Assert.Equal("note", File.ReadAllText(OnServer(remote + "/empty/note.txt")));
            Assert.Equal("", ftp.GetErrorInfo());
        }

        [Fact]
        public void UploadsAListOfFilesOnSeveralThreads()
        {
            ftp.Init("127.0.0.1:" + Servers.FtpPort, Servers.FtpUser, Servers.FtpPassword, true);
            // The workers create the missing folder; none of them fails on it.
            ftp.bAutoCreateDirectory = true;
            for (int i = 0; i < 6; i++)
                ftp.SetNewFileToUpload(remote + "/bulk/f" + i + ".txt", LocalFile("f" + i + ".txt", "file " + i));
            // A local file that does not exist is not queued, so the count stays at 6.
            ftp.SetNewFileToUpload(remote + "/bulk/missing.txt", Path.Combine(local, "missing.txt"));
            Assert.Equal(6, ftp.GetCountOftheFileListToUpload());

            ftp.SetMaxThread(10);
            // UploadFilesList returns without waiting, and GetUploadAchievement reports progress
            // as a percentage. The loop polls it with a 60 second cap, so a stuck upload fails the
            // test instead of hanging it.
            ftp.UploadFilesList();
            Stopwatch clock = Stopwatch.StartNew();
            while (ftp.GetUploadAchievement() < 100 && clock.Elapsed < TimeSpan.FromSeconds(60))
                Thread.Sleep(50);

            Assert.Equal(100, ftp.GetUploadAchievement());
            Assert.Equal("", ftp.GetErrorInfo());
            // The two sequences are compared in order, from file 0 to file 5.
            Assert.Equal(Enumerable.Range(0, 6).Select(i => "file " + i),
                Enumerable.Range(0, 6).Select(i => File.ReadAllText(OnServer(remote + "/bulk/f" + i + ".txt"))));
        }

        [Fact]
        public void AWrongPasswordIsReportedAsAnError()
        {
            ftp.Init("127.0.0.1:" + Servers.FtpPort, Servers.FtpUser, "wrong", true);
            // A refused login does not throw; the server's 530 reply ends up in the error text.
            ftp.Upload(remote + ".txt", LocalFile("x.txt", "x"));
            Assert.Contains("530", ftp.GetErrorInfo());
            // A failed listing gives null rather than an empty array.
            Assert.Null(ftp.ListDirectory("/"));
        }
    }
}
