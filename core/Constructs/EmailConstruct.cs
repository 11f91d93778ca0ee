using AutoMate.Triggers.Email.Enums;

namespace AutoMate.Triggers.Email.Constructs
{
    /// <summary>
    /// What a connection to the mailbox needs: the address, how to sign in, and what
    /// Autodiscover found.
    /// </summary>
    public class EmailConstruct
    {
        public GetEmailProtocol ProtocolType { get; set; }

        public string EmailAddress { get; set; }

        /// <summary>
        /// The name of a WebDavAuthentication member: Basic signs in with UserName, Password and
        /// DomainName, DefaultCredentails as the account the process runs under.
        /// </summary>
        public string AuthenticationType { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string DomainName { get; set; }

        public bool UseAutoDiscovery { get; set; }

        /// <summary>
        /// Lets Autodiscover follow the redirections that a server answers with.
        /// </summary>
        public bool AllowRedirection { get; set; }

        /// <summary>
        /// Accepts any server certificate.
        /// </summary>
        public bool IgnoreServerCertificate { get; set; }

        public bool Impersonate { get; set; }

        /// <summary>
        /// The external EWS URL that Autodiscover found; empty when it found none.
        /// </summary>
        public string ExternalEWSUrl { get; set; }

        public string TenantId { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }
    }
}
