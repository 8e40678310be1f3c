// Compile stand-in for DevExpress WPF bars and ribbon (DevExpress.Xpf.Bars, DevExpress.Xpf.Ribbon): only what this program uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Bars
{
    /// <summary>A bar button: a WPF button that raises ItemClick when clicked.</summary>
    public class BarButtonItem : Button
    {
        public event ItemClickEventHandler ItemClick;

        protected override void OnClick()
        {
            base.OnClick();
            ItemClick?.Invoke(this, new ItemClickEventArgs());
        }
    }

    /// <summary>A bar check item: a WPF toggle button with a bindable IsChecked.</summary>
    public class BarCheckItem : ToggleButton
    {
    }

    /// <summary>A bar item hosting an editor; EditValue is bindable and its change raises EditValueChanged.</summary>
    public class BarEditItem : ContentControl
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(BarEditItem),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((BarEditItem)d).EditValueChanged?.Invoke(d, new RoutedEventArgs())));

        public object EditValue
        {
            get => GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        public BaseEditSettings EditSettings { get; set; }

        public event RoutedEventHandler EditValueChanged;
    }

    /// <summary>A bar item that opens its child items.</summary>
    public class BarSubItem : ItemsControl
    {
        public object Content { get; set; }
    }

    public class ItemClickEventArgs : RoutedEventArgs
    {
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
}

namespace DevExpress.Xpf.Ribbon
{
    /// <summary>A window with a ribbon: here a plain WPF window.</summary>
    public class DXRibbonWindow : Window
    {
    }

    /// <summary>The ribbon: holds its page categories.</summary>
    public class RibbonControl : ItemsControl
    {
        public event RibbonPropertyChangedEventHandler SelectedPageChanged;
    }

    public class RibbonDefaultPageCategory : ItemsControl
    {
    }

    public class RibbonPage : ItemsControl
    {
        public object Caption { get; set; }
    }

    public class RibbonPageGroup : ItemsControl
    {
        public object Caption { get; set; }
    }

    public class RibbonPropertyChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void RibbonPropertyChangedEventHandler(object sender, RibbonPropertyChangedEventArgs e);
}
