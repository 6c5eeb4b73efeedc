/*
 * Works on IBANs that may carry an "IBAN:" prefix and separators. IbanCheckValid strips these,
 * lets IbanCheckValidSize compare the length with the country's length, and then runs the mod-97
 * test. ExtractBankCodeFromIban depends on that validation before cutting the code at fixed
 * offsets. IbanWrittenFormat and IbanElectronicFormat convert between the grouped form and the
 * compact form. BbanToIban checks a Belgian account number's own check digits before adding the
 * IBAN ones.
 */
using System;
using System.Text;


namespace NorlaLio
{
    /// <summary>
    /// IBAN validation, formatting and bank-code extraction, plus building a Belgian IBAN from an
    /// old account number.
    /// </summary>
    public class IbanClass
    {
        /// <summary>
        /// Returns the bank-code part for the supported countries; on failure it returns a message
        /// string rather than throwing, so callers must compare against those texts.
        /// </summary>
        public string ExtractBankCodeFromIban(string pcIbanNumber)
        {
            string lcCountry;
            string lcIban;

            // Validation comes first, so each Substring below works on a string whose length
            // already matches its country and cannot run past the end.
            if (this.IbanCheckValid(pcIbanNumber) == false)
            {
                return ("INVALID BANK NUMBER");
            }

            lcIban = this.IbanElectronicFormat(pcIbanNumber);
            // The offset of 4 skips the country code and the two check digits. For example,
            // "BE68539007547034" yields "539".
            lcCountry = lcIban.Substring(0, 2);

            switch (lcCountry)
            {
                case "AD":
                    return lcIban.Substring(4, 4);
                case "AT":
                    return lcIban.Substring(4, 5);
                case "BA":
                    return lcIban.Substring(4, 3);
                case "BE":
                    return lcIban.Substring(4, 3);
                case "DE":
                    return lcIban.Substring(4, 8);
                case "ES":
                    return lcIban.Substring(4, 4);
                case "FR":
                    return lcIban.Substring(4, 5);
                case "PL":
                    return lcIban.Substring(4, 7);

                case "BG":
                    return lcIban.Substring(4, 4);

                case "HR":
                    return lcIban.Substring(4, 7);

                case "CY":
                    return lcIban.Substring(4, 3);

                case "CZ":
                    return lcIban.Substring(4, 4);

                case "DK":
                    return lcIban.Substring(4, 4);

                case "EE":
                    return lcIban.Substring(4, 4);

                case "FO":
                    return lcIban.Substring(4, 4);

                case "FI":
                    return lcIban.Substring(4, 6);

                case "GI":
                    return lcIban.Substring(4, 4);

                case "GB":
                    return lcIban.Substring(4, 4);

                case "GR":
                    return lcIban.Substring(4, 7);

                case "GL":
                    return lcIban.Substring(4, 4);

                case "HU":
                    return lcIban.Substring(4, 7);

                case "IS":
                    return lcIban.Substring(4, 4);

                case "IE":
                    // The Irish code starts after the 4-character bank identifier, at position 8.
                    return lcIban.Substring(8, 6);

                case "IT":
                    // The character at position 4 is skipped, so the five-character code starts at
                    // 5. For example, "IT60X0542811101000000123456" yields "05428".
                    return lcIban.Substring(5, 5);

                case "LV":
                    return lcIban.Substring(4, 4);

                case "LI":
                    return lcIban.Substring(4, 5);

                case "LT":
                    return lcIban.Substring(4, 5);

                case "LU":
                    return lcIban.Substring(4, 3);

                case "MK":
                    return lcIban.Substring(4, 3);

                case "MT":
                    return lcIban.Substring(4, 4);

                case "MC":
                    return lcIban.Substring(4, 5);

                case "NL":
                    return lcIban.Substring(4, 4);

                case "NO":
                    return lcIban.Substring(4, 4);

                case "PT":
                    return lcIban.Substring(4, 8);

                case "RO":
                    return lcIban.Substring(4, 4);

                case "SM":
                    return lcIban.Substring(5, 5);

                case "CS":
                    return lcIban.Substring(4, 3);

                case "SK":
                    return lcIban.Substring(4, 4);


                case "SI":
                    return lcIban.Substring(4, 5);

                case "SE":
                    return lcIban.Substring(4, 4);

                case "CH":
                    return lcIban.Substring(4, 5);

                case "TR":
                    return lcIban.Substring(4, 5);

                case "TN":
                    return lcIban.Substring(4, 4);

                default:
                    return "THE FUNCTION CAN NOT EXTRACT THE BANK NUMBER FOR THIS COUNTRY";

            }
        }


