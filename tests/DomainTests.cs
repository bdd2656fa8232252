using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using com.renbeNor.aware.domain;
using com.renbeNor.aware.domainFacade;
using Xunit;

namespace aware.Tests
{
	public class DomainTests
	{
		internal static ResourceFolder AddFolder(AnnotatedDocument project)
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
			Document2 doc = (Document2)first.GetDocumentFolder().Documents[0];
			Assert.True(File.Exists(doc.FullPath()));

			service.MoveDocuments(0, new ArrayList { doc.UID }, second.UID);
			Assert.Equal(second.GetDocumentFolder().UID, doc.ParentUID());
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
			Assert.Equal(first.GetDocumentFolder().UID, doc.ParentUID());
			Assert.True(first.GetDocumentFolder().Documents.Contains(doc));
			history.Undo(0);
			Assert.Empty(first.GetDocumentFolder().Documents);
			Assert.False(File.Exists(Path.Combine(first.GetDocumentFolder().FullPath(), Path.GetFileName(source))));

			history.Redo(0);
			history.Redo(0);
			history.Redo(0);
			history.Redo(0);
			Assert.True(second.GetDocumentFolder().Documents.Contains(doc));
			Assert.Equal("renamed", doc.GetTitle());
			Assert.Equal(Document2.RatingLevel.Positive, doc.Rating);
			Assert.True(File.Exists(doc.FullPath()));
		}

		[Fact]
		public void FolderWithItsDocumentsIsStoredAndReadBackEqual()
		{
			AnnotatedDocument project = ConnectionState.GetInstance().GetProfile()[0];
			ResourceFolder folder = AddFolder(project);
			string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(source, "stored words");
			DocumentService.GetInstance().ApplyChanges(0, new ArrayList { new DocumentService.AddDocumentChange(folder.UID, new Uri(source), DocumentRatingConsts.NEGATIVE_RATING, "test") });

			MemoryStream stream = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			((IRootSerializer)folder).SerializeRoot(formatter, stream);
			stream.Position = 0;
			AwareEnvironment.LoadedVersion = EnvironmentFacade.AwareVersion;
			ResourceFolder copy;
			try
			{
				copy = (ResourceFolder)formatter.Deserialize(stream);
			}
			finally
			{
				AwareEnvironment.LoadedVersion = null;
			}

			Document2 original = (Document2)folder.GetDocumentFolder().Documents[0];
			Document2 read = (Document2)copy.GetDocumentFolder().Documents[0];
			Assert.Equal(folder.GetLabel(), copy.GetLabel());
			Assert.Equal(folder.FullPath(), copy.FullPath());
			Assert.Equal(original.GetTitle(), read.GetTitle());
			Assert.Equal(Document2.RatingLevel.Negative, read.Rating);
			Assert.Equal(original.FullPath(), read.FullPath());
			Assert.Equal(original.GetFileLocation(), read.GetFileLocation());
			Assert.Equal(0ul, copy.ParentUID());
		}

		[Fact]
		public void CommandThatFailsIsNotRecorded()
		{
			AnnotatedDocument project = ConnectionState.GetInstance().GetProfile()[0];
			ResourceFolder folder = AddFolder(project);
			CommandHistory history = CommandHistory.Instance();
			string label = folder.GetLabel();
			string undo = history.UndoDescription(0);
			Assert.Throws<CategorizedException>(() => history.Record(new DocumentItem.RenameChildCommand(project.GetResultStore(), folder, "bad*name", null), "rename"));
			Assert.Equal(label, folder.GetLabel());
			Assert.Equal(undo, history.UndoDescription(0));
		}
	}
}
