/*
 * Defines the desktop application's commands and a console report runner. Each command sets its
 * enabled state in Update from the current selection or backend state, and InternalPerform acts
 * through singleton services such as BackendService, DocumentService and TermManager. ReportRunner
 * flushes the cache, adds a search under the first workspace node, loads a DTD-validated XML
 * configuration into the first search node with XmlSearchConfigReader, and then writes a report.
 * The reader keeps a stack of per-element handlers: Begin runs when an element opens, End runs
 * when it closes, and the finished handler is then attached to its parent, so a parent's End sees
 * all its children. OpenDocumentCommand and its subclass share one static launch queue, created
 * once per process.
 */
using com.renbeNor.aware.domainFacade;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Resolvers;

/// <summary>
/// Import command tied to the tree node selected at the moment of performing; InternalPerform
/// stores that node's id and ProcessOperation passes it to ImportSearch together with
/// ArchivePath().
/// </summary>
public class SelectedNodeOperation : ImportCommandBase
{
	private ulong selectedNodeId;

    public SelectedNodeOperation()
	{
		menuText = StringDecoder.Decode("");
		toolTip = AppStrings2.TitleKeyText;
	}

	protected override bool InternalPerform(Control sender)
	{
		// The selection is read before delegating to the base, so the field already holds the
		// current node when the base import flow continues; ProcessOperation reads only this
		// field.
		this.selectedNodeId = ServiceLocator.GetTreeViewSelection().SelectedNodeId;
		return base.InternalPerform(sender);
	}

	protected override void ProcessOperation()
	{
		BackendService.GetInstance().ImportSearch(CommandRegistry.ActiveFlags(), this.selectedNodeId, ArchivePath());
	}

	protected override string DataTypeName
	{
		get
		{
			return StringDecoder.Decode("\t?;(92");
		}
	}
}

/// <summary>
/// Imports the whole workspace and is disabled while any search runs in the tree view.
/// </summary>
public class ValidatedOperation : ImportCommandBase
{
    public ValidatedOperation()
	{
		menuText = StringDecoder.Decode("");
		toolTip = AppStrings2.TitleKeyText;
	}

	public override void Update()
	{
        Enabled(!ServiceLocator.GetTreeViewSelection().IsAnySearchRunning);
	}

	protected override void ProcessOperation()
	{
		// ImportWorkspace reports failure by returning false rather than throwing, so the false
		// result is turned into a CategorizedException here; without this a failed import would
		// pass silently.
		if (!BackendService.GetInstance().ImportWorkspace(CommandRegistry.ActiveFlags(), ArchivePath()))
		{
			throw new CategorizedException(StringDecoder.Decode(""));
		}
	}

	protected override string DataTypeName
	{
		get
		{
			return StringDecoder.Decode("\r5(1)*;9?");
		}
	}
}

public class RatingChangeOperation : TermRatingCommandBase
{
    public RatingChangeOperation()
	{
	}

	/// <summary>
	/// Supplies the rating step for TermRatingCommandBase by passing the uid, the term list and the
	/// source term unchanged to TermManager.IncrementAndMatchRatings.
	/// </summary>
	protected override void ChangeRatings(ulong uid, IList terms, TermManager.TermItem source)
	{
		TermManager.GetInstance().IncrementAndMatchRatings(uid, terms, source);
	}
}

public class ShowDialogCommand : UiAction
{
	private OptionsDialog2 optionsDialog;

	public ShowDialogCommand()
	{
        this.menuText = StringDecoder.Decode("|\u0015*.354)ttt");
		// A single dialog instance is created here and reused on every perform, so any state it
		// holds persists between openings; ShowDialog(sender) makes the sending control its owner.
		this.optionsDialog = new OptionsDialog2();
	}

	public override void Update()
	{
        Enabled(!ServiceLocator.GetTreeViewSelection().IsAnySearchRunning);
	}

	protected override bool InternalPerform(Control sender)
	{
		this.optionsDialog.ShowDialog(sender);
		return true;
	}
}

public class PurchaseLicenseCommand : UiAction
{
    public PurchaseLicenseCommand()
	{
        menuText = StringDecoder.Decode("");
	}

	public override void Update()
	{
        // Available only while no license is registered.
        Enabled(!LicenseManager.Instance().IsRegistered);
	}

	protected override bool InternalPerform(Control sender)
	{
		try
		{
			LicenseManager.Instance().PurchaseLicense();
			return true;
		}
		catch (ServiceException ex)
		{
			// Service failures are rewrapped as CategorizedException, keeping the message and the
			// original exception as the inner exception.
			throw new CategorizedException(ex.Message, ex);
		}
	}
}

public class QuickSearchCommand : UiAction
{
	public QuickSearchCommand()
	{
		this.toolTip = StringDecoder.Decode("");
		Enabled(false);
	}

	public override void Update()
	{
		IQuickSearchSource source = ServiceLocator.GetQuickSearchSource();
		// Enabled only when three conditions hold: the keywords are not blank after trimming or
		// searching terms exist, no search is running, and a quick-search uid is set. For example,
		// keywords of "  " trim to length 0, so with no terms the command stays disabled.
		Enabled((source.Keywords.Trim().Length > 0 || source.SearchingTermsExist()) && !ServiceLocator.GetTreeViewSelection().IsSearching && source.QuickSearchUid != 0uL);
	}

	protected override bool InternalPerform(Control sender)
	{
		AsyncInvoker invoker = new AsyncInvoker(sender);
		AsyncInvoker.AsyncAction action = new AsyncInvoker.AsyncAction(this.RunQuickSearch);
        IQuickSearchSource source = ServiceLocator.GetQuickSearchSource();
        // The uid and name are read here and passed as arguments, so RunQuickSearch works with the
        // values taken at click time and never reads the source itself.
        invoker.InvokeAsync(action, new object[] { source.QuickSearchUid, source.QuickSearchName });
		return true;
	}

