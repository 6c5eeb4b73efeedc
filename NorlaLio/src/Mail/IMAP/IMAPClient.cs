/*
 * Wraps an IMAP client: init stores the server details, logs in and records whether that worked,
 * LogOut ends a live session, and GetFolderList asks the server for its folders.
 */
using System;
using System.Collections.Generic;
using Joshi.Utils.Imap;


namespace NorlaLio.Mail.IMAP
{
    public class IMAPClient
    {
        #region Class variables

        private string _strUser;
        private string _strPassword;
        private string _strImapServer;
        private ushort _sPort;
        private bool _bUseSSL;

        public Exception LastError;

        private bool _bConnected;

        public Joshi.Utils.Imap.Imap ImapClient;

        #endregion

        #region Methods

        /// <summary>
        /// Returns false and keeps the exception in LastError when login fails; a port above 65535
        /// wraps in the ushort cast, so 65536 becomes 0.
        /// </summary>
        public bool init(string pstrUser, string pstrPassword, string pstrServer, int psPort, bool pbUseSSL)
        {
            _strUser = pstrUser;
            _strPassword = pstrPassword;
            _strImapServer = pstrServer;
            _sPort = (ushort)psPort;
            _bUseSSL = pbUseSSL;

            ImapClient = new Joshi.Utils.Imap.Imap();

            try
            {
                ImapClient.Login(_strImapServer, _sPort, _strUser, _strPassword, _bUseSSL);
                _bConnected = true;
            }
            catch (Exception ex)
            {
                this.LastError = ex;
                _bConnected = false;
            }

            return _bConnected;
        }

        /// <summary>
        /// Does nothing unless a login succeeded, so a second call does nothing.
        /// </summary>
        public void LogOut()
        {
            if (_bConnected)
            {
                this.ImapClient.LogOut();
                _bConnected = false;
            }
        }

        public bool Connected()
        {
            return _bConnected;
        }

        /// <summary>
        /// Goes straight to the client, so init must have been called first.
        /// </summary>
        public List<string> GetFolderList()
        {
  
               return this.ImapClient.GetFolerList();
        }
        #endregion
    }
}
