using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;
using Xunit;

namespace aware.Tests
{
	/// <summary>
	/// The menu, toolbar and grid commands, performed through the command registry as the window
	/// performs them, on the item selected in the tree and the documents and terms selected in
	/// the views.
	/// </summary>
	public class CommandTests : IDisposable
	{
		private string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		private Selection tree = new Selection();

		public CommandTests()
		{
			Directory.CreateDirectory(root);
			ServiceLocator.SetTreeViewSelectionInstance(tree);
		}

		public void Dispose()
		{
			CommandRegistry.GetInstance().DisposeAll();
			foreach (string field in new string[] { "mTreeViewSelection", "mSelectedDocumentView", "mTermView" })
			{
				typeof(ServiceLocator).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			}
			Environment.SetEnvironmentVariable("AWARE_SEARCH_UPDATES", null);
			Environment.SetEnvironmentVariable("AWARE_SEARCH_DOCUMENTS", null);
		}

		#region The views as the commands see them

		/// <summary>The tree with one item selected.</summary>
		private class Selection : ITreeViewSelection
		{
			private TreeNode node;

			public void Select(FileSystemNode item, BackendService.ItemNode.ItemKind kind)
			{
				node = item == null ? null : new TreeNode(item.GetLabel());
				if (node != null)
				{
					node.Tag = new ResultsPanel.NodeKey(item.UID, kind);
				}
			}

			public ulong SelectedNodeId { get { return node == null ? 0 : ((ResultsPanel.NodeKey)node.Tag).NodeId(); } }
			public string SelectedNodeName { get { return node == null ? string.Empty : node.Text; } }
			public Image SelectedNodeImage { get { return null; } }
			public bool IsDocumentContainerSelected() { return node != null; }
			public bool TreeViewContainsFocus { get { return true; } }
			public bool IsEditableNodeSelected() { return node != null; }
			public bool IsSearching { get { return false; } }
			public bool IsAnySearchRunning { get { return false; } }
			public TreeNode SelectedNode { get { return node; } }
			public ArrayList GetDisplayState() { return new ArrayList(); }
			public void AddAfterSelectionHandler(TreeViewEventHandler handler) { }
			public void RemoveAfterSelectionHandler(TreeViewEventHandler handler) { }
			public void RestoreDisplayState(ArrayList nodePath) { }
		}

		/// <summary>A document view with documents selected.</summary>
		private class Documents : ISelectedDocumentView
		{
			private ArrayList ids;

			public Documents(params ulong[] ids)
			{
				this.ids = new ArrayList(ids);
			}

			public bool IsViewReady() { return true; }
			public string GetSelectedDocumentPath() { return DocumentService.GetInstance().GetFacade((ulong)ids[0]).FilePath; }
			public Uri GetSelectedDocumentOriginalUri() { return DocumentService.GetInstance().GetUri((ulong)ids[0]); }
			public ArrayList GetSelectedDocumentIds() { return new ArrayList(ids); }
			public bool IsSelectedDocumentIgnored() { return DocumentService.GetInstance().GetFacade((ulong)ids[0]).IgnoreSite; }
			public bool IsSelectedDocumentResult() { return false; }
			public bool ContainsFocus { get { return true; } }
		}

		/// <summary>A term view with terms selected, the first one focused.</summary>
		private class Terms : ITermView
		{
			private ulong uid;
			private ArrayList selected;

			public Terms(ulong uid, params TermManager.TermItem[] selected)
			{
				this.uid = uid;
				this.selected = new ArrayList(selected);
			}

			public string GetNewTermText() { return string.Empty; }
			public ulong GetViewUID() { return uid; }
			public bool IsViewReady() { return true; }
			public bool ContainsFocus { get { return true; } }
			public bool IsTermEdited { get { return false; } }
			public bool AreAnyTermsSelected { get { return selected.Count > 0; } }
			public ArrayList SelectedTerms { get { return new ArrayList(selected); } }
			public TermManager.TermItem FocusedTerm { get { return selected.Count > 0 ? (TermManager.TermItem)selected[0] : null; } }
			public int TermCount { get { return selected.Count; } }
			public bool AreAnyTermsVisible { get { return selected.Count > 0; } }
			public bool AreAnyNonFocusTermsSelected { get { return selected.Count > 1; } }
			public bool IsNewTermEdited { get { return false; } }
		}

