/*
 * The number rules that every typed field of the overlay rests on.
 */
using SRHM.Common;
using Xunit;

namespace SRHM.Tests
{
    /// <summary>
    /// Tests the float and int parsing that the overlay's typed fields rely on. A comma or a dot
    /// may be the decimal separator, and ints round decimals half to even.
    /// </summary>
    public class ParseUtilsTests
    {
        [Fact]
        public void FloatsTakeACommaOrADotAndRefuseTwoSeparators()
        {
            Assert.True(ParseUtils.TryParseFloat(" 1,5 ", out float comma));
            Assert.Equal(1.5f, comma);
            // The text holds both a comma and a dot, so it is refused and the out value is 0.
            Assert.False(ParseUtils.TryParseFloat("1,234.5", out float twice));
            Assert.Equal(0f, twice);
            Assert.False(ParseUtils.TryParseFloat("", out _));
        }

        [Fact]
        public void IntsRoundDecimalsHalfToEven()
        {
            Assert.True(ParseUtils.TryParseInt(" -12 ", out int whole));
            Assert.Equal(-12, whole);
            // "2,5" reads as 2.5, which rounds to the even 2, while "3.5" rounds up to the even 4.
            Assert.True(ParseUtils.TryParseInt("2,5", out int half));
            Assert.Equal(2, half);
            Assert.True(ParseUtils.TryParseInt("3.5", out int up));
            Assert.Equal(4, up);
            Assert.False(ParseUtils.TryParseInt("fast", out _));
        }
    }
}
