// SHELL: temporary compile surface on the skeleton branch; replaced by the grid replacement in stubs/.
// Minimal Syncfusion API surface needed by SortableGridControl.cs, ui.cs (1-747), FormStyler.cs, IGridColumnFormatter.cs.
// Signatures only (bodies are placeholders); compiled against the real project files to prove completeness.
using System; using System.Collections; using System.ComponentModel; using System.Drawing; using System.Windows.Forms;

namespace Syncfusion.Styles { public class StyleInfoProperty {} }
namespace Syncfusion.Drawing { }   // imported by ui.cs:8 but nothing from it is used

namespace Syncfusion.Windows.Forms
{
    public static class ExceptionManager
    {
        public static bool PassThroughExceptions { get; set; }                      // SortableGridControl.cs:54
        public static bool RaiseExceptionCatched(object sender, Exception e) { return false; } // SGC:233.. ui.cs:440
    }
    public class PopupControlContainer : Panel { public void FocusParent() {} }    // ui.cs:78
    public class PopupClosedEventArgs : EventArgs {}                                // ui.cs:81
}

namespace Syncfusion.Windows.Forms.Grid
{
    using Syncfusion.Styles; using Syncfusion.Windows.Forms;

    // ---------- enums / flags ----------
    public enum GridBorderStyle { None, Solid, DashDot }
    [Flags] public enum GridSetCurrentCellOptions { None = 0, ScrollInView = 1, SetFocus = 2, Silent = 4 }
    public enum GridShowCurrentCellBorder { HideAlways }
    public enum GridCellActivateAction { None }
    public enum GridScrollbarMode { Disabled, Automatic }
    [Flags] public enum GridResizeCellsBehavior { None = 0, ResizeAll = 1, InsideGrid = 2, OutlineHeaders = 4, OutlineBounds = 8 }
    [Flags] public enum GridSelectionFlags { None = 0, Row = 1, Cell = 2, Multiple = 4, Shift = 8, Keyboard = 16, AlphaBlend = 32 }
    [Flags] public enum GridControllerOptions { None = 0, ResizeCells = 1, All = 0xFFFF }
    public enum GridRangeOptions { None, MergeAllSpannedCells }
    public enum GridVerticalAlignment { Top, Middle, Bottom }
    public enum GridHorizontalAlignment { Left, Center, Right }
    public enum GridShowButtons { Hide, Show, ShowCurrentCell, ShowCurrentRow }
    public enum GridQueryBounds { Width, Height }

    // ---------- style objects ----------
    public class GridBorder { public GridBorder(GridBorderStyle s) {} public GridBorder(GridBorderStyle s, Color c) {} }
    public class GridBordersInfo { public GridBorder Top, Bottom, Left, Right; }
    public class GridFontInfo { public bool Bold { get; set; } }
    public class GridCheckBoxCellInfo { public GridCheckBoxCellInfo(string checkedValue, string uncheckedValue, string indeterminateValue, bool flatLook) {} }
    public class GridStyleInfo
    {
        public object Tag { get; set; } public string Text { get; set; } public string CellTipText { get; set; }
        public string CellType { get; set; } public object CellValue { get; set; } public GridCellModelBase CellModel { get { return null; } }
        public GridVerticalAlignment VerticalAlignment { get; set; } public GridHorizontalAlignment HorizontalAlignment { get; set; }
        public bool WrapText { get; set; } public StringTrimming Trimming { get; set; } public GridCheckBoxCellInfo CheckBoxOptions { get; set; } public bool TriState { get; set; }
        public Color BackColor { get; set; } public Color TextColor { get; set; } public GridFontInfo Font { get { return null; } } public bool Enabled { get; set; }
        public GridBordersInfo Borders { get { return null; } } public GridShowButtons ShowButtons { get; set; }
    }
    public class GridStyleInfoStore { public static readonly StyleInfoProperty CellValueProperty = null; public object GetValue(StyleInfoProperty p) { return null; } }
    public class GridBaseStyle { public GridStyleInfo StyleInfo { get { return null; } } }
    public class GridBaseStylesMap { public GridBaseStyle this[string name] { get { return null; } } }
    public class GridStyleInfoCollection { public GridStyleInfo this[int i] { get { return null; } } public int Count { get { return 0; } } } // RowStyles / ColStyles

