using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;
using Xunit;

namespace aware.Tests
{
	/// <summary>A shown window with the workspace tree, which is the node selection of the views.</summary>
	internal sealed class TreeWindow : IDisposable
	{
		public readonly Form Form = new Form();
		public readonly TreeView Tree;
		public readonly ITreeViewSelection Selection;
		private readonly ResultsPanel panel = new ResultsPanel();

		public TreeWindow()
		{
			Form.Size = new Size(900, 600);
			panel.Dock = DockStyle.Left;
			Form.Controls.Add(panel);
			Form.Show();
			Selection = (ITreeViewSelection)Field(panel, "controller");
			ServiceLocator.SetTreeViewSelectionInstance(Selection);
			Tree = (TreeView)Field(panel, "treeView");
			Selection.RestoreDisplayState(null);
			Pump();
		}

		public static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>Lets the window handle what was handed to it.</summary>
		public static void Pump()
		{
			for (int i = 0; i < 20; i++)
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
		}

		/// <summary>Raises an event of the tree as the user would.</summary>
		public void Raise(string handler, EventArgs args)
		{
			MethodInfo method = typeof(TreeView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
			try
			{
				method.Invoke(Tree, new object[] { args });
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		public TreeNode Node(ulong uid)
		{
			Stack pending = new Stack(Tree.Nodes);
			while (pending.Count > 0)
			{
				TreeNode node = (TreeNode)pending.Pop();
				if (((ResultsPanel.NodeKey)node.Tag).NodeId() == uid)
				{
					return node;
				}
				foreach (TreeNode child in node.Nodes)
				{
					pending.Push(child);
				}
			}
			return null;
		}

		/// <summary>The point of the screen over the node.</summary>
		public Point Over(ulong uid)
		{
			Rectangle bounds = Node(uid).Bounds;
			return Tree.PointToScreen(new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
		}

		public void Select(ulong uid)
		{
			Tree.SelectedNode = Node(uid);
			Pump();
		}

		/// <summary>Shows the view for the node, as the main window does, in place of the view shown before.</summary>
		public void Show(ViewBase view, ulong uid)
		{
			Select(uid);
			Hide();
			view.CreateControl();
			view.ReinitializeView(uid);
			view.Dock = DockStyle.Fill;
			Form.Controls.Add(view);
			view.BringToFront();
			Pump();
		}

		public void Hide()
		{
			foreach (Control view in new ArrayList(Form.Controls))
			{
				if (view is ViewBase)
				{
					Form.Controls.Remove(view);
				}
			}
		}

		public void Dispose()
		{
			Hide();
			Form.Dispose();
		}
	}

	public class TreeViewTests
	{
		private string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		private static AnnotatedDocument NewProject()
		{
			BackendService.GetInstance().OpenWorkspace();
			ProjectCollection projects = ConnectionState.GetInstance().GetProfile();
			CommandHistory.Instance().Record(new ProjectCollection.AddProjectAction(projects, null), "add project");
			return projects[projects.Count - 1];
		}

		private static SearchQuery NewSearch(AnnotatedDocument project, ushort context)
		{
			BackendService.GetInstance().AddSearch(context, project.UID);
			return project.GetSearchGroup().GetChildAt(project.GetSearchGroup().Count - 1);
		}

		private static BackendService.ItemNode.ItemKind Kind(TreeNode node)
		{
			return ((ResultsPanel.NodeKey)node.Tag).NodeType();
		}

		[Fact]
		public void TheTreeShowsEachKindOfNodeAndTheViewsShowTheirNodes()
		{
			AnnotatedDocument project = NewProject();
			SearchQuery search = NewSearch(project, 0);
			ResourceFolder folder = DomainTests.AddFolder(project);
			using (TreeWindow window = new TreeWindow())
			{
				TreeNode workspace = window.Tree.Nodes[0];
				Assert.Equal(BackendService.ItemNode.ItemKind.Workspace, Kind(workspace));
				Assert.Equal(BackendService.ItemNode.ItemKind.Project, Kind(window.Node(project.UID)));
				Assert.Equal(BackendService.ItemNode.ItemKind.Search, Kind(window.Node(search.UID)));
				Assert.Equal(BackendService.ItemNode.ItemKind.Folder, Kind(window.Node(folder.UID)));
				Assert.Same(workspace, window.Node(project.UID).Parent);

				ITreeViewSelection selection = window.Selection;
				window.Select(ConnectionState.GetInstance().GetProfile().UID);
				Assert.False(selection.IsEditableNodeSelected());
				Assert.False(selection.IsDocumentContainerSelected());
				Assert.NotNull(selection.SelectedNodeImage);
				window.Select(project.UID);
				Assert.True(selection.IsEditableNodeSelected());
				Assert.False(selection.IsDocumentContainerSelected());
				window.Select(search.UID);
				Assert.True(selection.IsDocumentContainerSelected());
				Assert.Equal(4, window.Node(search.UID).ImageIndex);
				window.Select(folder.UID);
				Assert.True(selection.IsDocumentContainerSelected());

				window.Show(new TabbedView2(), project.UID);
				Assert.Equal(DataFacade.GetInstance().GetSearchUid(project.UID), ServiceLocator.GetQuickSearchSource().QuickSearchUid);
				ExtendedTabbedView searchView = new ExtendedTabbedView();
				window.Show(searchView, search.UID);
				Assert.Equal(search.UID, searchView.Uid);
				Assert.StartsWith("0 documents", ((StatusPanel)TreeWindow.Field(searchView, "statusPanel")).Status);
				Assert.True(ServiceLocator.GetKeywordSource().IsViewReady());
			}
		}

		[Fact]
		public void ASearchViewShownAgainShowsOnlyItsSelectedPage()
		{
			AnnotatedDocument project = NewProject();
			SearchQuery search = NewSearch(project, 0);
			using (TreeWindow window = new TreeWindow())
			{
				ExtendedTabbedView view = new ExtendedTabbedView();
				window.Show(view, search.UID);
				TabControl tabs = (TabControl)TreeWindow.Field(view, "tabControl");
				TabPage terms = (TabPage)TreeWindow.Field(view, "termsTab");
				TabPage documents = (TabPage)TreeWindow.Field(view, "documentsTab");
				tabs.SelectedTab = terms;
				window.Show(new TabbedView2(), project.UID);
				window.Show(view, search.UID);
				tabs.SelectedTab = documents;
				TreeWindow.Pump();
				Assert.True(documents.Visible);
				Assert.False(terms.Visible);
			}
		}

		[Fact]
		public void AddedAndRemovedItemsFollowInTheTreeAndTheSearchView()
		{
			AnnotatedDocument project = NewProject();
			using (TreeWindow window = new TreeWindow())
			{
				SearchQuery search = NewSearch(project, 11);
				TreeWindow.Pump();
				TreeNode node = window.Node(search.UID);
				Assert.Same(window.Node(project.UID), node.Parent);
				Assert.Same(node, window.Tree.SelectedNode);

				ExtendedTabbedView view = new ExtendedTabbedView();
				window.Show(view, search.UID);
				StatusPanel status = (StatusPanel)TreeWindow.Field(view, "statusPanel");
				Assert.NotEqual(string.Empty, status.Status);
				CommandHistory.Instance().Undo(11);
				TreeWindow.Pump();
				Assert.Null(window.Node(search.UID));
				Assert.Same(window.Node(project.UID), window.Tree.SelectedNode);
				Assert.Equal(string.Empty, status.Status);
			}
		}

		[Fact]
		public void TheTermViewListsTheTermsOfItsSearchAndFollowsAnAddedTerm()
		{
			AnnotatedDocument project = NewProject();
			SearchQuery search = NewSearch(project, 0);
			TermManager.GetInstance().AddTerms(search.UID, new ArrayList { new TermManager.TermItem("solar power") });
			// the panel as the search view's terms tab holds it, with its window but not painted
			using (TermEditorPanel terms = new TermEditorPanel(new Size(400, 300)))
			{
				terms.CreateControl();
				terms.UpdateView(search.UID, new Hashtable());
				Assert.Same(terms, ServiceLocator.GetTermView());
				Assert.Equal(search.UID, terms.GetViewUID());
				Assert.Equal(1, terms.TermCount);

				((TextBox)TreeWindow.Field(terms, "newTermTextBox")).Text = "wind farms";
				terms.AddNewTerm();
				TreeWindow.Pump();
				Assert.Equal(2, terms.TermCount);
				Assert.Equal(string.Empty, terms.GetNewTermText());
				terms.UpdateView(0, new Hashtable());
			}
		}

		[Fact]
		public void RenamingANodeRenamesItsItemAndAnEmptyNameIsRefused()
		{
			AnnotatedDocument project = NewProject();
			SearchQuery search = NewSearch(project, 0);
			using (TreeWindow window = new TreeWindow())
			{
				TreeNode node = window.Node(search.UID);
				string name = search.GetLabel();
				window.Select(search.UID);
				window.Tree.Focus();
				node.BeginEdit();
				Assert.True(node.IsEditing);
				Assert.Throws<CategorizedException>(() => window.Raise("OnAfterLabelEdit", new NodeLabelEditEventArgs(node, "")));
				Assert.Equal(name, search.GetLabel());

				node.BeginEdit();
				window.Raise("OnAfterLabelEdit", new NodeLabelEditEventArgs(node, "Wind power"));
				TreeWindow.Pump();
				Assert.Equal("Wind power", search.GetLabel());
				Assert.Equal("Wind power", node.Text);
			}
		}

		[Fact]
		public void DocumentsDroppedOnAFolderMoveThere()
		{
			AnnotatedDocument project = NewProject();
			ResourceFolder first = DomainTests.AddFolder(project);
			ResourceFolder second = DomainTests.AddFolder(project);
			string source = Path.Combine(root, "dropped.txt");
			Directory.CreateDirectory(root);
			File.WriteAllText(source, "documents to move");
			DocumentService.GetInstance().ApplyChanges(0, new ArrayList { new DocumentService.AddDocumentChange(first.UID, new Uri(source), DocumentRatingConsts.UNRATED_RATING, "test") });
			Document2 document = (Document2)first.GetDocumentFolder().Documents[0];
			// the tree takes drops in a thread of a single-threaded apartment, as the program's is
			Exception failure = null;
			Thread thread = new Thread(delegate()
			{
				failure = Record.Exception(() => DropOnto(project, second, document));
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			Assert.Null(failure);
			Assert.Equal(second.GetDocumentFolder().UID, document.ParentUID());
		}

		private static void DropOnto(AnnotatedDocument project, ResourceFolder second, Document2 document)
		{
			using (TreeWindow window = new TreeWindow())
			{
				DataObject data = new DataObject(new ArrayList { document.UID });
				Point overProject = window.Over(project.UID);
				DragEventArgs refused = new DragEventArgs(data, 0, overProject.X, overProject.Y, DragDropEffects.Move, DragDropEffects.None);
				window.Raise("OnDragOver", refused);
				Assert.Equal(DragDropEffects.None, refused.Effect);

				Point overFolder = window.Over(second.UID);
				DragEventArgs drop = new DragEventArgs(data, 0, overFolder.X, overFolder.Y, DragDropEffects.Move, DragDropEffects.None);
				window.Raise("OnDragOver", drop);
				Assert.Equal(DragDropEffects.Move, drop.Effect);
				window.Raise("OnDragDrop", drop);
			}
		}

		[Fact]
		public void TheAnnotationIsKeptAndSettingsOutOfRangeAreRefusedWithTheirMessage()
		{
			AnnotatedDocument project = NewProject();
			SearchQuery search = NewSearch(project, 0);
			using (TreeWindow window = new TreeWindow())
			{
				SplitDetailPanel detail = new SplitDetailPanel(new Size(400, 400));
				window.Form.Controls.Add(detail);
				window.Select(search.UID);
				detail.SetNodeId(search.UID);
				NodeInfoPanel info = (NodeInfoPanel)TreeWindow.Field(detail, "nodeInfoPanel");
				((TextBox)TreeWindow.Field(info, "annotationBox")).Text = "wind farms only";
				detail.SetNodeId(0);
				BackendService backend = BackendService.GetInstance();
				backend.CloseWorkspace(true);
				backend.OpenWorkspace();
				Assert.Equal("wind farms only", backend.GetAnnotation(search.UID));

				detail.SetNodeId(search.UID);
				Assert.Equal("wind farms only", ((TextBox)TreeWindow.Field(info, "annotationBox")).Text);
				CacheSettingsPanel settings = (CacheSettingsPanel)TreeWindow.Field(detail, "cacheSettingsPanel");
				TextBox results = (TextBox)TreeWindow.Field(settings, "resultsTextBox");
				SearchQuery loaded = (SearchQuery)IdentifiedObject.GetByUid(search.UID);
				int before = loaded.SearchSettings.GetNumHits();
				results.Text = "150";
				Exception expected = Record.Exception(() => loaded.SearchSettings.ValidateNumHits(150));
				CategorizedException refused = Assert.Throws<CategorizedException>(() => settings.ApplySettings());
				Assert.Equal(expected.Message, refused.Message);
				Assert.Equal(before, loaded.SearchSettings.GetNumHits());
				Assert.Equal(before.ToString(), results.Text);

				results.Text = "25";
				settings.ApplySettings();
				Assert.Equal(25, loaded.SearchSettings.GetNumHits());
				detail.SetNodeId(0);
			}
		}
	}
}