	/// <summary>
	/// Expects exactly two arguments, a ulong uid followed by a string name. A wrong count or a
	/// non-string name raises ValidationException, and a non-ulong first argument fails the
	/// unboxing cast. A uid of zero does nothing.
	/// </summary>
	private void RunQuickSearch(params object[] args)
	{
		if (args.Length != 2)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}
		ulong searchUid = (ulong)args[0];
		string searchName = args[1] as string;
		if (searchName == null)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}
		if (searchUid != 0uL)
		{
            DataFacade.GetInstance().RunSearch(CommandRegistry.ActiveFlags(), searchUid, searchName);
		}
	}
}

/// <summary>
/// Base for the star rating commands: a subclass supplies only the Rating value, and performing
/// applies it to every selected document through DocumentService.SetRatings.
/// </summary>
public abstract class RatingCommand : UiAction
{
	protected abstract int Rating
	{
		get;
	}

	public RatingCommand()
	{
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(DocumentSelection.Ids().Count > 0);
	}

	protected override bool InternalPerform(Control sender)
	{
		// The selection is read again at perform time; an empty selection does nothing and still
		// reports success.
		ArrayList documentIds = DocumentSelection.Ids();
		if (documentIds.Count > 0)
		{
			MainForm mainForm = (MainForm)MainForm.GetMainForm();
			// The delegate is built once so that both branches below make the same SetRatings
			// call: directly when no main form exists, or through InvokeListWithWaitCursor when it
			// does.
			MainForm.RatingHandler handler = new MainForm.RatingHandler(DocumentService.GetInstance().SetRatings);
			if (mainForm == null)
			{
				handler(CommandRegistry.ActiveFlags(), documentIds, this.Rating);
			}
			else
			{
				mainForm.InvokeListWithWaitCursor(handler, CommandRegistry.ActiveFlags(), documentIds, this.Rating, StringDecoder.Decode(""));
			}
		}
		return true;
	}
}

/// <summary>
/// The concrete rating commands differ only in the constant they return; this one and the three
/// below pass 4, 3, 2 and 1 respectively to SetRatings.
/// </summary>
public class FourStarRatingCommand : RatingCommand
{
	public FourStarRatingCommand()
	{
	}

	protected override int Rating
	{
		get
		{
			return 4;
		}
	}
}

public class ThreeStarRatingCommand : RatingCommand
{
	public ThreeStarRatingCommand()
	{
	}

	protected override int Rating
	{
		get
		{
			return 3;
		}
	}
}

public class TwoStarRatingCommand : RatingCommand
{
	public TwoStarRatingCommand()
	{
	}

	protected override int Rating
	{
		get
		{
			return 2;
		}
	}
}

public class OneStarRatingCommand : RatingCommand
{
	public OneStarRatingCommand()
	{
	}

	protected override int Rating
	{
		get
		{
			return 1;
		}
	}
}

/// <summary>
/// Redo command bound to Ctrl+Y: enabled while the backend reports CanRedo, and its tooltip carries
/// the pending redo description.
/// </summary>
public class ResetSearchCommand : UiAction
{
	public ResetSearchCommand()
	{
		this.menuText = StringDecoder.Decode("|\u0008?>5");
		this.toolTip = BuildToolTip();
		this.shortcut = Shortcut.CtrlY;
		this.image = new Bitmap(16, 16);
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(BackendService.GetInstance().CanRedo(CommandRegistry.ActiveFlags()));
		// The tooltip is rebuilt on every Update because the redo description changes as actions
		// are undone and redone.
		ToolTip(BuildToolTip());
	}

	protected override bool InternalPerform(Control sender)
	{
		BackendService.GetInstance().Redo(CommandRegistry.ActiveFlags());
		// UpdateAll runs after Redo so that registered commands re-evaluate against the changed
		// backend state.
		CommandRegistry.GetInstance().UpdateAll();
		return true;
	}

	/// <summary>
	/// Appends a separator and the description to the base label only when the description differs
	/// from string.Empty; a null description is also unequal to string.Empty, so it still gets the
	/// separator appended.
	/// </summary>
	private string BuildToolTip()
	{
		string text = AppStrings2.SaveLabelText;
		string description = BackendService.GetInstance().GetRedoDescription();
		if (!string.Empty.Equals(description))
		{
			text = text + StringDecoder.Decode("z") + description;
		}
		return text;
	}
}

public class RenameNodeCommand : UiAction
{
	public RenameNodeCommand()
	{
		this.menuText = StringDecoder.Decode("\u0008?|4;7?");
	}

	public override void Update()
	{
        // Requires both that the tree view has focus and that the selected node is editable.
        Enabled(ServiceLocator.GetTreeViewSelection().TreeViewContainsFocus && ServiceLocator.GetTreeViewSelection().IsEditableNodeSelected());
	}

	protected override bool InternalPerform(Control sender)
	{
		// Relies on Update's checks: a null SelectedNode here would throw. BeginEdit also throws
		// InvalidOperationException when the owning TreeView has LabelEdit off.
		TreeNode node = ServiceLocator.GetTreeViewSelection().SelectedNode;
		// A node that is already being edited is left alone rather than having BeginEdit called on
		// it again.
		if (!node.IsEditing)
		{
			node.BeginEdit();
		}
		return true;
	}
}

public class RemoveSelectedTermsCommand : UiAction
{
	public RemoveSelectedTermsCommand()
	{
		this.menuText = StringDecoder.Decode("\u0008?|).5(?");
	}