    // ---------- ranges / selection ----------
    public class GridRangeInfo { public static GridRangeInfo Row(int r) { return null; } public static GridRangeInfo Rows(int f, int t) { return null; } public static GridRangeInfo Cell(int r, int c) { return null; } public int Top { get { return 0; } } public int Bottom { get { return 0; } } }
    public class GridRangeInfoList : IEnumerable { public bool AnyRangeContains(GridRangeInfo r) { return false; } public bool AnyRangeIntersects(GridRangeInfo r) { return false; } public GridRangeInfo this[int i] { get { return null; } } public IEnumerator GetEnumerator() { return null; } }
    public class GridModelSelections { public void Clear() {} public void Add(GridRangeInfo r) {} public void Remove(GridRangeInfo r) {} public GridRangeInfoList Ranges { get { return null; } } public int Count { get { return 0; } } public GridRangeInfoList GetSelectedRows(bool includeCurrent, bool considerCurrentCell) { return null; } }

    // ---------- model ----------
    public class GridHiddenIndexer { public bool this[int i] { get { return false; } set {} } }
    public class GridModelRowColOperations { public GridHiddenIndexer Hidden { get { return null; } } public bool RemoveRange(int from, int to) { return true; } }
    public class GridModelOptions { public GridShowCurrentCellBorder ShowCurrentCellBorderBehavior { get; set; } public GridCellActivateAction ActivateCurrentCellBehavior { get; set; } }
    public class GridModel { public GridModelOptions Options { get { return null; } } public GridModelRowColOperations Rows { get { return null; } } }
    public class GridData { public void SortByColumn(int col, ListSortDirection dir) {} public void SortByColumn(int col, ListSortDirection dir, IComparer comparer) {} }
    public class GridColWidthsCollection { public int this[int i] { get { return 0; } set {} } public int GetTotal(int from, int to) { return 0; } }
    public class GridProperties { public bool RowHeaders { get; set; } public bool DisplayVertLines { get; set; } public bool DisplayHorzLines { get; set; } public Color BackgroundColor { get; set; } }
    public class GridCellModelCollection { public void Add(string cellType, GridCellModelBase model) {} }
    public class GridCellRendererCollection { public void Add(string cellType, GridCellRendererBase renderer) {} }

    // ---------- current cell ----------
    public class GridCurrentCell
    {
        public int RowIndex { get { return 0; } } public int ColIndex { get { return 0; } }
        public bool IsEditing { get { return false; } } public bool HasCurrentCell { get { return false; } }
        public bool IsInMoveTo { get { return false; } } public int MoveToRowIndex { get { return 0; } } public int MoveFromRowIndex { get { return 0; } } public bool MoveFromActiveState { get { return false; } }
        public void ScrollInView() {} public void CancelEdit() {} public bool EndEdit() { return true; } public bool BeginEdit() { return true; } public void Refresh() {}
        public bool Deactivate(bool discardChanges) { return true; }
        public bool HasCurrentCellAt(int row) { return false; } public bool HasCurrentCellAt(int row, int col) { return false; }
        public bool MoveTo(int row, int col) { return true; } public bool MoveTo(int row, int col, GridSetCurrentCellOptions o) { return true; } public bool MoveTo(GridRangeInfo r, GridSetCurrentCellOptions o) { return true; }
    }

    // ---------- event args ----------
    public class GridCellClickEventArgs : CancelEventArgs { public MouseEventArgs MouseEventArgs { get { return null; } } public int RowIndex { get { return 0; } } public int ColIndex { get { return 0; } } }
    public class GridRowColSizeEventArgs : EventArgs { public int Index { get { return 0; } } public int Size { get; set; } public bool Handled { get; set; } }
    public class GridResizingColumnsEventArgs : CancelEventArgs {}
    public class GridResizingRowsEventArgs : CancelEventArgs {}
    public class GridPasteCellTextEventArgs : CancelEventArgs {}
    public class GridDrawCellEventArgs : EventArgs { public int RowIndex { get { return 0; } } public int ColIndex { get { return 0; } } public Graphics Graphics { get { return null; } } public Rectangle Bounds { get { return Rectangle.Empty; } } }
    public class GridCurrentCellMovingEventArgs : CancelEventArgs { public GridSetCurrentCellOptions Options { get; set; } }
    public class GridPrepareViewStyleInfoEventArgs : EventArgs { public int RowIndex { get { return 0; } } public int ColIndex { get { return 0; } } public GridStyleInfo Style { get { return null; } } }
    public class GridCurrentCellDeactivatedEventArgs : EventArgs { public int RowIndex { get { return 0; } } }
    public class GridRowColHiddenEventArgs : EventArgs { public bool Success { get { return true; } } public int From { get { return 0; } } public int To { get { return 0; } } }
    public class GridSelectionChangingEventArgs : CancelEventArgs {}
    public class GridSelectionChangedEventArgs : EventArgs {}
    public class GridCurrentCellActivatingEventArgs : CancelEventArgs {}

