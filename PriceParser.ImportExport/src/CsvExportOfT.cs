/*
 * Turns a collection of objects into delimited text by reading their public properties through
 * reflection. Export writes every property as a semicolon-separated column under a header of
 * property names. ExportAmazon and ExportLagerbestand pick fixed properties by name and write
 * tab-separated price and stock feeds, with optional quote marks and with commas turned into
 * points for the England marketplace. All three pass each value through MakeValueCsvFriendly, and
 * a row that throws is traced and skipped so the remaining rows still export.
 */
using PriceParser.Model;
using PriceParser.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

namespace PriceParser.ImportExport
{
    public class CsvExport<T>
       where T : class
    {
        /// <summary>
        /// Holds the items each export walks, in collection order. The constructor sets it, and as
        /// a public field it can be replaced before an export.
        /// </summary>
        public ObservableCollection<T> Objects;
        public ObservableCollection<string> Columns { get; set; }

        public CsvExport(ObservableCollection<T> objects)
        {
            this.Objects = objects;
            this.AddExportColumns();
        }

        /// <summary>
        /// Replaces Columns with a new collection of 22 property names in a fixed order, from
        /// cSellerSKU to Commission.
        /// </summary>
        private void AddExportColumns()
        {
            Columns = new ObservableCollection<string>();

            Columns.Add("cSellerSKU");
            Columns.Add("Name");
            Columns.Add("Asin");
            Columns.Add("MyPrice");
            Columns.Add("MyShipping");
            Columns.Add("LowestPrice");
            Columns.Add("LowestPriceShipping");
            Columns.Add("FBA");
            Columns.Add("LowestPriceSellerFBA");
            Columns.Add("NewPrice");
            Columns.Add("Verkaeufer");
            Columns.Add("Quantity");
            Columns.Add("Differenzpreis");
            Columns.Add("DifferenzpreisInProzent");
            Columns.Add("DifferenzpreisNewPrice");
            Columns.Add("DifferenzpreisInProzentNewPrice");
            Columns.Add("PriceAdjustment");
            Columns.Add("SoleSeller");
            Columns.Add("Condition");
            Columns.Add("SubCondition");
            Columns.Add("SalesRank");
            Columns.Add("Commission");
        }

        /// <summary>
        /// Writes one header line with every public property name of T, then one line per object
        /// with the values in the same order, joined by semicolons with no trailing one.
        /// GetProperties promises no particular order, but the header and every row use the same
        /// list, so the columns stay aligned. Values use their own ToString, so under a German
        /// culture a decimal 12.5 is written as 12,5.
        /// </summary>
        public String Export()
        {
            StringBuilder Zeilen = new StringBuilder();

            IList<PropertyInfo> properties = typeof(T).GetProperties();

            // Spalten_Überschriften
            foreach (PropertyInfo prop in properties)
            {
               Zeilen.Append(prop.Name).Append(";");
            }
            // Removes the last semicolon. If T has no public properties the builder is empty, and
            // Remove throws ArgumentOutOfRangeException.
            Zeilen.Remove(Zeilen.Length - 1, 1).AppendLine();

                        
            // Werte
            foreach (T item in Objects)
            {
                // A row that throws part-way is traced and skipped, and its partial values are
                // removed from the builder.
                int rowStart = Zeilen.Length;
                try
                {
                    foreach (PropertyInfo prop in properties)
                    {
                        if (prop.PropertyType.FullName == typeof(decimal).FullName || prop.PropertyType.FullName == typeof(double).FullName)
                        {
                            Zeilen.Append(MakeValueCsvFriendly(prop.GetValue(item, null))).Append(";");
                        }
                        else
                        {
                            Zeilen.Append(MakeValueCsvFriendly(prop.GetValue(item, null)))
                                        .Append(";");
                        }
                    }
                    
                    // Each row gets the same trailing-separator removal, and every row ends with a
                    // line break, the last one included.
                    Zeilen.Remove(Zeilen.Length - 1, 1).AppendLine();
                }
                catch (Exception ex)
                {
                    Zeilen.Length = rowStart;
                    Trace.WriteLine(DateTime.Now);
                    Trace.WriteLine("Fehler beim Export");
                    Trace.WriteLine(item.ToString());
                    Trace.WriteLine(ex.ToString());
                    Trace.WriteLine("___________________________________________");
                }
            }

            return Zeilen.ToString();            
        }

        /// <summary>
        /// Writes a tab-separated sku, price, quantity feed from the cSellerSKU, NewPrice and
        /// Quantity properties; if T lacks one of these properties, that field is empty. With
        /// quantity false the third field is blank but the tab before it stays, so a row reads SKU,
        /// tab, 12,50, tab. When quotationmarks is true, each header name and each value is wrapped
        /// in double quotes, empty values included.
        /// </summary>
        public String ExportAmazon(bool includeHeaderLine, String marketplace, bool quantity, bool quotationmarks)
        {
            String QuotationMarks = "";
            if (quotationmarks)
            {
                QuotationMarks = "\"";
            }  


            StringBuilder Zeilen = new StringBuilder();

            IList<PropertyInfo> properties = typeof(T).GetProperties();

            // Spalten_Überschriften
            if (includeHeaderLine)
            {
                if (quotationmarks)
                {
                    Zeilen.Append("\"sku\"\t\"price\"\t\"quantity\"").AppendLine();

                }
                else
                {
                    Zeilen.Append("sku"+ "\t"+"price"+"\t"+"quantity").AppendLine();

                }
            }


            // Werte
            int count = 0;
            foreach (T item in Objects)
            {
                try
                {
                    // Lege die Spalten fest
                    String cSellerSKU = "";
                    String NewPrice = "";
                    String Quantity = "";                    

                    // Every value is read before anything is appended, so a getter that throws
                    // leaves no partial row in the builder.
                    foreach (PropertyInfo prop in properties)
                    {
                        if (prop.Name == "cSellerSKU")
                        {
                            cSellerSKU = String.Concat(QuotationMarks , MakeValueCsvFriendly(prop.GetValue(item, null)), QuotationMarks);
                        }
                        if (prop.Name == "NewPrice")
                        {
                            NewPrice=String.Concat(QuotationMarks, MakeValueCsvFriendly(prop.GetValue(item, null)), QuotationMarks);
                        }

                        if (prop.Name == "Quantity")
                        {
                            Quantity = String.Concat(QuotationMarks, MakeValueCsvFriendly(prop.GetValue(item, null)), QuotationMarks);
                        }
                    }

                    // Amazon England möchte das Dezimaltrennzeichen als Punkt.
                    if (marketplace == Marketplaces.MarketplaceEngland)
                    {
                        // Only the comma changes: "12,50" becomes "12.50", and any quote marks
                        // around it stay.
                        NewPrice = NewPrice.Replace(',', '.');
                    }

                    Zeilen.Append(cSellerSKU).Append("\t");
                    Zeilen.Append(NewPrice).Append("\t");
                    if (quantity)
                    {
                        Zeilen.Append(Quantity);
                    }
                    else
                    {
                        Zeilen.Append("");
                    }

                    // A line break follows a row only while count is below Objects.Count - 1, and
                    // count only advances on rows that reach this point. So when every row
                    // succeeds, the output ends without a trailing line break.
                    if (count < Objects.Count - 1)
                    { 
                        Zeilen.AppendLine();
                        count++;
                    }
                    
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(DateTime.Now);
                    Trace.WriteLine("Fehler beim Export Amazon - Produktdetails konnte nicht exportiert werden für");
                    Trace.WriteLine(item.ToString());
                    Trace.WriteLine(ex.ToString());
                    Trace.WriteLine("___________________________________________");
                }
            }

            // Amazon hat einen Headerfehler eingebaut, wenn die MarketplaceId von England verwendet wird (2016-08-23)
            return Zeilen.ToString().Replace("\uDF60", "");
        }

        /// <summary>
        /// Writes a tab-separated sku, asin, quantity, price stock feed. The price field is
        /// NewPrice unless NewPrice is empty, in which case MyPrice is written instead.
        /// </summary>
        public String ExportLagerbestand(bool includeHeaderLine, String Marketplace, bool quotationmarks)
        {
            String QuotationMarks = "";
            if (quotationmarks)
            {
                QuotationMarks = "\"";
            }


            StringBuilder Zeilen = new StringBuilder();

            IList<PropertyInfo> properties = typeof(T).GetProperties();

            // Spalten_Überschriften
            if (includeHeaderLine)
            {
                if (quotationmarks)
                {
                    Zeilen.Append("\"sku\"\t\"asin\"\t\"quantity\"\t\"price\"").AppendLine();

                }
                else
                {
                    Zeilen.Append("sku" + "\t" + "asin" + "\t" + "quantity" +"\t" + "price").AppendLine();

                }
            }


            // Werte
            int count = 0;
            foreach (T item in Objects)
            {
                try
                {
                    // Lege die Spalten fest
                    String cSellerSKU = "";
                    String NewPrice = "";
                    String Quantity = "";
                    String Asin = "";
                    String Price = "";

                    foreach (PropertyInfo prop in properties)
                    {
                        if (prop.Name == "cSellerSKU")
                        {
                            cSellerSKU = String.Concat(QuotationMarks, MakeValueCsvFriendly(prop.GetValue(item, null)), QuotationMarks);
                        }
                        if (prop.Name == "Asin")
                        {
                            Asin = String.Concat(QuotationMarks, MakeValueCsvFriendly(prop.GetValue(item, null)), QuotationMarks);
                        }

                        if (prop.Name == "NewPrice")
                        {
                            NewPrice = String.Concat(QuotationMarks, MakeValueCsvFriendly(prop.GetValue(item, null)), QuotationMarks);
                        }

                        if (prop.Name == "Quantity")
                        {
                            Quantity = String.Concat(QuotationMarks, MakeValueCsvFriendly(prop.GetValue(item, null)), QuotationMarks);
                        }
                        if (prop.Name == "MyPrice")
                        {
                            Price = String.Concat(QuotationMarks, MakeValueCsvFriendly(prop.GetValue(item, null)), QuotationMarks);
                        }
                    }

                    // Amazon England möchte das Dezimaltrennzeichen als Punkt.
                    if (Marketplace == Marketplaces.MarketplaceEngland)
                    {
                        // The point-for-comma swap covers NewPrice and the MyPrice fallback.
                        NewPrice = NewPrice.Replace(',', '.');
                        Price = Price.Replace(',', '.');
                    }

                    Zeilen.Append(cSellerSKU).Append("\t");
                    Zeilen.Append(Asin).Append("\t");
                    Zeilen.Append(Quantity).Append("\t");
                    // When quotes are on, an empty NewPrice is two quote marks.
                    if (NewPrice != QuotationMarks + QuotationMarks)
                    {
                        // With quote marks off, both sides of the comparison are empty strings, so
                        // in either setting MyPrice is chosen when NewPrice is null or renders as
                        // empty.
                        Zeilen.Append(NewPrice);
                    }
                    else
                    {
                        Zeilen.Append(Price);
                    }

                    // Same line-break rule as ExportAmazon: no break after the row at which count
                    // reaches Objects.Count - 1.
                    if (count < Objects.Count - 1)
                    {
                        Zeilen.AppendLine();
                        count++;
                    }

                }
                catch (Exception ex)
                {
                    Trace.WriteLine(DateTime.Now);
                    Trace.WriteLine("Fehler beim Export Lagerbestand");
                    Trace.WriteLine(item.ToString());
                    Trace.WriteLine(ex.ToString());
                    Trace.WriteLine("___________________________________________");
                }
            }

            // Amazon hat einen Headerfehler eingebaut, wenn die MarketplaceId von England verwendet wird (2016-08-23)
            return Zeilen.ToString().Replace("\uDF60", "");
        }

        /// <summary>
        /// Renders one property value as text that cannot split a row. Null values and null
        /// SqlTypes values become empty text. A DateTime at exactly midnight is written as
        /// year-month-day only; any other time adds 24-hour hours, minutes and seconds.
        /// ProductDetail and Collection&lt;String&gt; values are written as empty instead of their
        /// type name. Other values use ToString with line breaks and semicolons removed, so a Name
        /// of A;B is written as AB.
        /// </summary>
        private String MakeValueCsvFriendly(Object value)
        {
            
            if (value == null)
                return "";

            if (value is INullable && ((INullable)value).IsNull)
                return "";

            if (value is DateTime)
            {
                if (((DateTime)value).TimeOfDay.TotalSeconds == 0)
                    return ((DateTime)value).ToString("yyyy-MM-dd");
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");

            }

            if (value is ProductDetail)
                return "";

            if (value is Collection<String>)
                return "";

            // Environment.NewLine is removed before any lone \n, so on Windows a CRLF pair is
            // removed as a whole.
            return value.ToString()
                        .Replace(Environment.NewLine, "")
                        .Replace("\n", "")
                        .Replace(";", "");
        }
    }
}