	/// <summary>
	/// Disabled when there is no term view or a term is being edited; otherwise enabled as soon as
	/// any one selected term is a custom term.
	/// </summary>
	public override void Update()
	{
		if (!ServiceLocator.HasTermView())
		{
			Enabled(false);
			return;
		}
		ITermView view = ServiceLocator.GetTermView();
		if (view.IsTermEdited)
		{
			Enabled(false);
			return;
		}
		bool hasCustomTerm = false;
        foreach (TermManager.TermItem term in view.SelectedTerms)
		{
			if (term.IsCustomTerm())
			{
				hasCustomTerm = true;
				break;
			}
		}
        Enabled(hasCustomTerm);
	}

	protected override bool InternalPerform(Control sender)
	{
		ITermView view = ServiceLocator.GetTermView();
		// The whole selection is passed on, including any non-custom terms, and TermManager
		// decides what is removed. The cast throws if SelectedTerms is not an IList.
		TermManager.GetInstance().RemoveExistingTerms(view.GetViewUID(), (IList)view.SelectedTerms);
		return true;
	}
}

/// <summary>
/// Mirrors another registered command: Update copies the target's enabled state, and performing
/// delegates to the target.
/// </summary>
public class ForwardCommand : UiAction
{
	private UiAction target = null;

	public ForwardCommand()
	{
		this.toolTip = StringDecoder.Decode("");
        menuText = StringDecoder.Decode("|\u001B-;(?z\t?;(92");
		this.image = new Bitmap(16, 16);
	}

	public override void Update()
	{
		UiAction action = Target();
		// The target is updated first so that its Enabled() value reflects current state before
		// being copied.
		action.Update();
		Enabled(action.Enabled());
	}

	protected override bool InternalPerform(Control sender)
	{
		// Update runs again just before Perform so the target has re-evaluated its state at the
		// moment it is performed.
		Update();
        Target().Perform(sender);
		return true;
	}

	/// <summary>
	/// The action forwarded to: running the search of the selected node.
	/// </summary>
	private UiAction Target()
	{
		// Resolved on first use and cached; if GetPlugin returns null the field stays null and the
		// lookup is repeated on the next call.
		if (target == null)
		{
			target = CommandRegistry.GetInstance().GetPlugin(typeof(SeedSearchCommand));
		}
		return target;
	}
}

/// <summary>
/// SeedQueryCommand variant that answers true to UseSeedQuery; it is enabled when a keyword search
/// is ready and no tree search is running.
/// </summary>
public class SeedSearchCommand : SeedQueryCommand
{
	public SeedSearchCommand()
	{
        toolTip = StringDecoder.Decode("");
	}

	public override void Update()
	{
        Enabled(IsKeywordSearchReady() && !ServiceLocator.GetTreeViewSelection().IsSearching);
	}

	protected override bool UseSeedQuery()
	{
		return true;
	}
}

public class EnableOnSelectionCommand : UiAction
{
	public EnableOnSelectionCommand()
	{
        menuText = StringDecoder.Decode("");
		this.shortcut = Shortcut.CtrlA;
		Enabled(false);
	}

	public override void Update()
	{
		bool documentsSelected = DocumentSelection.Ids().Count > 0;
		// Terms count only when a term view exists, shows at least one term, and neither an
		// existing nor a new term is being edited.
		bool termsSelectable = ServiceLocator.HasTermView() && ServiceLocator.GetTermView().AreAnyTermsVisible && !ServiceLocator.GetTermView().IsTermEdited && !ServiceLocator.GetTermView().IsNewTermEdited;
		Enabled(documentsSelected || termsSelectable);
	}

	protected override bool InternalPerform(Control sender)
	{
		return true;
	}
}

public class SelectionEnabledCommand : UiAction
{
    public SelectionEnabledCommand()
    {
        menuText = StringDecoder.Decode("");
    }

    public override void Update()
    {
        Enabled((DocumentSelection.Ids().Count > 0));
    }

    /// <summary>
    /// Removes every selected document, passing false as the third argument, then refreshes all
    /// command states because the selection-dependent commands change.
    /// </summary>
    protected override bool InternalPerform(Control sender)
    {
        ArrayList documentIds = DocumentSelection.Ids();
        DocumentService.GetInstance().RemoveDocuments(CommandRegistry.ActiveFlags(), documentIds, false);
        CommandRegistry.GetInstance().UpdateAll();
        return true;
    }
}

/// <summary>
/// Undo command bound to Ctrl+Z, the counterpart of ResetSearchCommand: it uses CanUndo, Undo and
/// GetUndoDescription with OpenLabelText as the base tooltip.
/// </summary>
public class ClearSearchHistoryCommand : UiAction
{
	public ClearSearchHistoryCommand()
	{
        menuText = StringDecoder.Decode("|\u000F4>5");
        toolTip = BuildToolTip();
		this.shortcut = Shortcut.CtrlZ;
		this.image = new Bitmap(16, 16);
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(BackendService.GetInstance().CanUndo(CommandRegistry.ActiveFlags()));
        ToolTip(BuildToolTip());
	}

	protected override bool InternalPerform(Control sender)
	{
		BackendService.GetInstance().Undo(CommandRegistry.ActiveFlags());
		CommandRegistry.GetInstance().UpdateAll();
		return true;
	}

	private string BuildToolTip()
	{
        string text = AppStrings2.OpenLabelText;
		string description = BackendService.GetInstance().GetUndoDescription();
		if (!string.Empty.Equals(description))
		{
			text = text + StringDecoder.Decode("z") + description;
		}
		return text;
	}
}

public class ReloadConfigCommand : UiAction
{
	public ReloadConfigCommand()
	{
        menuText = StringDecoder.Decode("|\u000F*>;.?z\t5/(9?)");
        toolTip = AppStrings2.CancelText;
	}

