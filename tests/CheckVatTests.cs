using System;
using System.Net;
using NorlaLio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// CheckVat against the stand-in VAT service. Its addresses are fixed to the EU's host, so the stand-in is reached
    /// as the HTTP proxy (WebRequest.DefaultWebProxy), which answers requests in proxy form.
    /// </summary>
    public class CheckVatTests : IDisposable
    {
        private readonly IWebProxy before = WebRequest.DefaultWebProxy;
        private readonly CheckVat vat = new CheckVat();

        public CheckVatTests()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Servers.VatServicePort);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = before;
        }

        [Fact]
        public void ChecksANumberThroughTheSoapService()
        {
            Assert.True(vat.Check("BE", "0403170701"));
            Assert.Equal("NV Brouwerij Voorbeeld", vat.scName);
            Assert.Equal("Kerkstraat 1\n9000 Gent", vat.scAdress);
            Assert.Equal("", vat.scError);

            Assert.False(vat.Check("BE", "0999999999"));
            Assert.Equal("", vat.scName);
            Assert.Equal("", vat.scError);

            Assert.False(vat.Check("B", "0403170701"));
            Assert.Contains("INVALID_INPUT", vat.scError);
        }

        [Fact]
        public void ChecksANumberThroughTheWebPage()
        {
            // More calls than the two connections allowed per host: each must give its connection back.
            Assert.True(vat.CheckUri("NL", "123456789B01"));
            Assert.False(vat.CheckUri("NL", "999999999B01"));
            Assert.True(vat.CheckUri("BE", "0876543210"));
            Assert.Equal("", vat.scError);

            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Servers.ClosedPort);
            Assert.False(vat.CheckUri("NL", "123456789B01"));
            Assert.NotEqual("", vat.scError);
        }
    }
}
