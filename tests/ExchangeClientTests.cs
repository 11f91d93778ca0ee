/*
 * Tests ExchangeClient's modern-auth path against the fixture's app. Client builds a construct
 * with tenant, client id and secret, then points AuthorityUrl and EWSUrl at the fixture's plain
 * HTTP address. Connect must run before Test.
 */
using System.Security.Authentication;
using AutoMate.Triggers.Email.Clients;
using AutoMate.Triggers.Email.Constructs;
using AutoMate.Triggers.Email.Enums;
using Xunit;

namespace AutoMate.Triggers.Email.Tests
{
    [Collection(nameof(StandInFixture))]
    public class ExchangeClientTests
    {
        private readonly StandInFixture _standIn;

        public ExchangeClientTests(StandInFixture standIn)
        {
            // xUnit passes in the collection's shared fixture through this constructor.
            _standIn = standIn;
        }

        /// <summary>
        /// What the Test button builds, with the client pointed at the stand-in.
        /// </summary>
        private ExchangeClient Client(string address, string secret)
        {
            return new ExchangeClient(new EmailConstruct
            {
                ProtocolType = GetEmailProtocol.ExchangeOnlineModern,
                EmailAddress = address,
                TenantId = StandInFixture.Tenant,
                ClientId = StandInFixture.ClientId,
                ClientSecret = secret
            })
            {
                // The object initializer runs after the constructor, so these values replace any
                // URLs derived from the construct; HttpUrl's trailing slash keeps the joined path
                // well formed.
                AuthorityUrl = _standIn.HttpUrl,
                EWSUrl = _standIn.HttpUrl + "EWS/Exchange.asmx"
            };
        }

        [Fact]
        public void Test_IsTrue_ForTheRegisteredAppAndItsMailbox()
        {
            var client = Client(StandInFixture.Address, StandInFixture.Secret);

            client.Connect();

            Assert.True(client.Test());
        }

        [Fact]
        public void Connect_Throws_WhenTheSecretIsRefused()
        {
            var client = Client(StandInFixture.Address, "another-secret");

            // Only Connect is wrapped, so the refused secret has to be reported there as
            // AuthenticationException.
            Assert.Throws<AuthenticationException>(() => client.Connect());
        }

        [Fact]
        public void Test_IsFalse_ForAnUnknownMailbox()
        {
            var client = Client("other@localhost", StandInFixture.Secret);

            // Connect succeeds because the app credentials are valid; the unknown mailbox is
            // reported only by Test returning false.
            client.Connect();

            Assert.False(client.Test());
        }
    }
}
