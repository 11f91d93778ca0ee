/*
 * Finds the EWS URL of a mailbox with Exchange's POX Autodiscover. AutoDiscoverEWSUrl builds one
 * HttpClient with the construct's credentials and certificate setting. Find turns an address into
 * its domain's two Autodiscover URLs. Ask posts the request to one URL and reads the answer. An
 * Autodiscover redirection re-enters Find (a new address) or Ask (a new URL) with the redirection
 * count raised by one. The first external EWS URL found is written to construct.ExternalEWSUrl.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using AutoMate.Triggers.Email.Constructs;
using AutoMate.Triggers.Email.Enums;

namespace AutoMate.Triggers.Email.Utilities
{
    /// <summary>
    /// Finds the EWS URL of a mailbox through Exchange Autodiscover (the POX protocol).
    /// </summary>
    public static class Discover
    {
        private const string RequestSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006";
        /// <summary>
        /// The answer's Account, Action and Protocol elements are looked up in this namespace. An
        /// answer in any other namespace yields no account.
        /// </summary>
        private const string ResponseSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";

        /// <summary>
        /// The protocol's limit on the redirections that one discovery follows.
        /// </summary>
        private const int MaxRedirections = 10;

        /// <summary>
        /// Asks the Autodiscover endpoints of construct.EmailAddress's domain and writes the external
        /// EWS URL (EXPR, else EXCH) into construct.ExternalEWSUrl, which stays empty when no
        /// endpoint gives one. Redirections are followed only when construct.AllowRedirection.
        /// </summary>
        public static void AutoDiscoverEWSUrl(EmailConstruct construct)
        {
            // Cleared first, so that a URL from an earlier discovery is not left behind if
            // anything below throws.
            construct.ExternalEWSUrl = string.Empty;
            // HTTP 3xx answers are not followed, and a 302 counts as non-success in Ask. Only
            // redirections given in the Autodiscover XML are followed.
            var handler = new HttpClientHandler { AllowAutoRedirect = false };
            // Compares the value with the enum member's name. Any other string, null included,
            // sends the user name, password and domain.
            if (construct.AuthenticationType == WebDavAuthentication.DefaultCredentails.ToString())
                handler.UseDefaultCredentials = true;
            else
                handler.Credentials = new NetworkCredential(construct.UserName, construct.Password, construct.DomainName);
            if (construct.IgnoreServerCertificate)
                handler.ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => true;

            using (var client = new HttpClient(handler))
            {
                // Discovery starts with no redirections counted. A null result becomes an empty
                // string.
                construct.ExternalEWSUrl = Find(client, construct, construct.EmailAddress, 0) ?? string.Empty;
            }
        }

        /// <summary>
        /// Tries https://domain and then https://autodiscover.domain for the address.
        /// </summary>
        private static string Find(HttpClient client, EmailConstruct construct, string address, int redirections)
        {
            var domain = address.Substring(address.IndexOf('@') + 1);
            // The autodiscover. host is asked only when the first URL yields null, including when
            // a redirection chain that began there gives nothing.
            return Ask(client, construct, "https://" + domain + "/autodiscover/autodiscover.xml", address, redirections)
                ?? Ask(client, construct, "https://autodiscover." + domain + "/autodiscover/autodiscover.xml", address, redirections);
        }

        private static string Ask(HttpClient client, EmailConstruct construct, string url, string address, int redirections)
        {
            XElement account;
            try
            {
                var request = new XElement(XName.Get("Autodiscover", RequestSchema),
                    new XElement(XName.Get("Request", RequestSchema),
                        new XElement(XName.Get("EMailAddress", RequestSchema), address),
                        new XElement(XName.Get("AcceptableResponseSchema", RequestSchema), ResponseSchema)));
                // A 401 for wrong credentials, or any redirect status, yields null here.
                var response = client.PostAsync(url, new StringContent(request.ToString(), Encoding.UTF8, "text/xml")).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                    return null;
                var answer = XDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                account = answer.Descendants(XName.Get("Account", ResponseSchema)).FirstOrDefault();
            }
            catch (System.Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is XmlException)
            {
                // An endpoint that can't be reached, or that answers no Autodiscover XML, gives nothing.
                return null;
            }
            // An error answer has no Account element and gives null.
            if (account == null)
                return null;

            var action = (string)account.Element(XName.Get("Action", ResponseSchema));
            if (action == "redirectAddr" || action == "redirectUrl")
            {
                // The count covers both kinds of redirection along one chain. A call made with
                // redirections 10 that is told to redirect again gives null, so at most ten are
                // followed.
                if (!construct.AllowRedirection || redirections == MaxRedirections)
                    return null;
                // redirectAddr starts over with the new address, asking both of its domain's URLs.
                // redirectUrl asks only the given URL, for the same address.
                return action == "redirectAddr"
                    ? Find(client, construct, (string)account.Element(XName.Get("RedirectAddr", ResponseSchema)), redirections + 1)
                    : Ask(client, construct, (string)account.Element(XName.Get("RedirectUrl", ResponseSchema)), address, redirections + 1);
            }

            // Materialised, because EwsUrl walks the list once for each type.
            var protocols = account.Elements(XName.Get("Protocol", ResponseSchema)).ToList();
            string EwsUrl(string type) => protocols
                .Where(p => (string)p.Element(XName.Get("Type", ResponseSchema)) == type)
                .Select(p => (string)p.Element(XName.Get("EwsUrl", ResponseSchema)))
                .FirstOrDefault(u => !string.IsNullOrEmpty(u));
            // The external (EXPR) URL is preferred. The internal (EXCH) URL is used only when no
            // EXPR entry has a non-empty EwsUrl.
            return EwsUrl("EXPR") ?? EwsUrl("EXCH");
        }
    }
}
