using System;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;

/// <summary>
/// Shows the properties of the selected document: name, path, size, place in the workspace,
/// abstract, terms, date and source.
/// </summary>
public class DocumentPropertiesCommand : UiAction
{
	public DocumentPropertiesCommand()
	{
		menuText = "&Properties";
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(DocumentSelection.Ids().Count == 1);
	}

	protected override bool InternalPerform(Control sender)
	{
		ulong documentId = (ulong)DocumentSelection.Ids()[0];
		FacadeDocument document = DocumentService.GetInstance().GetFacade(documentId);
		DocumentDetailsForm form = new DocumentDetailsForm();
		try
		{
			form.ShowDocument(document, ServiceLocator.GetSelectedDocumentView().IsSelectedDocumentResult());
			form.ShowDialog(sender == null ? null : sender.FindForm());
		}
		finally
		{
			form.Dispose();
		}
		return true;
	}
}
