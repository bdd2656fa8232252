using System;
using System.Collections;
using System.Windows.Forms;

/**
 * This class extends the <code>ColumnFillListView</code> class providing ordering
 * functionality when clicking a column header.
 */
public class SortableListView : ColumnFillListView {

    private ItemComparer comparer = new ItemComparer();

    public SortableListView() {

    }

    /**
     * Called everytime the user clicks a column header.
     * A new <code>ListViewItemSorter</code> is setted in order to sort all elements
     * on a particular column.
     */
    protected override void OnColumnClick(ColumnClickEventArgs args){
        base.OnColumnClick(args);
        this.ListViewItemSorter = null;
        if (args.Column > 0) {
            comparer.SetSortColumn(args.Column);
            this.ListViewItemSorter = comparer;
        }
        if (Sorting == SortOrder.Ascending)
            Sorting = SortOrder.Descending;
        else
            Sorting = SortOrder.Ascending;
    }

    /**
     * Sorts <code>ListViewItem</code>s by the component in one column.
     */
    public class ItemComparer : IComparer {

        private int sortColumn;

        public ItemComparer(){

        }


        public int Compare(object x, object y)	{
            ListViewItem lvix = (ListViewItem)x;
            ListViewItem lviy = (ListViewItem)y;

            if (sortColumn < 0 || sortColumn >= lvix.SubItems.Count || sortColumn >= lviy.SubItems.Count)
                return 0;

            String colx = lvix.SubItems[sortColumn].Text;
            String coly = lviy.SubItems[sortColumn].Text;

            // try to parse as a number first
            int retVal = 0;
            try {
                double xd = Double.Parse(colx);
                double yd = Double.Parse(coly);
                if (xd == yd)
                    retVal = 0;
                else
                    retVal = (xd >= yd) ? 1 : -1;
            } catch (Exception) {
                // if this is a string, compare as string
                retVal = colx.CompareTo(coly);
            }

            if (lvix.ListView.Sorting == SortOrder.Descending)
                return -retVal;
            return retVal;
        }


        public void SetSortColumn(int column){
            this.sortColumn = column;
        }
    }
}
