// Stands in for the style objects of the Syncfusion grid (Syncfusion.Styles, Syncfusion.Windows.Forms.Grid):
// GridStyleInfo with its store, borders, font and check box options, and the named base styles.
// A cell's style inherits what it does not set itself: a body cell from its row style, its column style, the
// table style and the base style named like its cell type; a header cell (row 0 or column 0) from the table
// style and that base style only. The defaults come last.
using System;
using System.Collections;
using System.Drawing;
using Syncfusion.Styles;

namespace Syncfusion.Styles
{
	/// <summary>Identifies one value of a style.</summary>
	public sealed class StyleInfoProperty
	{
		internal readonly string Name;

		internal StyleInfoProperty(string name)
		{
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}

namespace Syncfusion.Windows.Forms.Grid
{
	/// <summary>The values a style sets itself.</summary>
	public class GridStyleInfoStore
	{
		public static readonly StyleInfoProperty CellValueProperty = new StyleInfoProperty("CellValue");
		internal static readonly StyleInfoProperty TagProperty = new StyleInfoProperty("Tag");
		internal static readonly StyleInfoProperty CellTipTextProperty = new StyleInfoProperty("CellTipText");
		internal static readonly StyleInfoProperty CellTypeProperty = new StyleInfoProperty("CellType");
		internal static readonly StyleInfoProperty VerticalAlignmentProperty = new StyleInfoProperty("VerticalAlignment");
		internal static readonly StyleInfoProperty HorizontalAlignmentProperty = new StyleInfoProperty("HorizontalAlignment");
		internal static readonly StyleInfoProperty WrapTextProperty = new StyleInfoProperty("WrapText");
		internal static readonly StyleInfoProperty TrimmingProperty = new StyleInfoProperty("Trimming");
		internal static readonly StyleInfoProperty CheckBoxOptionsProperty = new StyleInfoProperty("CheckBoxOptions");
		internal static readonly StyleInfoProperty TriStateProperty = new StyleInfoProperty("TriState");
		internal static readonly StyleInfoProperty BackColorProperty = new StyleInfoProperty("BackColor");
		internal static readonly StyleInfoProperty TextColorProperty = new StyleInfoProperty("TextColor");
		internal static readonly StyleInfoProperty FontBoldProperty = new StyleInfoProperty("Font.Bold");
		internal static readonly StyleInfoProperty EnabledProperty = new StyleInfoProperty("Enabled");
		internal static readonly StyleInfoProperty BorderTopProperty = new StyleInfoProperty("Borders.Top");
		internal static readonly StyleInfoProperty BorderBottomProperty = new StyleInfoProperty("Borders.Bottom");
		internal static readonly StyleInfoProperty BorderLeftProperty = new StyleInfoProperty("Borders.Left");
		internal static readonly StyleInfoProperty BorderRightProperty = new StyleInfoProperty("Borders.Right");
		internal static readonly StyleInfoProperty ShowButtonsProperty = new StyleInfoProperty("ShowButtons");

		/// <summary>Every value a style can hold.</summary>
		internal static readonly StyleInfoProperty[] All = new StyleInfoProperty[]
		{
			CellValueProperty, TagProperty, CellTipTextProperty, CellTypeProperty, VerticalAlignmentProperty,
			HorizontalAlignmentProperty, WrapTextProperty, TrimmingProperty, CheckBoxOptionsProperty, TriStateProperty,
			BackColorProperty, TextColorProperty, FontBoldProperty, EnabledProperty, BorderTopProperty,
			BorderBottomProperty, BorderLeftProperty, BorderRightProperty, ShowButtonsProperty
		};

		private readonly Hashtable values = new Hashtable();

		/// <summary>The value this style sets itself, or null.</summary>
		public object GetValue(StyleInfoProperty property)
		{
			return values[property];
		}

		internal bool HasValue(StyleInfoProperty property)
		{
			return values.ContainsKey(property);
		}

		internal void SetValue(StyleInfoProperty property, object value)
		{
			values[property] = value;
		}

