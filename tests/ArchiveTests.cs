using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using com.renbeNor.aware.domain;
using com.renbeNor.aware.domainFacade;
using com.renbeNor.aware.exceptions;
using com.renbeNor.aware.licensing;
using Xunit;

namespace aware.Tests
{
	public class ArchiveTests
	{
		private static string TempFile(string extension)
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
		}

		/// <summary>The tree below a node: labels, documents with their titles, ratings and file contents, and terms.</summary>
		internal static string Describe(FileSystemNode node)
		{
			string text = node.GetType().Name + ":" + node.GetLabel() + "(";
			DocumentFolder documents = null;
			if (node is AnnotatedDocument)
			{
				SearchGroup group = ((AnnotatedDocument)node).GetSearchGroup();
				for (int i = 0; i < group.Count; i++)
				{
					text += Describe(group.GetChildAt(i));
				}
				foreach (ResourceFolder folder in ((AnnotatedDocument)node).GetResultStore().GetResourceFolders())
				{
					text += Describe(folder);
				}
			}
			else if (node is SearchQuery)
			{
				documents = ((SearchQuery)node).GetTermStore();
				foreach (WordPair term in ((SearchQuery)node).TermCollection.Terms)
				{
					text += "term:" + term.GetPrimaryText() + "/" + term.GetRank() + ";";
				}
			}
			else if (node is ResourceFolder)
			{
				documents = ((ResourceFolder)node).GetDocumentFolder();
			}
			if (documents != null)
			{
				foreach (Document2 document in documents.Documents)
				{
					text += "doc:" + document.GetTitle() + "/" + document.Rating + "/" + File.ReadAllText(document.FullPath()) + ";";
				}
			}
			return text + ")";
		}

		private static AnnotatedDocument BuildProject(out SearchQuery search, out ResourceFolder folder)
		{
			ProjectCollection projects = ConnectionState.GetInstance().GetProfile();
			CommandHistory.Instance().Record(new ProjectCollection.AddProjectAction(projects, null), "add project");
			AnnotatedDocument project = projects[projects.Count - 1];
			SearchGroup group = project.GetSearchGroup();
			CommandHistory.Instance().Record(new SearchGroup.AddSearchCommand(group, project, null), "add search");
			search = group.GetChildAt(group.Count - 1);
			TermTests.AddText(search.UID, TermTests.LikedText, DocumentRatingConsts.POSITIVE_RATING);
			TermManager.GetInstance().AddTerms(search.UID, new ArrayList { new TermManager.TermItem("archived term") });
			folder = DomainTests.AddFolder(project);
			TermTests.AddText(folder.UID, "folder words", DocumentRatingConsts.NEGATIVE_RATING);
			return project;
		}

		/// <summary>Exports the folder with the item put among the key terms of its first document.</summary>
		private static void ExportHolding(ResourceFolder folder, object item, string archive)
		{
			FieldInfo keyTerms = typeof(Document2).GetField("keyTerms", BindingFlags.Instance | BindingFlags.NonPublic);
			Document2 document = (Document2)folder.GetDocumentFolder().Documents[0];
			object terms = keyTerms.GetValue(document);
			keyTerms.SetValue(document, new ArrayList { item });
			try
			{
				ProjectArchiver.Instance.ExportPage(folder, archive);
			}
			finally
			{
				keyTerms.SetValue(document, terms);
			}
		}

		[Fact]
		public void DamagedOrWrongArchiveIsRefusedAndChangesNothing()
		{
			SearchQuery search;
			ResourceFolder folder;
			AnnotatedDocument project = BuildProject(out search, out folder);
			string folderArchive = TempFile(".zip");
			ProjectArchiver.Instance.ExportPage(folder, folderArchive);
			string damaged = TempFile(".zip");
			File.WriteAllText(damaged, "not an archive");
			// An archive whose objects hold a type that the program's archives never hold.
			string foreign = TempFile(".zip");
			ExportHolding(folder, new Stack(), foreign);
			string before = Describe(project);
			int searches = project.GetSearchGroup().Count;

			SearchQuery imported;
			ResourceFolder importedFolder;
			Assert.Throws<CategorizedException>(() => ProjectImporter.Instance.ImportSection(project, folderArchive, out imported));
			Assert.Throws<CategorizedException>(() => ProjectImporter.Instance.ImportSection(project, damaged, out imported));
			Assert.Throws<CategorizedException>(() => ProjectImporter.Instance.ImportPage(project, foreign, out importedFolder));
			Assert.Equal(searches, project.GetSearchGroup().Count);
			Assert.Equal(before, Describe(project));
			Assert.False(ProjectImporter.Instance.IsImporting);
		}

		[Fact]
		public void PathsOfArchivedItemsAreTakenRelativeToTheUserFolderButDataPathsAreNot()
		{
			Assert.Equal(Path.Combine("Project", "Search"), AwareEnvironment.ToUserDirRelativePath(Path.Combine(AwareEnvironment.UserDir, "Project", "Search")));
			Assert.Equal("Project", AwareEnvironment.ToUserDirRelativePath(Path.Combine(Path.GetTempPath(), "elsewhere", LicensingConsts.PRODUCT_PATH, "Project")));
			Assert.Throws<FatalException>(() => AwareEnvironment.ToUserDirRelativePath(AwareEnvironment.TempDir));
		}

		/// <summary>Starts a second export while the export that writes it runs.</summary>
		[Serializable]
		private class SecondExport
		{
			[NonSerialized]
			private ResourceFolder folder;

			public SecondExport(ResourceFolder folder)
			{
				this.folder = folder;
			}

			[OnSerializing]
			private void Export(StreamingContext context)
			{
				Assert.Throws<ValidationException>(() => ProjectArchiver.Instance.ExportPage(folder, TempFile(".zip")));
			}
		}

		[Fact]
		public void ASecondExportIsRefusedAndTheRunningOneFinishes()
		{
			SearchQuery search;
			ResourceFolder folder;
			BuildProject(out search, out folder);
			string archive = TempFile(".zip");
			ExportHolding(folder, new SecondExport(folder), archive);
			Assert.True(File.Exists(archive));
			Assert.False(ProjectArchiver.Instance.IsExporting);
		}
	}
}
