/*
 * Contract for formatting a Syncfusion grid column and giving preferred cell sizes.
 */
using Syncfusion.Windows.Forms.Grid;

public interface IGridColumnFormatter {
  void Format (GridBoundColumn column);
  int PreferredCellHeight { get; }
  int PreferredCellWidth { get; }
}
