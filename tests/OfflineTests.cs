/*
 * Covers helpers that need no server: the library's own List collection, AES encryption to base64,
 * and RTF stripping.
 */
using NorlaLio;
using Xunit;

namespace Tests
{
    public class ListTests
    {
        [Fact]
        public void AddsGetsRemovesAndSearches()
        {
            // This is NorlaLio.List, not the generic collection; it keeps duplicates, and a fresh
            // object matches none of the stored ones.
            List list = new List();
            object first = new object(), second = new object();
            list.AddValue(first);
            list.AddValue(second);
            list.AddValue(first);

            Assert.Equal(3, list.Size());
            Assert.Same(second, list.GetValue(1));
            // An index past the end gives null instead of throwing.
            Assert.Null(list.GetValue(3));
            Assert.Equal(2, list.SearchAllValue(first).Size());
            Assert.Equal(0, list.SearchAllValue(new object()).Size());

            list.RemoveValueAt(0);
            // An index out of range is ignored. After position 0 was removed, the list holds
            // second and then first.
            list.RemoveValueAt(5);
            Assert.Same(second, list.GetValue(0));
            list.RemoveValue(second);
            Assert.Equal(1, list.Size());
            Assert.Same(first, list.GetValue(0));
        }
    }

    public class DecryptTests
    {
        /// <summary>
        /// ECB uses no IV and the openssl line passes none, so the expected text holds without the
        /// third argument playing any part.
        /// </summary>
        [Fact]
        public void EncryptsAes128EcbToBase64AsOpensslDoes()
        {
            // printf 'Hello, eID world!' | openssl enc -aes-128-ecb -K 30313233343536373839616263646566 -nosalt | base64
            Assert.Equal("S9ob5lksohuyGsCk3FxMQHh46wgHFKGXzBowWws2KcA=",
                new Decrypt().EncryptAes128ECB64("Hello, eID world!", "0123456789abcdef", "fedcba9876543210"));
        }
    }

    public class RtfTests
    {
        [Fact]
        public void StripsRtfToPlainText()
        {
            // Control words, the font table group and the braces are removed, and \par becomes a
            // line feed.
            RTF rtf = new RTF();
            Assert.Equal("This is some bold text.\n",
                rtf.StripRTF(@"{\rtf1\ansi\deff0 {\fonttbl {\f0 Times New Roman;}}\f0 This is some {\b bold} text.\par}"));
        }

        [Fact]
        public void LeavesOtherTextAsItIs()
        {
            RTF rtf = new RTF();
            // Text that does not start with {\rtf is returned unchanged, braces and all.
            Assert.Equal("plain {text}", rtf.StripRTF("plain {text}"));
            // Whitespace before {\rtf is allowed, and null is not rich text.
            Assert.True(rtf.IsRichText("  {\\rtf1 x}"));
            Assert.False(rtf.IsRichText(null));
        }
    }
}
