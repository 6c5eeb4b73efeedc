/*
 * Checks IBAN validation, the written and electronic formats, bank-code extraction and building a
 * Belgian IBAN, all without any server. Validation removes spaces, dashes and dots, needs the
 * length set for the country named by the first two letters, and tests the check digits.
 */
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
            // Changing only the last digit breaks the check digits.
            Assert.False(iban.IbanCheckValid("BE68539007547035"));
        }

        [Fact]
        public void ValidationRemovesSeparatorsAndWantsTheCountrysSize()
        {
            Assert.True(iban.IbanCheckValid("BE68 5390-0754.7034"));
            // A Norwegian IBAN has 15 characters against 16 for a Belgian one, so the size is
            // looked up per country, and 17 or 12 characters fail for BE.
            Assert.True(iban.IbanCheckValid("NO9386011117947"));
            Assert.False(iban.IbanCheckValid("BE685390075470340"));
            Assert.False(iban.IbanCheckValid("BE6853900754"));
            Assert.False(iban.IbanCheckValid("XX68539007547034"));
            // A character that is neither a letter, a digit nor a separator makes it invalid.
            Assert.False(iban.IbanCheckValid("BE6853900754/034"));
        }

        [Fact]
        public void FormatsWrittenAndElectronic()
        {
            Assert.Equal("IBAN: BE68 5390 0754 7034", iban.IbanWrittenFormat("BE68539007547034"));
            // Separators are removed before grouping by four, and the last group keeps what is
            // left: 22 characters give five groups of four and one group of two.
            Assert.Equal("IBAN: IE29 AIBK 9311 5212 3456 78", iban.IbanWrittenFormat("IE29-AIBK-9311-5212-3456-78"));
            Assert.Equal("BE68539007547034", iban.IbanElectronicFormat("IBAN: BE68 5390 0754 7034"));
            // Validation accepts the written form, including its "IBAN: " prefix and its spaces.
            Assert.True(iban.IbanCheckValid(iban.IbanWrittenFormat("BE68539007547034")));
        }

        [Fact]
        public void ExtractsTheBankCodeAtTheCountrysOffset()
        {
            // After separators are removed, the code is cut at a fixed offset and length for each
            // country: BE from 4 for 3, IE from 8 for 6 (past the four letters), IT from 5 for 5,
            // and CH from 4 for 5.
            Assert.Equal("539", iban.ExtractBankCodeFromIban("BE68 5390 0754 7034"));
            Assert.Equal("931152", iban.ExtractBankCodeFromIban("IE29AIBK93115212345678"));
            Assert.Equal("05428", iban.ExtractBankCodeFromIban("IT60X0542811101000000123456"));
            Assert.Equal("00762", iban.ExtractBankCodeFromIban("CH93 0076 2011 6238 5295 7"));
            // An IBAN that fails validation gives this text instead of a code.
            Assert.Equal("INVALID BANK NUMBER", iban.ExtractBankCodeFromIban("BE68539007547035"));
        }

        [Fact]
        public void BuildsABelgianIbanFromAnAccountNumber()
        {
            string built = iban.BbanToIban("BE", "539-0075470-34");
            Assert.Equal("BE68539007547034", built);
            Assert.True(iban.IbanCheckValid(built));
            // A Belgian account's last two digits are its first ten modulo 97, and 5390075470 mod
            // 97 is 34. So an account ending in 35 gives an empty string, and so do an account
            // without those digits and any country other than BE.
            Assert.Equal("", iban.BbanToIban("BE", "539-0075470-35"));
            Assert.Equal("", iban.BbanToIban("BE", "539-0075470"));
            Assert.Equal("", iban.BbanToIban("NL", "539-0075470-34"));
        }
    }
}
