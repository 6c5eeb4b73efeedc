// Stand-in for Joshi.Utils.Imap, the IMAP library that NorlaLio.Mail.IMAP.IMAPClient was written against; no registry
// serves it. Only the members IMAPClient calls, handed on to NuGet's MailKit.
using System.Collections.Generic;
using System.Linq;
using MailKit.Net.Imap;
using MailKit.Security;

namespace Joshi.Utils.Imap
{
    public class Imap
    {
        private readonly ImapClient client = new ImapClient();

        // Throws when the server can't be reached or refuses the login.
        public void Login(string host, ushort port, string user, string password, bool ssl)
        {
            client.Connect(host, port, ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
            client.Authenticate(user, password);
        }

        public void LogOut()
        {
            client.Disconnect(true);
        }

        // Full names of all folders of the personal namespace (the name is spelled as its callers spell it).
        public List<string> GetFolerList()
        {
            return client.GetFolders(client.PersonalNamespaces[0]).Select(folder => folder.FullName).ToList();
        }
    }
}
