// Compile stand-in for DevExpress WPF navigation bar, wizard, group box and property grid
// (DevExpress.Xpf.NavBar, .Controls, .LayoutControl, .PropertyGrid): only what this program uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DevExpress.Xpf.NavBar
{
    /// <summary>A navigation bar: its items are its groups.</summary>
    public class NavBarControl : ItemsControl
    {
        public ItemCollection Groups => Items;
    }

    /// <summary>A group with a header and items that can be expanded.</summary>
    public class NavBarGroup : HeaderedItemsControl
    {
        public bool IsExpanded { get; set; } = true;
    }

    /// <summary>A navigation item: a WPF button with an image.</summary>
    public class NavBarItem : Button
    {
        public ImageSource ImageSource { get; set; }
    }
}

namespace DevExpress.Xpf.Controls
{
    /// <summary>A wizard: its items are its pages, SelectedItem the page shown.</summary>
    public class Wizard : Selector
    {
        public event System.ComponentModel.CancelEventHandler Next;

        public event System.ComponentModel.CancelEventHandler Finish;

        public event System.ComponentModel.CancelEventHandler Cancel;
    }

    /// <summary>A wizard page; AllowNext, AllowBack and AllowFinish (bindable) say which steps it allows.</summary>
    public class WizardPage : HeaderedContentControl
    {
        public static readonly DependencyProperty AllowNextProperty =
            DependencyProperty.Register(nameof(AllowNext), typeof(bool), typeof(WizardPage), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowBackProperty =
            DependencyProperty.Register(nameof(AllowBack), typeof(bool), typeof(WizardPage), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowFinishProperty =
            DependencyProperty.Register(nameof(AllowFinish), typeof(bool), typeof(WizardPage), new PropertyMetadata(false));

        public bool AllowNext
        {
            get => (bool)GetValue(AllowNextProperty);
            set => SetValue(AllowNextProperty, value);
        }

        public bool AllowBack
        {
            get => (bool)GetValue(AllowBackProperty);
            set => SetValue(AllowBackProperty, value);
        }

        public bool AllowFinish
        {
            get => (bool)GetValue(AllowFinishProperty);
            set => SetValue(AllowFinishProperty, value);
        }
    }
}

namespace DevExpress.Xpf.LayoutControl
{
    /// <summary>A group box: the WPF one.</summary>
    public class GroupBox : System.Windows.Controls.GroupBox
    {
    }
}

namespace DevExpress.Xpf.PropertyGrid
{
    /// <summary>Edits the properties of SelectedObject (bindable). The stand-in draws no editors.</summary>
    public class PropertyGridControl : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGridControl));

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }
    }
}