	protected override bool InternalPerform(Control sender)
	{
		// Flushes the shared cache service; no Update override is defined in this class.
		CacheService.Instance.Flush();
		return true;
	}
}

/// <summary>
/// Opens the single selected document with the shell. Before starting it, a ViewerLaunch entry is
/// recorded in a static queue shared by all instances, and the entry is removed again if the launch
/// does not succeed.
/// </summary>
public class OpenDocumentCommand : UiAction
{
	private static com.renbeNor.aware.presentation.toolbar.SharableQueue launchQueue;

	public OpenDocumentCommand()
	{
		// The flag is checked here and again inside EnsureLaunchQueue, so only the first
		// construction creates the queue.
		if (!OpenDocumentCommand.launchQueueReady)
		{
			EnsureLaunchQueue();
		}
        menuText = StringDecoder.Decode("");
	}

	public override void Update()
	{
        Enabled(DocumentSelection.Ids().Count == 1);
	}

	/// <summary>
	/// If the document is not flagged, documents.IsVisible is run for it, through the main form's
	/// wait cursor when a main form exists. Its return value is ignored: only the second
	/// availability check decides whether to throw, with the document's original URI in the
	/// message.
	/// </summary>
	protected override bool InternalPerform(Control sender)
	{
		ISelectedDocumentView view = ServiceLocator.GetSelectedDocumentView();
		DocumentService documents = DocumentService.GetInstance();
		ArrayList documentIds = view.GetSelectedDocumentIds();
		// Update enables this command only with exactly one selected document; with none, indexing
		// throws ArgumentOutOfRangeException.
		ulong documentId = (ulong)documentIds[0];
		if (!IsDocumentAvailable(view, documents, documentId))
		{
			MainForm.DomainObjectPredicate predicate = new MainForm.DomainObjectPredicate(documents.IsVisible);
			MainForm mainForm = (MainForm)MainForm.GetMainForm();
			if (mainForm == null)
			{
				predicate(documentId);
			}
			else
			{
				mainForm.InvokeWithWaitCursor(predicate, documentId, StringDecoder.Decode(""));
			}
			if (!IsDocumentAvailable(view, documents, documentId))
			{
				throw new CategorizedException(string.Concat(StringDecoder.Decode(""), view.GetSelectedDocumentOriginalUri(), StringDecoder.Decode("")));
			}
		}
		return ToolTip(view.GetSelectedDocumentPath());
	}

	/// <summary>
	/// Hides the base ToolTip with new and launches path rather than setting a tooltip; it returns
	/// whether a process was started. new Uri(path) throws UriFormatException for a relative or
	/// malformed path before anything is enqueued.
	/// </summary>
	protected new bool ToolTip(string path)
	{
		bool launched = false;
		com.renbeNor.aware.presentation.toolbar.ViewerLaunch launch = new com.renbeNor.aware.presentation.toolbar.ViewerLaunch(new Uri(path));
		ArrayList documentIds = ServiceLocator.GetSelectedDocumentView().GetSelectedDocumentIds();
		// The launch UID always comes from the first selected document id, not from the path, so a
		// subclass launching another path records the same id.
		launch.UID = (ulong)documentIds[0];
		// The entry is enqueued before the process starts so it already exists while the viewer
		// launches. The finally block removes it on every unsuccessful outcome, including when an
		// exception propagates.
		OpenDocumentCommand.launchQueue.Enqueue(launch);
		try
		{
			try
			{
				Process.Start(path);
				TraceLogger.GetInstance().LogInfo(string.Concat(StringDecoder.Decode(""), path));
				launched = true;
			}
			catch (Win32Exception ex)
			{
				// Only Win32Exception is handled. Native code 1155 retries through a program in
				// the system directory, 2 throws with the path in the message, and 1156 only logs,
				// leaving launched false so the entry is removed and false is returned. Any other
				// code logs and throws.
				switch (ex.NativeErrorCode)
				{
				case 1155:
					try
					{
						string systemDirectory = Environment.SystemDirectory;
						// The fallback executable lies under Environment.SystemDirectory, and its
						// arguments join the system directory, a separator and the path.
						ProcessStartInfo startInfo = new ProcessStartInfo(string.Concat(systemDirectory, StringDecoder.Decode("\u0006(/4>66iht?\"?")));
						startInfo.Arguments = string.Concat(systemDirectory, StringDecoder.Decode(""), path);
						Process.Start(startInfo);
						launched = true;
					}
					catch (Win32Exception)
					{
						// If the fallback also fails, the log records the codes of the first
						// exception, ex, not those of the fallback failure.
						TraceLogger.GetInstance().LogWarning(string.Concat(new object[]
						{
							StringDecoder.Decode(""),
                            ex.ErrorCode,
							StringDecoder.Decode(""),
							ex.NativeErrorCode
						}));
						throw new CategorizedException(StringDecoder.Decode(""));
					}
					break;
				case 2:
					throw new CategorizedException(string.Concat(StringDecoder.Decode(""), path, StringDecoder.Decode("t")));
				case 1156:
					TraceLogger.GetInstance().LogWarning(string.Concat(new object[]
					{
						StringDecoder.Decode(""),
                        ex.ErrorCode,
						StringDecoder.Decode(""),
						ex.NativeErrorCode,
						StringDecoder.Decode("z"),
						ex
					}));
					break;
				default:
					TraceLogger.GetInstance().LogWarning(string.Concat(new object[]
					{
						StringDecoder.Decode(""),
                        ex.ErrorCode,
						StringDecoder.Decode(""),
						ex.NativeErrorCode
					}));
					throw new CategorizedException(StringDecoder.Decode(""));
				}
			}
		}
		finally
		{
			if (!launched)
			{
				OpenDocumentCommand.launchQueue.Remove(launch);
			}
		}
		return launched;
	}