        /// <summary>
        /// Rejects anything of 14 characters or fewer before the country lookup, so a 15-character
        /// NO number needs at least one separator in the raw input to pass this check.
        /// </summary>
        private bool IbanCheckValidSize(string pcIbanNumber)
        {
            string lcIban;
            string lcCountry;

            if (pcIbanNumber == null || pcIbanNumber.Length <= 14)
            {
                return false;
            }

            // The lengths below are compared after stripping, so separators do not count.
            lcIban = this.IbanElectronicFormat(pcIbanNumber);
            lcCountry = lcIban.Substring(0, 2);

            // A country code that is not in this table, or one written in lower case, is rejected.
            switch (lcCountry)
            {
                case "AD":
                    return (lcIban.Length == 24);
                case "AT":
                    return (lcIban.Length == 20);
                case "BA":
                    return (lcIban.Length == 20);
                case "BE":
                    return (lcIban.Length == 16);
                case "DE":
                    return (lcIban.Length == 22);
                case "ES":
                    return (lcIban.Length == 24);
                case "FR":
                    return (lcIban.Length == 27);
                case "PL":
                    return (lcIban.Length == 28);

                case "BG":
                    return (lcIban.Length == 22);

                case "HR":
                    return (lcIban.Length == 21);

                case "CY":
                    return (lcIban.Length == 28);

                case "CZ":
                    return (lcIban.Length == 24);

                case "DK":
                    return (lcIban.Length == 18);

                case "EE":
                    return (lcIban.Length == 20);

                case "FO":
                    return (lcIban.Length == 18);

                case "FI":
                    return (lcIban.Length == 18);

                case "GI":
                    return (lcIban.Length == 23);

                case "GB":
                    return (lcIban.Length == 22);

                case "GR":
                    return (lcIban.Length == 27);

                case "GL":
                    return (lcIban.Length == 18);

                case "HU":
                    return (lcIban.Length == 28);

                case "IS":
                    return (lcIban.Length == 26);

                case "IE":
                    return (lcIban.Length == 22);

                case "IT":
                    return (lcIban.Length == 27);

                case "LV":
                    return (lcIban.Length == 21);

                case "LI":
                    return (lcIban.Length == 21);

                case "LT":
                    return (lcIban.Length == 20);

                case "LU":
                    return (lcIban.Length == 20);

                case "MK":
                    return (lcIban.Length == 19);

                case "MT":
                    return (lcIban.Length == 31);

                case "MC":
                    return (lcIban.Length == 27);

                case "NL":
                    return (lcIban.Length == 18);

                case "NO":
                    return (lcIban.Length == 15);

                case "PT":
                    return (lcIban.Length == 25);

                case "RO":
                    return (lcIban.Length == 24);

                case "SM":
                    return (lcIban.Length == 27);

                case "CS":
                    return (lcIban.Length == 22);

                case "SK":
                    return (lcIban.Length == 24);


                case "SI":
                    return (lcIban.Length == 19);

                case "SE":
                    return (lcIban.Length == 24);

                case "CH":
                    return (lcIban.Length == 21);

                case "TR":
                    return (lcIban.Length == 26);

                case "TN":
                    return (lcIban.Length == 24);

                default:
                    return false;
            }
        }


