/*
 * Loads localized string dictionaries into the application's resources, based on the current
 * culture or the UI culture. LoadStringDictionaries merges one packaged XAML dictionary, trying
 * the full culture name, then the two-letter language, then EN. It then merges an optional
 * site-of-origin file, whose entries take precedence over the packaged ones. The
 * GetLangCountryInfo overloads supply the names it uses, IsDoubleByte classifies Korean, Chinese
 * and Japanese cultures, and GetSystemString reads a numbered string from a native library.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Globalization;

namespace Localization
{
    public class StringResourceLoader
    {

        #region internal defines
        /// <summary>
        /// EN is the last packaged dictionary tried, and EN and EN-US are the names returned when
        /// the culture cannot be read.
        /// </summary>
        private const string DEFAULT_LANGUAGE = "EN";
        private const string DEFAULT_LANGUAGE_COUNTRY = "EN-US";
        /// <summary>
        /// IsDoubleByte compares the culture against these names, ignoring case.
        /// </summary>
        private const string JA = "JA";
        private const string JA_JP = "JA-JP";
        private const string KO = "KO";
        private const string KO_KR = "KO-KR";
        private const string ZH = "ZH";
        private const string ZH_CN = "ZH-CN";        
        private const string ZH_HK = "ZH-HK";
        private const string ZH_TW = "ZH-TW";
        #endregion
        #region internal methods

        // Private API function
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string lpFileName);
        
        // Private API function
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Copies a string resource from a loaded module into the buffer; only GetSystemString
        /// calls it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int LoadString(IntPtr hInstance, uint uID, System.Text.StringBuilder lpBuffer, int nBufferMax);

        #endregion
        #region public methods

        /// <summary>
        /// Each call adds dictionaries to Application.Current.Resources without removing earlier
        /// ones. An empty overrideLangCtry keeps the detected or garbled name, and a null one
        /// throws before any loading.
        /// </summary>
        public static void LoadStringDictionaries(Boolean loadGarbledFile, Boolean useUICulture, string overrideLangCtry)
        {
            Application app = Application.Current;

            string defLanguage = DEFAULT_LANGUAGE;
            string defLanguageCountry = DEFAULT_LANGUAGE_COUNTRY;
            // The out argument replaces the default language too, so both names come from the
            // chosen culture, for example ja-JP and ja.
            defLanguageCountry = GetLangCountryInfo(out defLanguage, useUICulture);

            // The override name wins over the garbled file, which wins over the culture name, but
            // the language fallback still uses the culture's two-letter code.
            if(loadGarbledFile)
                defLanguageCountry = "garbled";

            if (overrideLangCtry.Length > 0)
                defLanguageCountry = overrideLangCtry;

			// Setting Source throws if the file cannot be loaded, which moves on to the next
			// candidate. For fr-CA the order is fr-CA.xaml, fr.xaml, then EN.xaml, and if all
			// three fail no packaged dictionary is added.
			try
			{
				System.Windows.ResourceDictionary dictionary = new System.Windows.ResourceDictionary();
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.AppendFormat(@"\resources\strings\{0}.xaml", defLanguageCountry);
				dictionary.Source = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);
				app.Resources.MergedDictionaries.Add(dictionary);
			}
			catch
			{
				try
				{
					System.Windows.ResourceDictionary dictionary = new System.Windows.ResourceDictionary();
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					sb.AppendFormat(@"\resources\strings\{0}.xaml", defLanguage);
					dictionary.Source = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);
					app.Resources.MergedDictionaries.Add(dictionary);
				}
				catch
				{
					try
					{
						System.Windows.ResourceDictionary dictionary = new System.Windows.ResourceDictionary();
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						sb.AppendFormat(@"\resources\strings\{0}.xaml", DEFAULT_LANGUAGE);
						dictionary.Source = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);
						app.Resources.MergedDictionaries.Add(dictionary);
					}
					catch
					{
						// Don't load any.
					}
				}
			}

			// Load the site-of-origin language file last so it takes precedence

			try
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.AppendFormat(@"pack://siteoforigin:,,,/res/{0}.xaml", defLanguageCountry);

				// Set when either lookup completes without an exception; the language lookup's
				// result is not tested for null here, which is why sri is checked before parsing.
				bool fTryAgain = false;
				System.Windows.Resources.StreamResourceInfo sri = null;
				XamlReader re = new XamlReader();

				try
				{
					Uri uri = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);
					sri = Application.GetRemoteStream(uri);
					// A missing file gives null, not an exception; the catch then tries the language file.
					if (sri == null)
					{
						throw new FileNotFoundException();
					}
					fTryAgain = true;
				}
				catch
				{
					sb = new System.Text.StringBuilder();
					// The second site-of-origin candidate is the two-letter language file, and
					// unlike the packaged chain there is no EN step after it.
					sb.AppendFormat(@"pack://siteoforigin:,,,/res/{0}.xaml", defLanguage);
					try
					{
						Uri uri = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);
						sri = Application.GetRemoteStream(uri);
						fTryAgain = true;
					}
					catch
					{
						fTryAgain = false;
					}
				}

				if (fTryAgain)
				{
					try
					{
						// Load the missing elements into the dictionaries

						if (sri != null)
						{
							// The stream must parse as XAML with a ResourceDictionary root; any
							// parse or cast failure is swallowed, leaving the packaged strings in
							// effect.
							ResourceDictionary rd = (ResourceDictionary)re.LoadAsync(sri.Stream);
							app.Resources.MergedDictionaries.Add(rd);
						}
					}
					catch
					{
					}
				}
			}
			catch
			{
			}			
        }

        /// <summary>
        /// Lowercases the culture name and takes the part after a single hyphen as the country, so
        /// en-US gives en-us and us; a name with no hyphen or more than one gives an empty country.
        /// </summary>
        public static string GetLangCountryInfo(out string lang, out string country, bool useUICulture)
        {
            string strLangCountry = GetLangCountryInfo(out lang, useUICulture);
            strLangCountry = strLangCountry.ToLowerInvariant();
            country = string.Empty;
            if (!string.IsNullOrEmpty(strLangCountry))
            {
                string[] strArray = strLangCountry.Split('-');
                if ((strArray != null) && (strArray.Length == 2))
                {
                    country = strArray[1];
                }
            }
            return strLangCountry;
        }


        /// <summary>
        /// Returns a culture name such as en-US and sets lang to its two-letter ISO code, falling
        /// back to EN-US and EN if reading the culture throws.
        /// </summary>
        public static string GetLangCountryInfo(out string lang, Boolean useUICulture)
        {
            try
            {
                CultureInfo culture;

                // Select the UI culture or the current culture
                if (useUICulture)
                    culture = System.Globalization.CultureInfo.CurrentUICulture;
                else
                    culture = System.Globalization.CultureInfo.CurrentCulture;

                lang = culture.TwoLetterISOLanguageName;
                return culture.Name;
            }
            catch
            {
                lang = DEFAULT_LANGUAGE;
                return DEFAULT_LANGUAGE_COUNTRY;
            }
        }

        /// <summary>
        /// True if the two-letter language is ko, zh or ja, or if the full name matches one of the
        /// listed Korean, Chinese or Japanese cultures.
        /// </summary>
        public static Boolean IsDoubleByte(Boolean useUICulture)
        {
            string lang = string.Empty;
            string langcountry = string.Empty;
            langcountry = GetLangCountryInfo(out lang, useUICulture);

            if ((string.Compare(lang, KO, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            || (string.Compare(lang, ZH, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            || (string.Compare(lang, JA, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            )

                return true;


            if ((string.Compare(langcountry, KO_KR, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            || (string.Compare(langcountry, ZH_HK, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            || (string.Compare(langcountry, ZH_TW, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            || (string.Compare(langcountry, ZH_CN, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            || (string.Compare(langcountry, JA_JP, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            )

                return true;

            return false;

        }

		/// <summary>
		/// Loads the library by name, copies string nStringID into a StringBuilder of capacity 255,
		/// then frees the library. If the library fails to load, the string is absent or a call
		/// throws, the result is empty.
		/// </summary>
		public static string GetSystemString(string strLib, uint nStringID)
		{
			System.Text.StringBuilder strResourceString = new System.Text.StringBuilder(255);

			try
			{
				IntPtr pModule;

				pModule = LoadLibrary(strLib);

				if(pModule != IntPtr.Zero)
				{
					LoadString(pModule, nStringID, strResourceString, strResourceString.Capacity + 1);
					FreeLibrary(pModule);
				}

			}
			catch(System.Exception)
			{

			}

			return strResourceString.ToString();
		}
        #endregion
    }
}
