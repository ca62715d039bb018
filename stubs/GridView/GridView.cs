// Stand-in for the commercial grid control library that src/Window1.xaml uses (XAML namespace
// http://schemas.telerik.com/2008/xaml/presentation). It does only what the program calls: a grid
// shows a row for each item of its ItemsSource, and a row's toggle button opens, under that row, a
// nested grid of the items that the table definition's relation names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]

namespace Telerik.Windows.Controls
{
    public class RadGridView : GridViewDataControl
    {
    }

    public class GridViewTableDefinition
    {
        public PropertyRelation Relation { get; set; }
    }

    public class PropertyRelation
    {
        /// <summary>The property of a row's item that holds the items of its nested grid.</summary>
        public string ParentPropertyName { get; set; }
    }

    public static class ChildrenOfTypeExtensions
    {
        /// <summary>The descendants of type T of an element in the visual tree.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (T descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewDataLoadingEventArgs : EventArgs
    {
    }

    public class RowLoadedEventArgs : EventArgs
    {
        public FrameworkElement Row { get; internal set; }
    }

    public class GridViewToggleButton : ToggleButton
    {
    }

    /// <summary>A grid whose item containers are GridViewRows.</summary>
    public class GridViewDataControl : ItemsControl
    {
        /// <summary>The top grid scrolls; nested grids take ItemsControl's own template and grow with their rows.</summary>
        static readonly ControlTemplate Scrolling = ScrollingTemplate();

        static ControlTemplate ScrollingTemplate()
        {
            FrameworkElementFactory scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
            scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scrollViewer.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            return new ControlTemplate(typeof(ItemsControl)) { VisualTree = scrollViewer };
        }

        public GridViewDataControl()
        {
            Template = Scrolling;
        }

        public Collection<GridViewTableDefinition> ChildTableDefinitions { get; private set; } = new Collection<GridViewTableDefinition>();

        /// <summary>The row that a nested grid stands under; null for the top grid.</summary>
        public GridViewRow ParentRow { get; private set; }

        /// <summary>Raised when a grid's ItemsSource is set, before its rows are made; a nested grid
        /// raises it on the top grid's handlers, with itself as sender.</summary>
        public event EventHandler<GridViewDataLoadingEventArgs> DataLoading;

        /// <summary>Raised when a row of any level is loaded, on the top grid's handlers.</summary>
        public event EventHandler<RowLoadedEventArgs> RowLoaded;

        GridViewDataControl Top => ParentRow == null ? this : ParentRow.Owner.Top;

        /// <summary>Opens every row of this grid; deeper levels are left to their own grids.</summary>
        public void ExpandAllHierarchyItems()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                GridViewRow row = ItemContainerGenerator.ContainerFromIndex(i) as GridViewRow;
                if (row?.Toggle != null)
                {
                    // An open row is closed first, so that its nested grid is made and loaded anew.
                    // Unlike a click, setting IsChecked raises no Click event.
                    row.Toggle.IsChecked = false;
                    row.Toggle.IsChecked = true;
                }
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            Top.DataLoading?.Invoke(this, new GridViewDataLoadingEventArgs());
        }

        protected override DependencyObject GetContainerForItemOverride() => new GridViewRow(this);

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((GridViewRow)element).Show(item, ChildTableDefinitions.Select(d => d.Relation?.ParentPropertyName).FirstOrDefault());
        }

        internal void RaiseRowLoaded(GridViewRow row) => Top.RowLoaded?.Invoke(this, new RowLoadedEventArgs { Row = row });

        internal RadGridView CreateNestedGrid(GridViewRow row, object items)
        {
            RadGridView nested = new RadGridView { ParentRow = row, ChildTableDefinitions = ChildTableDefinitions, Margin = new Thickness(20, 0, 0, 0) };
            nested.ClearValue(TemplateProperty);
            nested.ItemsSource = items as IEnumerable;
            return nested;
        }
    }

    /// <summary>One item of a grid: its toggle button and values, with a new nested grid under them
    /// each time the row opens.</summary>
    public class GridViewRow : StackPanel
    {
        internal readonly GridViewDataControl Owner;
        internal GridViewToggleButton Toggle;
        RadGridView nested;

        internal GridViewRow(GridViewDataControl owner)
        {
            Owner = owner;
            Loaded += (sender, e) => owner.RaiseRowLoaded(this);
        }

        internal void Show(object item, string relation)
        {
            StackPanel cells = new StackPanel { Orientation = Orientation.Horizontal };
            if (relation != null)
            {
                Toggle = new GridViewToggleButton { Content = "+", Width = 20 };
                Toggle.Checked += (sender, e) => Children.Add(nested = Owner.CreateNestedGrid(this, item.GetType().GetProperty(relation)?.GetValue(item)));
                Toggle.Unchecked += (sender, e) => Children.Remove(nested);
                cells.Children.Add(Toggle);
            }
            foreach (var property in item.GetType().GetProperties().Where(p => p.Name != relation))
            {
                cells.Children.Add(new TextBlock { Text = Convert.ToString(property.GetValue(item)), Width = 100, Margin = new Thickness(4, 0, 0, 0) });
            }
            Children.Add(cells);
        }
    }
}