		#endregion

		#region Performing and answering the dialogs

		/// <summary>Answers a dialog; false when the dialog is not the one it answers.</summary>
		private delegate bool Answer(Form dialog);

		private static UiAction Command(Type type)
		{
			UiAction command = CommandRegistry.GetInstance().GetPlugin(type);
			command.Update();
			return command;
		}

		/// <summary>Performs the command as its menu item does, answering the dialogs it opens in order.</summary>
		private static void Perform(Type type, params Answer[] answers)
		{
			Queue<Answer> pending = new Queue<Answer>(answers);
			DateTime end = DateTime.Now.AddSeconds(60);
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate(object sender, EventArgs e)
			{
				foreach (Form form in new ArrayList(Application.OpenForms))
				{
					if (DateTime.Now > end)
					{
						form.Close();
					}
					else if (form.Visible && pending.Count > 0 && pending.Peek()(form))
					{
						pending.Dequeue();
						return;
					}
				}
			};
			timer.Start();
			try
			{
				CommandRegistry.GetInstance().GetPlugin(type).Perform(null);
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			Assert.Empty(pending);
		}

		private static IEnumerable<Control> Controls(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control grandChild in Controls(child))
				{
					yield return grandChild;
				}
			}
		}

		/// <summary>Gives the file name to a file prompt.</summary>
		private static Answer File(string path)
		{
			return delegate(Form dialog)
			{
				foreach (Control control in Controls(dialog))
				{
					ComboBox box = control as ComboBox;
					if (dialog.AcceptButton != null && box != null && box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown)
					{
						box.Text = path;
						dialog.AcceptButton.PerformClick();
						return true;
					}
				}
				return false;
			};
		}

		/// <summary>Clicks the button of a message box.</summary>
		private static Answer Click(string text)
		{
			return delegate(Form dialog)
			{
				foreach (Control control in Controls(dialog))
				{
					if (control is Button && control.Text.Replace("&", string.Empty) == text)
					{
						((Button)control).PerformClick();
						return true;
					}
				}
				return false;
			};
		}

		/// <summary>Lists documents to assign and confirms.</summary>
		private static Answer Assign(params string[] addresses)
		{
			return delegate(Form dialog)
			{
				AssignDocumentsDialog assign = dialog as AssignDocumentsDialog;
				if (assign == null)
				{
					return false;
				}
				foreach (string address in addresses)
				{
					assign.AddAddress(address);
				}
				assign.AcceptButton = null;
				return Click("OK")(dialog);
			};
		}

		/// <summary>Types the answer to a prompt.</summary>
		private static Answer Enter(string text)
		{
			return delegate(Form dialog)
			{
				if (!(dialog is TextPromptDialog))
				{
					return false;
				}
				foreach (Control control in Controls(dialog))
				{
					if (control is TextBox)
					{
						control.Text = text;
					}
				}
				return Click("OK")(dialog);
			};
		}