	/// <summary>
	/// One-time initialisation: it creates the shared queue on its queue file, then deletes any
	/// file already at the queue's Path, and sets the flag last.
	/// </summary>
	private void EnsureLaunchQueue()
	{
		if (!OpenDocumentCommand.launchQueueReady)
		{
			OpenDocumentCommand.launchQueue = new com.renbeNor.aware.presentation.toolbar.SharableQueue(EnvironmentFacade.QueueFile);
			if (File.Exists(OpenDocumentCommand.launchQueue.Path))
			{
				File.Delete(OpenDocumentCommand.launchQueue.Path);
			}
			OpenDocumentCommand.launchQueueReady = true;
		}
	}

	private bool IsDocumentAvailable(ISelectedDocumentView view, DocumentService documents, ulong documentId)
	{
		return documents.IsFlagged(documentId);
	}

	/// <summary>
	/// Set only after the queue is assigned and the file handled; if File.Delete throws, the flag
	/// stays false and the next construction creates the queue again.
	/// </summary>
	private static bool launchQueueReady = false;
}

public class ShowDocumentListCommand : UiAction
{
	public ShowDocumentListCommand()
	{
        menuText = StringDecoder.Decode("|\u0017?));=?)");
        toolTip = AppStrings2.ImportPathText;
	}

	protected override bool InternalPerform(Control sender)
	{
		// Each notification is followed by a separator, the last one included; with no
		// notifications a fixed placeholder text is shown instead. The foreach casts each entry to
		// string, so a non-string entry throws InvalidCastException.
		ArrayList entries = BackendService.GetInstance().GetNotifications();
		string text = StringDecoder.Decode("f45z7?));=?)d");
		if (entries.Count > 0)
		{
			StringBuilder builder = new StringBuilder();
			foreach (string entry in entries)
			{
				builder.Append(entry);
				builder.Append(StringDecoder.Decode("WP"));
			}
			text = builder.ToString();
		}
		MessageDialog dialog = new MessageDialog(text, StringDecoder.Decode("\u0017?));=?)"));
		dialog.Height = 350;
		dialog.ShowDialog();
		return true;
	}
}

public class OpenOriginalDocumentCommand : OpenDocumentCommand
{
	public OpenOriginalDocumentCommand()
	{
	}

	public override void Update()
	{
		// Additionally requires the selected document to have an original URI.
		Enabled(DocumentSelection.Ids().Count == 1 && ServiceLocator.GetSelectedDocumentView().GetSelectedDocumentOriginalUri() != null);
	}

	protected override bool InternalPerform(Control sender)
	{
		bool launched = false;
		Uri originalUri = ServiceLocator.GetSelectedDocumentView().GetSelectedDocumentOriginalUri();
		if (originalUri.IsFile)
		{
			launched = ToolTip(originalUri.LocalPath);
		}
		else
		{
			launched = ToolTip(originalUri.AbsoluteUri);
		}
		return launched;
	}
}

/// <summary>
/// Single-instance host for the console report: AlreadyRunning prints a message, and RunApplication
/// runs the cache flush, search setup, config load and report in that order.
/// </summary>
public class ReportRunner : ISingleInstanceHost
{
	private string configFile;

	private string reportFile;

	public ReportRunner(string configFile, string reportFile)
	{
		this.configFile = configFile;
		this.reportFile = reportFile;
	}

	public void AlreadyRunning()
	{
        Console.WriteLine(StringDecoder.Decode(""));
	}

	public void RunApplication()
	{
		try
		{
			// A CategorizedException from the flush is printed and ignored, so the report still
			// runs; other exceptions reach the catch below.
			FlushCache();
            BackendService.GetInstance().AddSearch(CommandHistory.DefaultContext, FindNodeUid(BackendService.ItemNode.ItemKind.Workspace));
			// The search node is looked up after AddSearch, so the search sees the tree including
			// whatever AddSearch created.
			ulong searchUid = FindNodeUid(BackendService.ItemNode.ItemKind.Search);
			XmlSearchConfigReader reader = new XmlSearchConfigReader(this.configFile);
			reader.LoadSearches(searchUid);
			// The second argument, false, makes the StreamWriter overwrite the report file rather
			// than append to it.
			XmlReportWriter writer = new XmlReportWriter(new StreamWriter(this.reportFile, false));
			writer.GenerateReport(reader, searchUid);
		}
		catch (Exception ex)
		{
			Console.Error.WriteLine(ex.Message);
			Environment.ExitCode = 1;
		}
	}

	private void FlushCache()
	{
		CacheService cache = CacheService.Instance;
		try
		{
			cache.Flush();
		}
		catch (CategorizedException ex)
		{
			Console.Error.WriteLine(ex.Message);
		}
	}

	/// <summary>
	/// Breadth-first search from the root that returns the first node of the given kind in level
	/// order. Example: root has children A and B, and they have search children C and D; the visit
	/// order is root, A, B, C, so C is returned. If no node matches, ValidationException names the
	/// kind.
	/// </summary>
	private ulong FindNodeUid(BackendService.ItemNode.ItemKind kind)
	{
		Queue pending = new Queue();
		pending.Enqueue(BackendService.GetInstance().GetRootNode());
		while (pending.Count > 0)
		{
			BackendService.ItemNode node = (BackendService.ItemNode)pending.Dequeue();
			if (node.GetKind().Equals(kind))
			{
				return node.GetUid();
			}
			foreach (BackendService.ItemNode child in node.GetChildren())
			{
				pending.Enqueue(child);
			}
		}
		throw new ValidationException(string.Concat(StringDecoder.Decode(""), kind, StringDecoder.Decode("z45>?t")));
	}
}

