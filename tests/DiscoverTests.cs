/*
 * Tests Discover.AutoDiscoverEWSUrl against the web app that StandInFixture starts. Construct
 * builds an autodiscovery request with Basic credentials, the call writes ExternalEWSUrl into that
 * same object, and the result is checked both as a string and after Utility.BuildEWSUrlConstruct
 * splits it.
 */
using AutoMate.Triggers.Email.Constructs;
using AutoMate.Triggers.Email.Enums;
using AutoMate.Triggers.Email.Utilities;
using Xunit;

namespace AutoMate.Triggers.Email.Tests
{
    /// <summary>
    /// The collection attribute makes xUnit hand this class the single StandInFixture shared by the
    /// collection and keeps these tests from running in parallel with the collection's other
    /// classes.
    /// </summary>
    [Collection(nameof(StandInFixture))]
    public class DiscoverTests
    {
        /// <summary>
        /// What the Discover button builds: Basic credentials of the Exchange user.
        /// </summary>
        private static EmailConstruct Construct(string address, string password, bool ignoreServerCertificate)
        {
            // UserName always comes from the fixture, so a different address changes only the
            // mailbox being looked up, not the login.
            return new EmailConstruct
            {
                EmailAddress = address,
                UseAutoDiscovery = true,
                AllowRedirection = true,
                IgnoreServerCertificate = ignoreServerCertificate,
                AuthenticationType = WebDavAuthentication.Basic.ToString(),
                UserName = StandInFixture.UserName,
                Password = password,
                DomainName = ""
            };
        }

        [Fact]
        public void AutoDiscoverEWSUrl_FindsTheMailboxsEWSUrl()
        {
            var construct = Construct(StandInFixture.Address, StandInFixture.Password, true);

            Discover.AutoDiscoverEWSUrl(construct);

            // The discovered URL is https on localhost, not the fixture's plain HttpUrl.
            Assert.Equal("https://localhost/EWS/Exchange.asmx", construct.ExternalEWSUrl);
            var ewsUrl = Utility.BuildEWSUrlConstruct(construct.ExternalEWSUrl);
            Assert.Equal(EWSUrlProtocol.Https, ewsUrl.Protocol);
            Assert.Equal("localhost/EWS/Exchange.asmx", ewsUrl.Server);
        }

        /// <summary>
        /// Each row breaks one input of the passing case: a wrong password, certificate checking
        /// left on, or an unknown address.
        /// </summary>
        [Theory]
        [InlineData(StandInFixture.Address, "wrong-password", true)]
        [InlineData(StandInFixture.Address, StandInFixture.Password, false)]
        [InlineData("other@localhost", StandInFixture.Password, true)]
        public void AutoDiscoverEWSUrl_LeavesTheUrlEmpty_WhenRefusedOrUntrustedOrUnknown(string address, string password, bool ignoreServerCertificate)
        {
            var construct = Construct(address, password, ignoreServerCertificate);

            Discover.AutoDiscoverEWSUrl(construct);

            // Failure shows as an empty string, not null, and the call at 51 is not wrapped, so no
            // exception may escape it.
            Assert.Equal(string.Empty, construct.ExternalEWSUrl);
        }
    }
}