		/// <summary>Reads the list or message that a dialog of the type shows, and closes it.</summary>
		private static Answer Read(System.Type type, ArrayList lines)
		{
			return delegate(Form dialog)
			{
				if (dialog.GetType() != type)
				{
					return false;
				}
				foreach (Control control in Controls(dialog))
				{
					if (control is ListBox)
					{
						lines.AddRange(((ListBox)control).Items);
					}
					else if (control is TextBox)
					{
						lines.AddRange(control.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
					}
				}
				dialog.Close();
				return true;
			};
		}

		#endregion

		private static AnnotatedDocument NewProject()
		{
			ProjectCollection projects = ConnectionState.GetInstance().GetProfile();
			CommandHistory.Instance().Record(new ProjectCollection.AddProjectAction(projects, null), "add project");
			return projects[projects.Count - 1];
		}

		private string TextFile(string text)
		{
			string path = Path.Combine(root, Guid.NewGuid().ToString("N") + ".txt");
			System.IO.File.WriteAllText(path, text);
			return path;
		}

		private static SearchQuery LastSearch(AnnotatedDocument project)
		{
			return project.GetSearchGroup().GetChildAt(project.GetSearchGroup().Count - 1);
		}

		[Fact]
		public void NewSearchIsAddedCopiedWithItsKeywordsAndProjectsOpen()
		{
			AnnotatedDocument project = NewProject();
			int searches = project.GetSearchGroup().Count;
			tree.Select(project, BackendService.ItemNode.ItemKind.Project);
			Assert.True(Command(typeof(SelectNodeCommand)).Enabled());
			Perform(typeof(SelectNodeCommand));
			Perform(typeof(RemoveNodeCommand));
			Assert.Equal(searches + 1, project.GetSearchGroup().Count);

			SearchQuery search = LastSearch(project);
			DataFacade.GetInstance().SetKeywords(search.UID, "solar power");
			tree.Select(search, BackendService.ItemNode.ItemKind.Search);
			Assert.False(Command(typeof(SelectNodeCommand)).Enabled());
			Perform(typeof(CopyNodeCommand));
			Assert.Equal(searches + 2, project.GetSearchGroup().Count);
			Assert.NotSame(search, LastSearch(project));
			Assert.Equal("solar power", DataFacade.GetInstance().GetKeywords(LastSearch(project).UID));

			tree.Select(null, BackendService.ItemNode.ItemKind.Search);
			Assert.False(Command(typeof(RemoveNodeCommand)).Enabled());
			Assert.False(Command(typeof(CopyNodeCommand)).Enabled());
		}

		[Fact]
		public void DeleteAsksFirstAndUndoBringsTheItemBack()
		{
			AnnotatedDocument project = NewProject();
			ResourceFolder folder = DomainTests.AddFolder(project);
			SearchQuery search = TermTests.NewSearch();
			tree.Select(null, BackendService.ItemNode.ItemKind.Search);
			Assert.False(Command(typeof(DeleteNodeCommand)).Enabled());

			string label = folder.GetLabel();
			tree.Select(folder, BackendService.ItemNode.ItemKind.Folder);
			Perform(typeof(DeleteNodeCommand), Click("No"));
			Assert.True(project.GetResultStore().GetResourceFolders().Contains(folder));
			Perform(typeof(DeleteNodeCommand), Click("Yes"));
			Assert.False(project.GetResultStore().GetResourceFolders().Contains(folder));

			UiAction undo = Command(typeof(ClearSearchHistoryCommand));
			Assert.True(undo.Enabled());
			Assert.Contains("delete " + label, undo.ToolTip());
			Perform(typeof(ClearSearchHistoryCommand));
			Assert.True(project.GetResultStore().GetResourceFolders().Contains(folder));
			UiAction redo = Command(typeof(ResetSearchCommand));
			Assert.True(redo.Enabled());
			Assert.Contains("delete " + label, redo.ToolTip());

			AnnotatedDocument first = ConnectionState.GetInstance().GetProfile()[0];
			int searches = first.GetSearchGroup().Count;
			tree.Select(search, BackendService.ItemNode.ItemKind.Search);
			Perform(typeof(DeleteNodeCommand), Click("Yes"));
			Assert.Equal(searches - 1, first.GetSearchGroup().Count);
			Perform(typeof(ClearSearchHistoryCommand));
			Assert.Same(search, LastSearch(first));
		}

		// The list of the assign dialog calls user32 (ShowScrollBar), whose stand-in stubs/Win32Host does not hold yet.
		[Fact]
		public void AssignedDocumentsAreStoredAndTheBadAddressIsReported()
		{
			SearchQuery search = TermTests.NewSearch();
			tree.Select(search, BackendService.ItemNode.ItemKind.Search);
			Uri missing = new Uri(Path.Combine(root, "missing.txt"));
			ArrayList reported = new ArrayList();
			Assert.True(Command(typeof(AssignDocumentsCommand)).Enabled());
			Perform(typeof(AssignDocumentsCommand), Assign(TextFile("apple orchard"), TextFile("engine wheel"), missing.AbsoluteUri), Read(typeof(UriListDialog), reported));
			Assert.Equal(new object[] { missing.LocalPath }, reported.ToArray());
			Assert.Equal(2, DocumentService.GetInstance().GetDocumentList(search.UID).Count);
		}

		[Fact]
		public void DocumentsAreConvertedIndexedAndFoundByTheirWords()
		{
			SearchQuery search = TermTests.NewSearch();
			TermTests.AddText(search.UID, "apple orchard cherry", DocumentRatingConsts.POSITIVE_RATING);
			TermTests.AddText(search.UID, "engine wheel road", DocumentRatingConsts.POSITIVE_RATING);
			tree.Select(search, BackendService.ItemNode.ItemKind.Search);
			ulong apple = ((FacadeDocument)DocumentService.GetInstance().GetDocumentList(search.UID)[0]).UID;
			ArrayList listed = new ArrayList();
			Perform(typeof(DocumentSelectionCommand), Enter("cherry"), Read(typeof(MessageDialog), listed));
			Assert.Equal(new object[] { DocumentService.GetInstance().GetDocumentTitle(apple) }, listed.ToArray());
			listed.Clear();
			Perform(typeof(DocumentSelectionCommand), Enter("zebra"), Read(typeof(MessageDialog), listed));
			Assert.Empty(listed);
		}

		[Fact]
		public void TermsImportAndExportGiveTheNotSupportedAnswer()
		{
			SearchQuery search = TermTests.NewSearch();
			tree.Select(search, BackendService.ItemNode.ItemKind.Search);
			string terms = TextFile("apple");
			Assert.Throws<CategorizedException>(() => Perform(typeof(ExportTermsCommand), File(Path.Combine(root, "terms.txt"))));
			Assert.Throws<CategorizedException>(() => Perform(typeof(ImportNodeCommand), File(terms)));
		}

		[Fact]
		public void WorkspaceSearchAndFolderAreExportedAndImportedWithTheirItems()
		{
			AnnotatedDocument project = NewProject();
			tree.Select(project, BackendService.ItemNode.ItemKind.Project);
			Perform(typeof(RemoveNodeCommand));
			SearchQuery search = LastSearch(project);
			TermTests.AddText(search.UID, TermTests.LikedText, DocumentRatingConsts.POSITIVE_RATING);
			ResourceFolder folder = DomainTests.AddFolder(project);
			TermTests.AddText(folder.UID, "folder words", DocumentRatingConsts.NEGATIVE_RATING);

			string workspace = Path.Combine(root, "workspace.zip");
			Perform(typeof(VerifyExportCommand), File(workspace));
			Assert.True(System.IO.File.Exists(workspace));
			ProjectCollection workspaceProjects = ConnectionState.GetInstance().GetProfile();
			int projects = workspaceProjects.Count;
			Perform(typeof(ValidatedOperation), File(workspace));
			Assert.Equal(projects * 2, workspaceProjects.Count);
			AssertSameTree(project, workspaceProjects[projects * 2 - 1]);
			while (workspaceProjects.Count > projects)
			{
				tree.Select(workspaceProjects[workspaceProjects.Count - 1], BackendService.ItemNode.ItemKind.Project);
				Perform(typeof(DeleteNodeCommand), Click("Yes"));
			}

			string searchArchive = Path.Combine(root, "search.zip");
			string folderArchive = Path.Combine(root, "folder.zip");
			tree.Select(search, BackendService.ItemNode.ItemKind.Search);
			Perform(typeof(ExportNodeCommand), File(searchArchive));
			tree.Select(folder, BackendService.ItemNode.ItemKind.Folder);
			Perform(typeof(ExportNodeCommand), File(folderArchive));

			AnnotatedDocument other = NewProject();
			tree.Select(other, BackendService.ItemNode.ItemKind.Project);
			Perform(typeof(SelectedNodeOperation), File(searchArchive));
			Perform(typeof(ImportNodeCommand), File(folderArchive));
			Assert.Equal(1, other.GetSearchGroup().Count);
			AssertSameTree(search, LastSearch(other));
			Assert.Equal(1, other.GetResultStore().GetResourceFolders().Count);
			AssertSameTree(folder, (ResourceFolder)other.GetResultStore().GetResourceFolders()[0]);
		}

		/// <summary>The imported item holds what the exported one held, under its own name.</summary>
		private static void AssertSameTree(FileSystemNode exported, FileSystemNode imported)
		{
			Assert.NotEqual(exported.UID, imported.UID);
			Assert.Equal(ArchiveTests.Describe(exported), ArchiveTests.Describe(imported).Replace(imported.GetLabel(), exported.GetLabel()));
		}

		[Fact]
		public void SelectedDocumentsAreRatedIgnoredAndRemovedWithUndo()
		{
			SearchQuery search = TermTests.NewSearch();
			TermTests.AddText(search.UID, "apple orchard", DocumentRatingConsts.UNRATED_RATING);
			TermTests.AddText(search.UID, "engine wheel", DocumentRatingConsts.UNRATED_RATING);
			ArrayList documents = DocumentService.GetInstance().GetDocumentList(search.UID);
			ulong first = ((FacadeDocument)documents[0]).UID;
			ulong second = ((FacadeDocument)documents[1]).UID;
			Assert.False(Command(typeof(SelectionEnabledCommand)).Enabled());
			Assert.False(Command(typeof(TwoStarRatingCommand)).Enabled());

			ServiceLocator.SetSelectedDocumentViewInstance(new Documents(first, second));
			Assert.True(Command(typeof(EnableOnSelectionCommand)).Enabled());
			Assert.False(Command(typeof(DocumentPropertiesCommand)).Enabled());
			Perform(typeof(TwoStarRatingCommand));
			Assert.Equal(DocumentRatingConsts.POSITIVE_RATING, DocumentService.GetInstance().GetFacade(first).DocumentRating);
			Perform(typeof(PlaceholderCommand));
			Assert.True(DocumentService.GetInstance().GetFacade(second).IgnoreSite);
			Assert.True(Command(typeof(PlaceholderCommand)).Checked);
			Perform(typeof(SelectionEnabledCommand));
			Assert.Empty(DocumentService.GetInstance().GetDocumentList(search.UID));
			Perform(typeof(ClearSearchHistoryCommand));
			Assert.Equal(2, DocumentService.GetInstance().GetDocumentList(search.UID).Count);

			ServiceLocator.SetSelectedDocumentViewInstance(new Documents(first));
			Assert.True(Command(typeof(DocumentPropertiesCommand)).Enabled());
			Assert.True(Command(typeof(OpenDocumentCommand)).Enabled());
			Assert.True(Command(typeof(OpenOriginalDocumentCommand)).Enabled());
		}

		[Fact]
		public void OriginalDocumentIsOpenedAtItsOwnPath()
		{
			SearchQuery search = TermTests.NewSearch();
			string path = Path.Combine(root, "caf\u00e9.txt");
			System.IO.File.WriteAllText(path, "apple orchard");
			DocumentService.GetInstance().ApplyChanges(0, new ArrayList(new object[] {
				new DocumentService.AddDocumentChange(search.UID, new Uri(path), DocumentRatingConsts.UNRATED_RATING, "test") }));
			ServiceLocator.SetSelectedDocumentViewInstance(new Documents(((FacadeDocument)DocumentService.GetInstance().GetDocumentList(search.UID)[0]).UID));
			// Mono here starts no desktop program for a file: the warning it then gives must not be the one for a missing file.
			try
			{
				Perform(typeof(OpenOriginalDocumentCommand));
			}
			catch (CategorizedException e)
			{
				Assert.DoesNotContain(new Uri(path).AbsolutePath, e.Message);
			}
		}

		// The properties show the file type's icon, which ShellIconLoader asks of shell32 (SHGetFileInfo), whose stand-in stubs/Win32Host does not hold yet.
		[Fact]
		public void PropertiesShowTheSelectedDocument()
		{
			SearchQuery search = TermTests.NewSearch();
			TermTests.AddText(search.UID, "apple orchard", DocumentRatingConsts.POSITIVE_RATING);
			ulong document = ((FacadeDocument)DocumentService.GetInstance().GetDocumentList(search.UID)[0]).UID;
			ServiceLocator.SetSelectedDocumentViewInstance(new Documents(document));
			ArrayList shown = new ArrayList();
			Perform(typeof(DocumentPropertiesCommand), Read(typeof(DocumentDetailsForm), shown));
			Assert.True(shown.Contains(DocumentService.GetInstance().GetDocumentTitle(document)));
		}

		[Fact]
		public void SelectedTermsAreRatedDownAndTheirRatingsRemoved()
		{
			SearchQuery search = TermTests.NewSearch();
			TermManager manager = TermManager.GetInstance();
			manager.AddTerms(search.UID, new ArrayList { new TermManager.TermItem("solar panel"), new TermManager.TermItem("wind turbine") });
			TermManager.TermItem solar = TermTests.Term(search, "solar panel");
			TermManager.TermItem wind = TermTests.Term(search, "wind turbine");
			Assert.False(Command(typeof(DecrementRatingsCommand)).Enabled());

			ServiceLocator.SetTermViewInstance(new Terms(search.UID, solar));
			Assert.True(Command(typeof(EditTermCommand)).Enabled());
			Perform(typeof(DecrementRatingsCommand));
			Assert.True(TermTests.Term(search, "solar panel").Rating < solar.Rating);

			int lowered = search.TermCollection.GetLevel("solar panel");
			ServiceLocator.SetTermViewInstance(new Terms(search.UID, TermTests.Term(search, "solar panel"), wind));
			Assert.False(Command(typeof(EditTermCommand)).Enabled());
			Perform(typeof(RemoveTermsCommand));
			Assert.NotEqual(lowered, search.TermCollection.GetLevel("solar panel"));
			Perform(typeof(ClearSearchHistoryCommand));
			Assert.Equal(lowered, search.TermCollection.GetLevel("solar panel"));
		}

		[Fact]
		public void AnErrorOfASearchRunFromTheWindowReachesTheProgramsErrorHandling()
		{
			BackendTests.LoadEngineOverDocuments(root);
			SearchQuery search = TermTests.NewSearch();
			DataFacade.GetInstance().SetSources(search.UID, new ArrayList { "Web" });
			TermManager terms = TermManager.GetInstance();
			terms.AddTerms(search.UID, new ArrayList { new TermManager.TermItem("ocean waves") });
			TermManager.TermItem ocean = TermTests.Term(search, "ocean waves");
			// no term at the top rating: the run is refused
			terms.DecrementAndMatchRatings(search.UID, new ArrayList { ocean }, ocean);
			tree.Select(search, BackendService.ItemNode.ItemKind.Search);

			Exception handled = null;
			System.Threading.ThreadExceptionEventHandler handler = delegate(object sender, System.Threading.ThreadExceptionEventArgs args) { handled = args.Exception; };
			Application.ThreadException += handler;
			using (Form window = new Form())
			{
				window.Show();
				try
				{
					Command(typeof(SearchBarPanel.FullSearchCommand)).Perform(window);
					for (DateTime end = DateTime.Now.AddSeconds(30); handled == null && DateTime.Now < end; )
					{
						TreeWindow.Pump();
					}
				}
				finally
				{
					Application.ThreadException -= handler;
				}
			}
			Assert.IsType<ValidationException>(handled);
		}

		[Fact]
		public void ForwardRunsTheSearchOfTheSelectedProject()
		{
			BackendTests.LoadEngineOverDocuments(root);
			AnnotatedDocument project = NewProject();
			tree.Select(project, BackendService.ItemNode.ItemKind.Project);
			Assert.False(Command(typeof(ForwardCommand)).Enabled());

			ulong quick = DataFacade.GetInstance().GetSearchUid(project.UID);
			DataFacade.GetInstance().SetKeywords(quick, "solar");
			DataFacade.GetInstance().SetSources(quick, new ArrayList { "Web" });
			Assert.True(Command(typeof(ForwardCommand)).Enabled());
			int searches = project.GetSearchGroup().Count;
			Perform(typeof(ForwardCommand));
			Assert.Equal(searches + 1, project.GetSearchGroup().Count);
			Assert.Equal("solar", LastSearch(project).GetLabel());
		}

	}
}