/// <summary>
/// Loads an XML search configuration into one search uid. Elements are dispatched by lowercased
/// name to handler types, list items and aliases are collected for the caller, and every validation
/// event aborts the load.
/// </summary>
public class XmlSearchConfigReader
{
	private static bool handlersRegistered = false;

	/// <summary>
	/// Base handler: Begin receives the opened element's attributes and End runs when it closes.
	/// LoadSearches attaches a handler to its parent only after the handler's own End, so a
	/// parent's End always sees complete children. Children returns a read-only wrapper over the
	/// list.
	/// </summary>
	private abstract class ElementHandler
	{
		private ArrayList children;

		public ElementHandler()
		{
			this.children = new ArrayList();
		}

		public virtual void Begin(StringDictionary attributes, XmlSearchConfigReader config, ulong searchUid)
		{
		}

		public virtual void End(XmlSearchConfigReader config, ulong searchUid)
		{
		}

		public void AddChild(XmlSearchConfigReader.ElementHandler child)
		{
			this.children.Add(child);
		}

		/// <summary>
		/// One shared do-nothing instance used for every element that has no registered handler
		/// type.
		/// </summary>
		public static readonly XmlSearchConfigReader.ElementHandler Empty = new NullHandler();

		public IList Children()
		{
			return ArrayList.ReadOnly(this.children);
		}

		/// <summary>
		/// A missing attribute makes int.Parse throw ArgumentNullException, and non-numeric or
		/// out-of-range text throws FormatException or OverflowException. All of these become
		/// ValidationException with the attribute name appended; for example "12" gives 12 and
		/// "abc" fails.
		/// </summary>
		protected int GetIntAttribute(StringDictionary attributes, string name)
		{
			try
			{
				return int.Parse(attributes[name]);
			}
			catch (Exception)
			{
				throw new ValidationException(StringDecoder.Decode("") + name);
			}
		}

		private class NullHandler : XmlSearchConfigReader.ElementHandler
		{
			public NullHandler() : base()
			{
			}
		}
	}

	/// <summary>
	/// Stores one attribute at Begin. Its Children hides the base method with new, so the string is
	/// returned only when the call is made through a ValueElement-typed reference, as SearchElement
	/// does.
	/// </summary>
	private class ValueElement : XmlSearchConfigReader.ElementHandler
	{
		private string valueText;

		public override void Begin(StringDictionary attributes, XmlSearchConfigReader config, ulong searchUid)
		{
            this.valueText = attributes[StringDecoder.Decode("4;7?")];
		}

		public new string Children()
		{
			return this.valueText;
		}

		public ValueElement() : base()
		{
		}
	}

	private class SearchElement : XmlSearchConfigReader.ElementHandler
	{
		public override void Begin(StringDictionary attributes, XmlSearchConfigReader config, ulong searchUid)
		{
			// Starts from a copy of the search's current settings, overrides three integer
			// attributes, and writes the settings back, so any setting not named in the element
			// keeps its value.
			DataFacade.CacheSettings settings = new DataFacade.CacheSettings(DataFacade.GetInstance().GetSettings(searchUid));
            settings.SetNumQueries(GetIntAttribute(attributes, StringDecoder.Decode("+/?(3?)")));
            settings.SetNumHits(GetIntAttribute(attributes, StringDecoder.Decode("(?)/6.)")));
            settings.SetRatioToScore(GetIntAttribute(attributes, StringDecoder.Decode(">?*.2(;.35")));
			DataFacade.GetInstance().SetSettings(searchUid, settings);
		}

		public override void End(XmlSearchConfigReader config, ulong searchUid)
		{
			ArrayList values = new ArrayList();
			// Every child must be a ValueElement; any other child fails this cast, and
			// LoadSearches reports the failure with the line number.
			foreach (XmlSearchConfigReader.ValueElement value in this.Children())
			{
				values.Add(value.Children());
			}
			DataFacade.GetInstance().SetSources(searchUid, values);
		}

		public SearchElement() : base()
		{
		}
	}

	/// <summary>
	/// Holds the term text and its integer rating, both read at Begin; Children is hidden with new,
	/// like ValueElement's.
	/// </summary>
	private class TermElement : XmlSearchConfigReader.ElementHandler
	{
		private string termText;

		private int rating;

		public override void Begin(StringDictionary attributes, XmlSearchConfigReader config, ulong searchUid)
		{
            this.termText = attributes[StringDecoder.Decode(".?\".")];
            this.rating = GetIntAttribute(attributes, StringDecoder.Decode("(;.34="));
		}

		public new string Children()
		{
			return this.termText;
		}

		public int Rating()
		{
			return this.rating;
		}

		public TermElement() : base()
		{
		}
	}

	private class TermsElement : XmlSearchConfigReader.ElementHandler
	{
		/// <summary>
		/// Adds all terms first and then rates them in groups, one SetTermRating call per distinct
		/// rating. Example: a(3), b(1), c(3) gives AddTerms [a,b,c], then [a,c] rated 3 and [b]
		/// rated 1; the order of the groups follows Hashtable enumeration.
		/// </summary>
		public override void End(XmlSearchConfigReader config, ulong searchUid)
		{
			ArrayList terms = new ArrayList();
			foreach (XmlSearchConfigReader.TermElement term in this.Children())
			{
				terms.Add(new TermManager.TermItem(term.Children()));
			}
			TermManager.GetInstance().AddTerms(searchUid, terms);
			Hashtable termsByRating = new Hashtable();
			foreach (XmlSearchConfigReader.TermElement term in this.Children())
			{
				// The boxed int keys compare by value, so terms with equal ratings share one list.
				ArrayList ratedTerms = (ArrayList)termsByRating[term.Rating()];
				if (ratedTerms == null)
				{
					ratedTerms = new ArrayList();
					termsByRating[term.Rating()] = ratedTerms;
				}
				ratedTerms.Add(new TermManager.TermItem(term.Children()));
			}
			IDictionaryEnumerator enumerator = termsByRating.GetEnumerator();
			while (enumerator.MoveNext())
			{
				DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
				TermManager.GetInstance().SetTermRating(searchUid, (IList)entry.Value, (int)entry.Key);
			}
		}

