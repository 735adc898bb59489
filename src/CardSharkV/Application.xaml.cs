/*
 * Reads the first command-line argument at startup: the word garbled sets the garbled flag, the
 * word region sets the mirror flag, and any argument that names a known culture becomes the
 * culture. All three values go to StringResourceLoader.LoadStringDictionaries, which runs after
 * the base startup.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Localization;

namespace CardSharkV
{
    public partial class App : Application
    {

        protected override void OnStartup(StartupEventArgs e)
        {
            bool garbled = false;
            bool mirror = false;
            string culture = String.Empty;

            if (e.Args.Length>0)
            {
                if(e.Args[0].Equals("garbled", StringComparison.InvariantCultureIgnoreCase)) {
                    garbled = true;
                }

                if(e.Args[0].Equals("region", StringComparison.InvariantCultureIgnoreCase)) {
                    mirror = true;
                }

                // Any non-empty argument is also tried as a culture name. The CultureInfo
                // constructor throws ArgumentException for an unknown name, which leaves culture
                // empty.
                if (e.Args[0].Length > 0)
                {
                    try
                    {
                        System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(e.Args[0]);
                        culture = e.Args[0];
                    }
                    catch (ArgumentException)
                    {
                        // no problem -- we couldn't find the culture.
                    }

                }
                
            }

            base.OnStartup(e);
 
            StringResourceLoader.LoadStringDictionaries(garbled, mirror, culture);
        }   
        
    }
}