		internal void CopyTo(GridStyleInfoStore target)
		{
			foreach (DictionaryEntry entry in values)
			{
				target.values[entry.Key] = entry.Value;
			}
		}
	}

	/// <summary>
	/// The style of a cell, row, column or table. A style read from the grid (grid[row, col]) writes into that cell
	/// and reads what it does not set from the styles it inherits; a style handed to drawing code is a copy.
	/// </summary>
	public class GridStyleInfo
	{
		internal readonly GridStyleInfoStore Store;
		private readonly GridModel model;
		private readonly int row;
		private readonly int col;
		private bool detached;

		public GridStyleInfo()
			: this(new GridStyleInfoStore(), null, -1, -1)
		{
		}

		/// <summary>A style over a store; with a model and a cell it inherits and reports changes to that cell.</summary>
		internal GridStyleInfo(GridStyleInfoStore store, GridModel model, int row, int col)
		{
			Store = store;
			this.model = model;
			this.row = row;
			this.col = col;
		}

		internal object Get(StyleInfoProperty property)
		{
			if (Store.HasValue(property))
			{
				return Store.GetValue(property);
			}
			if (model != null && row >= 0 && col >= 0)
			{
				return model.InheritedValue(row, col, property);
			}
			return GridModel.DefaultValue(property, false);
		}

		internal void Set(StyleInfoProperty property, object value)
		{
			Store.SetValue(property, value);
			if (model != null && !detached)
			{
				model.StyleChanged(row, col);
			}
		}

		/// <summary>Sets into this style every value that the other style sets itself.</summary>
		internal void Override(GridStyleInfo style)
		{
			style.Store.CopyTo(Store);
			if (model != null && !detached)
			{
				model.StyleChanged(row, col);
			}
		}

		/// <summary>
		/// A detached copy holding every value this style shows, its own and inherited ones; changing it (as the
		/// drawing of a cell does) changes neither the cell nor its look on the screen.
		/// </summary>
		internal GridStyleInfo Compose()
		{
			GridStyleInfoStore copy = new GridStyleInfoStore();
			foreach (StyleInfoProperty property in GridStyleInfoStore.All)
			{
				copy.SetValue(property, Get(property));
			}
			GridStyleInfo composed = new GridStyleInfo(copy, model, row, col);
			composed.detached = true;
			return composed;
		}

		public object Tag
		{
			get
			{
				return Get(GridStyleInfoStore.TagProperty);
			}
			set
			{
				Set(GridStyleInfoStore.TagProperty, value);
			}
		}

		public object CellValue
		{
			get
			{
				return Get(GridStyleInfoStore.CellValueProperty);
			}
			set
			{
				Set(GridStyleInfoStore.CellValueProperty, value);
			}
		}

		/// <summary>The cell value as text; setting it sets the cell value.</summary>
		public string Text
		{
			get
			{
				object value = CellValue;
				return value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
			}
			set
			{
				CellValue = value;
			}
		}

		public string CellTipText
		{
			get
			{
				return (string)Get(GridStyleInfoStore.CellTipTextProperty);
			}
			set
			{
				Set(GridStyleInfoStore.CellTipTextProperty, value);
			}
		}

		/// <summary>The name under which the cell's model or renderer is registered; null for the default.</summary>
		public string CellType
		{
			get
			{
				return (string)Get(GridStyleInfoStore.CellTypeProperty);
			}
			set
			{
				Set(GridStyleInfoStore.CellTypeProperty, value);
			}
		}

		/// <summary>The model that handles the cell.</summary>
		public GridCellModelBase CellModel
		{
			get
			{
				if (model == null)
				{
					return null;
				}
				return model.GetCellModel(CellType, GridModel.IsHeader(row, col));
			}
		}

		public GridVerticalAlignment VerticalAlignment
		{
			get
			{
				return (GridVerticalAlignment)Get(GridStyleInfoStore.VerticalAlignmentProperty);
			}
			set
			{
				Set(GridStyleInfoStore.VerticalAlignmentProperty, value);
			}
		}

