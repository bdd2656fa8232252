// Stands in for the current cell of the Syncfusion grid (Syncfusion.Windows.Forms.Grid.GridCurrentCell).
// The current cell is where the keyboard works. When it is active its renderer is initialized for it and can
// edit it; moving away deactivates it, which saves (or, when discarded, drops) an edit.
using System;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
	public class GridCurrentCell
	{
		private readonly GridControlBase grid;
		private GridCellRendererBase renderer;

		internal GridCurrentCell(GridControlBase grid)
		{
			this.grid = grid;
		}

		public int RowIndex { get; private set; }

		public int ColIndex { get; private set; }

		public bool HasCurrentCell { get; private set; }

		/// <summary>The renderer of the current cell while it is active, else null.</summary>
		internal GridCellRendererBase Renderer
		{
			get
			{
				return renderer;
			}
		}

		public bool IsEditing
		{
			get
			{
				return renderer != null && renderer.IsEditingCell;
			}
		}

		/// <summary>Whether a MoveTo is under way (its hooks run).</summary>
		public bool IsInMoveTo { get; private set; }

		public int MoveFromRowIndex { get; private set; }

		public int MoveToRowIndex { get; private set; }

		/// <summary>Whether the cell that the move leaves was active.</summary>
		public bool MoveFromActiveState { get; private set; }

		public bool HasCurrentCellAt(int row)
		{
			return HasCurrentCell && RowIndex == row;
		}

		public bool HasCurrentCellAt(int row, int col)
		{
			return HasCurrentCell && RowIndex == row && ColIndex == col;
		}

		public bool MoveTo(int row, int col)
		{
			return MoveTo(row, col, GridSetCurrentCellOptions.None);
		}

		public bool MoveTo(GridRangeInfo range, GridSetCurrentCellOptions options)
		{
			return MoveTo(range.Top, range.Left, options);
		}

		/// <summary>
		/// Makes the cell (the top left cell of its spanned range) the current one and activates it. Fails for a
		/// cell outside the body, a hidden row or a disabled cell, when the moving hook cancels, or when the old
		/// cell cannot be left (and the grid does not force the move).
		/// </summary>
		public bool MoveTo(int row, int col, GridSetCurrentCellOptions options)
		{
			if (row < 1 || row > grid.RowCount || col < 1 || col > grid.ColCount || grid.Model.IsHidden(row))
			{
				return false;
			}
			GridRangeInfo covered = grid.Model.CoveredRanges.Find(row, col);
			if (covered != null)
			{
				row = covered.Top;
				col = covered.Left;
			}
			if (!grid[row, col].Enabled)
			{
				return false;
			}
			if (HasCurrentCellAt(row, col))
			{
				if (renderer == null)
				{
					Activate();
				}
				Finish(row, options);
				return true;
			}
			GridCurrentCellMovingEventArgs moving = new GridCurrentCellMovingEventArgs(options);
			grid.RaiseCurrentCellMoving(moving);
			if (moving.Cancel)
			{
				return false;
			}
			options = moving.Options;
			int oldRow = RowIndex;
			IsInMoveTo = true;
			MoveFromRowIndex = RowIndex;
			MoveToRowIndex = row;
			MoveFromActiveState = renderer != null;
			try
			{
				if (!Deactivate(false, grid.ForceCurrentCellMoveTo))
				{
					return false;
				}
				RowIndex = row;
				ColIndex = col;
				HasCurrentCell = true;
				Activate();
			}
			finally
			{
				IsInMoveTo = false;
			}
			if ((options & GridSetCurrentCellOptions.Silent) == 0)
			{
				grid.InvalidateRow(oldRow);
			}
			Finish(row, options);
			return true;
		}

		private void Finish(int row, GridSetCurrentCellOptions options)
		{
			if ((options & GridSetCurrentCellOptions.Silent) == 0)
			{
				grid.InvalidateRow(row);
			}
			if ((options & GridSetCurrentCellOptions.ScrollInView) != 0)
			{
				ScrollInView();
			}
			if ((options & GridSetCurrentCellOptions.SetFocus) != 0)
			{
				grid.Focus();
			}
		}

		/// <summary>Activates the current cell unless the activating hook cancels.</summary>
		private bool Activate()
		{
			GridCurrentCellActivatingEventArgs activating = new GridCurrentCellActivatingEventArgs();
			grid.RaiseCurrentCellActivating(activating);
			if (activating.Cancel)
			{
				return false;
			}
			renderer = grid.GetCellRenderer(RowIndex, ColIndex);
			renderer.Activate(RowIndex, ColIndex);
			grid.RaiseCurrentCellActivated();
			return true;
		}

		public void ScrollInView()
		{
			if (HasCurrentCell)
			{
				grid.ScrollCellInView(RowIndex, ColIndex);
			}
		}

		/// <summary>Starts editing the current cell, if its renderer edits.</summary>
		public bool BeginEdit()
		{
			if (!HasCurrentCell || (renderer == null && !Activate()))
			{
				return false;
			}
			return renderer.IsEditingCell || renderer.BeginEdit();
		}

		/// <summary>Ends an edit, saving it; false if the renderer refused to save.</summary>
		public bool EndEdit()
		{
			return renderer == null || !renderer.IsEditingCell || renderer.EndEdit();
		}

		/// <summary>Ends an edit without saving it.</summary>
		public void CancelEdit()
		{
			if (renderer != null && renderer.IsEditingCell)
			{
				renderer.CancelEdit();
			}
		}

		/// <summary>Deactivates the current cell (it stays current), saving or dropping an edit.</summary>
		public bool Deactivate(bool discardChanges)
		{
			return Deactivate(discardChanges, false);
		}

		private bool Deactivate(bool discardChanges, bool force)
		{
			if (renderer == null)
			{
				return true;
			}
			GridCellRendererBase leaving = renderer;
			leaving.CloseDropDown();
			if (!discardChanges && leaving.Deactivating())
			{
				if (!force)
				{
					return false;
				}
				discardChanges = true;
			}
			if (leaving.IsEditingCell)
			{
				if (discardChanges)
				{
					leaving.CancelEdit();
				}
				else if (!leaving.EndEdit())
				{
					if (!force)
					{
						return false;
					}
					leaving.CancelEdit();
				}
			}
			renderer = null;
			grid.RaiseCurrentCellDeactivated(RowIndex);
			grid.InvalidateRow(RowIndex);
			return true;
		}

		/// <summary>Redraws the current cell and reloads its value into the renderer.</summary>
		public void Refresh()
		{
			if (renderer != null && !renderer.IsEditingCell)
			{
				renderer.Activate(RowIndex, ColIndex);
			}
			if (HasCurrentCell)
			{
				grid.InvalidateRow(RowIndex);
			}
		}

		/// <summary>Rows from..to were removed: follow the current cell's row, or drop it when it went.</summary>
		internal void RowsRemoved(int from, int to)
		{
			if (!HasCurrentCell || RowIndex < from)
			{
				return;
			}
			if (RowIndex > to)
			{
				RowIndex -= to - from + 1;
				return;
			}
			if (renderer != null)
			{
				if (renderer.IsEditingCell)
				{
					renderer.CancelEdit();
				}
				renderer = null;
				grid.RaiseCurrentCellDeactivated(RowIndex);
			}
			RowIndex = Math.Min(from, grid.RowCount);
			HasCurrentCell = RowIndex >= 1;
			if (!HasCurrentCell)
			{
				return;
			}
			GridRangeInfo covered = grid.Model.CoveredRanges.Find(RowIndex, ColIndex);
			if (covered != null)
			{
				RowIndex = covered.Top;
				ColIndex = covered.Left;
			}
			if (!grid.Model.IsHidden(RowIndex) && grid[RowIndex, ColIndex].Enabled)
			{
				Activate();
			}
		}
	}
}
