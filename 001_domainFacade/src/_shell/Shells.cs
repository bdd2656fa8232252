// SHELL: temporary declarations on the skeleton branch for types that other helpers write; none may remain.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

// grid (issue 11)
public class TermSelectionCellRenderer : GridCellRendererBase { public TermSelectionCellRenderer(SortableGridControl g, GridCellModelBase m) : base(g, m) {} }
public class ClipboardTextCellRenderer : GridCellRendererBase { public ClipboardTextCellRenderer(SortableGridControl g, GridCellModelBase m) : base(g, m) {} }

// proxy (issue 13)
namespace com.renbeNor.aware.connectivity {
  public class Connections { public delegate void b(); public event b ProxyServerChanged; public static Connections Instance { get { return new Connections(); } } }
}
public class OptionsDialog2 : Form { public void ShowDialog(Control sender) {} }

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
