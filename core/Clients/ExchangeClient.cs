/*
 * Signs in to Exchange Online with the OAuth 2.0 client-credentials grant and then checks the
 * mailbox through EWS. Connect posts the construct's TenantId, ClientId and ClientSecret to the
 * token endpoint and keeps the returned bearer token in _accessToken. Test needs that token, so
 * Connect must be called first. Test sends a SOAP GetFolder request for the inbox of
 * construct.EmailAddress, impersonating that mailbox, and reads the result from the response XML.
 * Both calls block on their HTTP requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Security.Authentication;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AutoMate.Triggers.Email.Constructs;

namespace AutoMate.Triggers.Email.Clients
{
    /// <summary>
    /// A connection to an Exchange Online mailbox through EWS, signed in as an app registration
    /// (OAuth 2.0 client-credentials grant).
    /// </summary>
    public class ExchangeClient
    {
        /// <summary>
        /// With the client-credentials grant, scope must be a resource followed by /.default, which
        /// asks for every application permission granted to the registration.
        /// </summary>
        private const string Scope = "https://outlook.office365.com/.default";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Types = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";

        private readonly EmailConstruct _construct;
        /// <summary>
        /// Set by Connect and sent by Test. It is null until a Connect has parsed an answer.
        /// </summary>
        private string _accessToken;

        /// <summary>
        /// The sign-in service; the token endpoint is {AuthorityUrl}{tenant}/oauth2/v2.0/token.
        /// </summary>
        public string AuthorityUrl { get; set; } = "https://login.microsoftonline.com/";

        /// <summary>
        /// Settable, so that requests can be sent to an endpoint other than Exchange Online.
        /// </summary>
        public string EWSUrl { get; set; } = "https://outlook.office365.com/EWS/Exchange.asmx";

        public ExchangeClient(EmailConstruct construct)
        {
            _construct = construct;
        }

        /// <summary>
        /// Signs in with the construct's TenantId, ClientId and ClientSecret. Throws
        /// AuthenticationException when the sign-in service refuses.
        /// </summary>
        public void Connect()
        {
            // The token endpoint takes its parameters as a form-encoded body, which
            // FormUrlEncodedContent produces.
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = _construct.ClientId,
                ["client_secret"] = _construct.ClientSecret,
                ["scope"] = Scope
            });
            using (var client = new HttpClient())
            {
                var response = client.PostAsync(AuthorityUrl + Uri.EscapeDataString(_construct.TenantId) + "/oauth2/v2.0/token", form).GetAwaiter().GetResult();
                var body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                XElement answer;
                try
                {
                    // The JSON reader maps the object to an XML element named root, with one child
                    // element per property. {"access_token":"abc"} becomes
                    // <root><access_token>abc</access_token></root>, so Element("access_token")
                    // reads it.
                    answer = XElement.Load(JsonReaderWriterFactory.CreateJsonReader(body, XmlDictionaryReaderQuotas.Max));
                }
                catch (XmlException)
                {
                    // A body that isn't JSON, such as an HTML error page, gives an empty root.
                    // Both lookups then give null, and the message falls back to the status code.
                    answer = new XElement("root");
                }
                _accessToken = (string)answer.Element("access_token");
                // Both checks are needed: a success status without a token fails as well. The
                // message reads, for example, "Sign-in refused: invalid_client" or "Sign-in
                // refused: Unauthorized".
                if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(_accessToken))
                    throw new AuthenticationException("Sign-in refused: " + ((string)answer.Element("error") ?? response.StatusCode.ToString()));
            }
        }

        /// <summary>
        /// Gets the inbox of construct.EmailAddress through EWS and returns whether it succeeded.
        /// </summary>
        public bool Test()
        {
            // App-only access to a mailbox goes through impersonation of that mailbox.
            var envelope = new XElement(Soap + "Envelope",
                new XElement(Soap + "Header",
                    new XElement(Types + "RequestServerVersion", new XAttribute("Version", "Exchange2013_SP1")),
                    new XElement(Types + "ExchangeImpersonation",
                        new XElement(Types + "ConnectingSID", new XElement(Types + "PrimarySmtpAddress", _construct.EmailAddress)))),
                new XElement(Soap + "Body",
                    new XElement(Messages + "GetFolder",
                        new XElement(Messages + "FolderShape", new XElement(Types + "BaseShape", "IdOnly")),
                        new XElement(Messages + "FolderIds", new XElement(Types + "DistinguishedFolderId", new XAttribute("Id", "inbox"))))));
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, EWSUrl)
                {
                    Content = new StringContent(envelope.ToString(), Encoding.UTF8, "text/xml")
                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
                // Names the mailbox that the request is for, the same address that the header
                // impersonates.
                request.Headers.Add("X-AnchorMailbox", _construct.EmailAddress);
                var response = client.SendAsync(request).GetAwaiter().GetResult();
                // A non-success status, such as 401 for a token that isn't accepted, gives false
                // without the body being read. Network failures are not caught and propagate.
                if (!response.IsSuccessStatusCode)
                    return false;
                var answer = XDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                // An HTTP 200 can still carry an Error response class, for example for a mailbox
                // that can't be found. Only a Success class gives true.
                return answer.Descendants(Messages + "GetFolderResponseMessage")
                    .Any(m => (string)m.Attribute("ResponseClass") == "Success");
            }
        }
    }
}
