// Stands in for the cell renderers of the Syncfusion grid (Syncfusion.Windows.Forms.Grid): GridCellRendererBase
// and the static, text box, check box, header, sort header and drop-down renderers, their buttons and the list
// part of a drop-down. A renderer draws the cells of its type and, for the current cell, holds its text
// (ControlText), edits it and shows its drop-down; its protected hooks are where cell types change that.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Grid
{
	public class GridCellRendererBase
	{
		private static readonly GridCellButton[] NoButtons = new GridCellButton[0];

		private int rowIndex = -1;
		private int colIndex = -1;
		private string controlText = string.Empty;

		public GridCellRendererBase(GridControlBase grid, GridCellModelBase cellModel)
		{
			Grid = grid;
			Model = cellModel;
		}

		public GridControlBase Grid { get; }

		public GridCellModelBase Model { get; }

		public GridCurrentCell CurrentCell
		{
			get
			{
				return Grid.CurrentCell;
			}
		}

		/// <summary>The text of the current cell as the renderer holds it (while editing, the edited text).</summary>
		public string ControlText
		{
			get
			{
				return controlText;
			}
			set
			{
				controlText = value ?? string.Empty;
				ControlTextChanged();
			}
		}

		internal int RowIndex
		{
			get
			{
				return rowIndex;
			}
		}

		internal int ColIndex
		{
			get
			{
				return colIndex;
			}
		}

		internal virtual GridCellButton[] Buttons
		{
			get
			{
				return NoButtons;
			}
		}

		#region Hooks

		/// <summary>The cell became the active current cell: loads its text into ControlText.</summary>
		protected virtual void OnInitialize(int rowIndex, int colIndex)
		{
			GridStyleInfo style = Grid[rowIndex, colIndex];
			controlText = Model.GetFormattedText(style, style.CellValue, 0);
		}

		/// <summary>Draws the cell's content (its text) into the client rectangle.</summary>
		protected virtual void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			Rectangle text = Rectangle.Inflate(clientRectangle, -GridCellModelBase.Margins.Width, -GridCellModelBase.Margins.Height);
			CellTextPaint.Draw(g, Model.GetFormattedText(style, style.CellValue, 0), style.GetFont(Grid.Font), text, style);
		}

		/// <summary>Splits the cell into its client rectangle and, at the right, its buttons' rectangles.</summary>
		protected virtual Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
		{
			Rectangle client = innerBounds;
			if (buttonsBounds.Length == 0)
			{
				return client;
			}
			int barWidth = Model.ButtonBarSize.Width > 0 ? Model.ButtonBarSize.Width : buttonsBounds.Length * SystemInformation.VerticalScrollBarWidth;
			int width = barWidth / buttonsBounds.Length;
			int height = Math.Min(client.Height, Grid.Font.Height + 5);
			client.Width -= barWidth;
			for (int i = 0; i < buttonsBounds.Length; i++)
			{
				buttonsBounds[i] = new Rectangle(client.Right + i * width, client.Top, width, height);
			}
			return client;
		}

		/// <summary>A key went down while the cell is current (in the grid, or in the cell's editor).</summary>
		protected virtual void OnKeyDown(KeyEventArgs e)
		{
		}

		/// <summary>Whether the cell shows its buttons: always, or only as the current cell.</summary>
		protected virtual bool OnQueryShowButtons(int rowIndex, int colIndex, GridStyleInfo style)
		{
			return style.ShowButtons == GridShowButtons.Show || CurrentCell.HasCurrentCellAt(rowIndex, colIndex);
		}

		/// <summary>Saves ControlText into the cell; false keeps the edit going.</summary>
		protected virtual bool OnSaveChanges()
		{
			Grid[rowIndex, colIndex].Text = controlText;
			return true;
		}

		/// <summary>Editing is about to start; false refuses it.</summary>
		protected virtual bool OnStartEditing()
		{
			return true;
		}

		/// <summary>The current cell is about to be left; true refuses it.</summary>
		protected virtual bool OnDeactivating()
		{
			return false;
		}

		/// <summary>Editing ended (saved or dropped): the cell is redrawn with the grid's own cursor.</summary>
		protected virtual void OnEditingComplete()
		{
			Grid.Cursor = Cursors.Default;
			Grid.InvalidateCell(rowIndex, colIndex);
		}

		#endregion

		#region What the Grid asks of a renderer

		internal void Activate(int row, int col)
		{
			rowIndex = row;
			colIndex = col;
			OnInitialize(row, col);
		}

		internal Rectangle Layout(int row, int col, GridStyleInfo style, Rectangle bounds, out Rectangle[] buttonsBounds)
		{
			Rectangle inner = new Rectangle(bounds.Left, bounds.Top, Math.Max(0, bounds.Width - 1), Math.Max(0, bounds.Height - 1));
			buttonsBounds = new Rectangle[Buttons.Length];
			return OnLayout(row, col, style, inner, buttonsBounds);
		}

		internal void Draw(Graphics g, Rectangle bounds, int row, int col, GridStyleInfo style)
		{
			using (SolidBrush back = new SolidBrush(style.BackColor))
			{
				g.FillRectangle(back, bounds);
			}
			Rectangle[] buttonsBounds;
			Rectangle client = Layout(row, col, style, bounds, out buttonsBounds);
			OnDraw(g, client, row, col, style);
			if (buttonsBounds.Length > 0 && OnQueryShowButtons(row, col, style))
			{
				for (int i = 0; i < buttonsBounds.Length; i++)
				{
					Buttons[i].Draw(g, buttonsBounds[i]);
				}
			}
			style.Borders.Draw(g, bounds);
		}

		/// <summary>The mouse went down in the current cell: a click on a shown button presses it (true).</summary>
		internal virtual bool MouseDown(int row, int col, MouseEventArgs e)
		{
			int button = ButtonAt(row, col, e.Location);
			if (button < 0)
			{
				return false;
			}
			Buttons[button].Click();
			return true;
		}

		/// <summary>The index of the shown button of the cell under the point; -1 when there is none.</summary>
		internal int ButtonAt(int row, int col, Point point)
		{
			Rectangle[] buttonsBounds;
			Grid.LayoutCell(row, col, out buttonsBounds);
			GridStyleInfo style = Grid[row, col].Compose();
			if (buttonsBounds.Length == 0 || !OnQueryShowButtons(row, col, style))
			{
				return -1;
			}
			for (int i = 0; i < buttonsBounds.Length; i++)
			{
				if (buttonsBounds[i].Contains(point))
				{
					return i;
				}
			}
			return -1;
		}

		internal void KeyDown(KeyEventArgs e)
		{
			OnKeyDown(e);
		}

		internal bool Deactivating()
		{
			return OnDeactivating();
		}

		/// <summary>Saves through OnSaveChanges.</summary>
		internal bool SaveChanges()
		{
			return OnSaveChanges();
		}

		internal void EditingComplete()
		{
			OnEditingComplete();
		}

		internal virtual void ControlTextChanged()
		{
		}

		/// <summary>Whether the renderer edits its cells.</summary>
		internal virtual bool Edits
		{
			get
			{
				return false;
			}
		}

		internal virtual bool IsEditingCell
		{
			get
			{
				return false;
			}
		}

		internal virtual bool BeginEdit()
		{
			return false;
		}

		internal virtual bool EndEdit()
		{
			return true;
		}

		internal virtual void CancelEdit()
		{
		}

		internal virtual void TypeIntoEditor(char c)
		{
		}

		internal virtual bool DroppedDown
		{
			get
			{
				return false;
			}
		}

		internal virtual void CloseDropDown()
		{
		}

		/// <summary>Whether the focus is in a part of the renderer outside the grid (its drop-down).</summary>
		internal virtual bool HoldsFocus
		{
			get
			{
				return false;
			}
		}

		#endregion
	}

	/// <summary>Draws cells that are not edited.</summary>
	public class GridStaticCellRenderer : GridCellRendererBase
	{
		public GridStaticCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel)
		{
		}
	}

	/// <summary>
	/// Draws text cells and edits them in a text box over the cell: Enter saves (through OnSaveChanges), Escape
	/// drops the edit, the up and down arrows save and move.
	/// </summary>
	public class GridTextBoxCellRenderer : GridStaticCellRenderer
	{
		private readonly CellTextBox textBox = new CellTextBox();
		private bool editing;
		private bool saving;

		public GridTextBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel)
		{
			textBox.BorderStyle = BorderStyle.None;
			textBox.Visible = false;
			textBox.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);
			textBox.TextChanged += new EventHandler(OnTextBoxTextChanged);
		}

		/// <summary>Whether the text box is kept away, so that the cell is not edited.</summary>
		public bool DisableTextBox { get; set; }

		public string TextBoxText
		{
			get
			{
				return textBox.Text;
			}
		}

		public TextBoxBase TextBox
		{
			get
			{
				return textBox;
			}
		}

		public bool IsEditing
		{
			get
			{
				return editing;
			}
		}

		internal override bool Edits
		{
			get
			{
				return !DisableTextBox;
			}
		}

		internal override bool IsEditingCell
		{
			get
			{
				return editing;
			}
		}

		internal override bool HoldsFocus
		{
			get
			{
				return textBox.Focused;
			}
		}

		internal override bool BeginEdit()
		{
			if (DisableTextBox)
			{
				return false;
			}
			Rectangle[] buttonsBounds;
			Rectangle client = Grid.LayoutCell(RowIndex, ColIndex, out buttonsBounds);
			GridStyleInfo style = Grid[RowIndex, ColIndex];
			textBox.Font = style.GetFont(Grid.Font);
			textBox.BackColor = style.BackColor;
			textBox.ForeColor = style.TextColor;
			textBox.Bounds = Rectangle.Inflate(client, -1, -GridCellModelBase.Margins.Height);
			textBox.Text = ControlText;
			if (textBox.Parent != Grid)
			{
				Grid.Controls.Add(textBox);
			}
			textBox.Visible = true;
			textBox.BringToFront();
			editing = true;
			if (!OnStartEditing())
			{
				FinishEdit(false);
				return false;
			}
			textBox.Focus();
			return true;
		}

		internal override bool EndEdit()
		{
			if (saving)
			{
				// the save under way (which may ask the user) ends the edit itself
				return false;
			}
			ControlText = textBox.Text;
			saving = true;
			try
			{
				if (!SaveChanges())
				{
					return false;
				}
			}
			finally
			{
				saving = false;
			}
			FinishEdit(true);
			return true;
		}

		internal override void CancelEdit()
		{
			FinishEdit(true);
			GridStyleInfo style = Grid[RowIndex, ColIndex];
			ControlText = Model.GetFormattedText(style, style.CellValue, 0);
		}

		private void FinishEdit(bool complete)
		{
			bool hadFocus = textBox.Focused;
			editing = false;
			textBox.Visible = false;
			if (complete)
			{
				EditingComplete();
			}
			if (hadFocus)
			{
				Grid.Focus();
			}
		}

		internal override void TypeIntoEditor(char c)
		{
			textBox.Text = c.ToString();
			textBox.SelectionStart = textBox.TextLength;
		}

		internal override void ControlTextChanged()
		{
			if (editing && textBox.Text != ControlText)
			{
				textBox.Text = ControlText;
			}
		}

		/// <summary>While editing: Enter saves, Escape drops the edit.</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!editing || e.Handled)
			{
				return;
			}
			if (e.KeyCode == Keys.Enter)
			{
				CurrentCell.EndEdit();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape)
			{
				CurrentCell.CancelEdit();
				e.Handled = true;
			}
		}

		private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			OnKeyDown(e);
			if (!e.Handled && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
			{
				e.Handled = Grid.MoveVertically(e.KeyCode == Keys.Up ? -1 : 1, false);
			}
			if (e.Handled)
			{
				e.SuppressKeyPress = true;
			}
		}

		private void OnTextBoxTextChanged(object sender, EventArgs e)
		{
			if (editing)
			{
				ControlText = textBox.Text;
			}
		}

		/// <summary>The editor; it takes the keys that end an edit or move.</summary>
		private class CellTextBox : TextBox
		{
			protected override bool IsInputKey(Keys keyData)
			{
				switch (keyData & Keys.KeyCode)
				{
					case Keys.Enter:
					case Keys.Escape:
					case Keys.Up:
					case Keys.Down:
						return true;
				}
				return base.IsInputKey(keyData);
			}
		}
	}

	/// <summary>Draws a check box for the cell value and toggles it with a click or the space bar.</summary>
	internal class GridCheckBoxCellRenderer : GridCellRendererBase
	{
		internal const int BoxSize = 13;

		public GridCheckBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel)
		{
		}

		private static Rectangle Box(Rectangle client, GridStyleInfo style)
		{
			int x = client.Left + GridCellModelBase.Margins.Width;
			if (style.HorizontalAlignment == GridHorizontalAlignment.Center)
			{
				x = client.Left + (client.Width - BoxSize) / 2;
			}
			else if (style.HorizontalAlignment == GridHorizontalAlignment.Right)
			{
				x = client.Right - BoxSize - GridCellModelBase.Margins.Width;
			}
			int y = style.VerticalAlignment == GridVerticalAlignment.Middle ? client.Top + (client.Height - BoxSize) / 2 : client.Top + GridCellModelBase.Margins.Height;
			return new Rectangle(x, y, BoxSize, BoxSize);
		}

		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			GridCheckBoxCellInfo options = style.CheckBoxOptions;
			string value = style.Text;
			bool isChecked = value == options.CheckedValue;
			bool undecided = style.TriState && value == options.IndeterminateValue;
			Rectangle box = Box(clientRectangle, style);
			if (Grid.ThemesEnabled)
			{
				System.Windows.Forms.VisualStyles.CheckBoxState state = isChecked ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal
					: (undecided ? System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
				CheckBoxRenderer.DrawCheckBox(g, box.Location, state);
			}
			else
			{
				ButtonState state = isChecked ? ButtonState.Checked : (undecided ? ButtonState.Checked | ButtonState.Inactive : ButtonState.Normal);
				ControlPaint.DrawCheckBox(g, box, options.FlatLook ? state | ButtonState.Flat : state);
			}
		}

		internal override bool MouseDown(int row, int col, MouseEventArgs e)
		{
			Rectangle[] buttonsBounds;
			Rectangle client = Grid.LayoutCell(row, col, out buttonsBounds);
			if (!Box(client, Grid[row, col]).Contains(e.Location))
			{
				return false;
			}
			Toggle(row, col);
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled && e.KeyCode == Keys.Space && e.Modifiers == Keys.None)
			{
				Toggle(RowIndex, ColIndex);
				e.Handled = true;
			}
		}

		/// <summary>Unchecked becomes checked (or undecided, with TriState), checked unchecked, undecided checked.</summary>
		private void Toggle(int row, int col)
		{
			GridStyleInfo cell = Grid[row, col];
			GridCheckBoxCellInfo options = cell.CheckBoxOptions;
			string value = cell.Text;
			if (value == options.CheckedValue)
			{
				cell.CellValue = options.UncheckedValue;
			}
			else if (value != options.IndeterminateValue && cell.TriState)
			{
				cell.CellValue = options.IndeterminateValue;
			}
			else
			{
				cell.CellValue = options.CheckedValue;
			}
		}
	}

	/// <summary>Draws header cells: raised, or flat when the grid's themes are on.</summary>
	internal class GridHeaderCellRenderer : GridStaticCellRenderer
	{
		public GridHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel)
		{
		}

		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			Rectangle edge = new Rectangle(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width + 1, clientRectangle.Height + 1);
			if (Grid.ThemesEnabled)
			{
				g.DrawLine(SystemPens.ControlDark, edge.Left, edge.Bottom - 1, edge.Right - 1, edge.Bottom - 1);
				g.DrawLine(SystemPens.ControlDark, edge.Right - 1, edge.Top + 2, edge.Right - 1, edge.Bottom - 3);
			}
			else
			{
				ControlPaint.DrawBorder3D(g, edge, Border3DStyle.RaisedInner);
			}
			base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
		}
	}

	/// <summary>Draws a column header with an arrow for the sort direction in its Tag.</summary>
	internal class GridSortColumnHeaderCellRenderer : GridHeaderCellRenderer
	{
		private const int ArrowSize = 8;

		public GridSortColumnHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel)
		{
		}

		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			if (!(style.Tag is ListSortDirection) || clientRectangle.Width < 3 * ArrowSize)
			{
				base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
				return;
			}
			base.OnDraw(g, new Rectangle(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 2 * ArrowSize, clientRectangle.Height), rowIndex, colIndex, style);
			int x = clientRectangle.Right - 2 * ArrowSize + ArrowSize / 2;
			int y = clientRectangle.Top + (clientRectangle.Height - ArrowSize / 2) / 2;
			Point[] arrow = (ListSortDirection)style.Tag == ListSortDirection.Ascending
				? new Point[] { new Point(x, y + ArrowSize / 2), new Point(x + ArrowSize, y + ArrowSize / 2), new Point(x + ArrowSize / 2, y) }
				: new Point[] { new Point(x, y), new Point(x + ArrowSize, y), new Point(x + ArrowSize / 2, y + ArrowSize / 2) };
			g.FillPolygon(SystemBrushes.ControlDark, arrow);
		}
	}

	/// <summary>
	/// A text cell with a drop-down button that opens a popup container under the cell. The container's events
	/// reach the DropDownContainer... handlers; choosing from the list part closes it as done, which saves.
	/// </summary>
	public class GridDropDownCellRenderer : GridTextBoxCellRenderer
	{
		private PopupControlContainer container;
		private bool droppedDown;

		public GridDropDownCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
			: base(grid, cellModel)
		{
			DropDownButton = new GridCellComboBoxButton(this);
			InitializeDropDownContainer();
		}

		public GridCellButton DropDownButton { get; set; }

		/// <summary>The popup that shows under the cell; put the list into it.</summary>
		public Control DropDownContainer
		{
			get
			{
				return container;
			}
		}

		public bool IsDroppedDown
		{
			get
			{
				return droppedDown;
			}
		}

		internal override GridCellButton[] Buttons
		{
			get
			{
				return DropDownButton == null ? base.Buttons : new GridCellButton[] { DropDownButton };
			}
		}

		internal override bool DroppedDown
		{
			get
			{
				return droppedDown;
			}
		}

		internal override bool HoldsFocus
		{
			get
			{
				return (container != null && container.ContainsFocus) || base.HoldsFocus;
			}
		}

		/// <summary>Makes the popup container and hooks its events to the handlers below.</summary>
		protected virtual void InitializeDropDownContainer()
		{
			container = new PopupControlContainer();
			container.BeforePopup += new CancelEventHandler(DropDownContainerShowingDropDown);
			container.Popup += new EventHandler(DropDownContainerShowedDropDown);
			container.CloseUp += new EventHandler<PopupClosedEventArgs>(DropDownContainerCloseDropDown);
		}

		/// <summary>The popup is about to show: it is as wide as the cell and eight lines high.</summary>
		public virtual void DropDownContainerShowingDropDown(object sender, CancelEventArgs e)
		{
			Rectangle cell = Grid.CellRectangle(RowIndex, ColIndex);
			container.Size = new Size(cell.Width, 8 * Grid.Font.Height);
		}

		public virtual void DropDownContainerShowedDropDown(object sender, EventArgs e)
		{
			NotifyShowedDropDown();
		}

		/// <summary>The popup closed; closed as done, ControlText is saved into the cell.</summary>
		public virtual void DropDownContainerCloseDropDown(object sender, PopupClosedEventArgs e)
		{
			droppedDown = false;
			if (e.PopupCloseType == PopupCloseType.Done && CurrentCell.HasCurrentCellAt(RowIndex, ColIndex))
			{
				SaveChanges();
				CurrentCell.Refresh();
			}
			Grid.InvalidateCell(RowIndex, ColIndex);
		}

		/// <summary>Marks the drop-down as shown.</summary>
		protected void NotifyShowedDropDown()
		{
			droppedDown = true;
			Grid.InvalidateCell(RowIndex, ColIndex);
		}

		internal void ToggleDropDown()
		{
			if (container.Showing)
			{
				CloseDropDown();
			}
			else if (CurrentCell.HasCurrentCellAt(RowIndex, ColIndex))
			{
				container.ShowPopup(Grid, Grid.CellRectangle(RowIndex, ColIndex));
			}
		}

		internal override void CloseDropDown()
		{
			if (container != null && container.Showing)
			{
				container.HidePopup(PopupCloseType.Canceled);
			}
		}

		/// <summary>Alt+Down and F4 open or close the drop-down, Escape closes it.</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			if ((e.KeyCode == Keys.Down && e.Alt) || e.KeyCode == Keys.F4)
			{
				ToggleDropDown();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape && container.Showing)
			{
				CloseDropDown();
				e.Handled = true;
			}
		}
	}

	/// <summary>A button drawn at the right of a cell.</summary>
	public abstract class GridCellButton
	{
		internal abstract void Draw(Graphics g, Rectangle bounds);

		internal abstract void Click();
	}

	/// <summary>The button that opens and closes a drop-down cell's popup.</summary>
	public class GridCellComboBoxButton : GridCellButton
	{
		private readonly GridCellRendererBase owner;

		public GridCellComboBoxButton(GridCellRendererBase owner)
		{
			this.owner = owner;
		}

		internal override void Draw(Graphics g, Rectangle bounds)
		{
			ControlPaint.DrawComboButton(g, bounds, ButtonState.Normal);
		}

		internal override void Click()
		{
			GridDropDownCellRenderer dropDown = owner as GridDropDownCellRenderer;
			if (dropDown != null)
			{
				dropDown.ToggleDropDown();
			}
		}
	}

	/// <summary>The list of a drop-down cell: a click on an item chooses it, which closes the popup as done.</summary>
	public class GridComboBoxListBoxPart : ListBox
	{
		public GridComboBoxListBoxPart()
		{
			IntegralHeight = false;
			BorderStyle = BorderStyle.None;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left || SelectedItem == null)
			{
				return;
			}
			PopupControlContainer container = Parent as PopupControlContainer;
			GridControlBase grid = container == null ? null : container.PopupParent as GridControlBase;
			GridDropDownCellRenderer renderer = grid == null ? null : grid.CurrentCellRenderer as GridDropDownCellRenderer;
			if (renderer != null)
			{
				renderer.ControlText = GetItemText(SelectedItem);
				container.HidePopup(PopupCloseType.Done);
			}
		}
	}
}
