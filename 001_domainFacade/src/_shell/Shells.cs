// SHELL: temporary declarations on the skeleton branch for types that other helpers write; none may remain.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

// proxy (issue 13)
namespace com.renbeNor.aware.connectivity {
  public class Connections { public delegate void b(); public event b ProxyServerChanged; public static Connections Instance { get { return new Connections(); } } }
}
public class OptionsDialog2 : Form { public void ShowDialog(Control sender) {} }

// tree and views (issue 14)
public class SearchBarPanel : UserControl { public void SetActive(bool active) {} }
public class StatusPanel : UserControl { public void ShowNodeInfo(ulong uid) {} }
public class ProgressPanel : UserControl { public void SetProgress(object progress) {} }
public class CacheSettingsPanel : UserControl { public void SetFlags(ulong uid) {} }
public class TermEditorPanel : UserControl, ITermView { public TermEditorPanel(Size size) { ServiceLocator.SetThemeManagerInstance(this); } public void BeginGridUpdate() {} public void EndGridUpdate() {} public void UpdateView(ulong uid, Hashtable state) {}
  public string GetNewTermText() { return ""; } public ulong GetViewUID() { return 0; } public bool IsViewReady() { return false; } public bool IsTermEdited { get { return false; } } public bool AreAnyTermsSelected { get { return false; } }
  public ArrayList SelectedTerms { get { return new ArrayList(); } } public TermManager.TermItem FocusedTerm { get { return null; } } public int TermCount { get { return 0; } } public bool AreAnyTermsVisible { get { return false; } } public bool AreAnyNonFocusTermsSelected { get { return false; } } public bool IsNewTermEdited { get { return false; } } }
public class SearchTermsState { public void cgh() {} public void a(ulong uid) {} public bool a() { return false; } }

// commands (issue 15)
public abstract class ImportCommandBase : UiAction {
  protected abstract void ProcessOperation(); protected abstract string DataTypeName { get; }
  public new object IsKeywordSearchReady() { return null; }
  protected override bool InternalPerform(Control sender) { ProcessOperation(); return true; }
}
public abstract class SeedQueryCommand : UiAction { public new bool IsKeywordSearchReady() { return false; } protected virtual bool UseSeedQuery() { return false; } protected override bool InternalPerform(Control sender) { return true; } }
public abstract class TermRatingCommandBase : UiAction { protected abstract void ChangeRatings(ulong uid, IList terms, TermManager.TermItem source); protected override bool InternalPerform(Control sender) { return true; } }
public class RemoveNodeCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class CopyNodeCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class SelectNodeCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class AssignDocumentsCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class ImportNodeCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class VerifyExportCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class ExportTermsCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class ExportNodeCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class CloseFormCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class DeleteNodeCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class PlaceholderCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class DocumentSelectionCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class EditTermCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class RemoveTermsCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class DocumentPropertiesCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class HelpCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class ContextHelpCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class DecrementRatingsCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
