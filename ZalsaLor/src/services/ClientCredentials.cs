namespace ZalsaLor.services
{
    using System;

    /// <summary>
    /// Convenience class for the encapsulation of credentials that the client needs to authenticate on the server.
    /// NOTE: This implementation is for HTTP Basic Access Authentication only.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    public class ClientCredentials
    {
        /// <summary>
        /// The given username and password as a Base64 encoded string that can be used in the HTTP header.
        /// </summary>
        public String Base64Authentication { get; private set; }

        /// <summary>
        /// Returns a new ClientCredentials object that can be used in the HTTP Header of a web service request.
        /// </summary>
        /// <param name="username">The user's name</param>
        /// <param name="password">The user's password</param>
        public ClientCredentials(String username, String password)
        {
            // Basic authentication pair "user:password"; a colon inside the username would make it
            // split at the wrong place.
            String pairAsString = username + ":" + password;
            // Encoded with UTF-8; for example "a:b" becomes "YTpi". This is only encoding, so the
            // value carries the password in readable form.
            Base64Authentication = Convert.ToBase64String(Constants.Charset.GetBytes(pairAsString));
        }
    }
}
