// SHELL: temporary declarations on the skeleton branch for types that other helpers write; none may remain.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

// grid (issue 11)
public interface IDropDownCellHost {}
public class RatingCellModelBase : GridCellModelBase { public RatingCellModelBase(GridModel m) : base(m) {} public int PreferredCellHeight { get { return 0; } } }
public class RatingCellModel : GridStaticCellModel, IGridColumnFormatter { public RatingCellModel(GridModel m) : base(m) {} public void Format(GridBoundColumn c) {} public int PreferredCellHeight { get { return 0; } } public int PreferredCellWidth { get { return 0; } } }
public class AutoHeightRichTextCell : RatingCellModel { public AutoHeightRichTextCell(GridModel m) : base(m) {} }
public class GridCellStyles {
  public static Size DefaultCellSize;
  public class StaticCell : GridStaticCellModel, IGridColumnFormatter { public StaticCell(GridModel m) : base(m) {} public virtual void Format(GridBoundColumn c) {} public virtual int PreferredCellHeight { get { return 0; } } public virtual int PreferredCellWidth { get { return 0; } } }
  public class RightAlignedStaticCell : StaticCell { public RightAlignedStaticCell(GridModel m) : base(m) {} }
}
public class DocumentGrid : GridDataBoundGrid {
  protected string sortColumn; protected ListSortDirection sortDirection; protected const string ID_ABSTRACT_KEY = "x";
  public DocumentGrid(ArrayList d) {}
  public DocumentGrid(IList d, ListSortDirection dir, string col) {}
  protected virtual int[] RowSpacingTemplate { get { return null; } } protected virtual object[] LayoutTemplate { get { return null; } } protected virtual string[] HeaderTemplate { get { return null; } }
  protected virtual IDictionary CreateColumnHeaderTips() { return null; } protected virtual IDictionary CreateToolTipMapping() { return null; }
  protected virtual IGridColumnFormatter CreateModel(string p) { return null; }
  public virtual void RemoveDocument(com.renbeNor.aware.domainFacade.FacadeDocument d) {} public virtual void Reset(IList d, Hashtable s) {} public virtual void UpdateDocument(com.renbeNor.aware.domainFacade.FacadeDocument d) {}
  public virtual void SaveGridSettings(Hashtable s) {} protected virtual void LoadGridSettings(Hashtable s) {} protected virtual void AddDocumentsToGrid(ArrayList d) {}
  public void UpdateCurrentCell() {} public void Load() {} public void AttachSelection() {} public void DetachSelection() {} public ArrayList GetSelectedDocumentIds() { return new ArrayList(); } public bool IsSelectionIgnored() { return false; }
}
public class RichTextPaint { public static bool IsValidRtf(string s) { return false; } }
public class SourceValidator { public static bool IsPdf(Uri u) { return false; } }
public class TermLevelTrackBar { public static Size DefaultSize; }
public class TermCellModel : GridStaticCellModel { public TermCellModel(GridModel m) : base(m) {} }
public class TermSelectionCellRenderer : GridCellRendererBase { public TermSelectionCellRenderer(SortableGridControl g, GridCellModelBase m) : base(g, m) {} }
public class ClipboardTextCellRenderer : GridCellRendererBase { public ClipboardTextCellRenderer(SortableGridControl g, GridCellModelBase m) : base(g, m) {} }

// licensing (issue 12)
public class LicenseManager {
  public static LicenseManager Instance() { return new LicenseManager(); }
  public string SerialNumber { get { return string.Empty; } } public string User { get { return string.Empty; } } public string Company { get { return string.Empty; } }
  public bool IsRegistered { get { return false; } }
  public void ValidateLicense(string s) {} public void ActivateLicense(string s) {} public void PurchaseLicense() {}
}
public class ShowDialogAction : UiAction { protected override bool InternalPerform(Control sender) { return true; } }
public class LicenseActivateCommand : UiAction { protected override bool InternalPerform(Control sender) { return true; } }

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
public class TermEditorPanel : UserControl { public TermEditorPanel(Size size) {} public void BeginGridUpdate() {} public void EndGridUpdate() {} public void UpdateView(ulong uid, Hashtable state) {} }
public class SearchTermsState { public void cgh() {} public void a(ulong uid) {} public bool a() { return false; } }

// batch (issue 16)
public class XmlReportWriter { public XmlReportWriter(StreamWriter w) {} public void GenerateReport(XmlSearchConfigReader reader, ulong searchUid) {} }
