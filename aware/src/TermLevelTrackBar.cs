using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The small track bar that shows a term's level in the term grid: a track with a notch for each level a term
/// list has (IndexRange's levels), a mark at the level the system gave the term and the thumb at its rating.
/// </summary>
public class TermLevelTrackBar
{
	private const int Padding = 7;
	private const int ThumbWidth = 8;
	private const int ThumbHeight = 12;
	private const int NotchHeight = 3;

	private static readonly IndexRange Levels = new IndexRange(new SortedList(new TermIndex.TermScore.TermScoreComparer()));

	private TermLevelTrackBar()
	{
	}

	/// <summary>The size the track bar needs: a term grid row is as high.</summary>
	public static Size DefaultSize
	{
		get
		{
			return new Size(2 * Padding + (Levels.Length - 1) * 2 * ThumbWidth, 2 * 2 + ThumbHeight + NotchHeight + 2);
		}
	}

	/// <summary>Draws the track bar in the rectangle; a level outside the levels draws no thumb or mark.</summary>
	public static void Draw(Graphics g, Rectangle bounds, int rating, int systemLevel)
	{
		int top = bounds.Top + (bounds.Height - DefaultSize.Height) / 2 + 2;
		int trackY = top + ThumbHeight / 2;
		int left = bounds.Left + Padding;
		int right = bounds.Right - Padding;
		ControlPaint.DrawBorder3D(g, new Rectangle(left, trackY - 2, Math.Max(0, right - left), 4), Border3DStyle.Sunken);
		for (int level = Levels.FirstIndex; level <= Levels.LastIndex; level++)
		{
			int x = LevelX(level, left, right);
			g.DrawLine(SystemPens.ControlDark, x, top + ThumbHeight + 1, x, top + ThumbHeight + NotchHeight);
		}
		if (IsLevel(systemLevel) && systemLevel != rating)
		{
			int x = LevelX(systemLevel, left, right);
			g.FillPolygon(SystemBrushes.ControlDark, new Point[] { new Point(x - 3, top - 2), new Point(x + 4, top - 2), new Point(x, top + 2) });
		}
		if (IsLevel(rating))
		{
			Rectangle thumb = new Rectangle(LevelX(rating, left, right) - ThumbWidth / 2, top, ThumbWidth, ThumbHeight);
			ControlPaint.DrawButton(g, thumb, ButtonState.Normal);
		}
	}

	private static bool IsLevel(int level)
	{
		return level >= Levels.FirstIndex && level <= Levels.LastIndex;
	}

	private static int LevelX(int level, int left, int right)
	{
		int steps = Math.Max(1, Levels.LastIndex - Levels.FirstIndex);
		return left + (right - left) * (level - Levels.FirstIndex) / steps;
	}
}
