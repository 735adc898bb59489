/*
 * Checks that a whole Fraction prints without a denominator, that sums stay unreduced (1/2 + 1/2
 * is 4/4), that products multiply both terms, and that the implicit conversion to double gives
 * 0.25.
 */
using gma.Drawing.ImageInfo;
using Xunit;

namespace CardSharkV.Tests
{
    public class FractionTests
    {
        [Fact]
        public void FractionFormatsAddsWithoutReducingMultipliesAndConverts()
        {
            Assert.Equal("5", new Fraction(5).ToString());
            Assert.Equal("3/4", new Fraction(3, 4).ToString());
            Assert.Equal("4/4", (new Fraction(1, 2) + new Fraction(1, 2)).ToString());
            Assert.Equal("3/8", (new Fraction(1, 2) * new Fraction(3, 4)).ToString());
            double value = new Fraction(1, 4);
            Assert.Equal(0.25, value);
        }
    }
}