		public GridHorizontalAlignment HorizontalAlignment
		{
			get
			{
				return (GridHorizontalAlignment)Get(GridStyleInfoStore.HorizontalAlignmentProperty);
			}
			set
			{
				Set(GridStyleInfoStore.HorizontalAlignmentProperty, value);
			}
		}

		public bool WrapText
		{
			get
			{
				return (bool)Get(GridStyleInfoStore.WrapTextProperty);
			}
			set
			{
				Set(GridStyleInfoStore.WrapTextProperty, value);
			}
		}

		public StringTrimming Trimming
		{
			get
			{
				return (StringTrimming)Get(GridStyleInfoStore.TrimmingProperty);
			}
			set
			{
				Set(GridStyleInfoStore.TrimmingProperty, value);
			}
		}

		public GridCheckBoxCellInfo CheckBoxOptions
		{
			get
			{
				return (GridCheckBoxCellInfo)Get(GridStyleInfoStore.CheckBoxOptionsProperty);
			}
			set
			{
				Set(GridStyleInfoStore.CheckBoxOptionsProperty, value);
			}
		}

		/// <summary>Whether a check box cell also takes the indeterminate value.</summary>
		public bool TriState
		{
			get
			{
				return (bool)Get(GridStyleInfoStore.TriStateProperty);
			}
			set
			{
				Set(GridStyleInfoStore.TriStateProperty, value);
			}
		}

		public Color BackColor
		{
			get
			{
				return (Color)Get(GridStyleInfoStore.BackColorProperty);
			}
			set
			{
				Set(GridStyleInfoStore.BackColorProperty, value);
			}
		}

		public Color TextColor
		{
			get
			{
				return (Color)Get(GridStyleInfoStore.TextColorProperty);
			}
			set
			{
				Set(GridStyleInfoStore.TextColorProperty, value);
			}
		}

		public GridFontInfo Font
		{
			get
			{
				return new GridFontInfo(this);
			}
		}

		/// <summary>Whether the cell can become the current cell.</summary>
		public bool Enabled
		{
			get
			{
				return (bool)Get(GridStyleInfoStore.EnabledProperty);
			}
			set
			{
				Set(GridStyleInfoStore.EnabledProperty, value);
			}
		}

		public GridBordersInfo Borders
		{
			get
			{
				return new GridBordersInfo(this);
			}
		}

		public GridShowButtons ShowButtons
		{
			get
			{
				return (GridShowButtons)Get(GridStyleInfoStore.ShowButtonsProperty);
			}
			set
			{
				Set(GridStyleInfoStore.ShowButtonsProperty, value);
			}
		}

		/// <summary>The font to draw with: the grid's font, made bold when the style says so.</summary>
		internal Font GetFont(Font baseFont)
		{
			bool bold = (bool)Get(GridStyleInfoStore.FontBoldProperty);
			return bold == baseFont.Bold ? baseFont : GridFontInfo.Variant(baseFont, bold);
		}
	}

	/// <summary>The font part of a style.</summary>
	public class GridFontInfo
	{
		private static readonly Hashtable variants = new Hashtable();
		private readonly GridStyleInfo owner;

		internal GridFontInfo(GridStyleInfo owner)
		{
			this.owner = owner;
		}

		public bool Bold
		{
			get
			{
				return (bool)owner.Get(GridStyleInfoStore.FontBoldProperty);
			}
			set
			{
				owner.Set(GridStyleInfoStore.FontBoldProperty, value);
			}
		}

		/// <summary>The bold or regular form of a font, made once.</summary>
		internal static Font Variant(Font font, bool bold)
		{
			string key = font.Name + "/" + font.SizeInPoints + "/" + bold;
			Font variant = (Font)variants[key];
			if (variant == null)
			{
				variant = new Font(font, bold ? font.Style | FontStyle.Bold : font.Style & ~FontStyle.Bold);
				variants[key] = variant;
			}
			return variant;
		}
	}

	/// <summary>A border line of a cell.</summary>
	public class GridBorder
	{
		internal readonly GridBorderStyle Style;
		internal readonly Color Color;

		public GridBorder(GridBorderStyle style)
			: this(style, Color.Empty)
		{
		}