        /// <summary>
        /// Validates using mod 97: the "IBAN:" prefix and separators are removed, the first four
        /// characters moved to the end, letters turned into numbers from 10 upward, and the
        /// remainder must be 1. Any other character makes the number invalid.
        /// </summary>
        public bool IbanCheckValid(string pcIbanNumber)
        {
            string lcNumber;
            StringBuilder lcDigits = new StringBuilder();
            int lnValue;
            int lnRemainder;
            int lnDigit;

            // A null argument throws here.
            pcIbanNumber = pcIbanNumber.Replace("IBAN:", "");
            pcIbanNumber = pcIbanNumber.Replace(":", "");
            pcIbanNumber = pcIbanNumber.Replace(".", "");
            pcIbanNumber = pcIbanNumber.Replace("-", "");
            // Only these separators are removed. Any other character either breaks the length
            // match or fails the character loop below.
            pcIbanNumber = pcIbanNumber.Replace(" ", "");



            // Letters are assumed upper case; a lower-case letter maps to a wrong value and the
            // check fails.
            if (this.IbanCheckValidSize(pcIbanNumber) == false)
            {
                return false;
            }

            // Moves the country code and the check digits to the end, so "BE68539007547034"
            // becomes "539007547034BE68".
            lcNumber = pcIbanNumber.Substring(4, pcIbanNumber.Length - 4) + pcIbanNumber.Substring(0, 4);

            foreach (char lChar in lcNumber)
            {
                if (Char.IsLetter(lChar))
                {
                    // 'B' gives 11 and 'E' gives 14, each appended as two digits, so "BE68" turns
                    // into "111468".
                    lnValue = lChar - 'A' + 10;
                }
                else if (Char.IsDigit(lChar))
                {
                    lnValue = lChar - '0';
                }
                else
                {
                    return false;
                }
                lcDigits.Append(lnValue);
            }
            lcNumber = lcDigits.ToString();

            // The first digit seeds the remainder. lcNumber cannot be empty here because the size
            // check required more than 14 characters.
            lnRemainder = int.Parse(lcNumber.Substring(0, 1));

            // Reduces one digit at a time so the running value stays below 970 and fits an int
            // however long the IBAN is.
            for (int i = 1; i < lcNumber.Length; i++)
            {
                lnDigit = int.Parse(lcNumber.Substring(i, 1));
                lnRemainder *= 10;
                lnRemainder += lnDigit;
                // Taking the remainder at every step gives the same result as taking the remainder
                // of the whole number. For example, a running value of 12 followed by the digit 3
                // gives 123, which leaves 26.
                lnRemainder = lnRemainder % 97;
            }

            // The Belgian example above, "BE68539007547034", ends with a remainder of 1 and
            // passes.
            return (lnRemainder == 1);
        }


        /// <summary>
        /// Groups the number into blocks of four after the "IBAN:" prefix; for example
        /// "BE68539007547034" becomes "IBAN: BE68 5390 0754 7034". A null input throws and an input
        /// shorter than four characters throws on the Substring.
        /// </summary>
        public string IbanWrittenFormat(string pcIbanNumber)
        {
            string lcStart;
            string lcFormatted;
            int lnLength;


            // An empty input returns an empty string rather than the bare "IBAN:" prefix.
            if (pcIbanNumber == String.Empty)
            {
                return ("");
            }

            lcFormatted = "";
            lcStart = pcIbanNumber.Substring(0, 4);

            lcFormatted = "IBAN:";

            pcIbanNumber = pcIbanNumber.Replace(":", "");
            pcIbanNumber = pcIbanNumber.Replace(".", "");
            pcIbanNumber = pcIbanNumber.Replace("-", "");
            pcIbanNumber = pcIbanNumber.Replace(" ", "");

            for (int i = 0; i < pcIbanNumber.Length; i += 4)
            {

                // The last group takes whatever is left, so a 22-character number ends with a
                // group of two.
                if (pcIbanNumber.Length - i < 4)
                {
                    lnLength = pcIbanNumber.Length - i;
                }
                else
                {
                    lnLength = 4;
                }

                // A space goes before every group, and that space is also what separates the
                // prefix from the first group.
                lcFormatted = lcFormatted + " " + pcIbanNumber.Substring(i, lnLength);

            }

            return (lcFormatted);
        }



