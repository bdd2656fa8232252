using System;
using System.Collections;
using System.IO;
using Xunit;

namespace aware.Tests
{
	public class BackendTests : IDisposable
	{
		private string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("AWARE_SEARCH_UPDATES", null);
			Environment.SetEnvironmentVariable("AWARE_SEARCH_DOCUMENTS", null);
		}

		/// <summary>The tree as the views see it.</summary>
		private static string Describe(BackendService.ItemNode node)
		{
			string text = node.GetKind() + ":" + node.GetLabel() + "(";
			foreach (BackendService.ItemNode child in node.GetChildren())
			{
				text += Describe(child);
			}
			return text + ")";
		}

		/// <summary>Loads the stand-in engine, which searches the documents solar.txt and wind.txt.</summary>
		internal static void LoadEngineOverDocuments(string root)
		{
			string version;
			SearchManagerTests.LoadEngine(root, out version);
			string documents = Path.Combine(root, "documents");
			Directory.CreateDirectory(documents);
			File.WriteAllText(Path.Combine(documents, "solar.txt"), "Solar panels for homes.");
			File.WriteAllText(Path.Combine(documents, "wind.txt"), "Wind power.");
			Environment.SetEnvironmentVariable("AWARE_SEARCH_DOCUMENTS", documents);
		}

		private static BackendService.ItemNode Last(BackendService.ItemNode node)
		{
			return (BackendService.ItemNode)node.GetChildren()[node.GetChildren().Count - 1];
		}

		[Fact]
		public void WorkspaceIsBuiltRenamedAnnotatedSavedAndLoadedEqual()
		{
			BackendService backend = BackendService.GetInstance();
			backend.OpenWorkspace();
			ProjectCollection projects = ConnectionState.GetInstance().GetProfile();
			CommandHistory.Instance().Record(new ProjectCollection.AddProjectAction(projects, null), "add project");
			BackendService.ItemNode project = Last(backend.GetRootNode());
			backend.AddSearch(0, project.GetUid());
			BackendService.ItemNode search = Last(Last(backend.GetRootNode()));
			Assert.Equal(BackendService.ItemNode.ItemKind.Search, search.GetKind());

			ArrayList renamed = new ArrayList();
			BackendService.ChangeCallback callback = delegate(ulong id, BackendService.DocumentChangedArgs args) { renamed.Add(id + ":" + args.GetNewName()); };
			backend.AddChangeCallback(callback);
			try
			{
				backend.RenameItem(project.GetUid(), "Renamed project " + project.GetUid(), 0);
				backend.RenameItem(search.GetUid(), "Renamed search", 0);
			}
			finally
			{
				backend.RemoveChangeCallback(callback);
			}
			Assert.Equal(new object[] { project.GetUid() + ":Renamed project " + project.GetUid(), search.GetUid() + ":Renamed search" }, renamed.ToArray());
			backend.SaveAnnotation(project.GetUid(), "project note");
			backend.SaveAnnotation(search.GetUid(), "search note");

			string before = Describe(backend.GetRootNode());
			backend.CloseWorkspace(true);
			backend.OpenWorkspace();
			Assert.NotSame(projects, ConnectionState.GetInstance().GetProfile());
			Assert.Equal(before, Describe(backend.GetRootNode()));
			AnnotatedDocument loaded = ConnectionState.GetInstance().GetProfile()[projects.Count - 1];
			Assert.Equal("project note", loaded.Annotation);
			Assert.Equal("search note", loaded.GetSearchGroup().GetChildAt(0).Annotation);
		}

		[Fact]
		public void UndoAndRedoFollowTheChanges()
		{
			BackendService backend = BackendService.GetInstance();
			BackendService.ItemNode project = Last(backend.GetRootNode());
			backend.AddSearch(7, project.GetUid());
			BackendService.ItemNode search = Last(Last(backend.GetRootNode()));
			string label = search.GetLabel();
			backend.RenameItem(search.GetUid(), label + " renamed", 7);
			Assert.True(backend.CanUndo(7));
			Assert.False(backend.CanRedo(7));
			Assert.NotEqual(string.Empty, backend.GetUndoDescription());
			Assert.Equal(string.Empty, backend.GetRedoDescription());

			backend.Undo(7);
			Assert.Equal(label, Last(Last(backend.GetRootNode())).GetLabel());
			Assert.True(backend.CanRedo(7));
			Assert.NotEqual(string.Empty, backend.GetRedoDescription());
			backend.Undo(7);
			Assert.False(backend.CanUndo(7));
			Assert.Equal(Describe(project), Describe(Last(backend.GetRootNode())));

			backend.Redo(7);
			backend.Redo(7);
			Assert.Equal(label + " renamed", Last(Last(backend.GetRootNode())).GetLabel());
			Assert.False(backend.CanRedo(7));
		}

		[Fact]
		public void QuickSearchCreatesItsSearchAndItsResultsArriveWithProgress()
		{
			LoadEngineOverDocuments(root);
			ProjectCollection projects = ConnectionState.GetInstance().GetProfile();
			CommandHistory.Instance().Record(new ProjectCollection.AddProjectAction(projects, null), "add project");
			AnnotatedDocument project = projects[projects.Count - 1];
			DataFacade facade = DataFacade.GetInstance();
			ulong quick = facade.GetSearchUid(project.UID);
			facade.SetKeywords(quick, "solar");
			facade.SetSources(quick, new ArrayList { "Web" });
			int searches = project.GetSearchGroup().Count;

			ArrayList progress = new ArrayList();
			DataFacade.NodeChangedHandler watch = delegate(ulong uid)
			{
				object now = facade.GetNodeInfo(uid).GetProgress();
				if (now != null)
				{
					progress.Add(now);
				}
			};
			facade.AddNodeChangedHandler(quick, watch);
			facade.RunSearch(0, quick, "Solar search");
			facade.RemoveNodeChangedHandler(quick, watch);

			Assert.Equal(searches + 1, project.GetSearchGroup().Count);
			SearchQuery search = project.GetSearchGroup().GetChildAt(searches);
			Assert.Equal("Solar search", search.GetLabel());
			Assert.Null(facade.FindRunningSearch(search.UID));
			Assert.Equal(new object[] { "solar.txt" }, Titles(search));
			Assert.Equal(100, progress[progress.Count - 1]);

			// run again, the search finds what its results already list
			facade.RunSearch(0, search.UID, search.GetLabel());
			Assert.Equal(new object[] { "solar.txt" }, Titles(search));
		}

		[Fact]
		public void ARunFromTermsAloneFindsTheDocumentsHoldingItsTopRatedTerm()
		{
			LoadEngineOverDocuments(root);
			SearchQuery search = TermTests.NewSearch();
			DataFacade facade = DataFacade.GetInstance();
			facade.SetSources(search.UID, new ArrayList { "Web" });
			TermManager terms = TermManager.GetInstance();
			terms.AddTerms(search.UID, new ArrayList { new TermManager.TermItem("solar panels"), new TermManager.TermItem("ocean waves") });
			TermManager.TermItem ocean = TermTests.Term(search, "ocean waves");
			terms.DecrementAndMatchRatings(search.UID, new ArrayList { ocean }, ocean);

			facade.RunSearch(0, search.UID, search.GetLabel());
			Assert.Equal(new object[] { "solar.txt" }, Titles(search));
		}

		private static object[] Titles(SearchQuery search)
		{
			ArrayList titles = new ArrayList();
			foreach (Document2 document in search.GetResultSet().Documents)
			{
				titles.Add(Path.GetFileName(document.FullPath()));
			}
			return titles.ToArray();
		}
	}
}