		public TermsElement() : base()
		{
		}
	}

	private class DocumentElement : XmlSearchConfigReader.ElementHandler
	{
		private DocumentService.AddDocumentChange change;

		public override void Begin(StringDictionary attributes, XmlSearchConfigReader config, ulong searchUid)
		{
            // The rating name is lowercased and must be one of three fixed names, mapping to 4, 2
            // or 3; any other name throws ValidationException. A missing attribute makes ToLower
            // throw, and LoadSearches wraps that exception.
            string ratingName = attributes[StringDecoder.Decode("(;.34=")].ToLower();
			int rating = 0;
            if (ratingName == StringDecoder.Decode("3=45(?"))
            {
                rating = 4;
            }
            else if (ratingName == StringDecoder.Decode("*6/)"))
            {
                rating = 2;
            }
            else if (ratingName == StringDecoder.Decode("734/)"))
            {
                rating = 3;
            }
            else
            {
                throw new ValidationException(StringDecoder.Decode("") + ratingName);
            }
            string href = attributes[StringDecoder.Decode("2(?<")];
			// A missing href reaches the Uri constructor as null and a malformed one fails
			// parsing; both cases become ValidationException, the second including the href.
			try
			{
				this.change = new DocumentService.AddDocumentChange(searchUid, new Uri(href), rating, StringDecoder.Decode("\u000F)?(z\u001659;6"));
			}
			catch (ArgumentNullException)
			{
				throw new ValidationException(StringDecoder.Decode("\u00173))34=z>59/7?4.z2(?<"));
			}
			catch (UriFormatException)
			{
				throw new ValidationException(StringDecoder.Decode("\u00134,;63>z>59/7?4.z2(?<z") + href);
			}
		}

		public new DocumentService.AddDocumentChange Children()
		{
			return this.change;
		}

		public DocumentElement() : base()
		{
		}
	}

	private class IndexElement : XmlSearchConfigReader.ElementHandler
	{
		public override void End(XmlSearchConfigReader config, ulong searchUid)
		{
			ArrayList changes = new ArrayList();
			// Collects every child's change and applies them all in a single ApplyChanges call.
			foreach (XmlSearchConfigReader.DocumentElement document in this.Children())
			{
				changes.Add(document.Children());
			}
			try
			{
				DocumentService.GetInstance().ApplyChanges(0, (IList)changes);
			}
			catch (FailedUrisException ex)
			{
				StringBuilder message = new StringBuilder();
				message.Append(StringDecoder.Decode(""));
				message.Append(ex.Failures.Count);
				message.Append(StringDecoder.Decode(""));
				foreach (Uri uri in ex.Failures)
				{
					message.Append(uri.AbsoluteUri);
					message.Append(StringDecoder.Decode("zz"));
				}
				throw new ValidationException(message.ToString().Trim(), ex);
			}
		}

		public IndexElement() : base()
		{
		}
	}

	private class ListItemElement : XmlSearchConfigReader.ElementHandler
	{
		public override void Begin(StringDictionary attributes, XmlSearchConfigReader config, ulong searchUid)
		{
            // Adds the attribute value to the reader's list at Begin; a missing attribute adds
            // null.
            config.listItems.Add(attributes[StringDecoder.Decode(".?\".")]);
		}

		public ListItemElement() : base()
		{
		}
	}

	private class AliasElement : XmlSearchConfigReader.ElementHandler
	{
		public override void End(XmlSearchConfigReader config, ulong searchUid)
		{
			foreach (XmlSearchConfigReader.DocumentElement document in this.Children())
			{
				// Each entry uses the change's Uid both as key and as value. Hashtable.Add throws
				// ArgumentException when a key is repeated, and the case-insensitive comparer
				// decides which keys count as equal.
				config.aliases.Add(document.Children().Uid, document.Children().Uid);
			}
		}

		public AliasElement() : base()
		{
		}
	}

	/// <summary>
	/// Static and filled once by RegisterHandlers; keys must be lowercase because LoadSearches
	/// looks names up with ToLower.
	/// </summary>
	private static IDictionary handlerTypes;

	private XmlParserContext parserContext;

	private string path;

	private ArrayList listItems;

	private Hashtable aliases;

	public XmlSearchConfigReader(string path)
	{
		if (!XmlSearchConfigReader.handlersRegistered)
		{
			RegisterHandlers();
		}
		this.path = path;
        // The context's base URI, doctype name and system id all point to the validation file, so
        // DTD validation uses that file. The doctype name is the file name without extension, for
        // example C:\cfg\search.dtd gives search.
        this.parserContext = new XmlParserContext(null, null, StringDecoder.Decode(""), XmlSpace.Default);
        this.parserContext.BaseURI = EnvironmentFacade.ConfigValidationFile;
        this.parserContext.DocTypeName = Path.GetFileNameWithoutExtension(EnvironmentFacade.ConfigValidationFile);
        this.parserContext.SystemId = EnvironmentFacade.ConfigValidationFile;
		this.listItems = new ArrayList();
		// Alias keys compare case-insensitively, and Aliases() keeps this in the copy it returns.
		this.aliases = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
	}

