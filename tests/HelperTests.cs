/*
 * Tests of the text helpers: MD5 digests, command parameters, XML round trips, e-mail checks and
 * the connection-help URL. Tests run one at a time because LogHelper's settings are shared.
 */
using System;
using System.Text;
using DrateRia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrateRia.Tests
{
    /// <summary>
    /// The test at 392 expects the root element to carry this class name, "&lt;Item&gt;", with no
    /// namespace.
    /// </summary>
    public class Item
    {
        public string Name;
        public int Count;
    }

    /// <summary>
    /// It has no parameterless constructor, so it makes SerializeObject fail; the test expects
    /// empty text rather than an exception.
    /// </summary>
    public class NoDefaultConstructor
    {
        public NoDefaultConstructor(int value)
        {
        }
    }

    public class HelperTests
    {
        [Fact]
        public void MD5GivesLowercaseHexOfTextAndBytes()
        {
            // For ASCII text the string and byte overloads must agree, and both give 32 lowercase
            // hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CryptHelper.MD5("abc"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CryptHelper.MD5(Encoding.UTF8.GetBytes("abc")));
        }

        [Fact]
        public void GetParamReadsUpToTheNextAmpersand()
        {
            // The name includes its "=", and the value runs up to the next "&" or the end of the
            // text. A name that is absent gives "", not null.
            Assert.Equal("1", CommandParser.GetParam("a=1&b=2", "a="));
            Assert.Equal("2", CommandParser.GetParam("a=1&b=2", "b="));
            Assert.Equal("", CommandParser.GetParam("a=1&b=2", "c="));
        }

        [Fact]
        public void XmlRoundTripHasNoDeclarationOrNamespaces()
        {
            var xml = EncodeHelper.SerializeObject(new Item {Name = "box", Count = 3});
            Assert.StartsWith("<Item>", xml, StringComparison.Ordinal);
            Assert.DoesNotContain("<?xml", xml);
            Assert.DoesNotContain("xmlns", xml);
            var item = EncodeHelper.DeserializeObject<Item>(xml);
            Assert.Equal("box", item.Name);
            Assert.Equal(3, item.Count);
        }

        [Fact]
        public void XmlFailuresGiveEmptyTextOrThrow()
        {
            Assert.Equal("", EncodeHelper.SerializeObject(new NoDefaultConstructor(1)));
            // "<Item>" is never closed. Deserializing it must throw InvalidOperationException,
            // whereas a failed serialize gives "".
            Assert.Throws<InvalidOperationException>(() => EncodeHelper.DeserializeObject<Item>("<Item>"));
        }

        [Fact]
        public void IsEmailChecksTheAddressShape()
        {
            Assert.True(EMailValidator.IsEmail("first.last@mail.example.com"));
            // A bracketed IPv4 domain and a "+tag" in the local part are accepted.
            Assert.True(EMailValidator.IsEmail("user@[10.0.0.1]"));
            Assert.True(EMailValidator.IsEmail("first+tag@example.museum"));
            // A domain with no dot and a local part with a space are both rejected, and null gives
            // false rather than throwing.
            Assert.False(EMailValidator.IsEmail("user@localhost"));
            Assert.False(EMailValidator.IsEmail("user name@example.com"));
            Assert.False(EMailValidator.IsEmail(null));
        }

        [Fact]
        public void ConnectionHelpStringCarriesInterfacesAppAndPort()
        {
            // The URL must end with the app name and the port, and its interface list must leave
            // out the loopback address 127.0.0.1.
            var url = ConnectionHelpRequestHelper.ConnectionHelpString("Viewer", 8080);
            Assert.StartsWith("http://www.vendor-site.example/Viewer-test?interfaces=", url);
            Assert.Contains("&ips=", url);
            Assert.EndsWith("&app=Viewer&port=8080", url);
            Assert.DoesNotContain("127.0.0.1", url);
        }
    }
}
