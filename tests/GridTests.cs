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

			public void DoubleClickCell(int row, int col)
			{
				Rectangle cell = RangeInfoToRectangle(GridRangeInfo.Cell(row, col));
				OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, cell.Left + cell.Width / 2, cell.Top + cell.Height / 2, 0));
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
				Document2 document = (Document2)folder.GetDocumentFolder().Documents[i];
				service.RenameDocument(0, document.UID, titles[i]);
			}
			return service.GetDocuments(folder.GetDocumentFolder().UID, delegate(ulong uid, DocumentService.DocumentChangedEventArgs args) { });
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

		/// <summary>Stops a command the test has seen performed before it does its work.</summary>
		private class Performed : Exception
		{
		}

		/// <summary>The selection of a grid, as the commands see the document view.</summary>
		private class GridSelection : ISelectedDocumentView
		{
			private readonly DocumentGrid grid;

			public GridSelection(DocumentGrid grid)
			{
				this.grid = grid;
			}

			public bool IsViewReady() { return true; }
			public string GetSelectedDocumentPath() { return null; }
			public Uri GetSelectedDocumentOriginalUri() { return null; }
			public ArrayList GetSelectedDocumentIds() { return grid.GetSelectedDocumentIds(); }
			public bool IsSelectedDocumentIgnored() { return false; }
			public bool IsSelectedDocumentResult() { return false; }
			public bool ContainsFocus { get { return true; } }
		}

		/// <summary>Runs a test with the grid's selection as the document view of the commands.</summary>
		private static void WithSelectionOf(DocumentGrid grid, Action test)
		{
			ISelectedDocumentView before = ServiceLocator.HasSelectedDocumentView() ? ServiceLocator.GetSelectedDocumentView() : null;
			ServiceLocator.SetSelectedDocumentViewInstance(new GridSelection(grid));
			try
			{
				test();
			}
			finally
			{
				ServiceLocator.SetSelectedDocumentViewInstance(before ?? TestPanel.NoView());
			}
		}

		/// <summary>Runs a test that records the type of each of the commands performed, and stops it.</summary>
		private static ArrayList Watching(Type[] commands, Action test)
		{
			ArrayList performed = new ArrayList();
			UiAction.ActionHandler[] handlers = new UiAction.ActionHandler[commands.Length];
			for (int i = 0; i < commands.Length; i++)
			{
				Type command = commands[i];
				handlers[i] = delegate
				{
					performed.Add(command);
					throw new Performed();
				};
				CommandRegistry.ActiveFlags().GetPlugin(command).AddBeforePerform(handlers[i]);
			}
			try
			{
				test();
			}
			finally
			{
				for (int i = 0; i < commands.Length; i++)
				{
					CommandRegistry.ActiveFlags().GetPlugin(commands[i]).RemoveBeforePerform(handlers[i]);
				}
			}
			return performed;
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

		[Fact]
		public void TheRatingListRatesTheSelectedDocumentsWithTheRatingClicked()
		{
			TestGrid grid = new TestGrid();
			grid.Reset(ThreeDocuments(), new Hashtable());
			ArrayList rows = new ArrayList();
			grid.Titles(rows);
			grid.ClickCell((int)rows[1], 2);
			RatingDropDownRenderer rating = (RatingDropDownRenderer)grid.CurrentCellRenderer;
			ListBox list = (ListBox)rating.DropDownContainer.Controls[0];
			list.SelectedIndex = 0;
			Rectangle item = list.GetItemRectangle(1);
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, item.Left + item.Width / 2, item.Top + item.Height / 2, 0);
			ArrayList performed = null;
			WithSelectionOf(grid, delegate
			{
				performed = Watching(new Type[] { typeof(TwoStarRatingCommand), typeof(ThreeStarRatingCommand) }, delegate
				{
					Assert.Throws<Performed>(delegate
					{
						try
						{
							typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { click });
						}
						catch (System.Reflection.TargetInvocationException e)
						{
							throw e.InnerException;
						}
					});
				});
			});
			Assert.Equal(new ArrayList { typeof(ThreeStarRatingCommand) }, performed);
		}

		[Fact]
		public void ATitleIsRenamedInItsCell()
		{
			IList documents = ThreeDocuments();
			TestGrid grid = new TestGrid();
			grid.Reset(documents, new Hashtable());
			ArrayList rows = new ArrayList();
			grid.Titles(rows);
			grid.ClickCell((int)rows[0], 1);
			grid.Press(Keys.F2);
			Assert.True(grid.CurrentCell.IsEditing);

			((TitleTextBoxRenderer)grid.CurrentCellRenderer).TextBox.Text = "delta";
			Assert.True(grid.CurrentCell.EndEdit());
			Assert.Equal("delta", DocumentService.GetInstance().GetDocumentTitle(((FacadeDocument)documents[1]).UID));
		}

		[Fact]
		public void AnEmptyTitleIsRefusedWithTheServicesMessage()
		{
			IList documents = ThreeDocuments();
			TestGrid grid = new TestGrid();
			grid.Reset(documents, new Hashtable());
			ArrayList rows = new ArrayList();
			grid.Titles(rows);
			grid.ClickCell((int)rows[0], 1);
			grid.Press(Keys.F2);
			((TitleTextBoxRenderer)grid.CurrentCellRenderer).TextBox.Text = "";

			ArrayList shown = new ArrayList();
			Timer closer = new Timer();
			closer.Interval = 100;
			closer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is MessageDialog)
					{
						foreach (Control part in form.Controls)
						{
							shown.Add(part.Text);
						}
						form.Close();
						return;
					}
				}
			};
			closer.Start();
			try
			{
				grid.CurrentCell.EndEdit();
			}
			finally
			{
				closer.Stop();
			}
			string message;
			Assert.False(DocumentService.GetInstance().TryResolveLocation("", out message));
			Assert.Contains(message, (string[])shown.ToArray(typeof(string)));
			Assert.Equal("alpha", DocumentService.GetInstance().GetDocumentTitle(((FacadeDocument)documents[1]).UID));
			Assert.False(grid.CurrentCell.IsEditing);

			// leaving the emptied cell for another row after the Left key asks the same
			grid.Press(Keys.F2);
			((TitleTextBoxRenderer)grid.CurrentCellRenderer).TextBox.Text = "";
			grid.Press(Keys.Left);
			shown.Clear();
			closer.Start();
			try
			{
				grid.ClickCell((int)rows[1], 1);
			}
			finally
			{
				closer.Stop();
			}
			Assert.Contains(message, (string[])shown.ToArray(typeof(string)));
			Assert.Equal("alpha", DocumentService.GetInstance().GetDocumentTitle(((FacadeDocument)documents[1]).UID));
			Assert.Equal((int)rows[1], grid.CurrentCell.RowIndex);
		}

		[Fact]
		public void SelectAllSelectsTheDocumentsOfTheGridAttachedToTheCommands()
		{
			IList documents = ThreeDocuments();
			TestGrid grid = new TestGrid();
			grid.Reset(documents, new Hashtable());
			ArrayList rows = new ArrayList();
			grid.Titles(rows);
			WithSelectionOf(grid, delegate
			{
				UiAction selectAll = CommandRegistry.ActiveFlags().GetPlugin(typeof(EnableOnSelectionCommand));
				grid.AttachSelection();
				grid.ClickCell((int)rows[0], 1);
				selectAll.Perform(null);
				Assert.Equal(Ids(documents, 1, 0, 2), grid.GetSelectedDocumentIds());

				grid.DetachSelection();
				grid.ClickCell((int)rows[0], 1);
				selectAll.Perform(null);
				Assert.Equal(Ids(documents, 1), grid.GetSelectedDocumentIds());
			});
		}

		[Fact]
		public void EnterOrADoubleClickOpensTheSelectedDocument()
		{
			IList documents = ThreeDocuments();
			TestGrid grid = new TestGrid();
			grid.Reset(documents, new Hashtable());
			ArrayList rows = new ArrayList();
			grid.Titles(rows);
			WithSelectionOf(grid, delegate
			{
				grid.ClickCell((int)rows[2], 3);
				ArrayList performed = Watching(new Type[] { typeof(OpenDocumentCommand) }, delegate
				{
					Assert.Throws<Performed>(() => grid.Press(Keys.Enter));
					Assert.Throws<Performed>(() => grid.DoubleClickCell((int)rows[2], 1));
				});
				Assert.Equal(2, performed.Count);
				Assert.Equal(Ids(documents, 2), grid.GetSelectedDocumentIds());
			});
		}

		/// <summary>A panel of a folder's documents in a shown window.</summary>
		private class TestPanel : DocumentGridPanel
		{
			public TestPanel()
				: base(new Size(600, 400))
			{
			}

			/// <summary>The document view of no grid: no documents selected.</summary>
			public static ISelectedDocumentView NoView()
			{
				return new GridViewState(null);
			}

			public ArrayList Titles()
			{
				ArrayList titles = new ArrayList();
				for (int row = 1; row <= documentGrid.RowCount; row++)
				{
					FacadeDocument.DocumentTitleInfo title = documentGrid[row, 1].CellValue as FacadeDocument.DocumentTitleInfo;
					if (title != null)
					{
						titles.Add(title.Title);
					}
				}
				titles.Sort();
				return titles;
			}
		}

		/// <summary>Lets the window take its messages until the panel shows the titles (or a while has gone).</summary>
		private static ArrayList WaitForTitles(TestPanel panel, ArrayList expected)
		{
			string wanted = string.Join("|", (string[])expected.ToArray(typeof(string)));
			DateTime end = DateTime.Now.AddSeconds(10);
			while (DateTime.Now < end && string.Join("|", (string[])panel.Titles().ToArray(typeof(string))) != wanted)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			return panel.Titles();
		}

		[Fact]
		public void ThePanelFollowsTheDocumentsOfItsFolder()
		{
			ResourceFolder folder = DomainTests.AddFolder(ConnectionState.GetInstance().GetProfile()[0]);
			DocumentService service = DocumentService.GetInstance();
			TermTests.AddText(folder.GetDocumentFolder().UID, "first text", DocumentRatingConsts.UNRATED_RATING);
			ulong first = ((Document2)folder.GetDocumentFolder().Documents[0]).UID;
			service.RenameDocument(0, first, "first");
			Form window = new Form();
			TestPanel panel = new TestPanel();
			window.Controls.Add(panel);
			window.Show();
			try
			{
				panel.SwitchDocument(folder.GetDocumentFolder().UID, new Hashtable());
				Assert.Equal(new ArrayList { "first" }, panel.Titles());

				TermTests.AddText(folder.GetDocumentFolder().UID, "second text", DocumentRatingConsts.UNRATED_RATING);
				ulong second = ((Document2)folder.GetDocumentFolder().Documents[1]).UID;
				service.RenameDocument(0, second, "second");
				Assert.Equal(new ArrayList { "first", "second" }, WaitForTitles(panel, new ArrayList { "first", "second" }));

				service.RenameDocument(0, second, "third");
				Assert.Equal(new ArrayList { "first", "third" }, WaitForTitles(panel, new ArrayList { "first", "third" }));

				service.RemoveDocuments(0, new ArrayList { first }, false);
				Assert.Equal(new ArrayList { "third" }, WaitForTitles(panel, new ArrayList { "third" }));
			}
			finally
			{
				panel.SwitchDocument(0, new Hashtable());
				window.Close();
			}
		}

		/// <summary>The term view of the commands and cells: the terms of one search.</summary>
		private class SearchTerms : ITermView
		{
			private readonly ulong uid;

			public SearchTerms(ulong uid)
			{
				this.uid = uid;
			}

			public string GetNewTermText() { return string.Empty; }
			public ulong GetViewUID() { return uid; }
			public bool IsViewReady() { return uid != 0; }
			public bool ContainsFocus { get { return true; } }
			public bool IsTermEdited { get { return false; } }
			public bool AreAnyTermsSelected { get { return false; } }
			public ArrayList SelectedTerms { get { return new ArrayList(); } }
			public TermManager.TermItem FocusedTerm { get { return null; } }
			public int TermCount { get { return 0; } }
			public bool AreAnyTermsVisible { get { return false; } }
			public bool AreAnyNonFocusTermsSelected { get { return false; } }
			public bool IsNewTermEdited { get { return false; } }
		}

		/// <summary>A term grid driven by its own mouse handlers.</summary>
		private class TermGrid : SortableGridControl
		{
			public TermGrid()
			{
				Size = new Size(600, 400);
			}

			public void ClickCell(int row, int col)
			{
				Rectangle cell = RangeInfoToRectangle(GridRangeInfo.Cell(row, col));
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, cell.Left + cell.Width / 2, cell.Top + cell.Height / 2, 0);
				OnMouseDown(e);
				OnMouseUp(e);
			}

			public ArrayList Texts()
			{
				ArrayList texts = new ArrayList();
				for (int row = 1; row <= RowCount; row++)
				{
					texts.Add(this[row, 1].CellValue);
				}
				return texts;
			}

			public int RowOf(string text)
			{
				return Texts().IndexOf(text) + 1;
			}
		}

		/// <summary>A search with two added terms, "red fox" rated below "lazy dog".</summary>
		private static SearchQuery SearchWithTerms()
		{
			SearchQuery search = TermTests.NewSearch();
			TermManager manager = TermManager.GetInstance();
			manager.AddTerms(search.UID, new ArrayList { new TermManager.TermItem("red fox"), new TermManager.TermItem("lazy dog") });
			TermManager.TermItem fox = TermTests.Term(search, "red fox");
			manager.DecrementAndMatchRatings(search.UID, new ArrayList { fox }, fox);
			return search;
		}

		private static void WithTermsOf(SearchQuery search, Action test)
		{
			ITermView before = ServiceLocator.HasTermView() ? ServiceLocator.GetTermView() : null;
			ServiceLocator.SetTermViewInstance(new SearchTerms(search.UID));
			try
			{
				test();
			}
			finally
			{
				ServiceLocator.SetTermViewInstance(before ?? new SearchTerms(0));
			}
		}

		[Fact]
		public void TheTermGridListsTheTermsByTheirRatingsFillingItsWidth()
		{
			SearchQuery search = SearchWithTerms();
			TermGrid grid = new TermGrid();
			grid.LoadItems(TermManager.GetInstance().GetTerms(search.UID), new Hashtable());

			Assert.Equal(new ArrayList { "lazy dog", "red fox" }, grid.Texts());
			TermManager.TermItem dog = (TermManager.TermItem)grid[1, 2].CellValue;
			TermManager.TermItem fox = (TermManager.TermItem)grid[2, 3].CellValue;
			Assert.True(dog.Rating > fox.Rating);
			Assert.Same(fox, grid.RowStyles[2].Tag);
			Assert.Equal(grid.ClientRectangle.Width, grid.ColWidths.GetTotal(1, grid.ColCount));
		}

		[Fact]
		public void ATermIsRenamedInItsCell()
		{
			SearchQuery search = SearchWithTerms();
			TermGrid grid = new TermGrid();
			grid.LoadItems(TermManager.GetInstance().GetTerms(search.UID), new Hashtable());
			WithTermsOf(search, delegate
			{
				grid.CurrentCell.MoveTo(grid.RowOf("red fox"), 1);
				Assert.True(grid.CurrentCell.BeginEdit());
				((ClipboardTextCellRenderer)grid.CurrentCellRenderer).TextBox.Text = "brown fox";
				Assert.True(grid.CurrentCell.EndEdit());
			});
			Assert.NotNull(TermTests.Term(search, "brown fox"));
			Assert.Null(TermTests.Term(search, "red fox"));
		}

		[Fact]
		public void ALockBoxClickLocksItsTermAndASecondUnlocksIt()
		{
			SearchQuery search = SearchWithTerms();
			TermGrid grid = new TermGrid();
			WithTermsOf(search, delegate
			{
				grid.LoadItems(TermManager.GetInstance().GetTerms(search.UID), new Hashtable());
				grid.ClickCell(grid.RowOf("red fox"), 3);
				Assert.True(TermTests.Term(search, "red fox").IsCustomTerm());
				Assert.False(TermTests.Term(search, "lazy dog").IsCustomTerm());

				grid.LoadItems(TermManager.GetInstance().GetTerms(search.UID), new Hashtable());
				grid.CurrentCell.MoveTo(grid.RowOf("red fox"), 1);
				Assert.False(grid.CurrentCell.BeginEdit());
				grid.ClickCell(grid.RowOf("red fox"), 3);
				Assert.False(TermTests.Term(search, "red fox").IsCustomTerm());
			});
		}
	}
}
