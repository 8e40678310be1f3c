// Compile stand-in for DevExpress WPF docking (DevExpress.Xpf.Docking): only what this program uses.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
    /// <summary>Holds the root layout group as its content.</summary>
    public class DockLayoutManager : ContentControl
    {
        public ObservableCollection<AutoHideGroup> AutoHideGroups { get; } = new ObservableCollection<AutoHideGroup>();
    }

    /// <summary>A docking item. Parent is the layout group it was added to; TabIndex and Visibility are WPF's.</summary>
    public class BaseLayoutItem : ContentControl
    {
        public object Caption { get; set; }

        public bool IsActive { get; set; }

        public new LayoutGroup Parent { get; internal set; }
    }

    /// <summary>A panel showing its content.</summary>
    public class LayoutPanel : BaseLayoutItem
    {
    }

    public class DocumentPanel : LayoutPanel
    {
    }

    /// <summary>
    /// A group of docking items, found by name in Items. Setting SelectedTabIndex selects the item
    /// at that place and raises SelectedItemChanged.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        private int selectedTabIndex;

        public LayoutGroup()
        {
            Items = new LayoutItemCollection(this);
        }

        public LayoutItemCollection Items { get; }

        public Orientation Orientation { get; set; }

        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set
            {
                if (selectedTabIndex == value)
                {
                    return;
                }

                selectedTabIndex = value;
                SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs { Item = Items.ElementAtOrDefault(value) });
            }
        }

        public event SelectedItemChangedEventHandler SelectedItemChanged;

        internal void Adopt(BaseLayoutItem item)
        {
            item.Parent = this;
            AddLogicalChild(item);
        }
    }

    public class LayoutItemCollection : ObservableCollection<BaseLayoutItem>
    {
        private readonly LayoutGroup owner;

        public LayoutItemCollection(LayoutGroup owner)
        {
            this.owner = owner;
        }

        public BaseLayoutItem this[string name] => this.FirstOrDefault(item => item.Name == name);

        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }
    }

    public class DocumentGroup : LayoutGroup
    {
    }

    public class TabbedGroup : LayoutGroup
    {
    }

    public class AutoHideGroup : LayoutGroup
    {
        public Dock DockType { get; set; }
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
        public BaseLayoutItem Item { get; set; }
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);
}
