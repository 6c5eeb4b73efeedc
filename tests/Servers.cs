/*
 * Ports, demo credentials and file paths that tests use to reach the local servers, with every
 * path derived from one work folder; NewFolder gives each caller a fresh directory under that
 * folder.
 */
using System;
using System.IO;
using Xunit;

// Several jobs share static state (the validation callback, Fentatra's settings), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Where tests/run.sh starts the servers and stand-ins, and the folder it gives them.</summary>
    internal static class Servers
    {
        /// <summary>
        /// TEST_WORK is used when set; otherwise the system temp folder is, and every path below
        /// moves with it.
        /// </summary>
        public static readonly string Work = Environment.GetEnvironmentVariable("TEST_WORK") ?? Path.GetTempPath();
        public const int DocServerPort = 8443;
        public const string DocUser = "demo", DocPassword = "demo";
        public static readonly string DocServerCertificate = Path.Combine(Work, "docserver.der");
        public static readonly string DocServerUrl = "https://localhost:" + DocServerPort + "/xbi/rest/renralin/";

        public const int VatServicePort = 8089;
        public const int CalendarPort = 8090;
        public const string CalendarKey = "test-key", CalendarToken = "test-token";
        public const int FtpPort = 2121;
        public const string FtpUser = "ftpuser", FtpPassword = "ftppass";
        public static readonly string FtpRoot = Path.Combine(Work, "ftp");
        public const int SmtpPort = 2525;
        public static readonly string MailDir = Path.Combine(Work, "maildir");
        public const int ImapPort = 1143;
        public const string ImapUser = "alice", ImapPassword = "secret";
        public static readonly string EidPhoto = Path.Combine(Work, "eid", "photo.jpg");
        /// <summary>
        /// Null when the variable is unset.
        /// </summary>
        public static readonly string EidModuleWithoutCard = Environment.GetEnvironmentVariable("EID_MODULE_WITHOUT_CARD");
        public static readonly string ScalePort = Path.Combine(Work, "scale");
        public const int ShopPort = 8091;
        public const string ShopKey = "SHOPKEY123";
        // Nothing listens there: a server that is down.
        public const int ClosedPort = 9;

        public static string NewFolder()
        {
            // The N format gives 32 hex digits without hyphens, so each call gets a distinct name;
            // CreateDirectory also creates Work if it is missing.
            string folder = Path.Combine(Work, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
