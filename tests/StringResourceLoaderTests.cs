/*
 * Checks StringResourceLoader under a chosen thread culture. With ja-JP it should return lowercase
 * "ja-jp", split out "ja" and "jp" and report double-byte. With en-US it should return "en-US" and
 * not report double-byte.
 */
using System.Globalization;
using System.Threading;
using Localization;
using Xunit;

namespace CardSharkV.Tests
{
    public class StringResourceLoaderTests
    {
        [Fact]
        public void CultureGivesLanguageCountryAndDoubleByte()
        {
            // The culture is saved and then restored in finally, so later tests on this thread
            // keep their own culture.
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
                string lang, country;
                Assert.Equal("ja-jp", StringResourceLoader.GetLangCountryInfo(out lang, out country, false));
                Assert.Equal("ja", lang);
                Assert.Equal("jp", country);
                Assert.True(StringResourceLoader.IsDoubleByte(false));

                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                Assert.Equal("en-US", StringResourceLoader.GetLangCountryInfo(out lang, false));
                Assert.False(StringResourceLoader.IsDoubleByte(false));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
