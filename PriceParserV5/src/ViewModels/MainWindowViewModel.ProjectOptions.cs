/*
 * Handles the project-option switches of the main window view model: marketplace flags, price-rule
 * choices and export choices, each a bool property that raises change notification. Turning a
 * marketplace on while a project is open first clears the marketplace flags through
 * DisableMarketplaces. It then sets the currency symbol and rewrites the price-difference units
 * through DifferenceTyp. Finally it writes the marketplace code into both OpenedProject.Settings
 * and OpenedProjectSettings and saves. SelectedMarketPlace reads the flags back into one code, and
 * the price-rule and export groups act like radio buttons whose chosen option is mirrored into
 * OpenedProject.Settings.
 */
using FikaAmazonAPI;
using PriceParser.Helpers;
using PriceParser.Model;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.ComponentModel;

namespace PriceParser.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region global variables
        /// <summary>
        /// Flag for the Australia marketplace. Setting it true with a project open makes it the
        /// only marketplace flag and switches the project to code 7 with "$" as currency. Setting
        /// it false, or setting it with no project open, only stores the value and raises the
        /// notification, so without a project other flags stay as they were and nothing is saved.
        /// </summary>
        public bool MarketplaceAustralia
        {
            get => _marketplaceAustralia;
            set
            {
                try
                {
                    // The setup block needs both a true value and an open project.
                    // DisableMarketplaces sends false to this same setter, which skips the block,
                    // so clearing the flags never starts another marketplace's setup or another
                    // save.
                    if (OpenedProject != null && value)
                    {
                        // This must run before the field is assigned below. DisableMarketplaces
                        // also sets MarketplaceAustralia to false, so assigning the field first
                        // would have it cleared again.
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Australien";
                        // The display name is assigned to OpenedProjectMartketplace and then
                        // announced explicitly, so bindings on that name refresh here.
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);

                        // Canada and Mexico use the same "$" symbol. When switching between these
                        // three, DifferenceTyp finds "$" already in DifferenceType and leaves that
                        // list as it is, though it still rewrites the non-percent units in the
                        // settings.
                        CurrencySymbol = "$";
                        DifferenceTyp(CurrencySymbol);
                        // The value 7 matches what SelectedMarketPlace returns when
                        // MarketplaceAustralia is the first true flag it checks.
                        OpenedProject.Settings.Marketplace = 7; // australia
                        OpenedProjectSettings.Marketplace = 7; // australia
                        OpenedProjectSettings.CurrencySymbol = "$";
                        OpenedProject.Settings.CurrencySymbol = "$";
                        // Saving comes after both settings objects are updated. If any step here
                        // throws, the catch skips the assignment below. DisableMarketplaces has
                        // already set this flag false, so it stays false while the settings may
                        // already hold 7.
                        SaveProjectSettings();
                    }
                    _marketplaceAustralia = value;
                    this.OnPropertyChanged(x => x.MarketplaceAustralia);
                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed, so the binding that set the flag
                    // never sees it. The log gets the project path when a project is open and an
                    // empty string otherwise.
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, nameof(MarketplaceAustralia));
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", nameof(MarketplaceAustralia));
                    }
                }
            }
        }

        /// <summary>
        /// For Marketplace Brazil
        /// </summary>
        public bool MarketplaceBrazil
        {
            get => _marketplaceBrazil;
            // Same sequence as MarketplaceAustralia, with code 8 and "R$". No other marketplace in
            // this file uses "R$", so switching here from any of them rebuilds DifferenceType, for
            // example from ["$", "%"] to ["R$", "%"].
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Brasilien";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "R$";
                        DifferenceTyp(CurrencySymbol);
                        // The value 8 is the number SelectedMarketPlace returns for
                        // MarketplaceBrazil.
                        OpenedProject.Settings.Marketplace = 8; // Brazil
                        OpenedProjectSettings.Marketplace = 8; // Brazil
                        OpenedProjectSettings.CurrencySymbol = "R$";
                        OpenedProject.Settings.CurrencySymbol = "R$";
                        SaveProjectSettings();
                    }
                    _marketplaceBrazil = value;
                    this.OnPropertyChanged(x => x.MarketplaceBrazil);
                }
                catch (Exception e)
                {
                    // The exception is logged with the project path if a project is open and
                    // swallowed. The field then keeps the false value DisableMarketplaces gave it,
                    // if that call had already run.
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, nameof(MarketplaceBrazil));
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", nameof(MarketplaceBrazil));
                    }
                }
            }
        }

        /// <summary>
        /// For Marketplace Canada
        /// </summary>
        public bool MarketplaceCanada
        {
            get => _marketplaceCanada;
            // Same sequence with code 9 and "$". Example: coming from Australia, DifferenceType
            // already holds "$" and is not rebuilt, while any settings unit other than "%" is
            // still set to "$".
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Kanada";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);

                        CurrencySymbol = "$";
                        DifferenceTyp(CurrencySymbol);
                        // The value 9 matches the Canada branch of SelectedMarketPlace.
                        OpenedProject.Settings.Marketplace = 9; // Canada
                        OpenedProjectSettings.Marketplace = 9; // Canada
                        OpenedProjectSettings.CurrencySymbol = "$";
                        OpenedProject.Settings.CurrencySymbol = "$";
                        SaveProjectSettings();
                    }
                    _marketplaceCanada = value;
                    this.OnPropertyChanged(x => x.MarketplaceCanada);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, nameof(MarketplaceCanada));
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", nameof(MarketplaceCanada));
                    }
                }
            }
        }

        /// <summary>
        /// For Marketplace China
        /// </summary>
        public bool MarketplaceChina
        {
            get => _marketplaceChina;
            // Same sequence with code 10 and "¥". Japan shares "¥", so moving between China and
            // Japan leaves DifferenceType untouched.
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "China";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);

                        CurrencySymbol = "¥";
                        DifferenceTyp(CurrencySymbol);
                        // The value 10 matches the China branch of SelectedMarketPlace.
                        OpenedProject.Settings.Marketplace = 10; // China
                        OpenedProjectSettings.Marketplace = 10; // China
                        OpenedProjectSettings.CurrencySymbol = "¥";
                        OpenedProject.Settings.CurrencySymbol = "¥";
                        SaveProjectSettings();
                    }
                    _marketplaceChina = value;
                    this.OnPropertyChanged(x => x.MarketplaceChina);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, nameof(MarketplaceChina));
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", nameof(MarketplaceChina));
                    }
                }
            }
        }

        /// <summary>
        /// For Marketplace India
        /// </summary>
        public bool MarketplaceIndia
        {
            get => _marketplaceIndia;
            // Same sequence with code 11 and "₹". Example: coming from a "$" marketplace with
            // PriceDifferenceTypeFBAFBA = "$" and PriceDifferenceTypeStdStd = "%", the first
            // becomes "₹", the second stays "%", and DifferenceType becomes ["₹", "%"].
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Indien";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);

                        CurrencySymbol = "₹";
                        DifferenceTyp(CurrencySymbol);
                        // The value 11 matches the India branch of SelectedMarketPlace.
                        OpenedProject.Settings.Marketplace = 11; // India
                        OpenedProjectSettings.Marketplace = 11; // India
                        OpenedProjectSettings.CurrencySymbol = "₹";
                        OpenedProject.Settings.CurrencySymbol = "₹";
                        SaveProjectSettings();
                    }
                    _marketplaceIndia = value;
                    this.OnPropertyChanged(x => x.MarketplaceIndia);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, nameof(MarketplaceIndia));
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", nameof(MarketplaceIndia));
                    }
                }
            }
        }

        /// <summary>
        /// For Marketplace Japan
        /// </summary>
        public bool MarketplaceJapan
        {
            get => _marketplaceJapan;
            // Same sequence with code 12 and "¥", the symbol China also uses.
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Japan";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);

                        CurrencySymbol = "¥";
                        DifferenceTyp(CurrencySymbol);
                        // The value 12 matches the Japan branch of SelectedMarketPlace.
                        OpenedProject.Settings.Marketplace = 12; // Japan
                        OpenedProjectSettings.Marketplace = 12; // Japan
                        OpenedProjectSettings.CurrencySymbol = "¥";
                        OpenedProject.Settings.CurrencySymbol = "¥";
                        SaveProjectSettings();
                    }
                    _marketplaceJapan = value;
                    this.OnPropertyChanged(x => x.MarketplaceJapan);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, nameof(MarketplaceJapan));
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", nameof(MarketplaceJapan));
                    }
                }
            }
        }

        /// <summary>
        /// For Marketplace Mexico
        /// </summary>
        public bool MarketplaceMexico
        {
            get => _marketplaceMexico;
            // Same sequence with code 13 and "$", the symbol shared with Australia and Canada.
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Mexiko";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);

                        CurrencySymbol = "$";
                        DifferenceTyp(CurrencySymbol);
                        // The value 13 matches the Mexico branch of SelectedMarketPlace.
                        OpenedProject.Settings.Marketplace = 13; // Mexico
                        OpenedProjectSettings.Marketplace = 13; // Mexico
                        OpenedProjectSettings.CurrencySymbol = "$";
                        OpenedProject.Settings.CurrencySymbol = "$";
                        SaveProjectSettings();
                    }
                    _marketplaceMexico = value;
                    this.OnPropertyChanged(x => x.MarketplaceMexico);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, nameof(MarketplaceMexico));
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", nameof(MarketplaceMexico));
                    }
                }
            }
        }

        /// <summary>
        /// For Marketplace Turkey
        /// </summary>
        public bool MarketplaceTurkey
        {
            get => _marketplaceTurkey;
            // Same sequence with code 14 and "₺".
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Türkei";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);

                        CurrencySymbol = "₺";
                        DifferenceTyp(CurrencySymbol);
                        // The value 14 matches the Turkey branch of SelectedMarketPlace.
                        OpenedProject.Settings.Marketplace = 14; // Turkey
                        OpenedProjectSettings.Marketplace = 14; // Turkey
                        OpenedProjectSettings.CurrencySymbol = "₺";
                        OpenedProject.Settings.CurrencySymbol = "₺";
                        SaveProjectSettings();
                    }
                    _marketplaceTurkey = value;
                    this.OnPropertyChanged(x => x.MarketplaceTurkey);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, nameof(MarketplaceTurkey));
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", nameof(MarketplaceTurkey));
                    }
                }
            }
        }

        /// <summary>
        /// For Marketplace United Arab Emirates
        /// </summary>
        public bool MarketplaceUnitedArabEmirates
        {
            get => _marketplaceUnitedArabEmirates;
            // Same sequence with code 15. Here the currency value is the three-letter text "AED"
            // rather than a single symbol, and it is stored into CurrencySymbol and the difference
            // units in exactly the same way.
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Vereinigten Arabischen Emirate";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);

                        CurrencySymbol = "AED";
                        DifferenceTyp(CurrencySymbol);
                        // The value 15 matches the United Arab Emirates branch of
                        // SelectedMarketPlace.
                        OpenedProject.Settings.Marketplace = 15; // United Arab Emirates
                        OpenedProjectSettings.Marketplace = 15; // United Arab Emirates
                        OpenedProjectSettings.CurrencySymbol = "AED";
                        OpenedProject.Settings.CurrencySymbol = "AED";
                        SaveProjectSettings();
                    }
                    _marketplaceUnitedArabEmirates = value;
                    this.OnPropertyChanged(x => x.MarketplaceUnitedArabEmirates);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, nameof(MarketplaceUnitedArabEmirates));
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", nameof(MarketplaceUnitedArabEmirates));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the four price-difference unit settings to the given currency text on both
        /// OpenedProject.Settings and OpenedProjectSettings. A unit of "%" is always kept, and any
        /// other unit is replaced. Then it makes sure DifferenceType offers exactly the new
        /// currency and "%". It dereferences OpenedProject and OpenedProjectSettings directly, so
        /// the callers only call it inside their open-project check.
        /// </summary>
        void DifferenceTyp(string typ)
        {
            // A percentage unit does not depend on currency and so is left alone. Example: "€"
            // with typ "$" becomes "$", while "%" stays "%".
            if (OpenedProject.Settings.PriceDifferenceTypeFBAFBA != "%")
            {
                OpenedProject.Settings.PriceDifferenceTypeFBAFBA = typ;
            }
            if (OpenedProject.Settings.PriceDifferenceTypeFBAStd != "%")
            {
                OpenedProject.Settings.PriceDifferenceTypeFBAStd = typ;
            }
            if (OpenedProject.Settings.PriceDifferenceTypeStdFBA != "%")
            {
                OpenedProject.Settings.PriceDifferenceTypeStdFBA = typ;
            }
            if (OpenedProject.Settings.PriceDifferenceTypeStdStd != "%")
            {
                OpenedProject.Settings.PriceDifferenceTypeStdStd = typ;
            }


            // The same four rules are applied to OpenedProjectSettings, so the two settings
            // objects stay in step whether or not they are the same instance.
            if (OpenedProjectSettings.PriceDifferenceTypeFBAFBA != "%")
            {
                OpenedProjectSettings.PriceDifferenceTypeFBAFBA = typ;
            }
            if (OpenedProjectSettings.PriceDifferenceTypeFBAStd != "%")
            {
                OpenedProjectSettings.PriceDifferenceTypeFBAStd = typ;
            }
            if (OpenedProjectSettings.PriceDifferenceTypeStdFBA != "%")
            {
                OpenedProjectSettings.PriceDifferenceTypeStdFBA = typ;
            }
            if (OpenedProjectSettings.PriceDifferenceTypeStdStd != "%")
            {
                OpenedProjectSettings.PriceDifferenceTypeStdStd = typ;
            }
            // The list is rebuilt only when the new currency is missing from it. A marketplace
            // with the same symbol as the current one therefore keeps the existing list and its
            // order.
            if (!DifferenceType.Contains(typ))
            {
                // The rebuild is queued on the application dispatcher at Send priority rather than
                // run inline. The bound collection is thus changed on the dispatcher thread, and
                // it may change after the setter has already returned and saved.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                {


                    // The clear and the two adds leave the currency text first and "%" second. For
                    // example, typ "₺" gives ["₺", "%"].
                    DifferenceType.Clear();
                    DifferenceType.Add(typ);
                    DifferenceType.Add("%");
                    this.OnPropertyChanged(x => x.DifferenceType);
                }));
            }



        }

        /// <summary>
        /// Sets the listed marketplace flags to false through their setters, so each one stores
        /// false and raises its own notification. A false value skips the setup block, so this
        /// neither saves nor changes the currency. Every marketplace setter calls this before
        /// setting its own flag true.
        /// </summary>
        private void DisableMarketplaces()
        {
            MarketplaceGermany = false;
            MarketplaceFrance = false;
            MarketplaceSpain = false;
            MarketplaceItaly = false;
            MarketplaceNetherlands = false;
            MarketplacePoland = false;
            MarketplaceSweden = false;
            MarketplaceEngland = false;
            MarketplaceUSA = false;
            // For all marketplaces that were added.
            MarketplaceAustralia = false;

            MarketplaceBrazil = false;
            MarketplaceCanada = false;
            MarketplaceChina = false;
            MarketplaceIndia = false;
            MarketplaceJapan = false;
            MarketplaceMexico = false;
            MarketplaceTurkey = false;
            MarketplaceUnitedArabEmirates = false;




            MarketplaceBelgium = false;
            MarketplaceIreland = false;
        }

        /// <summary>
        /// Returns the code of the first true flag in this check order, or 0 when none is true. If
        /// several flags are true, which can happen when flags are set while no project is open,
        /// the earlier check wins: Germany beats Australia, and Australia beats Netherlands. The
        /// codes 7 to 15 are literals equal to those the setters write. The rest come from
        /// MarketplaceNames constants.
        /// </summary>
        public int SelectedMarketPlace
        {
            get
            {
                if (MarketplaceGermany)
                    return MarketplaceNames.Amazon_AmazonDe;
                if (MarketplaceFrance)
                    return MarketplaceNames.Amazon_AmazonFr;
                if (MarketplaceSpain)
                    return MarketplaceNames.Amazon_AmazonEs;
                if (MarketplaceItaly)
                    return MarketplaceNames.Amazon_AmazonIt;
                if (MarketplaceEngland)
                    return MarketplaceNames.Amazon_AmazonUk;
                if (MarketplaceUSA)
                    return MarketplaceNames.Amazon_AmazonUsa;
                if (MarketplaceAustralia)
                    return 7;
                if (MarketplaceBrazil)
                    return 8;
                if (MarketplaceCanada)
                    return 9;
                if (MarketplaceChina)
                    return 10;
                if (MarketplaceIndia)
                    return 11;
                if (MarketplaceJapan)
                    return 12;
                if (MarketplaceMexico)
                    return 13;
                if (MarketplaceTurkey)
                    return 14;
                if (MarketplaceUnitedArabEmirates)
                    return 15;

                if (MarketplaceNetherlands)
                    return MarketplaceNames.Amazon_AmazonNl;
                if (MarketplaceSweden)
                    return MarketplaceNames.Amazon_AmazonSe;
                if (MarketplacePoland)
                    return MarketplaceNames.Amazon_AmazonPl;
                if (MarketplaceBelgium)
                    return MarketplaceNames.Amazon_AmazonBe;
                if (MarketplaceIreland)
                    return MarketplaceNames.Amazon_AmazonIe;
                return 0;
            }
        }
        #endregion


        #region Price Rules
        /// <summary>
        /// One of four mutually exclusive price-rule options. Setting it true clears the other
        /// three. Setting it false is ignored unless another option is already true, so the group
        /// can't be left with nothing chosen by unchecking.
        /// </summary>
        public bool PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice
        {
            get
            {
                return _priceRuleSmallerMinMinPriceBiggerMaxMaxPrice;
            }
            set
            {
                if (value)
                {
                    // The field is assigned before the siblings are cleared. Each sibling's false
                    // branch returns early unless some option is true, and this field is what
                    // makes that check pass so the sibling is actually cleared.
                    _priceRuleSmallerMinMinPriceBiggerMaxMaxPrice = value;
                    PriceRuleSmallerMinMinPriceBiggerMaxMyPrice = false;
                    PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice = false;
                    PriceRuleSmallerMinMyPriceBiggerMaxMyPrice = false;

                    // Notifications for the three siblings are raised again here, after each
                    // sibling's own setter has run.
                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMinPriceBiggerMaxMyPrice);
                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice);
                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMyPriceBiggerMaxMyPrice);
                }
                else
                {
                    // When no other option is true, this is the selected option, and unchecking it
                    // returns without storing, mirroring or raising anything.
                    if (!PriceRuleSmallerMinMinPriceBiggerMaxMyPrice && !PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice && !PriceRuleSmallerMinMyPriceBiggerMaxMyPrice)
                        return;
                    _priceRuleSmallerMinMinPriceBiggerMaxMaxPrice = value;
                }

                // The field changes even without an open project. The chosen value is copied into
                // the project settings only when one is open.
                if (OpenedProject != null)
                {
                    OpenedProject.Settings.PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice = value;
                }

                this.OnPropertyChanged(x => x.PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice);
            }
        }

        /// <summary>
        /// Second option of the price-rule group. It follows the same rules: true clears the other
        /// three after storing itself, and false is ignored unless a sibling is already true.
        /// </summary>
        public bool PriceRuleSmallerMinMinPriceBiggerMaxMyPrice
        {
            get
            {
                return _priceRuleSmallerMinMinPriceBiggerMaxMyPrice;
            }
            set
            {
                if (value)
                {
                    _priceRuleSmallerMinMinPriceBiggerMaxMyPrice = value;
                    // These three assignments run through the siblings' setters. Because this
                    // field is already true, each of them passes its guard, stores false and
                    // mirrors it into the settings.
                    PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice = false;
                    PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice = false;
                    PriceRuleSmallerMinMyPriceBiggerMaxMyPrice = false;

                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice);
                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice);
                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMyPriceBiggerMaxMyPrice);
                }
                else
                {
                    if (!PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice && !PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice && !PriceRuleSmallerMinMyPriceBiggerMaxMyPrice)
                        return;
                    _priceRuleSmallerMinMinPriceBiggerMaxMyPrice = value;
                }

                if (OpenedProject != null)
                {
                    OpenedProject.Settings.PriceRuleSmallerMinMinPriceBiggerMaxMyPrice = value;
                }

                this.OnPropertyChanged(x => x.PriceRuleSmallerMinMinPriceBiggerMaxMyPrice);
            }
        }

        /// <summary>
        /// Third option of the price-rule group, with the same radio-button behaviour as its
        /// siblings.
        /// </summary>
        public bool PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice
        {
            get
            {
                return _priceRuleSmallerMinMyPriceBiggerMaxMaxPrice;
            }
            set
            {
                if (value)
                {
                    _priceRuleSmallerMinMyPriceBiggerMaxMaxPrice = value;
                    PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice = false;
                    PriceRuleSmallerMinMinPriceBiggerMaxMyPrice = false;
                    PriceRuleSmallerMinMyPriceBiggerMaxMyPrice = false;

                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice);
                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMinPriceBiggerMaxMyPrice);
                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMyPriceBiggerMaxMyPrice);
                }
                else
                {
                    // Same guard as in the siblings: the only selected option can't be turned off
                    // directly, only replaced by selecting another.
                    if (!PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice && !PriceRuleSmallerMinMinPriceBiggerMaxMyPrice && !PriceRuleSmallerMinMyPriceBiggerMaxMyPrice)
                        return;
                    _priceRuleSmallerMinMyPriceBiggerMaxMaxPrice = value;
                }

                if (OpenedProject != null)
                {
                    OpenedProject.Settings.PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice = value;
                }

                this.OnPropertyChanged(x => x.PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice);
            }
        }

        /// <summary>
        /// Fourth option of the price-rule group, with the same radio-button behaviour as its
        /// siblings.
        /// </summary>
        public bool PriceRuleSmallerMinMyPriceBiggerMaxMyPrice
        {
            get
            {
                return _priceRuleSmallerMinMyPriceBiggerMaxMyPrice;
            }
            set
            {
                if (value)
                {
                    _priceRuleSmallerMinMyPriceBiggerMaxMyPrice = value;
                    PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice = false;
                    PriceRuleSmallerMinMinPriceBiggerMaxMyPrice = false;
                    PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice = false;

                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice);
                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMinPriceBiggerMaxMyPrice);
                    this.OnPropertyChanged(x => x.PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice);
                }
                else
                {
                    // Same guard as in the siblings: unchecking this option is ignored unless one
                    // of the other three options is true.
                    if (!PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice && !PriceRuleSmallerMinMinPriceBiggerMaxMyPrice && !PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice)
                        return;
                    _priceRuleSmallerMinMyPriceBiggerMaxMyPrice = value;
                }

                if (OpenedProject != null)
                {
                    OpenedProject.Settings.PriceRuleSmallerMinMyPriceBiggerMaxMyPrice = value;
                }

                this.OnPropertyChanged(x => x.PriceRuleSmallerMinMyPriceBiggerMaxMyPrice);
            }
        }

        /// <summary>
        /// A standalone flag with no siblings. It always stores and raises the value, and it copies
        /// the value to the project settings only when a project is open.
        /// </summary>
        public bool PriceRuleMaxPriceOnSoleSeller
        {
            get
            {
                return _priceRuleMaxPriceOnSoleSeller;
            }
            set
            {
                _priceRuleMaxPriceOnSoleSeller = value;
                this.OnPropertyChanged(x => x.PriceRuleMaxPriceOnSoleSeller);

                if (OpenedProject != null)
                {
                    OpenedProject.Settings.PriceRuleMaxPriceOnSoleSeller = value;
                }
            }
        }
        #endregion

        #region Export
        /// <summary>
        /// One of three mutually exclusive export choices for new prices of 0. Setting it true
        /// clears the other two. Setting it false is ignored unless one of them is already true, so
        /// one choice stays selected.
        /// </summary>
        public bool ExportNo0NewPrice
        {
            get
            {
                return _exportNo0NewPrice;
            }
            set
            {

                if (value)
                {
                    // The field is stored before the siblings are cleared, so their false branches
                    // find a true option and proceed instead of returning.
                    _exportNo0NewPrice = value;

                    ExportAll0NewPriceAsWithOldPrice = false;
                    ExportAll0NewPriceAsWithMyPrice = false;

                    this.OnPropertyChanged(x => x.ExportAll0NewPriceAsWithOldPrice);
                    this.OnPropertyChanged(x => x.ExportAll0NewPriceAsWithMyPrice);

                    if (OpenedProject != null)
                    {
                        OpenedProject.Settings.ExportNo0NewPrice = value;
                    }
                }
                else
                {
                    // If neither sibling is true, this is the active choice, and unchecking it
                    // returns without storing, mirroring to the settings or raising a
                    // notification.
                    if (!ExportAll0NewPriceAsWithOldPrice && !ExportAll0NewPriceAsWithMyPrice)
                        return;

                    _exportNo0NewPrice = value;

                    if (OpenedProject != null)
                    {
                        OpenedProject.Settings.ExportNo0NewPrice = value;
                    }
                }

                this.OnPropertyChanged(x => x.ExportNo0NewPrice);
            }
        }

        /// <summary>
        /// Second export choice of the same group. Setting it true stores it, clears the other two
        /// and mirrors it. Setting it false is accepted only while a sibling is true.
        /// </summary>
        public bool ExportAll0NewPriceAsWithOldPrice
        {
            get
            {
                return _exportAll0NewPriceAsWithOldPrice;
            }
            set
            {
                if (value)
                {
                    _exportAll0NewPriceAsWithOldPrice = value;

                    ExportNo0NewPrice = false;
                    ExportAll0NewPriceAsWithMyPrice = false;

                    this.OnPropertyChanged(x => x.ExportNo0NewPrice);
                    this.OnPropertyChanged(x => x.ExportAll0NewPriceAsWithMyPrice);

                    if (OpenedProject != null)
                    {
                        OpenedProject.Settings.ExportAll0NewPriceAsWithOldPrice = value;
                    }
                }
                else
                {
                    // This guard keeps at least one of the three export choices true.
                    if (!ExportNo0NewPrice && !ExportAll0NewPriceAsWithMyPrice)
                        return;

                    _exportAll0NewPriceAsWithOldPrice = value;
                    if (OpenedProject != null)
                    {
                        OpenedProject.Settings.ExportAll0NewPriceAsWithOldPrice = value;
                    }
                }

                this.OnPropertyChanged(x => x.ExportAll0NewPriceAsWithOldPrice);
            }
        }

        /// <summary>
        /// Third export choice of the same group, with the same store-then-clear order and the same
        /// guard.
        /// </summary>
        public bool ExportAll0NewPriceAsWithMyPrice
        {
            get
            {
                return _exportAll0NewPriceAsWithMyPrice;
            }
            set
            {
                if (value)
                {
                    _exportAll0NewPriceAsWithMyPrice = value;

                    ExportNo0NewPrice = false;
                    ExportAll0NewPriceAsWithOldPrice = false;

                    this.OnPropertyChanged(x => x.ExportNo0NewPrice);
                    this.OnPropertyChanged(x => x.ExportAll0NewPriceAsWithOldPrice);

                    if (OpenedProject != null)
                    {
                        OpenedProject.Settings.ExportAll0NewPriceAsWithMyPrice = value;
                    }
                }
                else
                {
                    // Setting this choice false returns early unless ExportNo0NewPrice or
                    // ExportAll0NewPriceAsWithOldPrice is already true.
                    if (!ExportNo0NewPrice && !ExportAll0NewPriceAsWithOldPrice)
                        return;

                    _exportAll0NewPriceAsWithMyPrice = value;

                    if (OpenedProject != null)
                    {
                        OpenedProject.Settings.ExportAll0NewPriceAsWithMyPrice = value;
                    }
                }

                this.OnPropertyChanged(x => x.ExportAll0NewPriceAsWithMyPrice);
            }
        }

        /// <summary>
        /// Forms a pair with ExportNoSellerNameNoExport in which each set leaves exactly one of the
        /// two true. Unchecking one turns the other on rather than being refused. It writes
        /// OpenedProject.Settings without a null check, so it is meant to be set only while a
        /// project is open. Its settings counterpart is ExportNoSellerNameExport.
        /// </summary>
        public bool ExportConsiderNoSellerName
        {
            get
            {
                return _exportConsiderNoSellerName;
            }
            set
            {
                _exportConsiderNoSellerName = value;

                if (value)
                {
                    // The partner's setter is called only if it is currently true. Its false
                    // branch re-asserts this flag and writes ExportNoSellerNameExport = true and
                    // ExportNoSellerNameNoExport = false to the settings.
                    if (ExportNoSellerNameNoExport)
                    {
                        ExportNoSellerNameNoExport = false;
                    }
                    this.OnPropertyChanged(x => x.ExportNoSellerNameNoExport);
                }
                else
                {
                    // The partner's field is written directly, not through its setter. That
                    // setter's true branch would set this property false again, undoing this
                    // change.
                    _exportNoSellerNameNoExport = true;
                    this.OnPropertyChanged(x => x.ExportNoSellerNameNoExport);
                    OpenedProject.Settings.ExportNoSellerNameNoExport = true;
                }
                // The value is stored under the settings name ExportNoSellerNameExport. Example:
                // setting false leaves ExportNoSellerNameExport = false and
                // ExportNoSellerNameNoExport = true.
                OpenedProject.Settings.ExportNoSellerNameExport = value;
                this.OnPropertyChanged(x => x.ExportConsiderNoSellerName);
            }
        }

        /// <summary>
        /// The other half of the pair. Setting it true turns ExportConsiderNoSellerName off, and
        /// setting it false turns that flag on. It also needs an open project, since it writes
        /// OpenedProject.Settings unguarded.
        /// </summary>
        public bool ExportNoSellerNameNoExport
        {
            get
            {
                return _exportNoSellerNameNoExport;
            }
            set
            {
                _exportNoSellerNameNoExport = value;

                if (value)
                {
                    // ExportConsiderNoSellerName is called only when it is true. Its false branch
                    // writes this field back to true and updates both settings values, and the
                    // assignment below then writes NoExport = true again.
                    if (ExportConsiderNoSellerName)
                    {
                        ExportConsiderNoSellerName = false;
                    }
                    this.OnPropertyChanged(x => x.ExportConsiderNoSellerName);
                }
                else
                {
                    // The partner's field is written directly to avoid its setter, whose true
                    // branch would clear this flag again.
                    _exportConsiderNoSellerName = true;
                    this.OnPropertyChanged(x => x.ExportConsiderNoSellerName);
                    OpenedProject.Settings.ExportNoSellerNameExport = true;
                }

                this.OnPropertyChanged(x => x.ExportNoSellerNameNoExport);
                // The settings copy is written last, after any partner updates, so it ends up
                // holding the value passed to this setter.
                OpenedProject.Settings.ExportNoSellerNameNoExport = value;
            }
        }
        #endregion
        /// <summary>
        /// A plain auto-property that raises no change notification when it is replaced.
        /// </summary>
        public AmazonConnection AmazonConnection { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Raises a notification on every assignment, even if the value is unchanged. The
        /// marketplace setters assign it before DifferenceTyp reads the same text.
        /// </summary>
        public string CurrencySymbol
        {
            get => _currencySymbol;
            set
            {
                _currencySymbol = value;
                this.OnPropertyChanged(x => x.CurrencySymbol);
            }
        }

        /// <summary>
        /// These auto-properties raise no PropertyChanged, so bindings follow changes inside each
        /// ObservableCollection but not the replacement of a whole collection.
        /// </summary>
        public ObservableCollection<ExportToAmazonData> ExportsToAmazonDataList { get; set; }
        public ObservableCollection<ExportToAmazonDataDetails> ExportsToAmazonDataDetailsList { get; set; }

    }
}
