using System;
using System.Collections;
using System.Drawing;
using System.Text;

/// <summary>
/// Draws rich text (RTF) into a rectangle of a grid cell: bold, italic and underlined text, font sizes, text
/// and highlight colours from the colour table, paragraphs and line breaks; the text wraps between words.
/// Text that is not RTF is drawn plain.
/// </summary>
public class RichTextPaint
{
	private static readonly Hashtable fonts = new Hashtable();
	private static readonly Encoding ansi = Encoding.GetEncoding(1252);

	private RichTextPaint()
	{
	}

	/// <summary>Whether the text is one RTF group: it opens with {\rtf and its braces close at its end.</summary>
	public static bool IsValidRtf(string richText)
	{
		if (richText == null)
		{
			return false;
		}
		string text = richText.Trim();
		if (!text.StartsWith("{\\rtf", StringComparison.Ordinal))
		{
			return false;
		}
		int depth = 0;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '\\')
			{
				i++;
			}
			else if (text[i] == '{')
			{
				depth++;
			}
			else if (text[i] == '}' && --depth == 0)
			{
				return i == text.Length - 1;
			}
		}
		return false;
	}

	/// <summary>Draws the text, wrapped within the rectangle's width and cut at its bottom.</summary>
	public static void Draw(Graphics g, string text, Font font, Color color, Rectangle bounds)
	{
		if (bounds.Width <= 0 || bounds.Height <= 0)
		{
			return;
		}
		Region clip = g.Clip;
		g.SetClip(bounds, System.Drawing.Drawing2D.CombineMode.Intersect);
		using (StringFormat format = MeasureFormat())
		{
			foreach (Piece piece in Layout(g, text, font, bounds.Width))
			{
				RectangleF at = new RectangleF(bounds.X + piece.X, bounds.Y + piece.Y, piece.Width, piece.Height);
				if (at.Top >= bounds.Bottom)
				{
					break;
				}
				if (!piece.Back.IsEmpty)
				{
					using (SolidBrush back = new SolidBrush(piece.Back))
					{
						g.FillRectangle(back, at);
					}
				}
				using (SolidBrush fore = new SolidBrush(piece.Fore.IsEmpty ? color : piece.Fore))
				{
					g.DrawString(piece.Text, piece.Font, fore, at.Location, format);
				}
			}
		}
		g.Clip = clip;
	}

	/// <summary>The size the text takes when wrapped at the given width.</summary>
	public static Size Measure(Graphics g, string text, Font font, int width)
	{
		float right = 0;
		float bottom = font.Height;
		foreach (Piece piece in Layout(g, text, font, width))
		{
			right = Math.Max(right, piece.X + piece.Width);
			bottom = Math.Max(bottom, piece.Y + piece.Height);
		}
		return new Size((int)Math.Ceiling(right), (int)Math.Ceiling(bottom));
	}

	private static StringFormat MeasureFormat()
	{
		StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
		format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
		return format;
	}

	#region Layout

	/// <summary>A stretch of text drawn with one font and colour, at its place in the rectangle.</summary>
	private class Piece
	{
		internal string Text;
		internal Font Font;
		internal Color Fore;
		internal Color Back;
		internal float X;
		internal float Y;
		internal float Width;
		internal float Height;
	}

	/// <summary>Places the words of the runs on lines no wider than the width (a longer word gets a line).</summary>
	private static ArrayList Layout(Graphics g, string text, Font baseFont, int width)
	{
		ArrayList pieces = new ArrayList();
		ArrayList line = new ArrayList();
		float x = 0;
		float y = 0;
		using (StringFormat format = MeasureFormat())
		{
			foreach (Run run in IsValidRtf(text) ? Parse(text) : PlainRuns(text))
			{
				if (run.LineBreak)
				{
					y = EndLine(line, y, baseFont);
					x = 0;
					continue;
				}
				Font font = FontFor(baseFont, run);
				foreach (string word in Words(run.Text))
				{
					float wordWidth = g.MeasureString(word, font, PointF.Empty, format).Width;
					if (x > 0 && x + wordWidth > width && word.Trim().Length > 0)
					{
						y = EndLine(line, y, baseFont);
						x = 0;
					}
					Piece piece = new Piece();
					piece.Text = word;
					piece.Font = font;
					piece.Fore = run.Fore;
					piece.Back = run.Back;
					piece.X = x;
					piece.Width = wordWidth;
					piece.Height = font.Height;
					line.Add(piece);
					pieces.Add(piece);
					x += wordWidth;
				}
			}
		}
		EndLine(line, y, baseFont);
		return pieces;
	}

	/// <summary>Sets the line's pieces at the line's top; returns the next line's top.</summary>
	private static float EndLine(ArrayList line, float y, Font baseFont)
	{
		float height = line.Count == 0 ? baseFont.Height : 0;
		foreach (Piece piece in line)
		{
			height = Math.Max(height, piece.Height);
		}
		foreach (Piece piece in line)
		{
			piece.Y = y + height - piece.Height;
		}
		line.Clear();
		return y + height;
	}

	/// <summary>The words of a text, each with the spaces after it.</summary>
	private static ArrayList Words(string text)
	{
		ArrayList words = new ArrayList();
		int start = 0;
		for (int i = 1; i <= text.Length; i++)
		{
			if (i == text.Length || (text[i] != ' ' && text[i - 1] == ' '))
			{
				words.Add(text.Substring(start, i - start));
				start = i;
			}
		}
		return words;
	}

	private static Font FontFor(Font baseFont, Run run)
	{
		float size = run.Size > 0 ? run.Size : baseFont.SizeInPoints;
		string key = baseFont.FontFamily.Name + "/" + size + "/" + run.Style;
		Font font = (Font)fonts[key];
		if (font == null)
		{
			font = new Font(baseFont.FontFamily, size, run.Style, GraphicsUnit.Point);
			fonts[key] = font;
		}
		return font;
	}

	#endregion

	#region RTF

	/// <summary>Text with one look, or a line break.</summary>
	private class Run
	{
		internal string Text = string.Empty;
		internal FontStyle Style;
		internal float Size;
		internal Color Fore = Color.Empty;
		internal Color Back = Color.Empty;
		internal bool LineBreak;
	}

	/// <summary>What a group of the RTF text has set.</summary>
	private class State
	{
		internal FontStyle Style;
		internal float Size;
		internal int Fore;
		internal int Back;
		internal bool Skip;
		internal bool ColorTable;
		internal int UnicodeSkip = 1;

		internal State Copy()
		{
			return (State)MemberwiseClone();
		}
	}

	private static ArrayList PlainRuns(string text)
	{
		ArrayList runs = new ArrayList();
		string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			if (i > 0)
			{
				Run lineBreak = new Run();
				lineBreak.LineBreak = true;
				runs.Add(lineBreak);
			}
			Run run = new Run();
			run.Text = lines[i].Replace('\t', ' ');
			runs.Add(run);
		}
		return runs;
	}

	/// <summary>Reads the RTF text into runs.</summary>
	private static ArrayList Parse(string rtf)
	{
		Parser parser = new Parser();
		parser.Read(rtf);
		return parser.Runs;
	}

	private class Parser
	{
		internal readonly ArrayList Runs = new ArrayList();
		private readonly ArrayList colors = new ArrayList();
		private readonly Stack groups = new Stack();
		private readonly StringBuilder text = new StringBuilder();
		private State state = new State();
		private int red;
		private int green;
		private int blue;
		private bool colorSet;
		private int skipChars;

		internal void Read(string rtf)
		{
			int i = 0;
			while (i < rtf.Length)
			{
				char c = rtf[i];
				if (c == '{')
				{
					Flush();
					groups.Push(state.Copy());
					i++;
				}
				else if (c == '}')
				{
					Flush();
					if (groups.Count > 0)
					{
						state = (State)groups.Pop();
					}
					i++;
				}
				else if (c == '\\')
				{
					i = ReadControl(rtf, i + 1);
				}
				else
				{
					if (c != '\r' && c != '\n')
					{
						Text(c);
					}
					i++;
				}
			}
			Flush();
		}

		/// <summary>Reads the control word or symbol after a backslash; returns the index after it.</summary>
		private int ReadControl(string rtf, int i)
		{
			if (i >= rtf.Length)
			{
				return i;
			}
			char c = rtf[i];
			if (char.IsLetter(c))
			{
				int start = i;
				while (i < rtf.Length && char.IsLetter(rtf[i]))
				{
					i++;
				}
				string word = rtf.Substring(start, i - start);
				int numberStart = i;
				if (i < rtf.Length && rtf[i] == '-')
				{
					i++;
				}
				while (i < rtf.Length && char.IsDigit(rtf[i]))
				{
					i++;
				}
				int parameter;
				bool hasParameter = int.TryParse(rtf.Substring(numberStart, i - numberStart), out parameter);
				if (i < rtf.Length && rtf[i] == ' ')
				{
					i++;
				}
				Word(word, hasParameter ? parameter : -1, hasParameter);
				return i;
			}
			if (c == '\'' && i + 2 < rtf.Length)
			{
				int code;
				if (int.TryParse(rtf.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out code))
				{
					Text(ansi.GetString(new byte[] { (byte)code })[0]);
				}
				return i + 3;
			}
			if (c == '*')
			{
				state.Skip = true;
			}
			else if (c == '~')
			{
				Text(' ');
			}
			else if (c == '\\' || c == '{' || c == '}')
			{
				Text(c);
			}
			return i + 1;
		}

		private void Word(string word, int parameter, bool hasParameter)
		{
			switch (word)
			{
				case "fonttbl":
				case "stylesheet":
				case "info":
				case "pict":
				case "object":
				case "header":
				case "footer":
				case "filetbl":
				case "listtable":
				case "listoverridetable":
				case "generator":
					state.Skip = true;
					break;
				case "colortbl":
					state.ColorTable = true;
					break;
				case "red":
					red = parameter;
					colorSet = true;
					break;
				case "green":
					green = parameter;
					colorSet = true;
					break;
				case "blue":
					blue = parameter;
					colorSet = true;
					break;
				case "b":
					SetStyle(FontStyle.Bold, !hasParameter || parameter != 0);
					break;
				case "i":
					SetStyle(FontStyle.Italic, !hasParameter || parameter != 0);
					break;
				case "ul":
					SetStyle(FontStyle.Underline, !hasParameter || parameter != 0);
					break;
				case "ulnone":
					SetStyle(FontStyle.Underline, false);
					break;
				case "plain":
					Flush();
					state.Style = FontStyle.Regular;
					state.Size = 0;
					state.Fore = 0;
					state.Back = 0;
					break;
				case "fs":
					Flush();
					state.Size = parameter / 2f;
					break;
				case "cf":
					Flush();
					state.Fore = parameter;
					break;
				case "highlight":
				case "cb":
				case "chcbpat":
					Flush();
					state.Back = parameter;
					break;
				case "par":
				case "line":
					Flush();
					Run lineBreak = new Run();
					lineBreak.LineBreak = true;
					Runs.Add(lineBreak);
					break;
				case "tab":
					Text(' ');
					break;
				case "u":
					Text((char)(parameter < 0 ? parameter + 65536 : parameter));
					skipChars = state.UnicodeSkip;
					return;
				case "uc":
					state.UnicodeSkip = parameter;
					break;
				case "bullet":
					Text('\u2022');
					break;
				case "endash":
					Text('\u2013');
					break;
				case "emdash":
					Text('\u2014');
					break;
				case "lquote":
					Text('\u2018');
					break;
				case "rquote":
					Text('\u2019');
					break;
				case "ldblquote":
					Text('\u201C');
					break;
				case "rdblquote":
					Text('\u201D');
					break;
			}
			skipChars = 0;
		}

		private void SetStyle(FontStyle style, bool on)
		{
			Flush();
			state.Style = on ? state.Style | style : state.Style & ~style;
		}

		private void Text(char c)
		{
			if (skipChars > 0)
			{
				skipChars--;
				return;
			}
			if (state.ColorTable)
			{
				if (c == ';')
				{
					colors.Add(colorSet ? Color.FromArgb(red, green, blue) : Color.Empty);
					red = green = blue = 0;
					colorSet = false;
				}
				return;
			}
			if (!state.Skip)
			{
				text.Append(c);
			}
		}

		private void Flush()
		{
			if (text.Length == 0)
			{
				return;
			}
			Run run = new Run();
			run.Text = text.ToString();
			run.Style = state.Style;
			run.Size = state.Size;
			run.Fore = ColorAt(state.Fore);
			run.Back = ColorAt(state.Back);
			Runs.Add(run);
			text.Length = 0;
		}

		/// <summary>The colour of the colour table at the index; none for an automatic (empty) entry or an unknown index.</summary>
		private Color ColorAt(int index)
		{
			return index >= 0 && index < colors.Count ? (Color)colors[index] : Color.Empty;
		}
	}

	#endregion
}
