/*
 * Builds a three-level sample hierarchy of MyObject items as the window's data and lets a button
 * expand every level of the grid at once. The button sets the recursive flag and expands the top
 * grid; each nested grid then expands its own rows when it loads, so the expansion spreads down
 * level by level. Clicking any row's toggle clears the flag, so later manual expansion opens just
 * one level.
 */
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WpfApplication1
{
    public partial class Window1 : Window
    {
        /// <summary>
        /// Set by the button and cleared by any row toggle click; dataControl_Loaded reads it to
        /// decide whether to keep expanding.
        /// </summary>
        bool recursive = false;
        public Window1()
        {
            InitializeComponent();

            // Three top items, each with three children, each with three leaves; the leaves' Items
            // stay null.
            this.DataContext = Enumerable.Range(0, 3).Select(i => new MyObject
            {
                ID = i,
                Name = "Name" + i,
                Items = Enumerable.Range(0, 3).Select(j => new MyObject
                {
                    ID = j,
                    Name = "Name" + j,
                    Items = Enumerable.Range(0, 3).Select(k => new MyObject
                    {
                        ID = k,
                        Name = "Name" + k
                    })
                })
            }
            );
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            recursive = true;
            RadGridView1.ExpandAllHierarchyItems();
        }

        private void RadGridView1_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;
            // Only nested grids, which have a parent row, get the handler; the button expands the
            // top grid itself.
            if (dataControl.ParentRow != null)
            {
                // Removing before adding keeps one subscription even if DataLoading fires again
                // for the same control.
                dataControl.Loaded -= dataControl_Loaded;
                dataControl.Loaded += dataControl_Loaded;
            }
        }

        private void dataControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (recursive)
            {
                (sender as GridViewDataControl).ExpandAllHierarchyItems();
            }
        }

        void RadGridView1_RowLoaded(object sender, RowLoadedEventArgs e)
        {
            GridViewRow gridviewRow = e.Row as GridViewRow;
            if (gridviewRow != null)
            {
                GridViewToggleButton toggleButton = gridviewRow.ChildrenOfType<GridViewToggleButton>().FirstOrDefault();
                if (toggleButton != null)
                {
                    // Rows can load more than once, so removing first stops the handler from being
                    // attached twice.
                    toggleButton.Click -= new RoutedEventHandler(toggleButton_Click);
                    toggleButton.Click += new RoutedEventHandler(toggleButton_Click);
                }
            }
        }

        void toggleButton_Click(object sender, RoutedEventArgs e)
        {
            recursive = false;
        }
    }

    public class MyObject
    {
        public int ID { get; set; }
        public string Name { get; set; }

        public System.Collections.Generic.IEnumerable<MyObject> Items { get; set; }
    }
}
