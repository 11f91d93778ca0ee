/*
 * Holds, as constants, the texts of the editor's input-validation errors and of the connection
 * test's result.
 */
namespace AutoMate.Resources.Triggers.Email
{
    /// <summary>
    /// The messages that the email trigger's editor shows.
    /// </summary>
    public static class R
    {
        /// <summary>
        /// Const strings are copied into every assembly that uses them when it compiles. A changed
        /// text therefore shows only after those assemblies are rebuilt.
        /// </summary>
        public const string ErrorAutoDiscoveryFailed1 = "Auto-discovery found no Exchange server for this email address. Enter the server.";
        public const string ErrorEmailMissingClientId = "Enter the client ID.";
        public const string ErrorEmailMissingClientSecret = "Enter the client secret.";
        public const string ErrorEmailMissingCurrentFolder = "Enter the folder to watch.";
        public const string ErrorEmailMissingDomainName = "Enter the domain name.";
        public const string ErrorEmailMissingEmailAddress = "Enter the email address.";
        public const string ErrorEmailMissingPassword = "Enter the password.";
        public const string ErrorEmailMissingProxyPort = "Enter the proxy port.";
        public const string ErrorEmailMissingProxyServer = "Enter the proxy server.";
        public const string ErrorEmailMissingServer = "Enter the server.";
        public const string ErrorEmailMissingTenantId = "Enter the tenant ID.";
        public const string ErrorEmailMissingUserName = "Enter the user name.";
        /// <summary>
        /// These three texts match the filter's FieldName, Operator and FieldValue.
        /// </summary>
        public const string ErrorMissingFieldName = "Choose a field.";
        public const string ErrorMissingFieldValue = "Enter a value.";
        public const string ErrorMissingOperator = "Choose an operator.";
        /// <summary>
        /// Both test texts name Exchange Online.
        /// </summary>
        public const string TestFailed = "The connection to Exchange Online failed.";
        public const string TestSuccess = "The connection to Exchange Online succeeded.";
        public const string TestWindowTitle = "Test connection";
    }
}
