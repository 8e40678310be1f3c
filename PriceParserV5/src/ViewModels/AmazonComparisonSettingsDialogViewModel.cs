/*
 * Holds an editable copy of the price-comparison options from a ProjectSettings object. The
 * constructor reads them in, bound controls change them through the properties, and Save writes
 * them all back, while Cancle leaves the settings object untouched. Most options form radio-like
 * groups: seller-name export, the FBA rules, the standard rules and the sole-seller price rule.
 * Their setters clear the other members of a group when one is set and put a choice back when
 * clearing it would leave the group empty. Two Enabled flags follow whether the parent of a
 * dependent sub-option is selected.
 */
using System.ComponentModel;
using System.Linq;
using PriceParser.Model;

namespace PriceParser.ViewModels
{
    public  class AmazonComparisonSettingsDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Read by the constructor and written only by Save.
        /// </summary>
        private ProjectSettings Settings;
        public DevExpress.Mvvm.DelegateCommand SaveCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand CancleCommand { get; set; }
        private bool _noSellerNameExport;
        /// <summary>
        /// Paired with NoSellerNameNoExport so that exactly one is true after any set. Writing the
        /// field first is what ends the mutual calls: setting this to false stores false and sets
        /// the partner to true, whose setter sets this back to false. That inner call finds the
        /// partner already true and stops, so both fields end complementary and both properties
        /// notify.
        /// </summary>
        public bool NoSellerNameExport
        {
            get { return _noSellerNameExport; }
            set
            {
                _noSellerNameExport = value;
                if (value == true)
                {
                    _noSellerNameExport = true;
                    NoSellerNameNoExport = false;
                }
                else
                {
                    if (NoSellerNameNoExport == false)
                        NoSellerNameNoExport = true;
                }
                OnPropertyChanged(x => x.NoSellerNameExport);
            }
        }
        private bool _noSellerNameNoExport;
        public bool NoSellerNameNoExport
        {
            get { return _noSellerNameNoExport; }
            set
            {
                // Same pairing seen from the other side: setting this true stores true and clears
                // the partner, whose else branch sees this field already true and does nothing
                // more.
                _noSellerNameNoExport = value;
                if (value == true)
                {
                    _noSellerNameNoExport = true;
                    NoSellerNameExport = false;
                }
                else
                {
                    if (NoSellerNameExport == false)
                        NoSellerNameExport = true;
                }
                OnPropertyChanged(x => x.NoSellerNameNoExport);
            }
        }
        private bool _fBAOnlyFBA;

        /// <summary>
        /// Choosing this enables the FBAOnlyFBAElseStandard sub-option and clears the other two FBA
        /// choices, whose setters see this field already true and so do not snap back. Clearing it
        /// directly is undone, as for the other choices, so the group keeps one; cleared by another
        /// choice, it disables and unchecks the sub-option, so the sub-option is not left set once
        /// its parent is cleared.
        /// </summary>
        public bool FBAOnlyFBA
        {
            get { return _fBAOnlyFBA; }
            set
            {
                _fBAOnlyFBA = value;
                if (value == true)
                {
                    EnabledFBAWithStandardWhenNoFBA = true;
                    FBAWithLowestGenerally = false;
                    FBAWithStandard = false;
                    
                }
                else if (FBAWithLowestGenerally == false && FBAWithStandard == false)
                {
                    _fBAOnlyFBA = true;
                }
                else
                {
                    EnabledFBAWithStandardWhenNoFBA = false;
                    FBAOnlyFBAElseStandard = false;
                }
                OnPropertyChanged(x => x.FBAOnlyFBA);
            }
        }
        private bool _fBAOnlyFBAElseStandard;

        /// <summary>
        /// Has no group logic of its own; FBAOnlyFBA controls whether it can be edited, through
        /// EnabledFBAWithStandardWhenNoFBA.
        /// </summary>
        public bool FBAOnlyFBAElseStandard
        {
            get { return _fBAOnlyFBAElseStandard; }
            set
            {
                _fBAOnlyFBAElseStandard = value;
                OnPropertyChanged(x => x.FBAOnlyFBAElseStandard);
            }
        }
        private bool _fBAWithLowestGenerally;

        public bool FBAWithLowestGenerally
        {
            get { return _fBAWithLowestGenerally; }
            set
            {
                _fBAWithLowestGenerally = value;
                if(value == true)
                {
                    FBAWithStandard = false;
                    FBAOnlyFBA = false;
                    FBAOnlyFBAElseStandard = false;
                    EnabledFBAWithStandardWhenNoFBA = false;
                }
                else
                {
                    // Keeps the FBA group from becoming empty: a clear that would leave no choice
                    // set stores true again. FBAOnlyFBAElseStandard counts in this check, so a set
                    // sub-option lets this choice clear.
                    if(FBAWithStandard == false && FBAOnlyFBA == false && FBAOnlyFBAElseStandard == false)
                    {
                        // Only the field assignment matters; value is the setter's parameter.
                        value = true;
                        _fBAWithLowestGenerally = value;
                    }
                }
                OnPropertyChanged(x => x.FBAWithLowestGenerally);
            }
        }
        private bool _fBAWithStandard;

