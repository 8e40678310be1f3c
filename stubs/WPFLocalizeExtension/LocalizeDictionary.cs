// Compile stand-in for WPFLocalizeExtension: only the LocalizeDictionary members this program uses.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Holds the culture the program's texts are read in. With SetCurrentThreadCulture on,
    /// setting Culture also sets the current thread's CurrentCulture and CurrentUICulture.
    /// </summary>
    public class LocalizeDictionary
    {
        private CultureInfo culture = CultureInfo.CurrentUICulture;

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public bool SetCurrentThreadCulture { get; set; }

        public CultureInfo Culture
        {
            get => culture;
            set
            {
                culture = value;
                if (SetCurrentThreadCulture)
                {
                    Thread.CurrentThread.CurrentCulture = value;
                    Thread.CurrentThread.CurrentUICulture = value;
                }
            }
        }
    }
}
