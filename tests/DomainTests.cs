using System;
using System.Collections;
using System.IO;
using com.renbeNor.aware.domainFacade;
using Xunit;

namespace aware.Tests
{
	public class DomainTests
	{
		static ResourceFolder AddFolder(AnnotatedDocument project)
		{
			SearchResultsStore store = project.GetResultStore();
			int before = store.GetResourceFolders().Count;
			CommandHistory.Instance().Record(new SearchResultsStore.AddResourceFolderAction(store, project, null), "add folder");
			return (ResourceFolder)store.GetResourceFolders()[before];
		}

		[Fact]
		public void DocumentIsAddedMovedRenamedAndRatedWithUndoAndRedo()
		{
			AnnotatedDocument project = ConnectionState.GetInstance().GetProfile()[0];
			ResourceFolder first = AddFolder(project);
			ResourceFolder second = AddFolder(project);
			string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(source, "alpha beta gamma");

			DocumentService service = DocumentService.GetInstance();
			service.ApplyChanges(0, new ArrayList { new DocumentService.AddDocumentChange(first.UID, new Uri(source), DocumentRatingConsts.UNRATED_RATING, "test") });
			Document2 doc = (Document2)first.IsNameFixed().Documents[0];
			Assert.True(File.Exists(doc.FullPath()));

			service.MoveDocuments(0, new ArrayList { doc.UID }, second.UID);
			Assert.Equal(second.IsNameFixed().UID, doc.ParentUID());
			service.RenameDocument(0, doc.UID, "renamed");
			service.SetRating(0, doc.UID, DocumentRatingConsts.POSITIVE_RATING);
			Assert.Equal("renamed", doc.GetTitle());
			Assert.Equal(Document2.RatingLevel.Positive, doc.Rating);

			CommandHistory history = CommandHistory.Instance();
			history.Undo(0);
			Assert.Equal(Document2.RatingLevel.Unrated, doc.Rating);
			history.Undo(0);
			Assert.NotEqual("renamed", doc.GetTitle());
			history.Undo(0);
			Assert.Equal(first.IsNameFixed().UID, doc.ParentUID());
			Assert.True(first.IsNameFixed().Documents.Contains(doc));
			history.Undo(0);
			Assert.Empty(first.IsNameFixed().Documents);
			Assert.False(File.Exists(Path.Combine(first.IsNameFixed().FullPath(), Path.GetFileName(source))));

			history.Redo(0);
			history.Redo(0);
			history.Redo(0);
			history.Redo(0);
			Assert.True(second.IsNameFixed().Documents.Contains(doc));
			Assert.Equal("renamed", doc.GetTitle());
			Assert.Equal(Document2.RatingLevel.Positive, doc.Rating);
			Assert.True(File.Exists(doc.FullPath()));
		}
	}
}
