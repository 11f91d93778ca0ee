// Stand-in for Exchange, its Autodiscover service and its sign-in service, which can't be had here.
// It knows one mailbox (Address, UserName, Password) and one app registration (Tenant, ClientId,
// Secret), given at start as --Name value, and answers from what it is asked:
// - Autodiscover (POX): POST /autodiscover/autodiscover.xml over HTTPS on HttpsPort (443), with a
//   self-signed certificate made at start; Basic credentials of the mailbox are required.
// - Sign-in: POST /{tenant}/oauth2/v2.0/token (client-credentials grant) over HTTP on HttpPort (0:
//   any free port), answering a fresh random access token.
// - EWS: POST /EWS/Exchange.asmx (GetFolder) with a token that it issued, on both ports.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace AutoMate.Triggers.Email.StandIn
{
    public static class ExchangeStandIn
    {
        private static readonly XNamespace AutodiscoverSchema = "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006";
        private static readonly XNamespace OutlookSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Types = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";

        public static void Main(string[] args)
        {
            Start(args).WaitForShutdown();
        }

        /// <summary>
        /// Starts the stand-in; its Urls hold the addresses that it listens on.
        /// </summary>
        public static WebApplication Start(string[] args)
        {
            var builder = WebApplication.CreateSlimBuilder(args);
            var settings = builder.Configuration;
            string address = settings["Address"], userName = settings["UserName"], password = settings["Password"];
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                kestrel.ListenLocalhost(int.Parse(settings["HttpsPort"] ?? "443"), listen => listen.UseHttps(MakeCertificate()));
                kestrel.Listen(IPAddress.Loopback, int.Parse(settings["HttpPort"] ?? "0"));
            });
            var app = builder.Build();
            var tokens = new ConcurrentDictionary<string, bool>();

            app.MapPost("/autodiscover/autodiscover.xml", async context =>
            {
                var credentials = Encoding.UTF8.GetBytes(userName + ":" + password);
                if (context.Request.Headers.Authorization != "Basic " + Convert.ToBase64String(credentials))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    context.Response.Headers.WWWAuthenticate = "Basic realm=\"autodiscover\"";
                    return;
                }
                var request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
                var asked = (string)request.Descendants().FirstOrDefault(e => e.Name.LocalName == "EMailAddress");
                XElement response = string.Equals(asked, address, StringComparison.OrdinalIgnoreCase)
                    ? new XElement(OutlookSchema + "Response",
                        new XElement(OutlookSchema + "Account",
                            new XElement(OutlookSchema + "AccountType", "email"),
                            new XElement(OutlookSchema + "Action", "settings"),
                            new XElement(OutlookSchema + "Protocol",
                                new XElement(OutlookSchema + "Type", "EXPR"),
                                new XElement(OutlookSchema + "EwsUrl", "https://" + context.Request.Host + "/EWS/Exchange.asmx"))))
                    : new XElement(AutodiscoverSchema + "Response",
                        new XElement(AutodiscoverSchema + "Error",
                            new XElement(AutodiscoverSchema + "ErrorCode", 500),
                            new XElement(AutodiscoverSchema + "Message", "The email address can't be found.")));
                await WriteXml(context, new XElement(AutodiscoverSchema + "Autodiscover", response));
            });

            app.MapPost("/{tenant}/oauth2/v2.0/token", async (HttpContext context, string tenant) =>
            {
                var form = await context.Request.ReadFormAsync();
                // The scope field is not checked here. The Microsoft identity platform's v2.0
                // token endpoint refuses a client-credentials request without a scope.
                if (tenant != settings["Tenant"] || form["grant_type"] != "client_credentials")
                    return Results.Json(new { error = "invalid_request" }, statusCode: StatusCodes.Status400BadRequest);
                if (form["client_id"] != settings["ClientId"] || form["client_secret"] != settings["Secret"])
                    return Results.Json(new { error = "invalid_client" }, statusCode: StatusCodes.Status401Unauthorized);
                // A random string, unlike the signed JWTs that the Microsoft identity platform
                // issues.
                var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
                // Tokens stay valid until the process ends, whatever expires_in says. Real access
                // tokens stop being accepted once they expire.
                tokens[token] = true;
                return Results.Json(new { token_type = "Bearer", expires_in = 3599, access_token = token });
            });

            app.MapPost("/EWS/Exchange.asmx", async context =>
            {
                var authorization = context.Request.Headers.Authorization.ToString();
                // Any token that this process issued is accepted for any mailbox. Exchange Online
                // also checks the token's audience and the app's granted permissions.
                if (!authorization.StartsWith("Bearer ") || !tokens.ContainsKey(authorization.Substring("Bearer ".Length)))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
                var request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
                var folder = request.Descendants(Messages + "GetFolder").Descendants(Types + "DistinguishedFolderId").FirstOrDefault();
                if (folder == null)
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    return;
                }
                // The mailbox is the folder's own, else the one impersonated.
                var mailbox = (string)folder.Descendants(Types + "EmailAddress").FirstOrDefault()
                    ?? (string)request.Descendants(Types + "PrimarySmtpAddress").FirstOrDefault();
                bool found = (string)folder.Attribute("Id") == "inbox" && string.Equals(mailbox, address, StringComparison.OrdinalIgnoreCase);
                var message = found
                    ? new XElement(Messages + "GetFolderResponseMessage", new XAttribute("ResponseClass", "Success"),
                        new XElement(Messages + "ResponseCode", "NoError"),
                        new XElement(Messages + "Folders", new XElement(Types + "Folder", new XElement(Types + "FolderId", new XAttribute("Id", "inbox")))))
                    : new XElement(Messages + "GetFolderResponseMessage", new XAttribute("ResponseClass", "Error"),
                        new XElement(Messages + "MessageText", "The mailbox can't be found."),
                        new XElement(Messages + "ResponseCode", "ErrorNonExistentMailbox"));
                await WriteXml(context, new XElement(Soap + "Envelope",
                    new XElement(Soap + "Body", new XElement(Messages + "GetFolderResponse", new XElement(Messages + "ResponseMessages", message)))));
            });

            app.Start();
            return app;
        }

        private static Task WriteXml(HttpContext context, XElement body)
        {
            context.Response.ContentType = "text/xml; charset=utf-8";
            return context.Response.WriteAsync(body.ToString());
        }

        private static X509Certificate2 MakeCertificate()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        }
    }
}
