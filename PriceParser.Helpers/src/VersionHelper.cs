using System;

namespace PriceParser.Helpers
{
    public static class VersionHelper
    {
        public static bool SameVersions(string Version1, string Version2)
        {
            // Version.TryParse needs two to four numeric parts, so "1.2" and "1.2.0" are not
            // equal.
            if(Version.TryParse(Version1, out var v1) && Version.TryParse(Version2, out var v2))
            {
                return v1 == v2; //richtige vergleich von semantic Versions
            }
            //Fallback
            return string.Equals(Version1, Version2, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// True when Version1 is later than Version2, part by part as numbers, so "5.10.0.0" is
        /// later than "5.9.02.03". Text that is no version is compared as text.
        /// </summary>
        public static bool IsNewerVersion(string Version1, string Version2)
        {
            if (Version.TryParse(Version1, out var v1) && Version.TryParse(Version2, out var v2))
            {
                return v1 > v2;
            }
            //Fallback
            return string.Compare(Version1, Version2) > 0;
        }
        /// <summary>
        /// Pads each single-digit part after the first with a leading zero. Example: "1.2.10"
        /// becomes "1.02.10".
        /// </summary>
        public static string CreateCompleteVersion(string Version) 
        {
            // A null string throws here.
            string[] versions = Version.Split('.');
            string myVersion = string.Empty;
            for (int i = 0; i < versions.Length; i++)
            {
                if (versions[i].Length == 1 && i != 0)
                {
                    myVersion += "0" + versions[i];
                }
                else
                {
                    myVersion += versions[i];
                }
                if (i != versions.Length - 1)
                {
                    myVersion += ".";
                }
            }
            return myVersion;
        }
       
    }
}
