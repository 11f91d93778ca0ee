using System;
using System.Linq;
using AutoMate.Triggers.Email.StandIn;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace AutoMate.Triggers.Email.Tests
{
    /// <summary>
    /// Starts the Exchange stand-in for the tests that talk to Exchange, and stops it after them.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public const string Address = "user@localhost";
        public const string UserName = "user";
        public const string Password = "mailbox-password";
        public const string Tenant = "contoso-tenant";
        public const string ClientId = "trigger-app";
        public const string Secret = "app-secret";

        private readonly WebApplication _app = ExchangeStandIn.Start(new[]
        {
            "--Address", Address, "--UserName", UserName, "--Password", Password,
            "--Tenant", Tenant, "--ClientId", ClientId, "--Secret", Secret
        });

        /// <summary>
        /// The stand-in's plain HTTP address, ending in a slash.
        /// </summary>
        public string HttpUrl => _app.Urls.Single(url => url.StartsWith("http:")) + "/";

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition(nameof(StandInFixture))]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }
}
