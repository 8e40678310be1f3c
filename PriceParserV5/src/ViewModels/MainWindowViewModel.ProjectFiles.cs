/*
 * Holds the main window's project commands: a new project file, opening a project file (also
 * done by the auto-process for each of its projects, on its worker thread), saving the open
 * project and saving it under a new file.
 */
using System;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using PriceParser.DBSQLite;
using PriceParser.Helpers;
using PriceParser.Model;
using WPFLocalizeExtension.Engine;

namespace PriceParser.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        private const string ProjectFileFilter = "PRICEPARSER 5 Projekt (.pp5db)|*.pp5db|PRICEPARSER 4 Projekt (.pp4db)|*.pp4db|PRICEPARSER 3 Projekt (.pp3db)|*.pp3db";

        /// <summary>
        /// Creates a project file with the settings a new project needs to compare at once
        /// (marketplace Germany, the Amazon parse method, the first strategy of each group, the
        /// seller filters new product details get, every grid column visible, the first export
        /// option ExportNo0NewPrice and shipping taken from Amazon) and opens it.
        /// </summary>
        private void NewProject()
        {
            SaveFileDialog sfd = new SaveFileDialog { DefaultExt = ".pp5db", Filter = "PRICEPARSER 5 Projekt (.pp5db)|*.pp5db" };
            if (sfd.ShowDialog() != true)
                return;

            if (File.Exists(sfd.FileName))
                File.Delete(sfd.FileName);
            PriceParserDB db = new PriceParserDB(sfd.FileName);
            db.InsertProjectSettings(new ProjectSettings
            {
                ProjectName = Path.GetFileNameWithoutExtension(sfd.FileName),
                Marketplace = MarketplaceNames.Amazon_AmazonDe,
                CurrencySymbol = "€",
                ParseMethodeAmazon = true,
                StandardWithLowestGenerally = true,
                FBAWithLowestGenerally = true,
                ConsiderDeliveryTime0To2 = true,
                ConsiderDeliveryTime3To7 = true,
                ConsiderRating98To100 = true,
                ConsiderRating95To97 = true,
                ConsiderSellerJustLaunched = true,
                ExportNo0NewPrice = true,
                ColumnNoVisible = true,
                ColumnSKUVisible = true,
                ColumnNameVisible = true,
                ColumnASINVisible = true,
                ColumnCategoryVisible = true,
                ColumnConditionVisible = true,
                ColumnSubConditionVisible = true,
                ColumnQuantityVisible = true,
                ColumnHasProductDetailsVisible = true,
                ColumnFBAVisible = true,
                ColumnMyPriceVisible = true,
                ColumnMyShippingVisible = true,
                ColumnLowestPriceVisible = true,
                ColumnLowestPriceShippingVisible = true,
                ColumnSellerVisible = true,
                ColumnSoleSellerVisible = true,
                ColumnPriceAdjustmentVisible = true,
                ColumnNewPriceVisible = true,
                ColumnBuyBoxVisible = true,
                ColumnActiveVisible = true,
                ColumnDifferenzpreisVisible = true,
                ColumnDifferenzpreisInProzentVisible = true,
                ColumnDifferenzpreisNewPriceVisible = true,
                ColumnDifferenzpreisInProzentNewPriceVisible = true,
                ColumnSalesRankVisible = true,
                ColumnCommissionVisible = true
            });
            db.InsertShipping(new Shipping { ShippingAPIChecked = true });
            OpenProject(sfd.FileName);
        }

        private void OpenProject()
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                Title = rmloc.GetString("OpenProject_DialogTitle", LocalizeDictionary.Instance.Culture),
                RestoreDirectory = true,
                Multiselect = false,
                DefaultExt = ".pp5db",
                Filter = ProjectFileFilter
            };
            if (ofd.ShowDialog() == true)
            {
                OpenProject(ofd.FileName);
            }
        }

        /// <summary>
        /// The auto-process's project load: e.Argument is the AutoProcessProject; no dialog. A
        /// project that cannot be loaded throws, so the auto-process logs and skips it.
        /// </summary>
        private void DoWorkOpenProject(object sender, DoWorkEventArgs e)
        {
            OpenProject(((AutoProcessProject)e.Argument).ProjectPath, true);
        }

        /// <summary>
        /// Builds the open project from its file: products with their details, the settings row
        /// (one object under OpenedProject.Settings and OpenedProjectSettings), shipping, the
        /// marketplace and the Amazon connection, and sets the view from the settings. A failure
        /// is logged, unless letFailureThrough hands it on to the caller.
        /// </summary>
        private void OpenProject(string path, bool letFailureThrough = false)
        {
            try
            {
                PriceParserDB db = new PriceParserDB(path);
                OpenedProjectPath = path;
                OpenedProject = new Project { ProjectPath = path };
                ResetProjektdetailsOnView();
                LoadProducts(db);
                LoadProductDetails(db);
                ModelHelper.AssignDetailsToProduct(Products, ProductDetails);

                OpenedProject.Settings = db.GetProjectSettings() ?? new ProjectSettings();
                OpenedProjectSettings = OpenedProject.Settings;
                OpenedProject.Shipping = db.GetShipping() ?? new Shipping();
                OpenedProjectShipping = OpenedProject.Shipping;
                int? marketplace = db.GetMarketplace();
                if (OpenedProjectSettings.Marketplace <= 0 && marketplace > 0)
                    OpenedProjectSettings.Marketplace = marketplace.Value;

                OpenedProjectName = Path.GetFileNameWithoutExtension(path);
                OpenedProjectSettings.ProjectName = OpenedProjectName;
                Title = "PRICEPARSER - " + OpenedProjectName;
                ClearProductDetails();
                LoadColumnIndex();
                LoadColumnVisibility();
                // The marketplace's setter sets the currency symbol and, through
                // SaveProjectSettings, the Amazon connection for the project's marketplace.
                SelectMarketplace(OpenedProjectSettings.Marketplace);

                var settings = OpenedProjectSettings;
                PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice = settings.PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice;
                PriceRuleSmallerMinMinPriceBiggerMaxMyPrice = settings.PriceRuleSmallerMinMinPriceBiggerMaxMyPrice;
                PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice = settings.PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice;
                PriceRuleSmallerMinMyPriceBiggerMaxMyPrice = settings.PriceRuleSmallerMinMyPriceBiggerMaxMyPrice;
                PriceRuleMaxPriceOnSoleSeller = settings.PriceRuleMaxPriceOnSoleSeller;
                ExportNo0NewPrice = settings.ExportNo0NewPrice;
                ExportAll0NewPriceAsWithOldPrice = settings.ExportAll0NewPriceAsWithOldPrice;
                ExportAll0NewPriceAsWithMyPrice = settings.ExportAll0NewPriceAsWithMyPrice;
                ExportNoSellerNameNoExport = settings.ExportNoSellerNameNoExport;
                ExportConsiderNoSellerName = settings.ExportNoSellerNameExport;

                IsProjectOpened = true;
                SelectMarketplaceEnabled = true;
                SelectMarketplaceItemsEnabled = Products.Count == 0;
                ImportAmazonAllEnabled = Products.Count == 0;
                OnPropertyChanged(nameof(OpenedProjectPath));
                OnPropertyChanged(nameof(OpenedProjectName));
                OnPropertyChanged(nameof(OpenedProjectSettings));
                OnPropertyChanged(nameof(OpenedProjectShipping));
                OnPropertyChanged(nameof(Title));
                Logging.WriteLog("Projekt geöffnet", path, "Anzahl Produkte: " + Products.Count + Environment.NewLine + "Anzahl Produktdetails: " + ProductDetails.Count + Environment.NewLine + "Marktplatz: " + OpenedProjectSettings.Marketplace);
            }
            catch (Exception ex) when (!letFailureThrough)
            {
                Logging.WriteLog(ex, 1, path, "Projekt öffnen");
            }
        }

        /// <summary>
        /// Sets the marketplace flag of the given number (as SelectedMarketPlace numbers them);
        /// unknown numbers select Germany.
        /// </summary>
        private void SelectMarketplace(int marketplace)
        {
            switch (marketplace)
            {
                case MarketplaceNames.Amazon_AmazonFr: MarketplaceFrance = true; break;
                case MarketplaceNames.Amazon_AmazonEs: MarketplaceSpain = true; break;
                case MarketplaceNames.Amazon_AmazonIt: MarketplaceItaly = true; break;
                case MarketplaceNames.Amazon_AmazonUk: MarketplaceEngland = true; break;
                case MarketplaceNames.Amazon_AmazonUsa: MarketplaceUSA = true; break;
                case 7: MarketplaceAustralia = true; break;
                case 8: MarketplaceBrazil = true; break;
                case 9: MarketplaceCanada = true; break;
                case 10: MarketplaceChina = true; break;
                case 11: MarketplaceIndia = true; break;
                case 12: MarketplaceJapan = true; break;
                case 13: MarketplaceMexico = true; break;
                case 14: MarketplaceTurkey = true; break;
                case 15: MarketplaceUnitedArabEmirates = true; break;
                case MarketplaceNames.Amazon_AmazonNl: MarketplaceNetherlands = true; break;
                case MarketplaceNames.Amazon_AmazonSe: MarketplaceSweden = true; break;
                case MarketplaceNames.Amazon_AmazonPl: MarketplacePoland = true; break;
                case MarketplaceNames.Amazon_AmazonBe: MarketplaceBelgium = true; break;
                case MarketplaceNames.Amazon_AmazonIe: MarketplaceIreland = true; break;
                default: MarketplaceGermany = true; break;
            }
        }

        /// <summary>
        /// Writes the open project's settings, products and product details to its file.
        /// </summary>
        private void SaveProject()
        {
            if (OpenedProject == null)
                return;
            SaveProjectSettings();
            PriceParserDB db = new PriceParserDB(OpenedProjectPath);
            db.UpdateProducts(Products);
            db.UpdateProductDetails(ProductDetails);
            Logging.WriteLog("Projekt gespeichert", OpenedProjectPath, "Anzahl Produkte: " + Products.Count);
        }

        /// <summary>
        /// Saves the open project, copies its file to a new one chosen by the user and opens that;
        /// the open project's own file chosen, it is saved and nothing is copied.
        /// </summary>
        private void SaveAsProject()
        {
            if (OpenedProject == null)
                return;
            SaveFileDialog sfd = new SaveFileDialog { DefaultExt = ".pp5db", Filter = "PRICEPARSER 5 Projekt (.pp5db)|*.pp5db" };
            if (sfd.ShowDialog() != true)
                return;
            SaveProject();
            if (!string.Equals(Path.GetFullPath(OpenedProjectPath), Path.GetFullPath(sfd.FileName), StringComparison.OrdinalIgnoreCase))
                File.Copy(OpenedProjectPath, sfd.FileName, true);
            OpenProject(sfd.FileName);
        }
    }
}