    // ---------- controls ----------
    public class GridControlBase : Control, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() {} void ISupportInitialize.EndInit() {}
        public bool ThemesEnabled { get; set; }                                                  // FormStyler.cs:22
        public GridModel Model { get { return null; } }
        public GridCurrentCell CurrentCell { get { return null; } }
        public GridCellRendererBase CurrentCellRenderer { get { return null; } }
        public int RowCount { get; set; } public int ColCount { get; set; } public int DefaultColWidth { get; set; }
        public GridModelSelections Selections { get { return null; } }
        public GridModelRowColOperations Rows { get { return null; } }
        public Color AlphaBlendSelectionColor { get { return Color.Empty; } }
        public GridStyleInfo this[int row, int col] { get { return null; } }
        public GridColWidthsCollection ColWidths { get { return null; } }
        public void BeginUpdate() {} public void EndUpdate() {}
        public bool PointToRowCol(Point pt, out int row, out int col) { row = col = 0; return false; }
        public GridCellRendererBase GetCellRenderer(int row, int col) { return null; }
        public int GetColWidth(int col) { return 0; }
        public bool RefreshRange(GridRangeInfo r, GridRangeOptions o) { return true; }
        public bool WantTabKey { get; set; } public bool AllowDragSelectedCols { get; set; } public bool EnableIntelliMouse { get; set; }
        public GridScrollbarMode HScrollBehavior { get; set; } public GridScrollbarMode VScrollBehavior { get; set; } public bool VerticalThumbTrack { get; set; }
        public GridResizeCellsBehavior ResizeColsBehavior { get; set; } public GridResizeCellsBehavior ResizeRowsBehavior { get; set; }
        public BorderStyle BorderStyle { get; set; } public GridSelectionFlags AllowSelection { get; set; } public SelectionMode ListBoxSelectionMode { get; set; }
        public GridProperties Properties { get { return null; } } public GridBaseStylesMap BaseStylesMap { get { return null; } }
        public bool ForceCurrentCellMoveTo { get; set; } public GridControllerOptions ControllerOptions { get; set; } public ToolTip CellToolTip { get { return null; } }
        public bool VScroll { get; set; } public bool HScroll { get; set; }                       // DocumentGridPanel.cs (via DocumentGrid)
        // virtual hooks overridden by SortableGridControl
        protected virtual void OnCellClick(GridCellClickEventArgs e) {}
        protected virtual void OnQueryRowHeight(GridRowColSizeEventArgs e) {} protected virtual void OnQueryColWidth(GridRowColSizeEventArgs e) {}
        protected virtual void OnResizingColumns(GridResizingColumnsEventArgs e) {} protected virtual void OnResizingRows(GridResizingRowsEventArgs e) {}
        protected virtual void OnPasteCellText(GridPasteCellTextEventArgs e) {} protected virtual void OnCellDrawn(GridDrawCellEventArgs e) {}
        protected virtual void OnCurrentCellMoving(GridCurrentCellMovingEventArgs e) {} protected virtual void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e) {}
        protected virtual void OnCurrentCellDeactivated(GridCurrentCellDeactivatedEventArgs e) {} protected virtual void OnCurrentCellActivated(EventArgs e) {}
        protected virtual void OnRowsHidden(GridRowColHiddenEventArgs e) {} protected virtual void OnSelectionChanging(GridSelectionChangingEventArgs e) {}
        protected virtual void OnCurrentCellActivating(GridCurrentCellActivatingEventArgs e) {} protected virtual void OnSelectionChanged(GridSelectionChangedEventArgs e) {}
    }
    public class GridControl : GridControlBase
    {
        public GridStyleInfoCollection RowStyles { get { return null; } } public GridStyleInfoCollection ColStyles { get { return null; } }
        public GridStyleInfo TableStyle { get; set; } public GridData Data { get { return null; } }
        public GridCellModelCollection CellModels { get { return null; } } public GridCellRendererCollection CellRenderers { get { return null; } }
    }
    public class GridDataBoundGrid : GridControlBase {}   // assumed base of the missing DocumentGrid
    public class GridBoundColumn { public GridStyleInfo StyleInfo { get { return null; } } }

    // ---------- cell models ----------
    public class GridCellModelBase
    {
        public GridCellModelBase(GridModel grid) {}
        public GridControlBase Grid { get { return null; } }
        public Size ButtonBarSize { get { return Size.Empty; } }
        public virtual GridCellRendererBase CreateRenderer(GridControlBase control) { return null; }
        public virtual string GetFormattedText(GridStyleInfo style, object value, int textInfo) { return null; }
        protected virtual Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds) { return Size.Empty; }
    }
    public class GridStaticCellModel : GridCellModelBase { public GridStaticCellModel(GridModel g) : base(g) {} }
    public class GridTextBoxCellModel : GridStaticCellModel { public GridTextBoxCellModel(GridModel g) : base(g) {} }
    public class GridCheckBoxCellModel : GridCellModelBase { public GridCheckBoxCellModel(GridModel g) : base(g) {} }
    public class GridSortColumnHeaderCellModel : GridCellModelBase { public GridSortColumnHeaderCellModel(GridModel g) : base(g) {} }

    // ---------- renderers ----------
    public class GridCellButton {}
    public class GridCellComboBoxButton : GridCellButton { public GridCellComboBoxButton(GridCellRendererBase r) {} }
    public class GridCellRendererBase
    {
        public GridCellRendererBase(GridControlBase grid, GridCellModelBase model) {}
        public GridControlBase Grid { get { return null; } } public GridCellModelBase Model { get { return null; } } public GridCurrentCell CurrentCell { get { return null; } }
        public string ControlText { get; set; }
        protected virtual void OnInitialize(int rowIndex, int colIndex) {}
        protected virtual void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style) {}
        protected virtual Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds) { return innerBounds; }
        protected virtual void OnKeyDown(KeyEventArgs e) {}
        protected virtual bool OnQueryShowButtons(int rowIndex, int colIndex, GridStyleInfo style) { return false; }
        protected virtual bool OnSaveChanges() { return true; } protected virtual bool OnStartEditing() { return true; }
        protected virtual bool OnDeactivating() { return false; } protected virtual void OnEditingComplete() {}
    }
    public class GridStaticCellRenderer : GridCellRendererBase { public GridStaticCellRenderer(GridControlBase g, GridCellModelBase m) : base(g, m) {} }
    public class GridTextBoxCellRenderer : GridStaticCellRenderer
    {
        public GridTextBoxCellRenderer(GridControlBase g, GridCellModelBase m) : base(g, m) {}
        public bool DisableTextBox { get; set; } public string TextBoxText { get { return null; } } public TextBoxBase TextBox { get { return null; } } public bool IsEditing { get { return false; } }
    }
    public class GridDropDownCellRenderer : GridTextBoxCellRenderer
    {
        public GridDropDownCellRenderer(GridControlBase g, GridCellModelBase m) : base(g, m) {}
        public GridCellButton DropDownButton { get; set; } public Control DropDownContainer { get { return null; } } public bool IsDroppedDown { get { return false; } }
        public virtual void DropDownContainerShowingDropDown(object sender, CancelEventArgs e) {}
        public virtual void DropDownContainerShowedDropDown(object sender, EventArgs e) {}
        public virtual void DropDownContainerCloseDropDown(object sender, PopupClosedEventArgs e) {}
        protected virtual void InitializeDropDownContainer() {}
        protected void NotifyShowedDropDown() {}
    }
    public class GridComboBoxListBoxPart : ListBox {}
}
