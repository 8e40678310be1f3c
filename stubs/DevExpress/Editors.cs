// Compile stand-in for DevExpress WPF editors (DevExpress.Xpf.Editors and .Settings): only what this program uses.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>A check box; setting IsChecked raises Checked and Unchecked as in WPF.</summary>
    public class CheckEdit : CheckBox
    {
    }

    /// <summary>A text box.</summary>
    public class TextEdit : TextBox
    {
    }

    /// <summary>A combo box (ItemsSource, SelectedItem).</summary>
    public class ComboBoxEdit : ComboBox
    {
    }

    /// <summary>A progress bar whose EditValue is its Value; marquee style settings make it indeterminate.</summary>
    public class ProgressBarEdit : ProgressBar
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(ProgressBarEdit),
            new PropertyMetadata(null, (d, e) => ((ProgressBarEdit)d).Value = Convert.ToDouble(e.NewValue)));

        private object styleSettings;

        public object EditValue
        {
            get => GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        public object StyleSettings
        {
            get => styleSettings;
            set
            {
                styleSettings = value;
                IsIndeterminate = value is ProgressBarMarqueeStyleSettings;
            }
        }
    }

    /// <summary>The running (indeterminate) style of a ProgressBarEdit.</summary>
    public class ProgressBarMarqueeStyleSettings
    {
    }

    /// <summary>A button of a button editor.</summary>
    public class ButtonInfo : Button
    {
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>The editor a grid column or bar edit item uses.</summary>
    public class BaseEditSettings
    {
    }

    /// <summary>A combo box editor over ItemsSource.</summary>
    public class ComboBoxEditSettings : BaseEditSettings
    {
        public IEnumerable ItemsSource { get; set; }

        public string ValueMember { get; set; }

        public string DisplayMember { get; set; }
    }

    /// <summary>A text editor with buttons.</summary>
    public class ButtonEditSettings : BaseEditSettings
    {
        public bool AllowDefaultButton { get; set; } = true;

        public ObservableCollection<ButtonInfo> Buttons { get; } = new ObservableCollection<ButtonInfo>();
    }
}
