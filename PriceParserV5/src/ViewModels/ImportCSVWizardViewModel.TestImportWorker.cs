/*
 * Dry-runs a CSV import as a background DoWork handler. It reads the file at ImportPath, maps each
 * data cell to a Product or ProductDetail field using the column mapping passed as the worker
 * argument, and collects the parsed objects in ImportTestProducts and ImportTestProductDetails.
 * Cell, column and row problems are appended to ImportResult as localized messages and do not stop
 * the run. After the file is read, a summary is appended and ImportEnabled is set and announced,
 * which decides whether the real import may proceed. Columns, SelectedSeparatorChar,
 * ContainsProducts, ContainsPriceRules, SelectedProfile and Only250 must be set before the worker
 * starts.
 */
using DevExpress.Xpf.Core;
using Microsoft.Win32;
using PriceParser.Model;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using WPFLocalizeExtension.Engine;
using Application = System.Windows.Application;

namespace PriceParser.ViewModels
{
    public partial class ImportCSVWizardViewModel : INotifyPropertyChanged
    {
	    #region Methods

		/// <summary>
		/// Expects e.Argument to be a DynamicObject whose property named after each header in
		/// Columns holds the target field name. Columns[i] and values[i] are matched purely by
		/// position.
		/// </summary>
		private void DoWorkTestImport(object sender, DoWorkEventArgs e)
		{
			// Message templates are looked up in the culture chosen in LocalizeDictionary, so the
			// report follows the UI language rather than the worker thread's culture.
			System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("PriceParserV5.Resources.Strings", typeof(ImportCSVWizardViewModel).Assembly);
			System.Globalization.CultureInfo currentCulture = LocalizeDictionary.Instance.Culture;
			try
			{
				// New collections and an emptied ImportResult on each run keep a repeated test
				// from stacking onto earlier results.
				ImportTestProducts = new System.Collections.ObjectModel.ObservableCollection<Product>();
				ImportTestProductDetails = new System.Collections.ObjectModel.ObservableCollection<ProductDetail>();
				// Counts data rows only. It is incremented before each read, so the first row
				// after the header is reported as row 1.
				int counter = 0;
				ImportResult = "";
				// If the argument is not a DynamicObject, the cast throws and the outer catch
				// reports that no test import is possible.
				DynamicObject d = (DynamicObject)e.Argument;
				System.IO.StreamReader streamReader = new System.IO.StreamReader(ImportPath, System.Text.Encoding.Default);
				// The first line is always discarded as the header. An empty file leaves the loop
				// unentered and reports zero counts.
				streamReader.ReadLine(); //skip header
				string separatorChar = SelectedSeparatorChar;
				// "Tabulator" is the display label for a tab. Any other selection is used
				// literally and may be several characters, since Split takes a string array.
				if (separatorChar == "Tabulator")
				{
					separatorChar = "\t";
				}

				while (!streamReader.EndOfStream)
				{
					try
					{
						counter++;
						string line = streamReader.ReadLine();
						// StringSplitOptions.None keeps empty fields so positions stay aligned
						// with Columns. For example, "A;;3" split on ";" gives three values, with
						// "" at index 1.
						string[] values = line.Split(new string[] { separatorChar }, StringSplitOptions.None);
						Product product = new Product();
						ProductDetail productdetail = new ProductDetail();
						// Becomes false if any column throws. The remaining columns are still
						// processed, but the row is then left out of both collections.
						bool columnok = true;
						// Loops over Columns, not values. A short row makes values[i] throw for a
						// mapped column, which is caught below as a column error. Unmapped columns
						// never touch values[i].
						for (int i = 0; i < Columns.Length; i++)
						{
							try
							{
								// The result is dynamic, so the string comparisons below are
								// resolved at runtime. A null or "" mapping means the column is
								// ignored.
								dynamic column = d.GetProperty(Columns[i]);
								// The two sections are not exclusive: a column mapped to "SKU"
								// fills both product.cSellerSKU and productdetail.SKU when both
								// flags are set.
								if (ContainsProducts)
								{
									if (column != null && column != "")
									{
										if (column == "SKU")
										{
											product.cSellerSKU = values[i];
										}
									}
									if (column != null && column != "")
									{
										if (column == "ASIN")
										{
											product.Asin = values[i];
										}
									}
									if (column != null && column != "")
									{
										if (column == "Name")
										{
											product.Name = values[i];
										}
									}
									if (column != null && column != "")
									{
										if (column == "Mein Preis")
										{																						
											// Profiles -1 and -2 read prices with en-US (dot
											// decimal), others with de-DE (comma decimal). With
											// NumberStyles.Any under de-DE, the dot is a group
											// separator, so "12.50" parses as 1250.
											if (SelectedProfile.ID == -1 || SelectedProfile.ID == -2)
											{
												//UsPreise
												decimal decResult;
												bool trueresult = false;
												trueresult = decimal.TryParse(values[i], System.Globalization.NumberStyles.Any, new System.Globalization.CultureInfo("en-US"), out decResult);
												if (trueresult)
												{
													product.MyPrice = decResult;
												}
												else
												{
													// Arguments are the column header, its index and the
													// row number. The failed field is left unassigned
													// and the row is still added.
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
												}
											}
											else
											{
												decimal decResult;
												bool trueresult = false;
												trueresult = decimal.TryParse(values[i], System.Globalization.NumberStyles.Any, new System.Globalization.CultureInfo("de-DE"), out decResult);
												if (trueresult)
												{
													product.MyPrice = decResult;
												}
												else
												{
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
												}
											}																					
										}
									}
									if (column != null && column != "")
									{
										if (column == "Meine Versandkosten")
										{
											decimal decResult;
											// Unlike "Mein Preis", this and the other numeric
											// fields below parse with the current thread culture,
											// not the profile's culture.
											if (decimal.TryParse(values[i], out decResult))
											{
												product.MyShipping = decResult;
											}
											else
											{
												ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
											}
										}
									}
									if (column != null && column != "")
									{
										if (column == "Anzahl")
										{
											int intResult;
											// int.TryParse accepts only integers, so a value such
											// as "3.0" is reported as a conversion error.
											if (int.TryParse(values[i], out intResult))
											{
												product.Quantity = intResult;
											}
											else
											{
												ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
											}
										}
									}
									if (column != null && column != "")
									{
										if (column == "Günstigster Anbieter Preis")
										{
											decimal decResult;
											if (decimal.TryParse(values[i], out decResult))
											{
												product.LowestPrice = decResult;
											}
											else
											{
												ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
											}
										}
									}
									if (column != null && column != "")
									{
										if (column == "Günstigster Anbieter Versandkosten")
										{
											decimal decResult;
											if (decimal.TryParse(values[i], out decResult))
											{
												product.LowestPriceShipping = decResult;
											}
											else
											{
												ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
											}
										}
									}
									if (column != null && column != "")
									{
										if (column == "Neuer Preis")
										{
											decimal decResult;
											if (decimal.TryParse(values[i], out decResult))
											{
												product.NewPrice = decResult;
											}
											else
											{
												ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
											}
										}
									}
									// Text fields are copied exactly as split, without trimming or
									// unquoting.
									if (column != null && column != "")
									{
										if (column == "Kategorie")
										{
											product.Category = values[i];
										}
									}
									if (column != null && column != "")
									{
										if (column == "Zustand")
										{
											product.Condition = values[i];
										}

									}
									if (column != null && column != "")
									{
										if (column == "Subzustand")
										{
											product.SubCondition= values[i];
										}
									}
								}
								if (ContainsPriceRules)
								{
									if (column != null && column != "")
									{
										if (column == "SKU")
										{
											productdetail.SKU = values[i];
										}
									}
									if (column != null && column != "")
									{
										if (column == "Einkaufspreis")
										{
											decimal decResult = new decimal();
											bool decFlag = false;
											// The bounds check means a missing trailing cell
											// reaches the "no purchase price" message instead of
											// throwing, so the row is not dropped.
											if (values.Length > i)
											{
												decFlag = decimal.TryParse(values[i], out decResult);
											}


											if (decFlag)
											{
												productdetail.PurchasePrice = decResult;
											}
											else
											{
												// Check if not convertable to decimal because value is missing
												if (values.Length > i && values[i] != "" && values[i] != null)
												{
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
												}
												else
												{
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertErrorNoEKPrice", currentCulture), Columns[i], i, counter);
												}
											}
										}
									}
									// Same pattern as the purchase price: bounds-checked, with a
									// separate message for a missing minimum price.
									if (column != null && column != "")
									{
										if (column == "Minimal Preis")
										{
											decimal decResult = new decimal();
											bool decFlag = false;
											if (values.Length > i)
											{
												decFlag = decimal.TryParse(values[i], out decResult);
											}

											if (decFlag)
											{
												productdetail.MinPrice = decResult;
											}
											else
											{
												// Check if not convertable to decimal because value is missing
												if (values.Length > i && values[i] != "" && values[i] != null)
												{
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
												}
												else
												{
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertErrorNoMinPrice", currentCulture), Columns[i], i, counter);
												}
											}
										}
									}
									// Same pattern for the maximum price.
									if (column != null && column != "")
									{
										if (column == "Maximal Preis")
										{
											decimal decResult = new decimal();
											bool decFlag = false;
											if (values.Length > i)
											{
												decFlag = decimal.TryParse(values[i], out decResult);
											}


											if (decFlag)
											{
												productdetail.MaxPrice = decResult;
											}
											else
											{
												// Check if not convertable to decimal because value is missing
												if (values.Length > i && values[i] != "" && values[i] != null)
												{
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
												}
												else
												{
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertErrorNoMaxPrice", currentCulture), Columns[i], i, counter);
												}
											}
										}
									}
									// Same pattern for the middle price.
									if (column != null && column != "")
									{
										if (column == "Mittel Preis")
										{
											decimal decResult = new decimal();
											bool decFlag = false;
											if (values.Length > i)
											{
												decFlag = decimal.TryParse(values[i], out decResult);
											}

											if (decFlag)
											{
												productdetail.MiddlePrice = decResult;
											}
											else
											{
												// Check if not convertable to decimal because value is missing
												if (values.Length > i && values[i] != "" && values[i] != null)
												{
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertError", currentCulture), Columns[i], i, counter);
												}
												else
												{
													ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgConvertErrorNoMiddlePrice", currentCulture), Columns[i], i, counter);
												}
											}
										}
									}
								}
							}
							catch (Exception ce)
							{
								// This message names the column and row but not the index.
								columnok = false;
								ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgImportColumnError", currentCulture), Columns[i], counter);
							}
						}
						// Conversion failures only add messages and do not clear columnok, so rows
						// with unparsable numbers are still added with those fields unset.
						if (columnok)
						{
							if (ContainsProducts)
							{
								ImportTestProducts.Add(product);
							}
							if (ContainsPriceRules)
							{
								ImportTestProductDetails.Add(productdetail);
							}
						}
					}
					catch (Exception re)
					{
						// Catches failures outside the per-column try, such as Split on a null
						// line. counter has already been incremented, so the message names the
						// failing row.
						ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgImportRowError", currentCulture), counter);
					}
				}
				streamReader.Close();
				// Only the product count is checked against the limit: exactly 250 passes and 251
				// fails. Price rules are not counted.
				if (Only250)
				{
					if (ImportTestProducts.Count > 250)
					{
						// When over the limit, only the limit message is appended, with no summary
						// counts.
						ImportResult += resourceManager.GetString("ImportCSVWizard_MsgNo250Products", currentCulture);
						ImportEnabled = false;
						// Raised explicitly so bindings on ImportEnabled see the new value.
						OnPropertyChanged(x => x.ImportEnabled);
					}					
					else
					{
						ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgTestProductsFound", currentCulture), ImportTestProducts.Count);
						ImportResult += System.Environment.NewLine;
						ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgTestPriceRulesFound", currentCulture), ImportTestProductDetails.Count);
						ImportResult += System.Environment.NewLine;
						// counter is the number of data rows read, including rows that were
						// dropped or reported as errors.
						ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgTestTotalRows", currentCulture), counter);
						ImportResult += System.Environment.NewLine;
						ImportEnabled = true;
						OnPropertyChanged(x => x.ImportEnabled);
					}
				}
				else
				{
					ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgTestProductsFound", currentCulture), ImportTestProducts.Count);
					ImportResult += System.Environment.NewLine;
					ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgTestPriceRulesFound", currentCulture), ImportTestProductDetails.Count);
					ImportResult += System.Environment.NewLine;
					ImportResult += string.Format(resourceManager.GetString("ImportCSVWizard_MsgTestTotalRows", currentCulture), counter);
					ImportResult += System.Environment.NewLine;
					ImportEnabled = true;
					OnPropertyChanged(x => x.ImportEnabled);
				}
			}
			catch (Exception ex)
			{
				// Catches failures outside the row loop, such as opening the file, the argument
				// cast or a missing resource. The message and full exception text are appended
				// after any row messages already collected, and the import is disabled.
				ImportResult = ImportResult + resourceManager.GetString("ImportCSVWizard_MsgNoTestImportPossible", currentCulture) + ex.ToString();
				ImportEnabled = false;
				OnPropertyChanged(x => x.ImportEnabled);
			}
		}
	    #endregion
    }
}
