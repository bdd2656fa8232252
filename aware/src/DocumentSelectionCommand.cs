using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;

/// <summary>
/// Finds the documents of the selected project, search or folder whose text holds the words the
/// user gives, through the full-text index, and lists them.
/// </summary>
public class DocumentSelectionCommand : UiAction
{
	public DocumentSelectionCommand()
	{
		menuText = "&Find in documents...";
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(NodeSelection.Is(BackendService.ItemNode.ItemKind.Project, BackendService.ItemNode.ItemKind.Search, BackendService.ItemNode.ItemKind.Folder));
	}

	protected override bool InternalPerform(Control sender)
	{
		ulong uid = NodeSelection.Uid();
		string name = ServiceLocator.GetTreeViewSelection().SelectedNodeName;
		Form owner = sender == null ? null : sender.FindForm();
		string text;
		TextPromptDialog prompt = new TextPromptDialog("Find the documents of " + name + " that contain:", "Find in documents");
		try
		{
			if (prompt.ShowDialog(owner) != DialogResult.OK || prompt.Answer.Length == 0)
			{
				return false;
			}
			text = prompt.Answer;
		}
		finally
		{
			prompt.Dispose();
		}

		DocumentService documents = DocumentService.GetInstance();
		ArrayList ids = DocumentIds(uid);
		ArrayList found = ConnectionState.GetInstance().GetStorage().FindInDocuments(text, ids);

		StringBuilder list = new StringBuilder();
		foreach (ulong id in found)
		{
			list.Append(documents.GetDocumentTitle(id));
			list.Append(Environment.NewLine);
		}
		MessageDialog dialog = new MessageDialog(list.ToString(), "Find in documents");
		try
		{
			dialog.SetHeading(found.Count + " of " + ids.Count + " documents of " + name + " contain \"" + text + "\"");
			dialog.ShowDialog(owner);
		}
		finally
		{
			dialog.Dispose();
		}
		return true;
	}

	/// <summary>
	/// The documents of the item; for a search, its results too.
	/// </summary>
	private static ArrayList DocumentIds(ulong uid)
	{
		DocumentService documents = DocumentService.GetInstance();
		ArrayList facades = documents.GetDocumentList(uid);
		if (IdentifiedObject.GetByUid(uid) is SearchQuery)
		{
			facades.AddRange(documents.FindSearchResultDocuments(uid));
		}
		ArrayList ids = new ArrayList();
		foreach (FacadeDocument document in facades)
		{
			if (!ids.Contains(document.UID))
			{
				ids.Add(document.UID);
			}
		}
		return ids;
	}
}
