// SHELL: temporary declarations on the skeleton branch for types that other helpers write; none may remain.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;


// tree and views (issue 14)
public class SearchBarPanel : UserControl { public void SetActive(bool active) {} }
public class StatusPanel : UserControl { public void ShowNodeInfo(ulong uid) {} }
public class ProgressPanel : UserControl { public void SetProgress(object progress) {} }
public class CacheSettingsPanel : UserControl { public void SetFlags(ulong uid) {} }
public class TermEditorPanel : UserControl, ITermView { public TermEditorPanel(Size size) { ServiceLocator.SetThemeManagerInstance(this); } public void BeginGridUpdate() {} public void EndGridUpdate() {} public void UpdateView(ulong uid, Hashtable state) {}
  public string GetNewTermText() { return ""; } public ulong GetViewUID() { return 0; } public bool IsViewReady() { return false; } public bool IsTermEdited { get { return false; } } public bool AreAnyTermsSelected { get { return false; } }
  public ArrayList SelectedTerms { get { return new ArrayList(); } } public TermManager.TermItem FocusedTerm { get { return null; } } public int TermCount { get { return 0; } } public bool AreAnyTermsVisible { get { return false; } } public bool AreAnyNonFocusTermsSelected { get { return false; } } public bool IsNewTermEdited { get { return false; } } }
public class SearchTermsState { public void cgh() {} public void a(ulong uid) {} public bool a() { return false; } }

