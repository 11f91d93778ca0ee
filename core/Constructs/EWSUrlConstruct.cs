using AutoMate.Triggers.Email.Enums;

namespace AutoMate.Triggers.Email.Constructs
{
    /// <summary>
    /// An EWS URL split into its scheme and the rest.
    /// </summary>
    public class EWSUrlConstruct
    {
        public EWSUrlProtocol Protocol { get; set; }

        /// <summary>
        /// The URL without its scheme, e.g. mail.example.com/EWS/Exchange.asmx.
        /// </summary>
        public string Server { get; set; }
    }
}