	public void LoadSearches(ulong searchUid)
	{
		FileStream stream = null;
		XmlValidatingReader reader = null;
		try
		{
            stream = new FileStream(this.path, FileMode.Open, FileAccess.Read);
            // The document is read as a stream of nodes from the file, resolving the DTD through
            // CreateDtdResolver.
            reader = new XmlValidatingReader(stream, XmlNodeType.Document, this.parserContext);
			reader.XmlResolver = CreateDtdResolver();
			reader.ValidationType = ValidationType.DTD;
			reader.ValidationEventHandler += new ValidationEventHandler(this.OnValidation);
			// Stack of open handlers. Example: for <a><b/></a>, a is pushed; b is pushed, then
			// popped because it is empty, ended and added to a; at </a>, a is popped and ended,
			// and it is attached to nothing because the stack is empty.
			Stack handlers = new Stack();
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					XmlSearchConfigReader.ElementHandler handler = XmlSearchConfigReader.ElementHandler.Empty;
					// The Hashtable indexer returns null for an unknown name, which leaves the
					// handler as Empty.
					Type handlerType = (Type)XmlSearchConfigReader.handlerTypes[reader.Name.ToLower()];
					if (handlerType != null)
					{
						handler = (XmlSearchConfigReader.ElementHandler)Activator.CreateInstance(handlerType);
					}
					// StringDictionary stores its keys in lowercase, so handler attribute lookups
					// ignore case.
					StringDictionary attributes = new StringDictionary();
					for (int index = 0; index < reader.AttributeCount; index++)
					{
						reader.MoveToAttribute(index);
						attributes.Add(reader.Name, reader.Value);
					}
					// After MoveToAttribute the node type is Attribute, so without moving back the
					// Element and IsEmptyElement test below would not match a self-closing
					// element.
					reader.MoveToElement();
					handler.Begin(attributes, this, searchUid);
					handlers.Push(handler);
				}
				// A self-closing element is read as a single Element node with no EndElement node,
				// so it is finished right after being pushed.
				if ((reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement) || reader.NodeType == XmlNodeType.EndElement)
				{
					XmlSearchConfigReader.ElementHandler finished = (XmlSearchConfigReader.ElementHandler)handlers.Pop();
					finished.End(this, searchUid);
					if (handlers.Count > 0)
					{
						XmlSearchConfigReader.ElementHandler parent = (XmlSearchConfigReader.ElementHandler)handlers.Peek();
						parent.AddChild(finished);
					}
				}
			}
		}
		catch (XmlSchemaException schemaException)
		{
			throw new ValidationException(StringDecoder.Decode("") + schemaException.Message);
		}
		catch (Exception ex)
		{
			StringBuilder message = new StringBuilder();
			if (reader != null)
			{
				message.Append(StringDecoder.Decode(""));
                message.Append(((XmlTextReader)reader.Reader).LineNumber);
				message.Append(StringDecoder.Decode("tzz"));
			}
			message.Append(ex.Message);
			throw new ValidationException(message.ToString(), ex);
		}
		finally
		{
			if (reader != null)
			{
				reader.Close();
			}
			if (stream != null)
			{
				stream.Close();
			}
		}
	}

	private void RegisterHandlers()
	{
		// A synchronized table that maps eight lowercase element names to handler types; the
		// registration flag is set only after all of them are added.
		XmlSearchConfigReader.handlerTypes = Hashtable.Synchronized(new Hashtable());
        XmlSearchConfigReader.handlerTypes[StringDecoder.Decode(")?..34=)")] = typeof(XmlSearchConfigReader.SearchElement);
        XmlSearchConfigReader.handlerTypes[StringDecoder.Decode(")5/(9?")] = typeof(XmlSearchConfigReader.ValueElement);
        XmlSearchConfigReader.handlerTypes[StringDecoder.Decode(".?(7)")] = typeof(XmlSearchConfigReader.TermsElement);
        XmlSearchConfigReader.handlerTypes[StringDecoder.Decode(".?(7")] = typeof(XmlSearchConfigReader.TermElement);
        XmlSearchConfigReader.handlerTypes[StringDecoder.Decode(">59/7?4.)")] = typeof(XmlSearchConfigReader.IndexElement);
        XmlSearchConfigReader.handlerTypes[StringDecoder.Decode(">59/7?4.")] = typeof(XmlSearchConfigReader.DocumentElement);
        XmlSearchConfigReader.handlerTypes[StringDecoder.Decode(";4925(")] = typeof(XmlSearchConfigReader.ListItemElement);
        XmlSearchConfigReader.handlerTypes[StringDecoder.Decode("<??>8;91")] = typeof(XmlSearchConfigReader.AliasElement);
		XmlSearchConfigReader.handlersRegistered = true;
	}

	private XmlResolver CreateDtdResolver()
	{
		// No built-in DTDs are preloaded; if the validation file exists, its bytes are stored
		// under its resolved URI so the DTD is served from memory, and otherwise nothing is added.
		XmlPreloadedResolver resolver = new XmlPreloadedResolver(XmlKnownDtds.None);
		string dtdPath = EnvironmentFacade.ConfigValidationFile;
		if (File.Exists(dtdPath))
		{
			resolver.Add(resolver.ResolveUri(null, dtdPath), File.ReadAllBytes(dtdPath));
		}
		return resolver;
	}

	/// <summary>
	/// Rethrowing turns every validation event, warnings included, into an exception that stops the
	/// read.
	/// </summary>
	private void OnValidation(object sender, ValidationEventArgs e)
	{
		throw e.Exception;
	}

	public IList ListItems()
	{
		// A read-only wrapper over the live list, so items added by a later load also appear in
		// it.
		return ArrayList.ReadOnly(this.listItems);
	}

	public IDictionary Aliases()
	{
		// Returns a new case-insensitive copy, so changes made to it do not affect the reader's
		// table.
		return new Hashtable(this.aliases, new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
	}
}