		/// <param name="color">the line colour; Color.Empty for the grid line colour</param>
		public GridBorder(GridBorderStyle style, Color color)
		{
			Style = style;
			Color = color;
		}

		internal void Draw(Graphics g, int x1, int y1, int x2, int y2)
		{
			using (Pen pen = new Pen(Color.IsEmpty ? SystemColors.ControlDark : Color))
			{
				if (Style == GridBorderStyle.DashDot)
				{
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
				}
				g.DrawLine(pen, x1, y1, x2, y2);
			}
		}
	}

	/// <summary>The four borders of a style.</summary>
	public class GridBordersInfo
	{
		private readonly GridStyleInfo owner;

		internal GridBordersInfo(GridStyleInfo owner)
		{
			this.owner = owner;
		}

		public GridBorder Top
		{
			get
			{
				return (GridBorder)owner.Get(GridStyleInfoStore.BorderTopProperty);
			}
			set
			{
				owner.Set(GridStyleInfoStore.BorderTopProperty, value);
			}
		}

		public GridBorder Bottom
		{
			get
			{
				return (GridBorder)owner.Get(GridStyleInfoStore.BorderBottomProperty);
			}
			set
			{
				owner.Set(GridStyleInfoStore.BorderBottomProperty, value);
			}
		}

		public GridBorder Left
		{
			get
			{
				return (GridBorder)owner.Get(GridStyleInfoStore.BorderLeftProperty);
			}
			set
			{
				owner.Set(GridStyleInfoStore.BorderLeftProperty, value);
			}
		}

		public GridBorder Right
		{
			get
			{
				return (GridBorder)owner.Get(GridStyleInfoStore.BorderRightProperty);
			}
			set
			{
				owner.Set(GridStyleInfoStore.BorderRightProperty, value);
			}
		}

		/// <summary>Draws the borders that are set along the edges of the rectangle.</summary>
		internal void Draw(Graphics g, Rectangle r)
		{
			if (Top != null)
			{
				Top.Draw(g, r.Left, r.Top, r.Right - 1, r.Top);
			}
			if (Bottom != null)
			{
				Bottom.Draw(g, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
			}
			if (Left != null)
			{
				Left.Draw(g, r.Left, r.Top, r.Left, r.Bottom - 1);
			}
			if (Right != null)
			{
				Right.Draw(g, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
			}
		}
	}

	/// <summary>The values a check box cell takes when checked, unchecked and undecided.</summary>
	public class GridCheckBoxCellInfo
	{
		internal readonly string CheckedValue;
		internal readonly string UncheckedValue;
		internal readonly string IndeterminateValue;
		internal readonly bool FlatLook;

		public GridCheckBoxCellInfo(string checkedValue, string uncheckedValue, string indeterminateValue, bool flatLook)
		{
			CheckedValue = checkedValue;
			UncheckedValue = uncheckedValue;
			IndeterminateValue = indeterminateValue;
			FlatLook = flatLook;
		}
	}

	/// <summary>A named style that cells inherit from when their cell type bears its name.</summary>
	public class GridBaseStyle
	{
		private readonly GridStyleInfo styleInfo;

		internal GridBaseStyle(GridModel model)
		{
			styleInfo = new GridStyleInfo(new GridStyleInfoStore(), model, -1, -1);
		}

		public GridStyleInfo StyleInfo
		{
			get
			{
				return styleInfo;
			}
		}
	}

	/// <summary>The named base styles of a grid; a name is made on first use.</summary>
	public class GridBaseStylesMap
	{
		private readonly GridModel model;
		private readonly Hashtable styles = new Hashtable();

		internal GridBaseStylesMap(GridModel model)
		{
			this.model = model;
		}

		public GridBaseStyle this[string name]
		{
			get
			{
				GridBaseStyle style = (GridBaseStyle)styles[name];
				if (style == null)
				{
					style = new GridBaseStyle(model);
					styles[name] = style;
				}
				return style;
			}
		}

		/// <summary>The base style of that name, if one was made.</summary>
		internal GridBaseStyle Find(string name)
		{
			return name == null ? null : (GridBaseStyle)styles[name];
		}
	}
}
