namespace AWARE
{
	/// <summary>
	/// The program's message strings.
	/// </summary>
	internal class Resources
	{
		private Resources()
		{
		}

		// exceptions
		internal static string RootExceptionMessage { get { return "The program met an unexpected condition."; } }
		internal static string MaxAwareRootExceptionMessage { get { return "The operation could not be completed."; } }
		internal static string UninitializedInput { get { return "No input was given."; } }
		internal static string UninitializedParameter { get { return "A list holds an empty element."; } }
		internal static string InappropriateParameterType { get { return "A list holds an element of the wrong type."; } }
		internal static string CannotOpenResource { get { return "The resource {0} could not be opened."; } }
		internal static string CannotOpenResources { get { return "Some resources could not be opened."; } }
		internal static string DevException { get { return "No failed resources were given."; } }
		internal static string ModuleStateBad { get { return "The item has no terms."; } }
		internal static string ParseError { get { return "The terms could not be read."; } }
		internal static string LogRef { get { return " See the log file for details."; } }
		internal static string LogReference { get { return " See the log file for details."; } }

		// documents
		internal static string noText = "No text available.";
		internal static string signatureSavedSince = "1.2.0";
		internal static string legacySignatureBefore = "1.2.0";
		internal static string noFileOnDisk = "The document has no file on disk.";
		internal static string notInFolder = "The document is not in a folder.";
		internal static string EmptyTitle { get { return "A document title cannot be empty."; } }
		internal static string TitleTooLong { get { return "A document title cannot be longer than "; } }

		// folders
		internal static string ResourceFolderErrorCreate { get { return "The folder could not be created."; } }
		internal static string ResourceFolderCannotRemoveChild { get { return "This item cannot hold folders."; } }
		internal static string ResourceFolderCannotInsertChild { get { return "This item cannot hold folders."; } }
		internal static string LibFolderMoveDefaultLibFail { get { return "The library could not be moved to "; } }
		internal static string LibFolderViewerLibCreateFail { get { return "The viewer library could not be created."; } }
		internal static string LibFolderCannotRemoveChild { get { return "Items cannot be removed from the library."; } }
		internal static string LibFolderCannotInsertChild { get { return "Items cannot be added to the library."; } }
		internal static string LibFolderImportException { get { return "The library could not be imported."; } }
		internal static string LibFolderImportSameLibException { get { return "The library cannot be imported into itself."; } }

		// terms
		internal static string AddingTermsCommand { get { return "Adding {0} term{1}"; } }
		internal static string ImportNotSupported { get { return "Importing terms is not supported."; } }
		internal static string ExportNotSupported { get { return "Exporting terms is not supported."; } }
		internal static string AddTermDesc { get { return "add term"; } }
		internal static string AddingTermCommand { get { return "Adding term"; } }
		internal static string RemovingTermCommand { get { return "Removing terms"; } }
		internal static string BadChangeRatingCommand { get { return "The term rating cannot be changed."; } }
		internal static string ChangeRatingDesc { get { return "change rating"; } }
		internal static string ChangingRatingCommand { get { return "Changing term rating"; } }
		internal static string ChangeRatingToSameAsDesc { get { return "match rating"; } }
		internal static string ChangingRatingToSameAsCommand { get { return "Matching term ratings"; } }
		internal static string IncrementAndMatchRatingDesc { get { return "raise rating"; } }
		internal static string IncrementAndMatchRatingCommand { get { return "Raising term ratings"; } }
		internal static string DecrementAndMatchRatingDesc { get { return "lower rating"; } }
		internal static string DecrementAndMatchRatingCommand { get { return "Lowering term ratings"; } }
	}
}
