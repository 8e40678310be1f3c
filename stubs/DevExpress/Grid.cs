// Compile stand-in for the DevExpress WPF grid (DevExpress.Xpf.Grid): only what this program uses.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    /// <summary>A data control: its rows come from ItemsSource, its selection is the bindable SelectedItems list.</summary>
    public class DataControlBase : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase));

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(DataControlBase));

        public DataControlBase()
        {
            SelectedItems = new ObservableCollection<object>();
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        /// <summary>The rows in ItemsSource order; a row handle is an index into them.</summary>
        protected List<object> Rows => (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
    }

    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew,
    }

    /// <summary>
    /// A grid over ItemsSource. It draws nothing; it keeps its columns (as logical children, so
    /// their bindings see its DataContext), its view and its selection, and writes cell values
    /// into the row objects.
    /// </summary>
    [ContentProperty(nameof(Columns))]
    public class GridControl : DataControlBase
    {
        public GridControl()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridColumnCollection Columns { get; }

        public DataViewBase View { get; set; }

        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }

        public ColumnBase CurrentColumn { get; set; }

        public int VisibleRowCount => Rows.Count;

        public event SelectedItemChangedEventHandler SelectedItemChanged;

        public event RoutedEventHandler FilterChanged;

        public event CopyingToClipboardEventHandler CopyingToClipboard;

        public event GridColumnDataEventHandler CustomUnboundColumnData;

        public void SelectAll()
        {
            SelectedItems.Clear();
            foreach (object row in Rows)
            {
                SelectedItems.Add(row);
            }
        }

        public string GetCellDisplayText(int rowHandle, GridColumn column)
        {
            object row = Rows.ElementAtOrDefault(rowHandle);
            return row?.GetType().GetProperty(column.FieldName)?.GetValue(row)?.ToString() ?? "";
        }

        /// <summary>Writes the value into the column's property of the focused row.</summary>
        public void SetFocusedRowCellValue(ColumnBase column, object value)
        {
            object row = Rows.ElementAtOrDefault(View?.FocusedRowHandle ?? 0);
            row?.GetType().GetProperty(column.FieldName)?.SetValue(row, value);
        }

        public void RefreshRow(int rowHandle)
        {
        }

        /// <summary>The stand-in has no layout to save and writes nothing.</summary>
        public void SaveLayoutToStream(System.IO.Stream stream)
        {
        }

        internal void AddColumn(ColumnBase column) => AddLogicalChild(column);
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        private readonly GridControl owner;

        public GridColumnCollection(GridControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            base.InsertItem(index, item);
            owner.AddColumn(item);
        }
    }

    /// <summary>A column: FieldName names the row property it shows; Visible and VisibleIndex can be bound.</summary>
    public class ColumnBase : FrameworkContentElement
    {
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(ColumnBase), new PropertyMetadata(true));

        public static readonly DependencyProperty VisibleIndexProperty =
            DependencyProperty.Register(nameof(VisibleIndex), typeof(int), typeof(ColumnBase));

        public string FieldName { get; set; }

        public object Header { get; set; }

        public bool ReadOnly { get; set; }

        public BaseEditSettings EditSettings { get; set; }

        public DataTemplate CellTemplate { get; set; }

        public bool Visible
        {
            get => (bool)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        public int VisibleIndex
        {
            get => (int)GetValue(VisibleIndexProperty);
            set => SetValue(VisibleIndexProperty, value);
        }
    }

    public class GridColumn : ColumnBase
    {
        public Type UnboundDataType { get; set; }
    }

    /// <summary>The view of a grid: its focused row and editor.</summary>
    public class DataViewBase : Control
    {
        public int FocusedRowHandle { get; set; }

        public bool AllowEditing { get; set; } = true;

        public void PostEditor()
        {
        }

        public void CloseEditor()
        {
        }
    }

    public class TableView : DataViewBase
    {
        public bool AutoWidth { get; set; }

        public event ShowingEditorEventHandler ShowingEditor;
    }

    public class SelectedItemChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class ShowingEditorEventArgs : RoutedEventArgs
    {
        public ColumnBase Column { get; set; }

        public bool Cancel { get; set; }
    }

    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);

    public class CopyingToClipboardEventArgs : RoutedEventArgs
    {
        public IEnumerable<int> RowHandles { get; set; }
    }

    public delegate void CopyingToClipboardEventHandler(object sender, CopyingToClipboardEventArgs e);

    public class GridColumnDataEventArgs : EventArgs
    {
        public bool IsGetData { get; set; }

        public object Value { get; set; }

        public int ListSourceRowIndex { get; set; }
    }

    public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);
}
