using NorlaLio;
using Xunit;

namespace Tests
{
    public class IbanTests
    {
        private readonly IbanClass iban = new IbanClass();

        [Fact]
        public void ValidatesAnIbanByItsCheckDigits()
        {
            Assert.True(iban.IbanCheckValid("BE68539007547034"));
            Assert.False(iban.IbanCheckValid("BE68539007547035"));
        }
    }
}
