// SKELETON: every member here throws until its real behaviour is written; nothing here may stay.
using System;
using System.Collections;

public partial class SearchManager
{
	public static SearchManager GetInstance() { throw new NotImplementedException("TODO engines"); }
	public object GetDefaultSource() { throw new NotImplementedException("TODO engines"); }
}
public partial class ProjectImporter
{
	private object[] ExtractArchive(string filePath, ProjectArchiver.ExportTarget target, string targetName, out string[] resultFileNames, out string[] resultButtonFileNames) { throw new NotImplementedException("TODO archives"); }
}
