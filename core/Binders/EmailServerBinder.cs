using AutoMate.Triggers.Email.Enums;
using AutoMate.Triggers.Email.Utilities;

namespace AutoMate.Triggers.Email.Binders
{
    /// <summary>
    /// The connection settings of an email trigger. A new binder holds the defaults of a POP3
    /// connection to the inbox through the system's proxy.
    /// </summary>
    public class EmailServerBinder
    {
        #region Server

        public GetEmailProtocol ProtocolType { get; set; } = GetEmailProtocol.Pop3;

        public string EmailAddress { get; set; }

        public string Server { get; set; }

        public string Port { get; set; } = "110";

        public SecurityType Security { get; set; } = SecurityType.None;

        /// <summary>
        /// The name of the POP3 or IMAP authentication method.
        /// </summary>
        public string AuthenticationType { get; set; } = Utility.GetPop3Authentication()[0];

        public string UserName { get; set; }

        /// <summary>
        /// The password of the active protocol: POP3 and IMAP, WebDAV or Exchange.
        /// </summary>
        public string Password { get; set; }

        public string Certificate { get; set; }

        /// <summary>
        /// The passphrase of the certificate.
        /// </summary>
        public string Passphrase { get; set; }

        #endregion

        #region WebDAV

        public string WebDavServer { get; set; }

        public WebDavAuthentication WebDavAuthentication { get; set; } = WebDavAuthentication.Basic;

        public string WebDavDomainName { get; set; }

        public string WebDavUserName { get; set; }

        #endregion

        #region Exchange

        public string ExchangeUserName { get; set; }

        public string ExchangeDomainName { get; set; }

        public EWSUrlProtocol ExchangeUrlProtocol { get; set; } = EWSUrlProtocol.Https;

        /// <summary>
        /// The EWS URL without its scheme.
        /// </summary>
        public string ExchangeServer { get; set; }

        /// <summary>
        /// Signs in to Exchange as the account the process runs under.
        /// </summary>
        public bool EWSUseDefault { get; set; }

        /// <summary>
        /// Finds the Exchange server through Autodiscover, so no server needs to be given.
        /// </summary>
        public bool AutoDiscover { get; set; }

        #endregion

        #region Exchange Online

        public string TenantId { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        #endregion

        #region Advanced

        public string CurrentFolder { get; set; } = "Inbox";

        public bool Impersonate { get; set; }

        public bool IgnoreServerCertificate { get; set; }

        public ProxyType ProxyType { get; set; } = ProxyType.IE;

        public string ProxyServer { get; set; }

        public string ProxyPort { get; set; }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }

        #endregion
    }
}
