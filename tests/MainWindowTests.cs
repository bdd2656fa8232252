using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;
using Xunit;

namespace aware.Tests
{
	public class MainWindowTests : IDisposable
	{
		private string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public MainWindowTests()
		{
			string version;
			SearchManagerTests.LoadEngine(root, out version);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("AWARE_SEARCH_UPDATES", null);
		}

		/// <summary>The main window as Main starts it (search setup included), without the first-run offer.</summary>
		private class Window : MainForm
		{
			public Window() : base(true)
			{
				firstActivation = false;
			}
		}

		private static void Close(Window window)
		{
			window.Close();
			Application.DoEvents();
		}

		private static TreeNode Open(out Window window)
		{
			window = new Window();
			window.Show();
			Application.DoEvents();
			return ServiceLocator.GetTreeViewSelection().SelectedNode;
		}

		[Fact]
		public void WindowShowsTheSelectedNodeAndKeepsTheSelectionWhenClosed()
		{
			string stateFile = EnvironmentFacade.DataDirectory + Path.DirectorySeparatorChar + StringDecoder.Decode("ESeller360.CFG");
			ProjectCollection projects = ConnectionState.GetInstance().GetProfile();
			CommandHistory.Instance().Record(new ProjectCollection.AddProjectAction(projects, null), "add project");
			ulong added = projects[projects.Count - 1].UID;
			BackendService.GetInstance().CloseWorkspace(true);

			Window window;
			TreeNode first = Open(out window);
			Assert.NotNull(first);
			TreeNode project = FindNode(first.TreeView.Nodes, added);
			project.TreeView.SelectedNode = project;
			Application.DoEvents();
			Assert.True(Shows(window, typeof(TabbedView2)));
			Close(window);

			using (FileStream state = File.OpenRead(stateFile))
			{
				BinaryFormatter reader = new BinaryFormatter();
				reader.Deserialize(state);
				ArrayList path = (ArrayList)reader.Deserialize(state);
				Assert.Equal(added, ((ResultsPanel.NodeKey)path[path.Count - 1]).NodeId());
			}
		}

		/// <summary>Whether a view of the type is on the window.</summary>
		private static bool Shows(Control control, Type view)
		{
			foreach (Control child in control.Controls)
			{
				if (view.IsInstanceOfType(child) || Shows(child, view))
				{
					return true;
				}
			}
			return false;
		}

		private static TreeNode FindNode(TreeNodeCollection nodes, ulong uid)
		{
			foreach (TreeNode node in nodes)
			{
				TreeNode found = ((ResultsPanel.NodeKey)node.Tag).NodeId() == uid ? node : FindNode(node.Nodes, uid);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