        /// <summary>
        /// Strips the "IBAN:" prefix and separators; the case of letters is kept.
        /// </summary>
        public string IbanElectronicFormat(string pcIbanNumber)
        {
            // The prefix has to be removed before the lone colons are; otherwise its letters
            // "IBAN" would stay in the result.
            pcIbanNumber = pcIbanNumber.Replace("IBAN:", "");
            pcIbanNumber = pcIbanNumber.Replace(":", "");
            pcIbanNumber = pcIbanNumber.Replace(".", "");
            pcIbanNumber = pcIbanNumber.Replace("-", "");
            pcIbanNumber = pcIbanNumber.Replace(" ", "");


            return (pcIbanNumber);
        }


        /// <summary>
        /// Converts a 12-digit Belgian account number to an IBAN; any other country, length or
        /// failing check digits returns an empty string.
        /// </summary>
        public string BbanToIban(string pcCountryCode, string pcBBANNumber)
        {
            // A null account number throws here. The country code is neither trimmed nor
            // upper-cased, so only an exact "BE" is converted.
            pcBBANNumber = pcBBANNumber.Replace(":", "");
            pcBBANNumber = pcBBANNumber.Replace(".", "");
            pcBBANNumber = pcBBANNumber.Replace("-", "");
            pcBBANNumber = pcBBANNumber.Replace(" ", "");

            string lcBBANNumber = pcBBANNumber;
            string lcBBANAndCC;
            long lnControlKey;
            StringBuilder lcDigits = new StringBuilder();
            int lnValue;

            // Letters become two-digit numbers, as in IbanCheckValid. A Belgian account number has
            // only digits, so it passes through unchanged.
            foreach (char lChar in lcBBANNumber)
            {
                if (Char.IsLetter(lChar))
                {
                    lnValue = lChar - 'A' + 10;
                }
                else
                {
                    lnValue = lChar - '0';
                }
                lcDigits.Append(lnValue);
            }

            lcBBANNumber = lcDigits.ToString();

            lnControlKey = 0;

            switch (pcCountryCode)
            {
                case "BE":
                    {
                        // The length is counted after the letter expansion.
                        if (lcBBANNumber.Length != 12) return "";
                        // The last two digits must be the first ten modulo 97, or 97 where that
                        // remainder is 0.
                        lnControlKey = long.Parse(lcBBANNumber.Substring(0, 10)) % 97;
                        // For "539007547034", the first ten digits 5390075470 leave 34 modulo 97,
                        // which matches the last two digits, so the number is accepted.
                        if (lnControlKey == long.Parse(lcBBANNumber.Substring(10, 2)) || (lnControlKey == 0 && long.Parse(lcBBANNumber.Substring(10, 2)) == 97))
                        {
                            // "111400" is BE as 11 and 14 followed by 00, so the check digits are
                            // 98 minus the remainder of account number plus that, padded to two
                            // digits.
                            lnControlKey = 98 - ((long.Parse(lcBBANNumber + "111400")) % 97);
                            // The key is 98 minus a remainder between 0 and 96, so it ranges from
                            // 2 to 98. Single-digit keys get a leading zero.
                            if (lnControlKey < 10)
                            {
                                lcBBANAndCC = pcCountryCode + "0" + System.Convert.ToString(lnControlKey) + pcBBANNumber;
                            }
                            else
                            {
                                // For "539007547034", the number 539007547034111400 leaves 30
                                // modulo 97, so the key is 68 and the result is
                                // "BE68539007547034". The separator-stripped input is used, not
                                // its expansion.
                                lcBBANAndCC = pcCountryCode + System.Convert.ToString(lnControlKey) + pcBBANNumber;
                            }
                        }
                        else
                        {
                            return "";
                        }
                        break;
                    }


                default:
                    {
                        return "";
                    }
            }

            return lcBBANAndCC;
        }
    }
}
