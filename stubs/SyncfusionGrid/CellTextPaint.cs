// Stands in for the text drawing of the Syncfusion grid (Syncfusion.Drawing): cell text laid out with a
// style's alignment, wrapping and trimming.
using System;
using System.Drawing;
using Syncfusion.Windows.Forms.Grid;

namespace Syncfusion.Drawing
{
	internal static class CellTextPaint
	{
		private static StringFormat Format(GridStyleInfo style)
		{
			StringFormat format = new StringFormat();
			format.Alignment = style.HorizontalAlignment == GridHorizontalAlignment.Right ? StringAlignment.Far
				: (style.HorizontalAlignment == GridHorizontalAlignment.Center ? StringAlignment.Center : StringAlignment.Near);
			format.LineAlignment = style.VerticalAlignment == GridVerticalAlignment.Middle ? StringAlignment.Center : StringAlignment.Near;
			format.Trimming = style.Trimming;
			if (!style.WrapText)
			{
				format.FormatFlags |= StringFormatFlags.NoWrap;
			}
			return format;
		}

		/// <summary>Draws the text in the rectangle with the style's colour, font and layout.</summary>
		internal static void Draw(Graphics g, string text, Font font, Rectangle bounds, GridStyleInfo style)
		{
			if (string.IsNullOrEmpty(text) || bounds.Width <= 0 || bounds.Height <= 0)
			{
				return;
			}
			using (StringFormat format = Format(style))
			using (SolidBrush brush = new SolidBrush(style.TextColor))
			{
				g.DrawString(text, font, brush, bounds, format);
			}
		}

		/// <summary>The size the text takes, wrapped at the given width.</summary>
		internal static Size Measure(Graphics g, string text, Font font, int width)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new Size(0, font.Height);
			}
			SizeF size = g.MeasureString(text, font, width);
			return new Size((int)Math.Ceiling(size.Width), Math.Max(font.Height, (int)Math.Ceiling(size.Height)));
		}
	}
}
