/*
 * Sends messages through the mail class to a live SMTP server and reads the delivered files back,
 * then logs in to and out of a live IMAP server. Results come back as strings and booleans rather
 * than exceptions. An empty string from SetMessage or Send means success, and true from init means
 * the login worked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using NorlaLio;
using NorlaLio.Mail.IMAP;
using Xunit;

namespace Tests
{
    /// <summary>MailClass against a real SMTP server (aiosmtpd) that keeps each message in the Maildir $TEST_WORK/maildir.</summary>
    public class MailTests
    {
        private static string[] Received(string subject)
        {
            // Delivered messages land in the Maildir "new" subfolder, and the GUID in each subject
            // separates them from other tests' messages in the same folder.
            return Directory.GetFiles(Path.Combine(Servers.MailDir, "new")).Select(File.ReadAllText).Where(m => m.Contains(subject)).ToArray();
        }

        [Fact]
        public void SendsAMessageWithAnAttachment()
        {
            string subject = "Invoice " + Guid.NewGuid().ToString("N");
            string file = Path.Combine(Servers.NewFolder(), "invoice.txt");
            File.WriteAllText(file, "Amount due: 121.00 EUR");
            MailClass mail = new MailClass();
            mail.SetSmtp("127.0.0.1", Servers.SmtpPort, false, "", "");
            // Given null, SetAttachment starts a new list that holds the file.
            List<Attachment> attachments = MailClass.SetAttachment(null, file);

            // SetMessage already sends the message, so one copy exists before Send is called.
            Assert.Equal("", mail.SetMessage(subject, "Dear Bob, see attached.", "bob@example.org", "alice@example.org", false, attachments));
            string message = Received(subject).Single();
            Assert.Contains("To: bob@example.org", message);
            Assert.Contains("Dear Bob, see attached.", message);
            Assert.Contains("invoice.txt", message);
            // The attachment travels base64-encoded, so its content appears as the base64 of the
            // file's bytes.
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(file)), message);

            Assert.Equal("", mail.Send());
            // Send sends the same message again, giving a second copy.
            Assert.Equal(2, Received(subject).Length);

            // The next message releases the last one's attachment file.
            Assert.Equal("", mail.SetMessage(subject + " bis", "No attachment.", "bob@example.org", "alice@example.org", false, null));
            // Opening with FileShare.None throws if any handle on the file is still open, so this
            // fails if the attachment was not released.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        [Fact]
        public void ABadSenderAddressGivesTheError()
        {
            MailClass mail = new MailClass();
            mail.SetSmtp("127.0.0.1", Servers.SmtpPort, false, null, null);
            // The invalid From address raises FormatException inside SetMessage, which comes back
            // as text with this prefix.
            Assert.StartsWith("Error in SendMail function - Details : System.FormatException",
                mail.SetMessage("s", "b", "bob@example.org", "not an address", false, null));
        }
    }

    /// <summary>IMAPClient against a real IMAP server (dovecot) holding the folders INBOX, Invoices and Archive.</summary>
    public class ImapTests
    {
        [Fact]
        public void LogsInListsFoldersAndLogsOut()
        {
            IMAPClient imap = new IMAPClient();
            // LastError is passed as the failure message, so a failed login shows its cause.
            Assert.True(imap.init(Servers.ImapUser, Servers.ImapPassword, "127.0.0.1", Servers.ImapPort, false), "" + imap.LastError);
            Assert.True(imap.Connected());
            // The server gives no fixed order, so the names are sorted ordinally: "INBOX" comes
            // before "Invoices" because 'N' sorts before 'n'.
            Assert.Equal(new[] { "Archive", "INBOX", "Invoices" }, imap.GetFolderList().OrderBy(f => f, StringComparer.Ordinal));
            imap.LogOut();
            Assert.False(imap.Connected());
        }

        [Fact]
        public void AWrongPasswordFailsWithTheError()
        {
            IMAPClient imap = new IMAPClient();
            Assert.False(imap.init(Servers.ImapUser, "wrong", "127.0.0.1", Servers.ImapPort, false));
            // A refused login leaves the client disconnected with LastError set.
            Assert.False(imap.Connected());
            Assert.NotNull(imap.LastError);
        }
    }
}
