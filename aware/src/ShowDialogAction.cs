/*
 * Action that shows AboutForm modally, owned by the triggering control, disposes it, and always
 * reports success.
 */
using System.Windows.Forms;

/// <summary>
/// Shows the about dialog.
/// </summary>
public class ShowDialogAction : UiAction
{
	public ShowDialogAction()
	{
		menuText = "&About";
	}

	protected override bool InternalPerform(Control sender)
	{
		using (AboutForm form = new AboutForm(CacheService.Instance))
		{
			form.ShowDialog(sender);
		}

		return true;
	}
}
