using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;
using Syncfusion.Windows.Forms.Grid;
using Xunit;

namespace aware.Tests
{
	public class GridTests
	{
		/// <summary>A document grid driven by its own mouse and key handlers.</summary>
		private class TestGrid : DocumentGrid
		{
			public TestGrid()
				: base(new ArrayList())
			{
				Size = new Size(900, 600);
			}

			public void ClickCell(int row, int col)
			{
				Rectangle cell = RangeInfoToRectangle(GridRangeInfo.Cell(row, col));
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, cell.Left + cell.Width / 2, cell.Top + cell.Height / 2, 0);
				OnMouseDown(e);
				OnMouseUp(e);
			}

			public void ClickHeader(string key)
			{
				for (int col = 1; col <= ColCount; col++)
				{
					if (key.Equals(this[0, col].CellValue))
					{
						ClickCell(0, col);
						return;
					}
				}
				throw new ArgumentException(key);
			}

			public void Press(Keys keys)
			{
				OnKeyDown(new KeyEventArgs(keys));
			}

			/// <summary>The titles the grid shows, top down, and the first row of each record.</summary>
			public ArrayList Titles(ArrayList rows)
			{
				ArrayList titles = new ArrayList();
				for (int row = 1; row <= RowCount; row++)
				{
					FacadeDocument.DocumentTitleInfo title = this[row, 1].CellValue as FacadeDocument.DocumentTitleInfo;
					if (title != null)
					{
						titles.Add(title.Title);
						rows.Add(row);
					}
				}
				return titles;
			}
		}

		/// <summary>Documents of a new folder with the given titles and ratings.</summary>
		private static IList Documents(string[] titles, int[] ratings)
		{
			ResourceFolder folder = DomainTests.AddFolder(ConnectionState.GetInstance().GetProfile()[0]);
			DocumentService service = DocumentService.GetInstance();
			for (int i = 0; i < titles.Length; i++)
			{
				string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
				File.WriteAllText(source, titles[i]);
				service.ApplyChanges(0, new ArrayList { new DocumentService.AddDocumentChange(folder.UID, new Uri(source), ratings[i], "test") });
				Document2 document = (Document2)folder.IsNameFixed().Documents[i];
				service.RenameDocument(0, document.UID, titles[i]);
			}
			return service.GetDocuments(folder.IsNameFixed().UID, delegate(ulong uid, DocumentService.DocumentChangedEventArgs args) { });
		}

		private static IList ThreeDocuments()
		{
			return Documents(new string[] { "beta", "alpha", "gamma" },
				new int[] { DocumentRatingConsts.NEGATIVE_RATING, DocumentRatingConsts.UNRATED_RATING, DocumentRatingConsts.POSITIVE_RATING });
		}

		private static ArrayList Ids(IList documents, params int[] indexes)
		{
			ArrayList ids = new ArrayList();
			foreach (int index in indexes)
			{
				ids.Add(((FacadeDocument)documents[index]).UID);
			}
			return ids;
		}

		[Fact]
		public void HeaderClickSortsByItsColumnAndASecondClickReverses()
		{
			TestGrid grid = new TestGrid();
			grid.Reset(ThreeDocuments(), new Hashtable());
			Assert.Equal(new ArrayList { "alpha", "beta", "gamma" }, grid.Titles(new ArrayList()));

			grid.ClickHeader("TitleInfo");
			Assert.Equal(new ArrayList { "gamma", "beta", "alpha" }, grid.Titles(new ArrayList()));

			grid.ClickHeader("RatingInfo");
			ArrayList byRating = grid.Titles(new ArrayList());
			grid.ClickHeader("RatingInfo");
			byRating.Reverse();
			Assert.Equal(byRating, grid.Titles(new ArrayList()));
		}

		[Fact]
		public void SortAndColumnWidthsAreKeptInTheViewSettings()
		{
			IList documents = ThreeDocuments();
			Hashtable settings = new Hashtable();
			TestGrid first = new TestGrid();
			first.Reset(documents, settings);
			first.ClickHeader("TitleInfo");
			first.ColWidths[2] = 123;

			TestGrid second = new TestGrid();
			second.Reset(documents, settings);
			Assert.Equal(new ArrayList { "gamma", "beta", "alpha" }, second.Titles(new ArrayList()));
			Assert.Equal(123, second.ColWidths[2]);

			Hashtable saved = new Hashtable();
			second.SaveGridSettings(saved);
			TestGrid third = new TestGrid();
			third.Reset(documents, saved);
			Assert.Equal(second.Titles(new ArrayList()), third.Titles(new ArrayList()));
			Assert.Equal(123, third.ColWidths[2]);
		}

		[Fact]
		public void ClicksAndKeysSelectWholeDocuments()
		{
			IList documents = ThreeDocuments();
			TestGrid grid = new TestGrid();
			grid.Reset(documents, new Hashtable());
			ArrayList rows = new ArrayList();
			grid.Titles(rows);
			Assert.Empty(grid.GetSelectedDocumentIds());

			grid.ClickCell((int)rows[0], 1);
			Assert.Equal(Ids(documents, 1), grid.GetSelectedDocumentIds());

			grid.Press(Keys.Down | Keys.Shift);
			grid.Press(Keys.Down | Keys.Shift);
			Assert.Equal(Ids(documents, 1, 0, 2), grid.GetSelectedDocumentIds());

			grid.Press(Keys.Up);
			Assert.Equal(Ids(documents, 0), grid.GetSelectedDocumentIds());

			grid.Press(Keys.A | Keys.Control);
			Assert.Equal(Ids(documents, 1, 0, 2), grid.GetSelectedDocumentIds());
		}

		[Fact]
		public void SelectionFollowsItsDocumentsWhenTheGridSortsOrLosesOne()
		{
			IList documents = ThreeDocuments();
			TestGrid grid = new TestGrid();
			grid.Reset(documents, new Hashtable());
			ArrayList rows = new ArrayList();
			grid.Titles(rows);
			grid.ClickCell((int)rows[2], 1);
			Assert.Equal(Ids(documents, 2), grid.GetSelectedDocumentIds());

			grid.ClickHeader("TitleInfo");
			Assert.Equal(Ids(documents, 2), grid.GetSelectedDocumentIds());

			grid.RemoveDocument((FacadeDocument)documents[0]);
			Assert.Equal(new ArrayList { "gamma", "alpha" }, grid.Titles(new ArrayList()));
			Assert.Equal(Ids(documents, 2), grid.GetSelectedDocumentIds());
		}
	}
}