        public bool FBAWithStandard
        {
            get { return _fBAWithStandard; }
            set
            {
                // Mirrors FBAWithLowestGenerally. For example, with Lowest selected, setting this
                // true stores true and then clears Lowest, whose else branch sees this field true
                // and accepts false.
                _fBAWithStandard = value;
                if (value == true)
                {
                    FBAWithLowestGenerally = false;
                    FBAOnlyFBA = false;
                    FBAOnlyFBAElseStandard = false;
                    EnabledFBAWithStandardWhenNoFBA = false;
                }
                else
                {
                    if (FBAWithLowestGenerally == false && FBAOnlyFBA == false && FBAOnlyFBAElseStandard == false)
                    {
                        value = true;
                        _fBAWithStandard = value;
                    }
                }
                OnPropertyChanged(x => x.FBAWithStandard);
            }
        }
        private bool _usedWithCheapesUsed;

        public bool UsedWithCheapesUsed
        {
            get { return _usedWithCheapesUsed; }
            set
            {
               _usedWithCheapesUsed = value;
                OnPropertyChanged(x => x.UsedWithCheapesUsed);
            }
        }
        private bool _standardWithLowestGenerally;

        public bool StandardWithLowestGenerally
        {
            get { return _standardWithLowestGenerally; }
            set
            {
                _standardWithLowestGenerally = value;
                // Also clears the sub-option StandardWithStandardWhenNoFBA and disables it,
                // because its enabled flag follows StandardWithFBA, which is cleared here too.
                if (value == true)
                {
                    StandardWithStandard = false;
                    StandardWithFBA = false;
                    StandardWithStandardWhenNoFBA = false;
                    EnabledStandardWithStandardWhenNoFBA = false;
                }
                else
                {
                    // As in the FBA group, a clear that would leave no standard choice set is
                    // undone by writing the field back to true.
                    if (StandardWithStandard == false && StandardWithFBA == false && StandardWithStandardWhenNoFBA == false)
                    {
                        value = true;
                        _standardWithLowestGenerally = value;
                    }
                }
                OnPropertyChanged(x => x.StandardWithLowestGenerally);
            }
        }
        private bool _standardWithStandard;

        public bool StandardWithStandard
        {
            get { return _standardWithStandard; }
            set
            {
                _standardWithStandard = value;
                if (value == true)
                {
                    StandardWithLowestGenerally = false;
                    StandardWithFBA = false;
                    StandardWithStandardWhenNoFBA = false;
                    // Disabling is needed here because StandardWithFBA, the choice that enables
                    // the sub-option, has just been cleared.
                    EnabledStandardWithStandardWhenNoFBA = false;
                }
                else
                {
                    if (StandardWithLowestGenerally == false && StandardWithFBA == false && StandardWithStandardWhenNoFBA == false)
                    {
                        value = true;
                        _standardWithStandard = value;
                    }
                }
                OnPropertyChanged(x => x.StandardWithStandard);
            }
        }


        private bool _standardWithFBA;

        public bool StandardWithFBA
        {
            get { return _standardWithFBA; }
            set
            {
                _standardWithFBA = value;
                if (value == true)
                {
                    StandardWithLowestGenerally = false;
                    StandardWithStandard = false;
                    // Unlike the other choices, selecting this does not clear
                    // StandardWithStandardWhenNoFBA, so a sub-option that was checked before keeps
                    // its value.
                    EnabledStandardWithStandardWhenNoFBA = true;
                }
                else
                {
                    // The sub-option does not count in this check, as it is no choice of its own:
                    // cleared directly, this choice is restored and keeps its sub-option.
                    if (StandardWithLowestGenerally == false && StandardWithStandard == false)
                    {
                        value = true;
                        _standardWithFBA = value;
                    }
                }
                OnPropertyChanged(x => x.StandardWithFBA);
            }
        }
        private bool _standardWithStandardWhenNoFBA;

        /// <summary>
        /// A plain flag: StandardWithLowestGenerally and StandardWithStandard clear it, and
        /// StandardWithFBA leaves it alone.
        /// </summary>
        public bool StandardWithStandardWhenNoFBA
        {
            get { return _standardWithStandardWhenNoFBA; }
            set
            {
                _standardWithStandardWhenNoFBA = value;
                OnPropertyChanged(x => x.StandardWithStandardWhenNoFBA);
            }
        }
        private bool _enabledStandardWithStandardWhenNoFBA;

