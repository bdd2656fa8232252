using System;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Exports the whole workspace to an archive and verifies that the archive reads back whole.
/// </summary>
public class VerifyExportCommand : ExportCommandBase
{
	public VerifyExportCommand()
	{
		menuText = "Export &workspace...";
		toolTip = "Export the workspace";
	}

	public override void Update()
	{
		Enabled(!NodeSelection.IsSearchRunning());
	}

	protected override string DataTypeName
	{
		get
		{
			return "Workspace";
		}
	}

	protected override void Export(string path)
	{
		ProjectArchiver.Instance.Export(ConnectionState.GetInstance(), path);
		using (ZipFile archive = new ZipFile(path))
		{
			if (!archive.TestArchive(true))
			{
				throw new CategorizedException("The archive " + path + " could not be read back.");
			}
		}
	}
}
