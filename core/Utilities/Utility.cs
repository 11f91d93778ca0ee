using System;
using System.Collections.Generic;
using AutoMate.Triggers.Email.Constructs;
using AutoMate.Triggers.Email.Enums;

namespace AutoMate.Triggers.Email.Utilities
{
    /// <summary>
    /// Helpers shared by the trigger and its editor.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The POP3 authentication methods by name: USER/PASS, APOP, then the SASL mechanisms.
        /// </summary>
        public static List<string> GetPop3Authentication()
        {
            return new List<string> { "USER", "APOP", "PLAIN", "LOGIN", "CRAM-MD5", "NTLM" };
        }

        /// <summary>
        /// The IMAP authentication methods by name: the LOGIN command, then the SASL mechanisms.
        /// </summary>
        public static List<string> GetImapAuthentication()
        {
            return new List<string> { "LOGIN", "PLAIN", "CRAM-MD5", "DIGEST-MD5", "NTLM", "XOAUTH2" };
        }

        /// <summary>
        /// Splits an EWS URL into its scheme and the rest, e.g. "https://mail.example.com/EWS/Exchange.asmx"
        /// into Https and "mail.example.com/EWS/Exchange.asmx".
        /// </summary>
        public static EWSUrlConstruct BuildEWSUrlConstruct(string url)
        {
            var uri = new Uri(url);
            return new EWSUrlConstruct
            {
                Protocol = uri.Scheme == Uri.UriSchemeHttp ? EWSUrlProtocol.Http : EWSUrlProtocol.Https,
                Server = url.Substring(uri.Scheme.Length + Uri.SchemeDelimiter.Length)
            };
        }
    }
}