        /// <summary>
        /// Controls whether the sub-option can be edited. Only StandardWithFBA sets it true, the
        /// constructor seeds it from Settings.StandardWithFBA, and Save never stores it.
        /// </summary>
        public bool EnabledStandardWithStandardWhenNoFBA
        {
            get { return _enabledStandardWithStandardWhenNoFBA; }
            set
            {
                _enabledStandardWithStandardWhenNoFBA = value;
                OnPropertyChanged(x => x.EnabledStandardWithStandardWhenNoFBA);
            }
        }
        private bool _maxPriceOnSoleSeller;

        public bool MaxPriceOnSoleSeller
        {
            get { return _maxPriceOnSoleSeller; }
            set
            {
                _maxPriceOnSoleSeller = value;
                if(value == true)
                {
                    MinPriceOnSoleSeller = false;
                    MiddlePriceOnSoleSeller = false;
                    NoChangeOnSoleSeller = false;
                }
                else
                {
                    // No other rule is set, so the field is put back to true and the group keeps
                    // one choice.
                    if(MiddlePriceOnSoleSeller == false && MinPriceOnSoleSeller == false && NoChangeOnSoleSeller == false) 
                        _maxPriceOnSoleSeller = true;
                }
                OnPropertyChanged(x => x.MaxPriceOnSoleSeller);
            }
        }
        private bool _minPriceOnSoleSeller;

        public bool MinPriceOnSoleSeller
        {
            get { return _minPriceOnSoleSeller; }
            set
            {
                // Setting this true calls the MaxPriceOnSoleSeller setter with false, whose check
                // sees this field already true and lets Max clear.
                _minPriceOnSoleSeller = value;
                if (value == true)
                {
                    MaxPriceOnSoleSeller = false;
                    MiddlePriceOnSoleSeller = false;
                    NoChangeOnSoleSeller = false;
                }
                else
                {
                    if (MaxPriceOnSoleSeller == false && MiddlePriceOnSoleSeller == false && NoChangeOnSoleSeller == false)
                        _minPriceOnSoleSeller = true;
                }
                OnPropertyChanged(x => x.MinPriceOnSoleSeller);
            }
        }
        private bool _middlePriceOnSoleSeller;

        public bool MiddlePriceOnSoleSeller
        {
            get { return _middlePriceOnSoleSeller; }
            set
            {
                _middlePriceOnSoleSeller = value;
                if (value == true)
                {
                    MaxPriceOnSoleSeller = false;
                    MinPriceOnSoleSeller = false;
                    NoChangeOnSoleSeller = false;
                }
                else
                {
                    if (MaxPriceOnSoleSeller == false && MinPriceOnSoleSeller == false && NoChangeOnSoleSeller == false)
                        _middlePriceOnSoleSeller = true;
                }
                OnPropertyChanged(x => x.MiddlePriceOnSoleSeller);
            }
        }
        private bool _noChangeOnSoleSeller;
        public bool NoChangeOnSoleSeller
        {
            get { return _noChangeOnSoleSeller; }
            set
            {
                _noChangeOnSoleSeller = value;
                // Clears the three price rules through their setters, and each accepts false
                // because this field is already true.
                if (value == true)
                {
                    MaxPriceOnSoleSeller = false;
                    MinPriceOnSoleSeller = false;
                    MiddlePriceOnSoleSeller = false;
                }
                else
                {
                    if (MaxPriceOnSoleSeller == false && MinPriceOnSoleSeller == false && MiddlePriceOnSoleSeller == false)
                        _noChangeOnSoleSeller = true;
                }
                OnPropertyChanged(x => x.NoChangeOnSoleSeller);
            }
        }
        private bool _enabledFBAWithStandardWhenNoFBA;

        /// <summary>
        /// Controls whether FBAOnlyFBAElseStandard can be edited. FBAOnlyFBA sets it to its own
        /// value, the other two FBA choices clear it, and Save does not store it.
        /// </summary>
        public bool EnabledFBAWithStandardWhenNoFBA
        {
            get { return _enabledFBAWithStandardWhenNoFBA; }
            set
            {
                _enabledFBAWithStandardWhenNoFBA = value;
                OnPropertyChanged(x => x.EnabledFBAWithStandardWhenNoFBA);
            }
        }
        private bool _noChangeOnBuyBox;

        /// <summary>
        /// An independent option with no group logic, loaded and saved as it is.
        /// </summary>
        public bool NoChangeOnBuyBox
        {
            get { return _noChangeOnBuyBox; }
            set
            {
                _noChangeOnBuyBox = value;
                OnPropertyChanged(x => x.NoChangeOnBuyBox);
            }
        }



