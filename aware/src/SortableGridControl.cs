/*
 * Shows a list of term items as a three-column grid that can be sorted, filtered and
 * multi-selected. Loading, appending, updating and removing items all re-run the stored sort, and
 * they keep the selection and current row tied to item text rather than row index. Static
 * comparers are keyed by cell type name, and the cell type of the clicked column picks the sort
 * order. The sort header, current-row border and selection are all restored after every reorder.
 * Keyboard, mouse and selection overrides route user actions to registry commands, and most of
 * them finish by calling UpdateAll so that command states follow the grid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Syncfusion.Styles;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

using TermItem = TermManager.TermItem;

public partial class SortableGridControl : GridControl
{
    /// <summary>
    /// Set by InitializeComparers; the first constructed grid builds the shared comparer table, and
    /// later grids reuse it.
    /// </summary>
    private static bool comparersInitialized = false;

    /// <summary>
    /// Border for cells outside the current row; OnPrepareViewStyleInfo chooses between this and
    /// currentRowBorder for every cell.
    /// </summary>
    private static GridBorder defaultBorder = new GridBorder(GridBorderStyle.DashDot, Color.Empty);
    private static GridBorder currentRowBorder = new GridBorder(GridBorderStyle.Solid);

    /// <summary>
    /// Maps a cell type name to the IComparer that ApplySort uses for columns whose cells have that
    /// type; other types fall back to the grid's default column sort.
    /// </summary>
    private static Hashtable comparers;

    private static void InitializeComparers()
    {
        comparers = new Hashtable();

        // This key is the same literal that SetupColumns gives column 2 and RegisterCellTypes
        // registers as a cell model, so sorting column 2 uses RowTimeComparer.
        comparers.Add(StringDecoder.Decode("\u0008;.34=\u00134<5"), new RowTimeComparer());
        // This key matches the cell type of column 3, so sorting that column uses RowNameComparer.
        comparers.Add(StringDecoder.Decode("\u0016591\u00134<5"), new RowNameComparer());

        comparersInitialized = true;
    }

    private ContextMenu termContextMenu;
    /// <summary>
    /// Column currently sorted on (1 to 3); it starts at 2 and is replaced by LoadState or by a
    /// header click.
    /// </summary>
    private int sortColumn;
    private ListSortDirection sortDirection;
    /// <summary>
    /// Brush in the grid's alpha-blend selection colour, used by OnCellDrawn to tint the current
    /// cell of a selected row.
    /// </summary>
    private SolidBrush selectionBrush;
    /// <summary>
    /// True only while RemoveItem deletes a row; OnCurrentCellActivating cancels activation during
    /// that window.
    /// </summary>
    private bool removingRows;
    /// <summary>
    /// When true, ApplyFilter hides every row whose item is a custom term.
    /// </summary>
    private bool filterActive = false;


    public SortableGridControl()
    {
        // The comparer table is static and is built once, by whichever grid is constructed first.
        if (!comparersInitialized)
        {
            SortableGridControl.InitializeComparers();
        }

        ConfigureGrid();

        // ColCount must be 3 before SetupColumns runs, because SetupColumns loops to ColCount and
        // throws for any column beyond 3.
        base.ColCount = 3;
        RegisterCellTypes();
        SetupColumns();
        CreateContextMenu();

        ExceptionManager.PassThroughExceptions = true;

        // Default sort is column 2 ascending; LoadItems applies it unless a saved state overrides
        // it.
        this.sortColumn = 2;
        this.sortDirection = ListSortDirection.Ascending;
        this.selectionBrush = new SolidBrush(base.AlphaBlendSelectionColor);
        this.removingRows = false;

        base.Model.Options.ShowCurrentCellBorderBehavior = GridShowCurrentCellBorder.HideAlways;
        base.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.None;
    }


    /// <summary>
    /// Replaces all rows with items, in enumeration order, and then sorts them. items must be
    /// non-null and contain only TermItem objects, because the foreach casts each element. A null
    /// state keeps the current sort settings.
    /// </summary>
    public void LoadItems(ICollection items, Hashtable state)
    {
        DateTime start = DateTime.Now;


        ValidationException.RequireNonNull(new object[] { items });

        base.BeginUpdate();

        // Rows are numbered from 1 (row 0 is the header), so n items fill rows 1..n.
        base.RowCount = items.Count;

        // Logs the item count before filling; the matching log below records the elapsed time.
        TraceLogger.GetInstance().LogPlain(StringDecoder.Decode(";(9;4?"), StringDecoder.Decode("yz\u000E?(7)`z") + items.Count);

        int row = 1;
        foreach (TermItem item in items)
        {
            SetRowItem(row++, item);
        }

        if (state != null)
        {
            // Loading state only updates sortColumn and sortDirection; ApplySort on the next line
            // is what applies them to the rows.
            LoadState(state);
        }

        ApplySort(this.sortColumn, this.sortDirection);

        base.Selections.Clear();
        // Makes the first visible row at or after row 1 current, and selects it.
        SelectRow(1, true, true);

        TraceLogger.GetInstance().LogPlain(StringDecoder.Decode(";(9;4?"), StringDecoder.Decode("") + (DateTime.Now - start));

        base.EndUpdate();

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    /// <summary>
    /// Adds the item as a new last row, makes it current without scrolling, then sorts. ApplySort
    /// restores the current cell by item text, so the new item stays current at its sorted position
    /// before it is scrolled into view.
    /// </summary>
    public void AppendItem(TermItem item)
    {
        base.BeginUpdate();

        base.RowCount += 1;
        SetRowItem(base.RowCount, item);

        base.Selections.Clear();
        SelectRow(base.RowCount, false, true);

        ApplySort(this.sortColumn, this.sortDirection);

        base.CurrentCell.ScrollInView();

        base.EndUpdate();

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    /// <summary>
    /// Replaces the item in the row whose item text equals name, so name should be the old text
    /// when the text changes. Throws ValidationException when no row matches.
    /// </summary>
    public void UpdateItem(TermItem item, string name, bool filter)
    {
        int row = FindRow(name);

        if (row != -1)
        {
            if (base.CurrentCell.IsEditing)
            {
                // Drops any active edit so that the editor does not keep showing or writing back
                // the old value after the row is replaced.
                base.CurrentCell.CancelEdit();
            }

            SetRowItem(row, item);

            // Hiding here depends on the filter argument, not on filterActive, and covers only
            // this row.
            base.Model.Rows.Hidden[row] = filter && item.IsCustomTerm();

            this.Refresh();
        }
        else
        {
            throw new ValidationException(StringDecoder.Decode("") + name);
        }

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    /// <summary>
    /// Deletes the single row holding the item named name and then picks a new current row; throws
    /// if no row matches.
    /// </summary>
    public void RemoveItem(string name)
    {
        int row = FindRow(name);
        if (row == -1)
        {
            throw new ValidationException(StringDecoder.Decode("") + name);
        }

        // Captured before deletion because removing a row shifts every later index.
        TermItem current = GetCurrentItem();

        base.BeginUpdate();

        this.removingRows = true;

        // RemoveRange(row, row) removes one row; the following rows move up by one.
        base.Rows.RemoveRange(row, row);

        this.removingRows = false;

        // If the current item was the one removed, or no visible current item existed, the new
        // current row is the same index, which now holds the next item. Otherwise the old current
        // item is found again by its text.
        bool removedCurrent = current == null || current.Text == name;
        int newRow = removedCurrent ? row : FindRow(current.Text);

        // Example: with 5 rows and current row 5 removed, SelectRow(5) finds no row from 5 up to
        // the new RowCount of 4, so it searches backwards and lands on row 4.
        SelectRow(newRow, true, removedCurrent);
        base.EndUpdate();

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    /// <summary>
    /// Hooks StartEditing and SelectAllRows to run after the edit and select-all commands perform.
    /// Call UnsubscribeEvents to detach them.
    /// </summary>
    public void SubscribeEvents()
    {
        CommandRegistry registry = CommandRegistry.ActiveFlags();
        registry.GetPlugin(typeof(EditTermCommand)).AddAfterPerform(new UiAction.ActionHandler2(this.StartEditing));
        registry.GetPlugin(typeof(EnableOnSelectionCommand)).AddAfterPerform(new UiAction.ActionHandler2(this.SelectAllRows));
    }

    public void UnsubscribeEvents()
    {
        CommandRegistry registry = CommandRegistry.ActiveFlags();
        // Passes new delegates for the same methods and target as SubscribeEvents.
        registry.GetPlugin(typeof(EditTermCommand)).RemoveAfterPerform(new UiAction.ActionHandler2(this.StartEditing));
        registry.GetPlugin(typeof(EnableOnSelectionCommand)).RemoveAfterPerform(new UiAction.ActionHandler2(this.SelectAllRows));
    }

    /// <summary>
    /// Writes sortColumn and sortDirection into state under the same keys that LoadState reads;
    /// state must not be null.
    /// </summary>
    public void SaveState(Hashtable state)
    {
        ValidationException.RequireNonNull(new object[] { state });

        state[StringDecoder.Decode("\u000E\u003F\u0028\u0037\u0029\u001D\u0028\u0033\u003E\u0005\u0029\u0035\u0028\u002E\u0019\u0035\u0036\u0013\u0034\u003E\u003F\u0022")] = this.sortColumn;
        state[StringDecoder.Decode("\u000E\u003F\u0028\u0037\u0029\u001D\u0028\u0033\u003E\u0005\u0029\u0035\u0028\u002E\u001E\u0033\u0028\u003F\u0039\u002E\u0035\u0034")] = this.sortDirection;
    }

    /// <summary>
    /// Returns whether the row's item is a custom term, whether or not filtering is on. Valid rows
    /// are 1 to RowStyles.Count; any other value throws.
    /// </summary>
    public bool IsRowFiltered(int row)
    {
        if ((row > 0) && (row <= base.RowStyles.Count))
        {
            TermItem item = (TermItem) base.RowStyles[row].Tag;
            return item.IsCustomTerm();
        }
        else
        {
            throw new ValidationException(StringDecoder.Decode("") + row);
        }
    }

    public void SetFilterActive(bool active)
    {
        // The flag is stored before ApplyFilter runs because ApplyFilter reads it for every row.
        this.filterActive = active;

        base.BeginUpdate();
        ApplyFilter();
        base.EndUpdate();

        this.Refresh();

        CommandRegistry.ActiveFlags().UpdateAll();
    }


    /// <summary>
    /// Any exception is passed to ExceptionManager, and rethrown only if it reports that the
    /// exception was not handled; the other overrides use the same pattern.
    /// </summary>
    protected override void OnResize(EventArgs args)
    {
        try
        {
            base.OnResize(args);

            // Needed to update cell view.
            this.Refresh();
        }
        catch (Exception ex)
        {
            if (!ExceptionManager.RaiseExceptionCatched(this, ex))
            {
                throw;
            }
        }
    }
    
    protected override void OnMouseDown(MouseEventArgs args)
    {
        try
        {
            int row, col;
            Point point = new Point(args.X, args.Y);

            // Row 0 is the header, so only data rows count as a hit.
            bool onRow = base.PointToRowCol(point, out row, out col) && row > 0;

            if (onRow)
            {
                IRowMouseHandler handler = base.GetCellRenderer(row, col) as IRowMouseHandler;

                if (handler != null)
                {
                    // Lets a mouse-aware renderer react before the grid moves the current cell;
                    // the flag is true when the click lands on a different row from the current
                    // one.
                    handler.MouseDown(args, row != base.CurrentCell.RowIndex);
                }
            }

            base.OnMouseDown(args);

            // A click outside the data rows ends an edit in column 2; edits in other columns are
            // left open.
            if (!onRow && base.CurrentCell.IsEditing && base.CurrentCell.ColIndex == 2)
            {
                base.CurrentCell.EndEdit();
            }

            // The term menu is attached only when the press is on a data row, so right-clicking
            // the header or empty space shows no menu.
            SetContextMenuEnabled(onRow);
        }
        catch (Exception ex)
        {
            if (!ExceptionManager.RaiseExceptionCatched(this, ex))
            {
                throw;
            }
        }

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void OnMouseUp(MouseEventArgs args)
    {
        int row, col;

        // Unlike OnMouseDown, there is no row > 0 check here, so a header renderer that implements
        // IRowMouseHandler also gets the release.
        if (base.PointToRowCol(new Point(args.X, args.Y), out row, out col))
        {
            IRowMouseHandler handler = base.GetCellRenderer(row, col) as IRowMouseHandler;

            if (handler != null)
            {
                handler.MouseUp(args);
            }
        }

        base.OnMouseUp(args);

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void OnCellClick(GridCellClickEventArgs args)
    {
        try
        {
            base.OnCellClick(args);

            // Only a left click on a header cell (row 0, column > 0) sorts.
            if ((args.MouseEventArgs.Button == MouseButtons.Left) && (args.RowIndex == 0) && (args.ColIndex > 0))
            {
                int colIndex = args.ColIndex;
                ListSortDirection direction;

                // The header Tag holds the column's last sort direction. A column with no Tag
                // sorts ascending, and a second click on the same header flips the direction.
                if (base[0, colIndex].Tag != null)
                {
                    if (base[0, colIndex].Tag is ListSortDirection)
                    {
                        if ((ListSortDirection) base[0, colIndex].Tag == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }
                    else
                    {
                        // Any Tag that is not a ListSortDirection is rejected.
                        throw new ValidationException(StringDecoder.Decode(""));
                    }
                }
                else
                {
                    direction = ListSortDirection.Ascending;
                }

                base.BeginUpdate();
                ApplySort(colIndex, direction);
                base.EndUpdate();
            }
        }
        catch (Exception ex)
        {
            if (!ExceptionManager.RaiseExceptionCatched(this, ex))
            {
                throw;
            }
        }

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void OnQueryRowHeight(GridRowColSizeEventArgs args)
    {
        try
        {
            // Every row gets the default height of TermLevelTrackBar.
            args.Size = TermLevelTrackBar.DefaultSize.Height;
            args.Handled = true;
        }
        catch (Exception ex)
        {
            if (!ExceptionManager.RaiseExceptionCatched(this, ex))
            {
                throw;
            }
        }
    }

    protected override void OnQueryColWidth(GridRowColSizeEventArgs args)
    {
        try
        {
            // width of column 1 is adjusted to occupy remaining space
            int fillColumn = 1;

            if (args.Index == fillColumn)
            {
                int otherWidth = (base.ColCount <= 0) ? 0 : base.ColWidths.GetTotal(1, fillColumn - 1) + base.ColWidths.GetTotal(fillColumn + 1, base.ColCount);

                args.Size = base.ClientRectangle.Width - otherWidth;
                args.Handled = true;
            }
        }
        catch (Exception ex)
        {
            if (!ExceptionManager.RaiseExceptionCatched(this, ex))
            {
                throw;
            }
        }
    }

    protected override void OnResizingColumns(GridResizingColumnsEventArgs args)
    {
        try
        {
            base.OnResizingColumns(args);
            // Cancels every resize after the base handler has run, so the user cannot drag columns
            // to new widths.
            args.Cancel = true;
        }
        catch (Exception ex)
        {
            if (!ExceptionManager.RaiseExceptionCatched(this, ex))
            {
                throw;
            }
        }
    }

    protected override void OnResizingRows(GridResizingRowsEventArgs args)
    {
        try
        {
            base.OnResizingRows(args);
            // The same applies to rows; heights stay fixed by OnQueryRowHeight.
            args.Cancel = true;
        }
        catch (Exception ex)
        {
            if (!ExceptionManager.RaiseExceptionCatched(this, ex))
            {
                throw;
            }
        }
    }

    protected override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        // Whenever the grid gains focus, any open edit is cancelled.
        base.CurrentCell.CancelEdit();

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void OnPasteCellText(GridPasteCellTextEventArgs args)
    {
        // Cancelling before calling the base handler stops every paste into a cell.
        args.Cancel = true;
        base.OnPasteCellText(args);

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void OnKeyDown(KeyEventArgs args)
    {
        switch (args.KeyCode)
        {
            // Escape commits an open edit with EndEdit instead of discarding it, and is always
            // consumed.
            case Keys.Escape:
                if (base.CurrentCell.IsEditing)
                {
                    base.CurrentCell.EndEdit();
                }
                args.Handled = true;
                break;

            // When no edit is open, Left runs DecrementRatingsCommand, Right runs
            // RatingChangeOperation, Insert runs RemoveSelectedTermsCommand and Delete runs
            // RemoveTermsCommand; the key is consumed in every case.
            case Keys.Left:
                if (!base.CurrentCell.IsEditing)
                {
                    UiAction action = CommandRegistry.ActiveFlags().GetPlugin(typeof(DecrementRatingsCommand));
                    action.Perform(this);
                }
                args.Handled = true;
                break;

            case Keys.Right:
                if (!base.CurrentCell.IsEditing)
                {
                    UiAction action = CommandRegistry.ActiveFlags().GetPlugin(typeof(RatingChangeOperation));
                    action.Perform(this);
                }
                args.Handled = true;
                break;

            case Keys.Insert:
                if (!base.CurrentCell.IsEditing)
                {
                    UiAction action = CommandRegistry.ActiveFlags().GetPlugin(typeof(RemoveSelectedTermsCommand));
                    action.Perform(this);
                }
                args.Handled = true;
                break;

            case Keys.Delete:
                if (!base.CurrentCell.IsEditing)
                {
                    UiAction action = CommandRegistry.ActiveFlags().GetPlugin(typeof(RemoveTermsCommand));
                    action.Perform(this);
                }
                args.Handled = true;
                break;

            // These keys are consumed so the base grid does nothing with them; F2 therefore does
            // not start an edit.
            case Keys.PageUp:
            case Keys.PageDown:
            case Keys.Home:
            case Keys.End:
            case Keys.F2:
                args.Handled = true;
                break;

            case Keys.Down:
                // Ctrl+Down moves the current cell down by one row within bounds and is consumed.
                if (args.Control)
                {
                    if (base.CurrentCell.RowIndex < base.RowCount)
                    {
                        base.CurrentCell.MoveTo(base.CurrentCell.RowIndex + 1, base.CurrentCell.ColIndex, GridSetCurrentCellOptions.ScrollInView | GridSetCurrentCellOptions.SetFocus);
                    }
                    args.Handled = true;
                }

                // Plain Down on the last row is consumed so that the base handler does not act on
                // it.
                if (base.CurrentCell.RowIndex == base.RowCount)
                {
                    args.Handled = true;
                }

                break;

            case Keys.Up:
                // Ctrl+Up mirrors Ctrl+Down, stopping at row 1.
                if (args.Control)
                {
                    if (base.CurrentCell.RowIndex > 1)
                    {
                        base.CurrentCell.MoveTo(base.CurrentCell.RowIndex - 1, base.CurrentCell.ColIndex, GridSetCurrentCellOptions.ScrollInView | GridSetCurrentCellOptions.SetFocus);
                    }
                    args.Handled = true;
                }

                if (base.CurrentCell.RowIndex == 1)
                {
                    args.Handled = true;
                }

                break;

            case Keys.Space:
                // Ctrl+Space toggles whether the current row is selected, except while column 1 is
                // being edited, where the keystroke goes on to the editor.
                if (args.Control && !IsEditingFirstColumn())
                {
                    int row = base.CurrentCell.RowIndex;

                    base.BeginUpdate();

                    if (base.Selections.Ranges.AnyRangeContains(GridRangeInfo.Row(row)))
                    {
                        base.Selections.Remove(GridRangeInfo.Row(row));
                    }
                    else
                    {
                        SelectRows(row, row);
                    }

                    this.Refresh();

                    base.EndUpdate();

                    args.Handled = true;
                }
                break;
        }

        // The base handler still runs after the switch, including for keys marked Handled above.
        base.OnKeyDown(args);

        // Tab and Enter move the current cell back to column 1 after the base grid has processed
        // the key.
        if ((args.KeyCode == Keys.Tab) || (args.KeyCode == Keys.Enter))
        {
            MoveToFirstColumn(); // go back to the first column after leaving a cell
        }

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void OnCellDrawn(GridDrawCellEventArgs args)
    {
        base.OnCellDrawn(args);

        // Paints the selection colour over the current cell only when that cell's row is part of
        // the selection.
        if (args.ColIndex == base.CurrentCell.ColIndex && args.RowIndex == base.CurrentCell.RowIndex && base.Selections.Ranges.AnyRangeContains(GridRangeInfo.Row(args.RowIndex)))
        {
            args.Graphics.FillRectangle(selectionBrush, args.Bounds);
        }
    }

    protected override void OnCurrentCellMoving(GridCurrentCellMovingEventArgs e)
    {
        // Adds the Silent option to every current-cell move.
        e.Options = e.Options | GridSetCurrentCellOptions.Silent;
    }

    protected override void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e)
    {
        // Draw border around the row with focus
        GridBorder border =
            (e.RowIndex > 0 && e.ColIndex > 0 && base.CurrentCell.HasCurrentCellAt(e.RowIndex)) ? currentRowBorder : defaultBorder;
        e.Style.Borders.Bottom = border;
        e.Style.Borders.Top = border;
        if (e.ColIndex == 1)
        {
            e.Style.Borders.Left = border;
        }
        if (e.ColIndex == base.ColCount)
        {
            e.Style.Borders.Right = border;
        }
        base.OnPrepareViewStyleInfo(e);
    }

    protected override void OnCurrentCellDeactivated(GridCurrentCellDeactivatedEventArgs e)
    {
        // The whole row is repainted unless the move stays within the same row, so the row border
        // follows the current row.
        if (!base.CurrentCell.IsInMoveTo || base.CurrentCell.MoveToRowIndex != base.CurrentCell.MoveFromRowIndex)
        {
            base.RefreshRange(GridRangeInfo.Row(e.RowIndex), GridRangeOptions.MergeAllSpannedCells);
        }

        base.OnCurrentCellDeactivated(e);

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void OnCurrentCellActivated(EventArgs e)
    {
        base.OnCurrentCellActivated(e);

        // The row is repainted unless the move stays on the same row and the cell was already
        // active.
        if (!base.CurrentCell.IsInMoveTo || base.CurrentCell.MoveToRowIndex != base.CurrentCell.MoveFromRowIndex || !base.CurrentCell.MoveFromActiveState)
        {
            base.RefreshRange(GridRangeInfo.Row(base.CurrentCell.RowIndex), GridRangeOptions.MergeAllSpannedCells);
        }

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void OnRowsHidden(GridRowColHiddenEventArgs e)
    {
        base.OnRowsHidden(e);

        if (!e.Success)
        {
            return;
        }

        // If the current row has just become hidden, the current cell moves to the next visible
        // row, or the previous one when none follows, and that row is selected.
        if (base.Rows.Hidden[base.CurrentCell.RowIndex])
        {
            SelectRow(base.CurrentCell.RowIndex, true, true);
        }

        // Hidden rows are removed from the selection so that commands never act on items the user
        // cannot see.
        base.Selections.Remove(GridRangeInfo.Rows(e.From, e.To));

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void OnSelectionChanging(GridSelectionChangingEventArgs e)
    {
        int row, col;

        // The hit test uses the live cursor position because the event carries no mouse
        // coordinates.
        base.PointToRowCol(base.PointToClient(Cursor.Position), out row, out col);
        GridRangeInfo rowRange = GridRangeInfo.Row(row);

        // A plain right-click on a row that is already selected keeps the selection, so the
        // context menu acts on all selected rows.
        if (MouseButtons == MouseButtons.Right && ModifierKeys == Keys.None && base.Selections.Ranges.AnyRangeIntersects(rowRange))
        {
            e.Cancel = true;
        }

        // Ctrl+left-click on a selected row is ignored unless it lands in column 1.
        if (MouseButtons == MouseButtons.Left && (ModifierKeys & Keys.Control) > 0 && base.Selections.Ranges.AnyRangeIntersects(rowRange) && col != 1)
        {
            e.Cancel = true;
        }
        base.OnSelectionChanging(e);
    }

    protected override void OnCurrentCellActivating(GridCurrentCellActivatingEventArgs e)
    {
        // While RemoveItem deletes rows, current-cell activation is refused; RemoveItem then sets
        // the current row itself.
        if (this.removingRows)
        {
            e.Cancel = true;
        }

        base.OnCurrentCellActivating(e);
    }

    protected override void OnSelectionChanged(GridSelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);

        CommandRegistry.ActiveFlags().UpdateAll();
    }


    // set back to first editabale colum, to secure available fucntionality
    protected internal void MoveToFirstColumn()
    {
        // Keeps the current row and moves only to column 1, scrolling it into view.
        base.CurrentCell.MoveTo(base.CurrentCell.RowIndex, 1, GridSetCurrentCellOptions.ScrollInView);
    }


    /// <summary>
    /// Builds the three-item term menu. Each item is passed to its command through the registry so
    /// that the command can configure it.
    /// </summary>
    private void CreateContextMenu()
    {
        CommandRegistry registry = CommandRegistry.ActiveFlags();
        MenuItem editItem = new MenuItem();
        MenuItem removeItem = new MenuItem();
        MenuItem removeSelectedItem = new MenuItem();

        this.termContextMenu = new ContextMenu(new MenuItem[3] { editItem, removeItem, removeSelectedItem });

        registry.Execute(typeof(EditTermCommand), new object[] { editItem });
        registry.Execute(typeof(RemoveTermsCommand), new object[] { removeItem });
        registry.Execute(typeof(RemoveSelectedTermsCommand), new object[] { removeSelectedItem });

        // The menu must be enabled after termContextMenu exists, because SetContextMenuEnabled
        // attaches that field.
        this.SetContextMenuEnabled(true);

        // Runs the selection command with no arguments after the menu items are set up.
        registry.Execute(typeof(EnableOnSelectionCommand), new object[0]);
    }

    private void SetupColumns()
    {
        // Columns 2 and 3 get explicit widths below; column 1's width comes from OnQueryColWidth.
        base.DefaultColWidth = 1;

        for (int colIndex = 1; colIndex <= base.ColCount; colIndex++)
        {
            GridStyleInfo colStyleInfo;

            switch (colIndex)
            {
                case 1:
                    base[0, colIndex].Text = StringDecoder.Decode("\u000E?(7)z\u00163).");
                    base[0, colIndex].CellTipText = AppStrings2.WarningText;
                    base.ColStyles[colIndex].VerticalAlignment = GridVerticalAlignment.Middle;
                    // The cell type of each column also decides its comparer in ApplySort. This
                    // column's type has no entry in comparers, so it sorts with the grid's default
                    // comparison.
                    base.ColStyles[colIndex].CellType = StringDecoder.Decode("\u000E?(7)\u00163).\u00134<5");

                    base.ColStyles[colIndex].WrapText = false;
                    // Long text is cut with an ellipsis instead of wrapping, which keeps rows at
                    // their fixed height.
                    base.ColStyles[colIndex].Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
                    break;

                case 2:
                    base[0, colIndex].Text = StringDecoder.Decode("");
                    base[0, colIndex].CellTipText = AppStrings2.InfoText;
                    base.ColWidths[colIndex] = 100;
                    base.ColStyles[colIndex].CellType = StringDecoder.Decode("\u0008;.34=\u00134<5");
                    break;

                case 3:
                    base[0, colIndex].Text = StringDecoder.Decode("\u0016591");
                    base[0, colIndex].CellTipText = AppStrings2.SuccessText;
                    base.ColWidths[colIndex] = 50;
                    colStyleInfo = base.ColStyles[colIndex];
                    colStyleInfo.HorizontalAlignment = GridHorizontalAlignment.Center;
                    colStyleInfo.VerticalAlignment = GridVerticalAlignment.Middle;
                    colStyleInfo.CellType = StringDecoder.Decode("\u0016591\u00134<5");
                    // The check box stores the strings of true and false as its checked and
                    // unchecked values; TriState false allows only those two states.
                    colStyleInfo.CheckBoxOptions = new GridCheckBoxCellInfo(true.ToString(), false.ToString(), string.Empty, false);
                    colStyleInfo.TriState = false;
                    break;

                default:
                    // Reached only if ColCount is raised above 3 without a matching case here.
                    throw new ValidationException(StringDecoder.Decode(""));
            }
        }
    }

    private void RegisterCellTypes()
    {
        // This header cell model is what ApplySort assigns to the sorted column's header, and what
        // it checks for when clearing the previous one.
        base.CellModels.Add(StringDecoder.Decode("\u001956/74\u0012?;>?(\u0019?66"), new GridSortColumnHeaderCellModel(base.Model));
        base.CellModels.Add(StringDecoder.Decode("\u0008;.34=\u00134<5"), new TermCellModel(base.Model));

        // Columns 3 and 1 use custom renderers. Each wraps a stock model and gets this grid so it
        // can act on rows, as OnMouseDown and OnMouseUp do through IRowMouseHandler.
        base.CellRenderers.Add(StringDecoder.Decode("\u0016591\u00134<5"), new TermSelectionCellRenderer(this, new GridCheckBoxCellModel(base.Model)));
        base.CellRenderers.Add(StringDecoder.Decode("\u000E?(7)\u00163).\u00134<5"), new ClipboardTextCellRenderer(this, new GridTextBoxCellModel(base.Model)));
    }

    /// <summary>
    /// Sorts every row by column in direction and then rebuilds the view state. Selection and the
    /// current item are saved before the sort as items, because sorting reorders rows and makes
    /// saved indices stale; afterwards they are found again by text.
    /// </summary>
    private void ApplySort(int column, ListSortDirection direction)
    {
        // An open edit is committed before the rows are reordered.
        if (base.CurrentCell.IsEditing)
        {
            base.CurrentCell.EndEdit();
        }

        int row;

        // Finds the header that still has the sort-header type, from an earlier sort of another
        // column, and turns it back into a plain header with no direction. The loop stops at the
        // first match, since only one column carries that type at a time.
        for (row = 1; row <= base.ColCount; row++)
        {
            if (row != column && base[0, row].CellType == StringDecoder.Decode("\u001956/74\u0012?;>?(\u0019?66"))
            {
                base[0, row].Tag = null;
                base[0, row].CellType = StringDecoder.Decode("\u0012?;>?(");
                break;
            }
        }

        base[0, column].CellType = StringDecoder.Decode("\u001956/74\u0012?;>?(\u0019?66");
        base[0, column].Tag = direction;

        IList selectedItems = GetSelectedItems();
        TermItem currentItem = GetCurrentItem();

        IComparer comp;
        // The comparer is chosen by the cell type of the column's last row. With zero rows that is
        // the header cell, whose type was just changed and has no comparer, so the default sort
        // runs.
        if (comparers.Contains(base[base.RowCount, column].CellType))
        {
            comp = (IComparer)comparers[base[base.RowCount, column].CellType];

            base.Data.SortByColumn(column, direction, comp);
        }
        else
        {
            base.Data.SortByColumn(column, direction);
        }

        this.sortColumn = column;
        this.sortDirection = direction;

        Refresh(); // redraw

        base.Selections.Clear();

        foreach (TermItem item in selectedItems)
        {
            row = FindRow(item.Text);

            if (row != -1)
            {
                SelectRows(row, row);
            }
        }

        if (currentItem != null)
        {
            // Makes the old current item current again at its new row without selecting it. If its
            // text is not found, SelectRow treats -1 as row 1.
            SelectRow(FindRow(currentItem.Text), false, false);
        }
        // Hidden flags are recomputed per row after the reorder, so custom terms stay hidden where
        // they ended up.
        ApplyFilter();
    }

    /// <summary>
    /// Linear search, returning the first row whose item text equals name, or -1 when none does.
    /// Every row from 1 to RowCount must carry a TermItem in its row style Tag.
    /// </summary>
    private int FindRow(string name)
    {
        for (int row = 1; row <= base.RowCount; row++)
        {
            TermItem item = (TermItem) base.RowStyles[row].Tag;

            if (name.Equals(item.Text))
            {
                return row;
            }
        }

        return -1;
    }

    private void LoadState(Hashtable state)
    {
        ValidationException.RequireNonNull(new object[] { state });

        // A missing key falls back to column 2 or ascending. A present key must hold a boxed int
        // or a ListSortDirection, otherwise the cast throws.
        if (state.ContainsKey(StringDecoder.Decode("\u000E\u003F\u0028\u0037\u0029\u001D\u0028\u0033\u003E\u0005\u0029\u0035\u0028\u002E\u0019\u0035\u0036\u0013\u0034\u003E\u003F\u0022")))
        {
            this.sortColumn = (int) state[StringDecoder.Decode("\u000E\u003F\u0028\u0037\u0029\u001D\u0028\u0033\u003E\u0005\u0029\u0035\u0028\u002E\u0019\u0035\u0036\u0013\u0034\u003E\u003F\u0022")];
        }
        else
        {
            this.sortColumn = 2;
        }

        if (state.ContainsKey(StringDecoder.Decode("\u000E\u003F\u0028\u0037\u0029\u001D\u0028\u0033\u003E\u0005\u0029\u0035\u0028\u002E\u001E\u0033\u0028\u003F\u0039\u002E\u0035\u0034")))
        {
            this.sortDirection = (ListSortDirection) state[StringDecoder.Decode("\u000E\u003F\u0028\u0037\u0029\u001D\u0028\u0033\u003E\u0005\u0029\u0035\u0028\u002E\u001E\u0033\u0028\u003F\u0039\u002E\u0035\u0034")];
        }
        else
        {
            this.sortDirection = ListSortDirection.Ascending;
        }
    }

    /// <summary>
    /// Starts edit mode for the term of the current row
    /// </summary>
    private void StartEditing()
    {
        // required to get KeyDown events
        Focus();

        // Each precondition failure throws ValidationException: there is no current cell, the
        // current row's item is a custom term, or the move to column 1 is refused.
        if (!base.CurrentCell.HasCurrentCell)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        int row = base.CurrentCell.RowIndex;

        if (IsRowFiltered(row))
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        if (!base.CurrentCell.MoveTo(row, 1))
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        // Tab is captured during the edit, so OnKeyDown can return to column 1 on Tab instead of
        // leaving the control.
        base.WantTabKey = true;
        base.CurrentCell.ScrollInView();
        base.CurrentCell.Refresh();
        base.CurrentCell.BeginEdit();

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    /// <summary>
    /// Selects every visible row; SelectRows skips hidden ones.
    /// </summary>
    private void SelectAllRows()
    {
        base.BeginUpdate();
        base.Selections.Clear();
        SelectRows(1, base.RowCount);
        base.EndUpdate();

        this.Refresh();

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    private void ConfigureGrid()
    {
        GridStyleInfo tableStyle = new GridStyleInfo();

        ((ISupportInitialize)this).BeginInit();

        base.WantTabKey = false;
        base.AllowDragSelectedCols = false;
        base.EnableIntelliMouse = true;
        base.HScrollBehavior = GridScrollbarMode.Disabled;
        base.ResizeColsBehavior = GridResizeCellsBehavior.ResizeAll | GridResizeCellsBehavior.InsideGrid | GridResizeCellsBehavior.OutlineHeaders | GridResizeCellsBehavior.OutlineBounds;
        base.ResizeRowsBehavior = GridResizeCellsBehavior.ResizeAll | GridResizeCellsBehavior.InsideGrid | GridResizeCellsBehavior.OutlineHeaders | GridResizeCellsBehavior.OutlineBounds;
        base.TableStyle = tableStyle;
        this.VerticalThumbTrack = true;
        base.VScrollBehavior = GridScrollbarMode.Automatic;
        base.BorderStyle = BorderStyle.Fixed3D;
        base.RowCount = 0;
        // Allows whole-row, multi-row and Shift or keyboard selection, drawn with alpha blending;
        // OnCellDrawn relies on the blend colour for the current cell.
        base.AllowSelection = GridSelectionFlags.Row | GridSelectionFlags.Cell | GridSelectionFlags.Multiple | GridSelectionFlags.Shift | GridSelectionFlags.Keyboard | GridSelectionFlags.AlphaBlend;
        this.ListBoxSelectionMode = SelectionMode.MultiExtended;
        base.Properties.RowHeaders = false;
        base.Properties.DisplayVertLines = false;
        base.Properties.DisplayHorzLines = false;
        base.Properties.BackgroundColor = Color.White;

        GridStyleInfo headerStyle = base.BaseStylesMap[StringDecoder.Decode("\u001956/74z\u0012?;>?(")].StyleInfo;
        headerStyle.BackColor = FormStyler.ControlColor;
        headerStyle.Font.Bold = false;

        // Disables this base style. It is the same literal that ApplySort uses for headers that
        // are not sorted.
        base.BaseStylesMap[StringDecoder.Decode("\u0012?;>?(")].StyleInfo.Enabled = false;

        base.ForceCurrentCellMoveTo = true;

        // Clears the ResizeCells controller option; OnResizingColumns and OnResizingRows also
        // cancel any resize that still starts.
        base.ControllerOptions = base.ControllerOptions & ~GridControllerOptions.ResizeCells;

        ((ISupportInitialize)this).EndInit();

        base.CellToolTip.AutomaticDelay = 1000;
        base.CellToolTip.AutoPopDelay = 6000;
        base.CellToolTip.ReshowDelay = 250;
        base.CellToolTip.ShowAlways = true;
    }

    /// <summary>
    /// Hides each custom-term row when filterActive is true and shows every row otherwise. Rows
    /// move during sorting, so ApplySort calls this again after each reorder.
    /// </summary>
    private void ApplyFilter()
    {
        for (int row = 1; row <= base.RowCount; row++)
        {
            TermItem item = (TermItem) base.RowStyles[row].Tag;
            base.Model.Rows.Hidden[row] = filterActive && item.IsCustomTerm();
        }
    }

    /// <summary>
    /// Makes the first visible row at or after startRow current, or else the nearest visible row
    /// before it, and keeps the existing selection. startRow -1 means row 1. If no row is visible,
    /// targetRow stays 0.
    /// </summary>
    private void SelectRow(int startRow, bool scrollInView, bool select)
    {
        if (startRow == -1)
        {
            startRow = 1;
        }

        int targetRow = 0;

        // select the first visible row which has an index >= startRow
        for (int row = startRow; row <= base.RowCount; row++)
        {
            if (!base.Rows.Hidden[row])
            {
                targetRow = row;

                break;
            }
        }

        // if all following rows are not visible, select the last visible one
        if (targetRow == 0)
        {
            for (int row = startRow - 1; row > 0; row--)
            {
                if (!base.Rows.Hidden[row])
                {
                    targetRow = row;

                    break;
                }
            }
        }

        // Selected rows are saved before the move and added back after it, because moving the
        // current cell changes the selection.
        GridRangeInfoList selectedRows = base.Selections.GetSelectedRows(false, false);
        base.Selections.Clear();

        base.CurrentCell.MoveTo(GridRangeInfo.Cell(targetRow, 1), GridSetCurrentCellOptions.ScrollInView);

        foreach (GridRangeInfo range in selectedRows)
        {
            SelectRows(range.Top, range.Bottom);
        }

        if (targetRow > 0)
        {
            // The target row is selected only when select is true and no other row ended up
            // selected, so an existing multi-selection is kept as is.
            if (select && !HasSelection() && !base.Rows.Hidden[targetRow])
            {
                SelectRows(targetRow, targetRow);
            }
        }

        if (scrollInView)
        {
            base.CurrentCell.ScrollInView();
        }
    }

    private void SelectRows(int fromRow, int toRow)
    {
        // Rejects reversed or out-of-range bounds; row 0 passes the check.
        if (fromRow > toRow || fromRow < 0 || fromRow > base.RowCount || toRow < 0 || toRow > base.RowCount)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        for (int row = fromRow; row <= toRow; row++)
        {
            // Hidden rows are never added, which keeps filtered items out of the selection.
            if (!base.Rows.Hidden[row])
            {
                base.Selections.Add(GridRangeInfo.Row(row));
            }
        }
    }

    public void SetContextMenuEnabled(bool enabled)
    {
        if (enabled)
        {
            // The menu is attached only when none is set, so enabling it repeatedly reuses the
            // same menu object.
            if (this.ContextMenu == null)
            {
                this.ContextMenu = termContextMenu;
            }
        }
        else
        {
            this.ContextMenu = null;
        }
    }

    public bool IsEditingFirstColumn()
    {
        return base.CurrentCell.IsEditing
               && base.CurrentCell.ColIndex == 1;
    }

    public bool HasSelection()
    {
        return (base.Selections.Count > 0);
    }

    /// <summary>
    /// Collects the item of every row in each selected range, in range order. Rows whose Tag is not
    /// a TermItem, such as the header, are skipped.
    /// </summary>
    public ArrayList GetSelectedItems()
    {
        ArrayList items = new ArrayList();

        foreach (GridRangeInfo range in base.Selections.Ranges)
        {
            for (int row = range.Top; row <= range.Bottom; row++)
            {
                TermItem item = base.RowStyles[row].Tag as TermItem;
                if (item != null)
                {
                    items.Add(item);
                }
            }
        }

        return items;
    }

    /**
    * @returns the 'currently selected term', i.e. the term of the current cell's row 
    */
    public TermItem GetCurrentItem()
    {
        // Returns null when the current row is hidden, so callers must handle a missing current
        // item.
        if (base.Rows.Hidden[base.CurrentCell.RowIndex])
        {
            return null;
        }
        else
        {
            return (TermItem) base.RowStyles[base.CurrentCell.RowIndex].Tag;
        }
    }

    /// <summary>
    /// Counts every row, hidden ones included.
    /// </summary>
    public int GetItemCount()
    {
        return base.RowCount;
    }

    public bool HasVisibleRows()
    {

        for (int row = 1; row <= base.RowCount; row++)
        {
            if (!base.Rows.Hidden[row])
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Returns true for more than one selected range, for one range spanning several rows, or for a
    /// single selected row that is not the current item's row. Returns true as well when no visible
    /// current item exists.
    /// </summary>
    public bool HasMultiSelection()
    {

        switch (base.Selections.Count)
        {
            case 0:
                return false;

            case 1:
                GridRangeInfo range = base.Selections.Ranges[0];
                if (range.Top != range.Bottom)
                {
                    return true;
                }

                // if the selected range is only one row, we check if this row is different from the 'currently selected term'
                TermItem current = GetCurrentItem();
                if (current == null)
                {
                    return true;
                }

                return (!(range.Top == FindRow(current.Text)));

            default:
                return true;
        }
    }

    /// <summary>
    /// Cell renderers that react to mouse presses on a row implement this interface.
    /// </summary>
    public interface IRowMouseHandler
    {
        /// <summary>
        /// isNewRow is true when the press lands on a row other than the current one.
        /// </summary>
        void MouseDown(MouseEventArgs args, bool isNewRow);
        void MouseUp(MouseEventArgs args);
    }

    #region Comparers for terms

    /// <summary>
    /// Orders rows by the TermItem stored as the cell value: higher Rating first, then ascending by
    /// Text. Example: ratings 5 and 3 compare as -(5.CompareTo(3)) = -1, so the rating-5 row sorts
    /// first. Any value that is not a TermItem throws.
    /// </summary>
    private class RowTimeComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            GridStyleInfoStore xStyleInfoStore = x as GridStyleInfoStore;
            GridStyleInfoStore yStyleInfoStore = y as GridStyleInfoStore;

            object xValue = null;
            object yValue = null;

            if (xStyleInfoStore != null)
            {
                xValue = xStyleInfoStore.GetValue(GridStyleInfoStore.CellValueProperty);
            }

            if (yStyleInfoStore != null)
            {
                yValue = yStyleInfoStore.GetValue(GridStyleInfoStore.CellValueProperty);
            }

            if (xValue is TermItem && yValue is TermItem)
            {
                TermItem xItem = (TermItem) xValue;
                TermItem yItem = (TermItem) yValue;

                int cmp = -(xItem.Rating.CompareTo(yItem.Rating));

                if (cmp == 0)
                {
                    cmp = xItem.Text.CompareTo(yItem.Text);
                }

                return cmp;
            }

            throw new ValidationException(StringDecoder.Decode(""));
        }

        #endregion
    }

    /// <summary>
    /// Orders rows with custom terms first, since true.CompareTo(false) is 1 and negating it gives
    /// -1, and then ascending by Text. Cell values must both be TermItem objects, otherwise it
    /// throws.
    /// </summary>
    private class RowNameComparer : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            GridStyleInfoStore xStyleInfoStore = x as GridStyleInfoStore;
            GridStyleInfoStore yStyleInfoStore = y as GridStyleInfoStore;

            object xValue = null;
            object yValue = null;

            if (xStyleInfoStore != null)
            {
                xValue = xStyleInfoStore.GetValue(GridStyleInfoStore.CellValueProperty);
            }

            if (yStyleInfoStore != null)
            {
                yValue = yStyleInfoStore.GetValue(GridStyleInfoStore.CellValueProperty);
            }

            if (xValue is TermItem && yValue is TermItem)
            {
                TermItem xItem = (TermItem) xValue;
                TermItem yItem = (TermItem) yValue;

                int cmp = -(xItem.IsCustomTerm().CompareTo(yItem.IsCustomTerm()));

                if (cmp == 0)
                {
                    cmp = xItem.Text.CompareTo(yItem.Text);
                }

                return cmp;
            }

            throw new ValidationException(StringDecoder.Decode(""));
        }

        #endregion
    }

    #endregion
}
