/*
 * Checks that Utility.BuildEWSUrlConstruct splits a URL into an EWSUrlProtocol value and the text
 * after the scheme.
 */
using AutoMate.Triggers.Email.Enums;
using AutoMate.Triggers.Email.Utilities;
using Xunit;

namespace AutoMate.Triggers.Email.Tests
{
    public class UtilityTests
    {
        [Theory]
        [InlineData("https://mail.example.com/EWS/Exchange.asmx", EWSUrlProtocol.Https, "mail.example.com/EWS/Exchange.asmx")]
        [InlineData("HTTP://mail.example.com:8080/EWS/Exchange.asmx", EWSUrlProtocol.Http, "mail.example.com:8080/EWS/Exchange.asmx")]
        public void BuildEWSUrlConstruct_SplitsSchemeFromServer(string url, EWSUrlProtocol protocol, string server)
        {
            var construct = Utility.BuildEWSUrlConstruct(url);

            Assert.Equal(protocol, construct.Protocol);
            Assert.Equal(server, construct.Server);
        }
    }
}