        public AmazonComparisonSettingsDialogViewModel(ProjectSettings settings)
        {
            CancleCommand = new DevExpress.Mvvm.DelegateCommand(Cancle);
            SaveCommand = new DevExpress.Mvvm.DelegateCommand(Save);
            Settings = settings;


            // These options go straight into the backing fields, so the setter group logic does
            // not run and stored values are taken as they are, even when a group has several
            // choices set or none.
            _noSellerNameExport = Settings.ExportNoSellerNameExport;
            _noSellerNameNoExport = Settings.ExportNoSellerNameNoExport;

            _standardWithLowestGenerally = Settings.StandardWithLowestGenerally;
            _standardWithStandard = Settings.StandardWithStandard;
            _standardWithFBA = Settings.StandardWithFBA;
            _standardWithStandardWhenNoFBA = Settings.StandardWithStandardWhenNoFBA;
            // Each enabled flag starts from the stored parent choice, so a sub-option can be
            // edited only if its parent was saved as selected.
            _enabledStandardWithStandardWhenNoFBA = Settings.StandardWithFBA;

            _fBAWithLowestGenerally = Settings.FBAWithLowestGenerally;
            _fBAWithStandard = Settings.FBAWithStandard;
            _fBAOnlyFBA = Settings.FBAOnlyFBA;
            _fBAOnlyFBAElseStandard = Settings.FBAOnlyFBAElseStandard;
            _enabledFBAWithStandardWhenNoFBA = Settings.FBAOnlyFBA;

            // Unlike the other groups, these four go through their setters, so the load order
            // settles conflicts. If Max and Min are both stored true, Max is set first and Min
            // then clears it, leaving Min. If all four are stored false, setting Max to false
            // finds no other rule set and keeps Max true.
            MaxPriceOnSoleSeller = Settings.PriceRuleMaxPriceOnSoleSeller;
            MinPriceOnSoleSeller = Settings.PriceRuleMinPriceOnSoleSeller;
            MiddlePriceOnSoleSeller = Settings.PriceRuleMiddlePriceOnSoleSeller;
            NoChangeOnSoleSeller = Settings.PriceRuleNoChangeOnSoleSeller;

            _noChangeOnBuyBox = Settings.NoChangeOnBuyBox;
        }

        /// <summary>
        /// Since edits live only in this view model's fields until Save runs, not calling Save is
        /// what discards them.
        /// </summary>
        private void Cancle()
        {
        }
        private void Save()
        {
            // Copies every option back as the user left it; the two Enabled flags are left out
            // because the constructor derives them.
            Settings.ExportNoSellerNameExport = NoSellerNameExport;
            Settings.ExportNoSellerNameNoExport = NoSellerNameNoExport;

            Settings.StandardWithLowestGenerally = StandardWithLowestGenerally;
            Settings.StandardWithStandard = StandardWithStandard;
            Settings.StandardWithFBA = StandardWithFBA;
            Settings.StandardWithStandardWhenNoFBA = StandardWithStandardWhenNoFBA;

            Settings.FBAWithLowestGenerally = FBAWithLowestGenerally;
            Settings.FBAWithStandard = FBAWithStandard;
            Settings.FBAOnlyFBA = FBAOnlyFBA;
            Settings.FBAOnlyFBAElseStandard = FBAOnlyFBAElseStandard;

            Settings.PriceRuleMaxPriceOnSoleSeller = MaxPriceOnSoleSeller;
            Settings.PriceRuleMinPriceOnSoleSeller = MinPriceOnSoleSeller;
            Settings.PriceRuleMiddlePriceOnSoleSeller = MiddlePriceOnSoleSeller;
            Settings.PriceRuleNoChangeOnSoleSeller = NoChangeOnSoleSeller;

            Settings.NoChangeOnBuyBox = NoChangeOnBuyBox;
        }
        #region Implementation of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Turns a lambda such as x =&gt; x.FBAOnlyFBA into the name FBAOnlyFBA, so renaming a
        /// property also renames its notification.
        /// </summary>
        private void OnPropertyChanged<T>(System.Linq.Expressions.Expression<System.Func<AmazonComparisonSettingsDialogViewModel, T>> projection)
        {
            OnPropertyChanged(PropertyName(projection));
        }
        /// <summary>
        /// Only a plain member access works; any other lambda body fails the cast with an
        /// InvalidCastException.
        /// </summary>
        static private string PropertyName<T>(System.Linq.Expressions.Expression<System.Func<AmazonComparisonSettingsDialogViewModel, T>> projection)
        {
            // reads name from expression
            return ((System.Linq.Expressions.MemberExpression)projection.Body).Member.Name;
        }
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscriber, as during the constructor, the event is null and nothing is
            // raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion // INotifyPropertyChanged Members
    }
}
