/*
 * Checks Strings, which converts between .NET strings and the game's byte text by inserting and
 * reading code-page switch markers, and which also handles raw one-byte-per-char forms, character
 * escapes, colour removal and percent-encoding. Warnings for characters that cannot be encoded go
 * through the static Helpers.onGarnelinStaticMessage event.
 */
using System;
using LiveForSpeed.InSim.Garnelin;
using Xunit;

namespace LiveForSpeed.InSim.Garnelin.Tests
{
    /// <summary>
    /// Game text: code pages both ways, raw bytes, escapes, colours and the URL form.
    /// </summary>
    public class StringsTests
    {
        [Fact]
        public void CodePagesSwitchBothWays()
        {
            string text = "Ab \u0161\u010D \u041F\u0440 \u65E5\u672C";
            byte[] bytes = Strings.GetBytes(text);
            // A switch marker is written only when the page changes, so the second character after
            // 0x5E 0x45 follows with no new marker.
            Assert.Equal(new byte[] { 65, 98, 32, 0x9A, 0x5E, 0x45, 0xE8, 32, 0x5E, 0x43, 0xCF, 0xF0, 32, 0x5E, 0x4A, 0x93, 0xFA, 0x96, 0x7B }, bytes);
            Assert.Equal(text, Strings.GetString(bytes));
            // Decoding stops at the first zero byte, so the trailing 0x41 is not read.
            Assert.Equal("\u0161\u00E9", Strings.GetString(new byte[] { 0x5E, 0x45, 0x9A, 0x5E, 0x4C, 0xE9, 0, 0x41 }));
            // Colour codes and unrecognised marker pairs are kept in the decoded string as literal
            // text.
            Assert.Equal("^7a^Xb", Strings.GetString(new byte[] { 0x5E, 0x37, 0x61, 0x5E, 0x58, 0x62 }));
        }

        [Fact]
        public void CharacterThatNoPageHoldsRaisesAWarning()
        {
            string warning = null;
            // The filter keeps warnings about other text, raised by unrelated code on this static
            // event, from counting.
            GarnelinStaticMessageHandler handler = e => { if (e.Contains("\u2603")) warning = e; };
            Helpers.onGarnelinStaticMessage += handler;
            try
            {
                Strings.GetBytes("a\u2603");
                Assert.Equal("GARNELIN WARNING : Unknown character to encode - \u2603", warning);
            }
            finally { Helpers.onGarnelinStaticMessage -= handler; }
        }

        [Fact]
        public void RawBytesPassThroughOneToOne()
        {
            // Each byte becomes the char with the same code and no page switching takes place, and
            // the zero byte still ends the string.
            Assert.Equal("^E\u009A", Strings.GetRawString(new byte[] { 0x5E, 0x45, 0x9A, 0, 0x41 }));
            Assert.Equal(new byte[] { 0x5E, 0x45, 0x9A }, Strings.GetRawBytes("^E\u009A"));
            // Surrounding spaces are trimmed during conversion.
            Assert.Equal("\u0161\u010D", Strings.RawToUTF(" ^E\u009A\u00E8 "));
            Assert.Equal("\u009A^E\u00E8", Strings.UTFToRaw(" \u0161\u010D "));
        }

        [Fact]
        public void EscapesColoursAndUrlForm()
        {
            string standard = "a^l<>|/\\*?:\"#";
            string lfs = Strings.CharsStandardToLFS(standard);
            // Each special character becomes ^ plus a letter, and a literal ^ is doubled so that
            // the escape can be undone exactly.
            Assert.Equal("a^^l^l^r^v^s^d^a^q^c^t^h", lfs);
            Assert.Equal(standard, Strings.CharsLFSToStandard(lfs));
            Assert.Equal("", Strings.CharsLFSToStandard(null));

            // Digit codes ^1 to ^9 are removed, while other pairs such as ^l stay.
            Assert.Equal("RedWhite^l", Strings.RemoveColor("^1Red^7White^8^9^l"));
            // Space, é and / become %20, %E9 and %2F, and letters pass through unchanged.
            Assert.Equal("a%20b%E9%2F", Strings.RawToEncoded("a b\u00E9/"));
        }
    }
}
