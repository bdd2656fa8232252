using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The view of the workspace: its name above a tab that lists its projects.
/// </summary>
public class TabbedView : TabbedViewBase
{
	private TabPage projectsTab;
	private ListBox projectsList;

	public TabbedView()
	{
	}

	public override void ReinitializeView(ulong uid)
	{
		base.ReinitializeView(uid);
		ShowProjects();
	}

	protected override void InitializeControls()
	{
		base.InitializeControls();
		SuspendLayout();
		projectsTab = new TabPage();
		projectsList = new ListBox();
		tabControl.Location = new Point(0, headerPanel.Bottom);
		tabControl.Size = new Size(Width, GetTotalPanelHeight());
		tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		projectsTab.Text = "Projects";
		projectsList.Dock = DockStyle.Fill;
		projectsList.BorderStyle = BorderStyle.None;
		projectsTab.Controls.Add(projectsList);
		tabControl.Controls.Add(projectsTab);
		Controls.Add(tabControl);
		FormStyler.ApplyFlatStyle(this);
		ResumeLayout(false);
	}

	protected override void OnNameChanged(ulong sender, BackendService.DocumentChangedArgs args)
	{
		if (sender == currentUid)
		{
			SetTitle(args.GetNewName());
		}

		ShowProjects();
	}

	private void ShowProjects()
	{
		projectsList.Items.Clear();

		foreach (BackendService.ItemNode project in BackendService.GetInstance().GetRootNode().GetChildren())
		{
			projectsList.Items.Add(project.GetLabel());
		}
	}
}
