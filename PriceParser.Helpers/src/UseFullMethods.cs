/*
 * Static helpers that share no state: picking an auto-process interval from settings flags, UTF-8
 * conversion between strings and bytes, GZip compression of byte arrays, mapping a marketplace
 * number to its ID or German display name, and repairing umlauts in CSV text. Compress and
 * Decompress are inverses, and so are the two UTF-8 methods. Each method can be called on its own.
 */
using PriceParser.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace PriceParser.Helpers
{
    /// <summary>
    /// Verschiedene allgemeine nützliche Methoden
    /// </summary>
    public static class UseFullMethods
    {
        /// <summary>
        /// Ermittelt das Zeitintervall für AutoProcess
        /// </summary>
        /// <param name="aps"></param>
        /// <returns></returns>
        public static TimeSpan GetTimeSpanForPeriod(Model.AutoProcessSettings aps)
        {
            // Flags are tested in order from Period0 to Period7, and the first true one wins. The
            // results are 5, 15 or 30 minutes, or 1, 2, 4, 8 or 24 hours. With Period2 and Period5
            // both set, the result is 30 minutes.
            if (aps.Period0)
            {
                return new TimeSpan(0, 5, 0);
            }
            else if (aps.Period1)
            {
                return new TimeSpan(0, 15, 0);
            }
            else if (aps.Period2)
            {
                return new TimeSpan(0, 30, 0);
            }
            else if (aps.Period3)
            {
                return new TimeSpan(1, 0, 0);
            }
            else if (aps.Period4)
            {
                return new TimeSpan(2, 0, 0);
            }
            else if (aps.Period5)
            {
                return new TimeSpan(4, 0, 0);
            }
            else if (aps.Period6)
            {
                return new TimeSpan(8, 0, 0);
            }
            else if (aps.Period7)
            {
                return new TimeSpan(24, 0, 0);
            }
            // With no flag set, the four-argument constructor means 1 day, 0 hours, 0 minutes and
            // 0 seconds, so the result equals the 24-hour case.
            return new TimeSpan(1, 0, 0, 0);
        }
        /// <summary>
        /// Wandelt einen String in ein Bytearray um
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] StringToByteArray(String str)
        {
            // Encodes as UTF-8 without a byte order mark; a null string throws
            // ArgumentNullException.
            return new UTF8Encoding().GetBytes(str);
        }
        /// <summary>
        /// Wandelt ein Bytearray in ein String um
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static String ByteArrayToString(byte[] arr)
        {
            // Invalid UTF-8 byte sequences become U+FFFD instead of throwing, because this encoder
            // is created without error checking. Bytes from StringToByteArray convert back to the
            // same string.
            return new UTF8Encoding().GetString(arr);
        }
        /// <summary>
        /// Diese Methode liefert die ID vom Marketplace
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static string GetMarketplaceID(int ID)
        {
            // An ID matched by no case falls back to the German marketplace. GetMarketplaceName
            // falls back to Deutschland in the same way, so both switches need the same case list
            // when a marketplace is added.
            switch (ID)
            {
                case Model.MarketplaceNames.Amazon_AmazonDe:
                    return Marketplaces.MarketplaceGermany;
                case Model.MarketplaceNames.Amazon_AmazonFr:
                    return Marketplaces.MarketplaceFrance;
                case Model.MarketplaceNames.Amazon_AmazonEs:
                    return Marketplaces.MarketplaceSpain;
                case Model.MarketplaceNames.Amazon_AmazonIt:
                    return Marketplaces.MarketplaceItaly;
                case Model.MarketplaceNames.Amazon_AmazonUk:
                    return Marketplaces.MarketplaceEngland;
                case Model.MarketplaceNames.Amazon_AmazonUsa:
                    return Marketplaces.MarketplaceUSA;
                // Cases 7 to 15 are written as plain numbers, and the others use MarketplaceNames
                // constants. A constant equal to one of these numbers would be a duplicate case
                // label and would not compile.
                case 7:
                    return Marketplaces.MarketplaceAustralia;
                case 8:
                    return Marketplaces.MarketplaceBrazil;
                case 9:
                    return Marketplaces.MarketplaceCanada;
                case 10:
                    return Marketplaces.MarketplaceChina;
                case 11:
                    return Marketplaces.MarketplaceIndia;
                case 12:
                    return Marketplaces.MarketplaceJapan;
                case 13:
                    return Marketplaces.MarketplaceMexico;
                case 14:
                    return Marketplaces.MarketplaceTurkey;
                case 15:
                    return Marketplaces.MarketplaceUnitedArabEmirates;
                case Model.MarketplaceNames.Amazon_AmazonNl:
                    return Marketplaces.MarketplaceNetherlands;
                case Model.MarketplaceNames.Amazon_AmazonSe:
                    return Marketplaces.MarketplaceSweden;
                case Model.MarketplaceNames.Amazon_AmazonPl:
                    return Marketplaces.MarketplacePoland;
                case Model.MarketplaceNames.Amazon_AmazonBe:
                    return Marketplaces.MarketplaceBelgium;
                case Model.MarketplaceNames.Amazon_AmazonIe:
                    return Marketplaces.MarketplaceIreland;

            }
            return Marketplaces.MarketplaceGermany;

        }

        /// <summary>
        /// GetMarketplaceName Diese Methode liefert den Namen des Marktplatzes
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static string GetMarketplaceName(int ID)
        {
            // Returns German country names for display, with the same case list and the same
            // fallback as GetMarketplaceID.
            switch (ID)
            {
                case Model.MarketplaceNames.Amazon_AmazonDe:
                    return "Deutschland";
                case Model.MarketplaceNames.Amazon_AmazonFr:
                    return "Frankreich";
                case Model.MarketplaceNames.Amazon_AmazonEs:
                    return "Spanien";
                case Model.MarketplaceNames.Amazon_AmazonIt:
                    return "Italien";
                case Model.MarketplaceNames.Amazon_AmazonUk:
                    return "England";
                case Model.MarketplaceNames.Amazon_AmazonUsa:
                    return "USA";
                case 7:
                    return "Australien";
                case 8:
                    return "Brasilien";
                case 9:
                    return "Kanada";
                case 10:
                    return "China";
                case 11:
                    return "Indien";
                case 12:
                    return "Japan";
                case 13:
                    return "Mexiko";
                case 14:
                    return "Türkei";
                case 15:
                    return "Vereinigte Arabische Emirate";
                case Model.MarketplaceNames.Amazon_AmazonNl:
                    return "Niederlande";
                case Model.MarketplaceNames.Amazon_AmazonSe:
                    return "Schweden";
                case Model.MarketplaceNames.Amazon_AmazonPl:
                    return "Polen";
                case Model.MarketplaceNames.Amazon_AmazonBe:
                    return "Belgien";
                case Model.MarketplaceNames.Amazon_AmazonIe:
                    return "Irland";

            }
            return "Deutschland";

        }
        /// <summary>
        /// Diese Methode komprimiert ein Bytearray
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] data)
        {
            using (var compressedStream = new MemoryStream())
            using (var zipStream = new GZipStream(compressedStream, CompressionMode.Compress))
            {
                // A null array throws NullReferenceException at data.Length.
                zipStream.Write(data, 0, data.Length);
                // The GZipStream must be closed before ToArray so that it writes its last block
                // and trailer into the MemoryStream. MemoryStream.ToArray still works after the
                // stream has been closed.
                zipStream.Close();
                return compressedStream.ToArray();
            }
        }
        /// <summary>
        /// Diese Methode dekomprimeirt ein Bytearray
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] data)
        {
            // The input must be GZip data such as Compress produces; other bytes make the read
            // throw InvalidDataException.
            using (var compressedStream = new MemoryStream(data))
            using (var zipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
            using (var resultStream = new MemoryStream())
            {
                // CopyTo reads until the compressed data ends, so the whole decompressed payload
                // is held in memory at once.
                zipStream.CopyTo(resultStream);
                return resultStream.ToArray();
            }
        }
        /// <summary>
        /// Diese Methode ersetzt spezielle Zeichen einer CSV- Datei
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ReplaceSpecialChars(string input)
        {
            // Each Replace turns a two-character sequence back into the German letter it stands
            // for. Order does not matter, because no replacement produces text that another one
            // looks for. A null input throws NullReferenceException.
            input = input.Replace("Ã„", "Ä");
            input = input.Replace("Ã¤", "ä");
            input = input.Replace("Ã–", "Ö");
            // Every U+FFFD replacement character becomes ö, whatever character it took the place
            // of.
            input = input.Replace("\uFFFD", "ö");
            input = input.Replace("Ã¶", "ö");
            input = input.Replace("Ã¼", "ü");
            input = input.Replace("Ãœ", "Ü");
            input = input.Replace("ÃŸ", "ß");

            return input;
        }

    }
}
