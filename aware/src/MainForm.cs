/*
 * Main window of a Windows Forms desktop application and its single-instance startup. Main takes a
 * named mutex, then either runs the form through StartupRunner (or a ReportRunner when a batch
 * file is set) or brings the instance that is already running to the front. The constructor gets
 * the backend, can run the search setup dialog, opens the workspace, builds controls, views and
 * command bindings, and attaches handlers; OnLoad then restores the saved state file, shows the
 * view for the selected tree node and checks the license. Selecting a tree node swaps one of four
 * reused views into the right pane, and WM_COPYDATA messages become document ratings or new
 * documents. Dispose writes state to a temporary file and moves it over the state file, but writes
 * nothing once a configuration error has been shown.
 */
using com.renbeNor.aware.domainFacade;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;

using com.renbeNor.aware.connectivity;
using com.renbeNor.aware.presentation.toolbar;

public partial class MainForm : Form {
  /// <summary>
  /// Layout sizes in pixels: the initial tree pane width, the initial client width, the splitter
  /// thickness, and the smallest width either side of the splitter may shrink to (used as the
  /// splitter's MinSize and MinExtra and in the minimum-width checks).
  /// </summary>
  private const int DefaultTreeViewWidth = 207;
  private const int DefaultClientWidth = 830;
  private const int SplitterWidth = 3;
  private const int MinimumPaneSize = 25;

  /// <summary>
  /// Resets the shared fields; staticsInitialized starts false so that Main (through
  /// InitializeStatics) or the first constructor fills the dialog and the state path.
  /// </summary>
  static MainForm() {
    messageDialog = null;
    stateFilePath = null;
    staticsInitialized = false;
    nextId = 0;
    configurationFailed = false;
    current = null;
  }

  /// <summary>
  /// Construction order matters: InitializeComponent creates the buttons that CreateDropDownMenus
  /// attaches menus to, and RegisterCommands passes those drop-down items on, so the three must
  /// stay in this order. AttachHandlers comes last so no handler fires before the views and
  /// commands it touches exist.
  /// </summary>
  public MainForm(bool loadSources) {
    minimumWidth = 600;
    minimumHeight = 580;
    searchDialog = null;
    firstActivation = true;

    backend = null;
    dataFacade = null;
    activeFlags = 0;
    savedCursor = null;
    optionsDialog = null;

    // Fills the shared message dialog and state file path once per process when Main has not
    // already done it.
    if (!staticsInitialized) {
      messageDialog = new MessageDialog(StringDecoder.Decode("verdana.ttf"), StringDecoder.Decode("aware.gif"));
      stateFilePath = EnvironmentFacade.DataDirectory + Path.DirectorySeparatorChar + StringDecoder.Decode("ESeller360.CFG");

      configurationFailed = false;
      staticsInitialized = true;
    }

    // If the first request for the backend raises a CategorizedException, it is kept in
    // startupException for RunApplication to show after construction, and the backend is requested
    // again; a second failure propagates out of the constructor.
    try {
      backend = BackendService.GetInstance();
    } catch (CategorizedException ex) {
      startupException = ex;
      backend = BackendService.GetInstance();
    }

    // The search setup dialog runs before the workspace is opened and before any control of this
    // form exists.
    if (loadSources == true) {
      this.RunSearchSetup();
    }

    backend.OpenWorkspace();

    this.InitializeComponent();
    this.MinimumSize = new Size(minimumWidth, minimumHeight);

    this.CreateDropDownMenus();

    dataFacade = DataFacade.GetInstance();

    this.CreateViews();
    this.RegisterCommands();
    this.AttachHandlers();
  }

  /// <summary>
  /// Disposal saves state first, then closes the workspace and services, detaches the handlers
  /// added in AttachHandlers, and finally moves the saved state over the state file; the finally
  /// block removes a temporary file that was not moved.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if (disposing) {
      String configurationFileName = null;

      try {
        if (components != null) {
          components.Dispose();
        }

        // After ShowConfigurationError has set configurationFailed, no state is saved and
        // configurationFileName stays null, so ReplaceStateFile only deletes the old state file.
        if (configurationFailed == false) {
          configurationFileName = this.SaveStateToTempFile();
        }

        // The workspace is told whether to keep its work; the argument is false after a
        // configuration error.
        backend.CloseWorkspace(!configurationFailed);

        CacheService.Instance.Close();
        CommandRegistry.ActiveFlags().DisposeAll();

        if (proxyServerChangedHandler != null) {
          com.renbeNor.aware.connectivity.Connections.Instance.ProxyServerChanged -= this.proxyServerChangedHandler;
        }

        // A new delegate to the same method and target compares equal to the one added in
        // AttachHandlers, so these calls remove the original registrations.
        CacheService.Instance.RemoveUpdateHandler(new CacheService.UpdateHandler(this.ApplySearchUpdates));
        backend.RemoveNotificationHandler(new BackendService.NotificationHandler(this.AddNotificationPanel));

        // On a successful move ReplaceStateFile sets the name to null, so the finally block
        // deletes only a temporary file that is still left over.
        this.ReplaceStateFile(ref configurationFileName);
      } finally {
        try {
          if (configurationFileName != null) File.Delete(configurationFileName);
        } catch (Exception deleteException) {
          TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("DLfTuDbLhNoMZNwz()jSaLq2m0p3HJL6Lr5NT1XRpz6V1lygCBzVCb9XaWAkxfHet7cDf/rIk0nFI7LLG29LcUr9eGbcLGQPt2rvN20EIMuSlEdb6wjVO43AUdKNIhhDuJF6Zgj6+1uUrFA==") + deleteException.Message);
        }
      }
    }

    base.Dispose(disposing);
  }

  /// <summary>
  /// Process entry point: runs on an STA thread as Windows Forms requires, decides between a normal
  /// start, a batch report and handing over to a running instance, and shows any exception that
  /// escapes.
  /// </summary>
  [STAThread]
  private static void Main() {
    Mutex applicationMutex = null;
    bool createdApplicationMutex = false;

    try {
      if (staticsInitialized == false) {
        MainForm.InitializeStatics();
      }

      // If the shared dialog was not created, the error is only logged and no window is opened.
      if (messageDialog != null) {
        // The mutex is requested with initial ownership; createdApplicationMutex is true only in
        // the first process that creates it, and that process runs the application.
        applicationMutex = new Mutex(true, StringDecoder.Decode("ESeller360#application#mutex#zq102hlUc5hNRnHlEHqeH2zpiyLz1iPxOXnTmWqopoICU2wm21sA/Je1MHJWaZv3"), out createdApplicationMutex);
        ISingleInstanceHost applicationState;

        // When a batch configuration file is set, a ReportRunner is used in place of the
        // interactive StartupRunner.
        if (EnvironmentFacade.BatchConfigFile == null) {
          applicationState = new MainForm.StartupRunner();
        } else {
          applicationState = new ReportRunner(EnvironmentFacade.BatchConfigFile, EnvironmentFacade.BatchReportFile);
        }

        if (createdApplicationMutex) {
          applicationState.RunApplication();
        } else {
          applicationState.AlreadyRunning();
        }
      } else {
        TraceLogger.GetInstance().LogError(StringDecoder.Decode("WGsHLnKKluB/gC8kaUMCH/Mdt1yQdg4Hj51NDTlpdbVFZTt12red9g1DQWrUa+RudivD+1nxI14jar7lJtC9DAA5FFwl4kMvhRYsoNUJ3sr1QkoKA66mstj4r5lzJKkFkJvyrUCsuPHS0MA=="));
      }
    } catch (Exception exception) {
      // If even showing the error fails, a plain MessageBox with the second exception's message is
      // the last resort.
      try {
        MainForm.ShowError(exception);
      } catch (Exception showException) {
        MessageBox.Show(StringDecoder.Decode("aVTOoCBeRMng4Y90SEn/GPMj05XoaAznMIhGc1vqmtocvrcE/l/p/FNYnZvMcebMh226BTJoccC6/0gkqmFCGg==") + showException.Message, StringDecoder.Decode("\u001B-;(?z\u001C;36/(?"));
      }
    } finally {
      // The mutex is released only by the process that created it; errors during release are
      // ignored because the process is ending.
      try {
        if (createdApplicationMutex) {
          applicationMutex.ReleaseMutex();
        }
      } catch (Exception) {
      }
    }
  }

  /// <summary>
  /// Hands out 0, 1, 2 and so on from a process-wide counter; once nextId reaches 65535 every call
  /// throws, so 65535 itself is never returned and the counter does not wrap.
  /// </summary>
  public static ushort NextId() {
    if (ushort.MaxValue == nextId) {
      throw new ValidationException(StringDecoder.Decode("5yNydEtEAW9tZQuWU2/uyHLAt9oieiRsKTdpZTetUe1lYiCqt4vAZ7eezk7B0dxaI2mp12NxaeE7gSY+zITgwyk7Ash1iqiExApQqL2LiJ2FOUUB+OhPvF001IL95UaE2HaLsby4kqBuGA=="));
    } else {
      return nextId++;
    }
  }

  /// <summary>
  /// Chooses the dialog by exception type. Any exception that is neither categorized nor a
  /// validation error is wrapped in a ValidationException, and ShowConfigurationError then ends the
  /// application, so such errors always close the program.
  /// </summary>
  public static void ShowError(Exception ex) {
    if (ex is CategorizedException) {
      MainForm.ShowCategorizedError(null, (CategorizedException) ex);
    } else if (ex is ValidationException) {
      MainForm.ShowConfigurationError((ValidationException) ex);
    } else {
      ValidationException appConfigurationException = new ValidationException(StringDecoder.Decode("1/0pK+E2gK65/TzspgAxJ6u8/Ac4Pb7l7GPT9aVhmGDE6vUcVzxEMPAUnAHymIQkxm1VlNhHbk+tuoSxFEKReDuwFA0k2+mx29lFbkupYKGnuWZHSMGrGpUHE3w2Kg=="), ex);
      MainForm.ShowConfigurationError(appConfigurationException);
    }
  }

  /// <summary>
  /// Sets the same text that InitializeComponent gives the status panel.
  /// </summary>
  public void ResetStatusBar() {
    this.StatusBarMessage = StringDecoder.Decode("\u0008?;>#");
  }

  /// <summary>
  /// Shows callbackString in the status bar and a wait cursor while the predicate runs for
  /// domainObjectUID, then restores the earlier cursor and the status text in finally, even if the
  /// predicate throws; the result is the predicate's return value.
  /// </summary>
  public bool InvokeWithWaitCursor(DomainObjectPredicate predicate, ulong domainObjectUID, String callbackString) {
    bool queryResult = false;

    this.StatusBarMessage = callbackString;
    savedCursor = Cursor.Current;

    Cursor.Current = Cursors.WaitCursor;

    try {
      queryResult = predicate(domainObjectUID);
    } finally {
      this.RestoreCursor();
      this.ResetStatusBar();
    }

    return queryResult;
  }

  /// <summary>
  /// Same pattern as InvokeWithWaitCursor for a rating handler with no result: status text and wait
  /// cursor for the call, restored in finally.
  /// </summary>
  public void InvokeListWithWaitCursor(RatingHandler ratingHandler, ushort context, System.Collections.ArrayList uids, int rating, String callbackString) {
    this.StatusBarMessage = callbackString;
    savedCursor = Cursor.Current;

    Cursor.Current = Cursors.WaitCursor;

    try {
      ratingHandler(context, uids, rating);
    } finally {
      this.RestoreCursor();
      this.ResetStatusBar();
    }
  }

  /// <summary>
  /// Opens the help file at its table of contents; setting Handled stops the request from also
  /// reaching parent controls.
  /// </summary>
  protected override void OnHelpRequested(HelpEventArgs args) {
    TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("am7yx32+KaPVf/666WMzPy0p8RRHyr2P8mU0QO9errMp9TZ3A1TjmCQDLcRPP9QZ"));
    Help.ShowHelp(this, AppStrings.StartupFolderPath, HelpNavigator.TableOfContents);
    
    args.Handled = true;
  }

  /// <summary>
  /// LoadState runs before the selection handler is registered and before the first view is shown,
  /// so the restored tree display state is in place when the initial node's view is chosen.
  /// </summary>
  protected override void OnLoad(EventArgs arg) {
    base.OnLoad(arg);

    this.LoadState();

    ServiceLocator.GetTreeViewSelection().AddAfterSelectionHandler(new TreeViewEventHandler(this.OnAfterSelect));

    // The handler only fires on later selection changes, so it is called once by hand; a null
    // SelectedNode leaves the right pane empty.
    this.OnAfterSelect(null, new TreeViewEventArgs(ServiceLocator.GetTreeViewSelection().SelectedNode));

    if (backend == null) {
      throw new ValidationException(StringDecoder.Decode("1/0pK+E2gK65/NVrOL8zWbQ9Y1mP27t1Lh1e+gxlAn8UoblPg2KgRlKLiCmgTEwTZzkNsCplWWwCyM9nbQ5h52G2ufVPt/nEklmfAZhGIr+t5Pgq1zUfUdmxHll9HFovAbyDTWuLNr7b5+wiT7QmL+A=="));
    }

    this.CheckNotificationPanel();

    // When a serial number is stored, it is validated; if validation fails, the license is
    // activated with the same key, and a failed activation becomes a CategorizedException with the
    // activation error's message.
    string activationKey = LicenseManager.Instance().SerialNumber;
    if (activationKey != String.Empty) {
      try {
        LicenseManager.Instance().ValidateLicense(activationKey);
      } catch (ServiceException) {
        try {
          LicenseManager.Instance().ActivateLicense(activationKey);
        } catch (ServiceException activationException) {
          throw new CategorizedException(activationException.Message, activationException);
        }
      }
    }
  }

  /// <summary>
  /// Shows the options dialog modally on the first activation only. The flag is cleared before
  /// ShowDialog so that the form reactivating when the dialog closes does not open it again;
  /// LoadState may already have set it false.
  /// </summary>
  protected override void OnActivated(EventArgs e) {
    base.OnActivated(e);

    if (firstActivation) {
      firstActivation = false;

      this.optionsDialog = new OptionsDialog();
      this.AddOwnedForm(this.optionsDialog);
      this.optionsDialog.ShowDialog();
    }
  }

  protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
    base.OnClosing(e);

    this.viewPanel.Focus();
  }

  /// <summary>
  /// Requires searchDialog to be set; RunSearchSetup creates it just before calling this.
  /// </summary>
  protected virtual void RunSearchEngineDialog() {
    searchDialog.ShowDialog(this);
  }

  /// <summary>
  /// Disposes the search dialog and clears the field, so each RunSearchSetup works with a new
  /// SettingsForm.
  /// </summary>
  protected virtual void CleanupDialog() {
    if (searchDialog != null) {
      searchDialog.Dispose();
      searchDialog = null;
    }
  }

  /// <summary>
  /// Called from InitializeComponent, which runs inside the base constructor, so an override runs
  /// before the derived class's constructor body.
  /// </summary>
  protected virtual ResultsPanel CreateOverviewTree() {
    return new ResultsPanel();
  }

  /// <summary>
  /// Adds the notification panel when the backend reports any date later than DateTime.MinValue.
  /// </summary>
  private void CheckNotificationPanel() {
    if (backend.GetNotificationDate().CompareTo(DateTime.MinValue) > 0) {
      this.AddNotificationPanel();
    }
  }

  /// <summary>
  /// Creates the shared message dialog and the state file path under the data directory, and clears
  /// configurationFailed.
  /// </summary>
  private static void InitializeStatics() {
    messageDialog = new MessageDialog(StringDecoder.Decode("verdana.ttf"), StringDecoder.Decode("aware.gif"));
    stateFilePath = EnvironmentFacade.DataDirectory + Path.DirectorySeparatorChar + StringDecoder.Decode("ESeller360.CFG");

    configurationFailed = false;
    staticsInitialized = true;
  }

  /// <summary>
  /// Sets configurationFailed before anything else, so Dispose later skips saving state; then shows
  /// a fixed message in the topmost dialog and calls Application.Exit.
  /// </summary>
  private static void ShowConfigurationError(ValidationException exception) {
    configurationFailed = true;
    messageDialog.SetHeading(StringDecoder.Decode(""));
    messageDialog.SetMessage(StringDecoder.Decode("\u001B4z/4(?95,?(;86?z34.?(4;6z?((5(z599/((?>tzz\u000E2?z;**639;.354z-366z.2?(?<5(?z8?z.?(734;.?>tzz\u00035/z7/).z(?).;(.z\u001B-;(?z.5z954.34/?z-5(134=tzz\u0013<z.2?z?((5(z*?()3).)vz*6?;)?z954.;9.z\u001B-;(?z\u0019/).57?(z\t/**5(.t"));

    messageDialog.TopMost = true;
    messageDialog.ShowDialog();
    Application.Exit();
  }

  /// <summary>
  /// Logs the message first. Errors caused by a disabled feature run the purchase-license plugin
  /// with the shared dialog as its argument; all others show the exception's category and message,
  /// owned by owner when one is given.
  /// </summary>
  private static void ShowCategorizedError(IWin32Window owner, CategorizedException exception) {
    TraceLogger.GetInstance().LogWarning(exception.Message);
    
    if (exception.IsBecauseFeatureDisabled) {
      UiAction dialog = CommandRegistry.ActiveFlags().GetPlugin(typeof(PurchaseLicenseCommand));

      dialog.Perform(MainForm.messageDialog);
    } else {
      messageDialog.SetHeading(exception.Category);
      messageDialog.SetMessage(exception.Message);

      messageDialog.TopMost = true;

      if (owner == null) {
        messageDialog.ShowDialog();
      } else {
        messageDialog.ShowDialog(owner);
      }
    }
  }

  /// <summary>
  /// Writes three values in a fixed order: the options flag, the tree display state, then the view
  /// states. LoadState reads them back in the same order and with the same types, so both methods
  /// must change together. On any failure the temporary file is closed and deleted and null is
  /// returned.
  /// </summary>
  private String SaveStateToTempFile() {
    String configurationFileName = null;
    FileStream configurationFile = null;

    try {
      // Path.GetTempFileName creates an empty file, which is why FileMode.Open succeeds.
      configurationFileName = Path.GetTempFileName();
      configurationFile = new FileStream(configurationFileName, FileMode.Open);

      BinaryFormatter serializer = new BinaryFormatter();

      // When the options dialog was never created, false is stored, and on the next start
      // LoadState sets firstActivation false, so the dialog is not shown.
      if (optionsDialog != null) {
        serializer.Serialize(configurationFile, optionsDialog.ShowAgain);
      } else {
        serializer.Serialize(configurationFile, false);
      }

      System.Collections.ArrayList displayState = ServiceLocator.GetTreeViewSelection().GetDisplayState();
      serializer.Serialize(configurationFile, displayState);

      ViewBase viewFrame = this.GetCurrentView();

      // The current view stores its settings first so that ViewBase.ViewStates includes them.
      if (viewFrame != null) {
        viewFrame.SaveViewSettings();
      }

      serializer.Serialize(configurationFile, ViewBase.ViewStates());

      configurationFile.Close();
    } catch (Exception ex) {
      TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("RtPvxm4hRmZmUMQtK1bWmiCq+A+tobP/Z4/jxhE8CPWPU8dzD3K9hSbmhe2hWs2ZBj+WQfdKXsq+tyzSILnL22iK35ndMQ7NBy1N89Q6JdI=") + ex.Message);

      try {
        if (configurationFileName != null) {
          if (configurationFile != null) {
            configurationFile.Close();
          }

          File.Delete(configurationFileName);
        }
      } catch (Exception deleteException) {
        TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("dfmda9ps0Cowgk6mxiV3m8pdQHidCfVUfnlNHdOaZG2Zi5fa9EZZvNctUlT8TuMFCRMpCPCkGcOLlPXknMeB6w==") + deleteException.Message);
      }

      configurationFileName = null;
    }

    return configurationFileName;
  }

  /// <summary>
  /// Deletes the old state file, then moves the new temporary file into its place and clears the
  /// caller's variable so it is not deleted afterwards. When the name is null, only the delete
  /// happens; failures are logged.
  /// </summary>
  private void ReplaceStateFile(ref String configurationFileName) {
    try {
      File.Delete(stateFilePath);

      if (configurationFileName != null) {
        File.Move(configurationFileName, stateFilePath);
        configurationFileName = null;
      }
    } catch (Exception ex) {
      TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("EXCn114G6+YE2vYln7VYE1ZikVfBLwISahFnBlqZfNuXE6O8azAmDJdboETBlITWjC/OOge8uuzzb/hLs6Vu5dRU9R5+Fac87vKQuoS8raI=") + ex.Message);
    }
  }

  /// <summary>
  /// Restores the three values written by SaveStateToTempFile when the state file exists. If
  /// reading fails, the file is closed and deleted so the next start begins without it. In every
  /// case the tree gets the display state read so far, which is null when none was read.
  /// </summary>
  private void LoadState() {
    FileStream configurationFile = null;

    System.Collections.ArrayList displayState = null;
    System.Collections.Hashtable quickSearchFields = null;

    try {
      FileInfo configurationFileInfo = new FileInfo(stateFilePath);

      if (configurationFileInfo.Exists == true) {
        configurationFile = configurationFileInfo.Open(FileMode.Open);

        BinaryFormatter deserializer = new BinaryFormatter();
        // The first stored value, the options dialog's ShowAgain flag, decides whether OnActivated
        // shows the dialog.
        firstActivation = (bool) deserializer.Deserialize(configurationFile);

        displayState = (System.Collections.ArrayList) deserializer.Deserialize(configurationFile);
        quickSearchFields = (System.Collections.Hashtable) deserializer.Deserialize(configurationFile);
        ViewBase.SetViewStates(quickSearchFields);

        configurationFile.Close();
      }
    } catch (Exception ex) {
      TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("7RDVlGz3ALuEkdx8bt9f+ALVWoaZb/tecOjAir+z8Kxyttmd+QstWCSDwogvWvWZ") + ex.Message);

      try {
        if (configurationFile != null) {
          configurationFile.Close();
        }

        File.Delete(stateFilePath);
      } catch (Exception deleteException) {
        TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("dfmda9ps0Cowgk6mxiV3m8pdQHidCfVUfnlNHdOaZG2Zi5fa9EZZvNctUlT8TuMFCRMpCPCkGcOLlPXknMeB6w==2") + deleteException.Message);
      }
    } finally {
      ServiceLocator.GetTreeViewSelection().RestoreDisplayState(displayState);
    }
  }

  /// <summary>
  /// Falls back to the default cursor when no cursor was saved, and clears the saved one so that a
  /// second restore does not reuse it.
  /// </summary>
  private void RestoreCursor() {
    if (savedCursor != null) {
      Cursor.Current = savedCursor;
      savedCursor = null;
    } else {
      Cursor.Current = Cursors.Default;
    }
  }

  /// <summary>
  /// Subscribes the toolbar help, splitter, proxy-change, cache-update and backend-notification
  /// handlers that Dispose removes.
  /// </summary>
  private void AttachHandlers() {
    this.toolBar.HelpRequested  += this.OnToolBarHelpRequested;
    this.splitter.SplitterMoved += this.OnSplitterMoved;

    // Any earlier proxy handler is removed before the new one is added, so the handler is never
    // registered twice; it is kept in a field so Dispose can remove it.
    if (proxyServerChangedHandler != null) {
      com.renbeNor.aware.connectivity.Connections.Instance.ProxyServerChanged -= proxyServerChangedHandler;
    }

    proxyServerChangedHandler = OnProxyServerChanged;

    com.renbeNor.aware.connectivity.Connections.Instance.ProxyServerChanged += proxyServerChangedHandler;

    CacheService.Instance.AddUpdateHandler(new CacheService.UpdateHandler(this.ApplySearchUpdates));
    backend.AddNotificationHandler(new BackendService.NotificationHandler(this.AddNotificationPanel));
  }

  /// <summary>
  /// Builds the drop-down menus of the three drop-down toolbar buttons. The items get no text here;
  /// RegisterCommands passes each one, together with its main-menu counterpart, to the command
  /// registry.
  /// </summary>
  private void CreateDropDownMenus() {
    this.removeNodeDropDownItem = new MenuItem();
    this.copyNodeDropDownItem = new MenuItem();
    this.selectNodeDropDownItem = new MenuItem();

    ContextMenu menuNewContentSource = new ContextMenu(new System.Windows.Forms.MenuItem[] {this.removeNodeDropDownItem, this.copyNodeDropDownItem, this.selectNodeDropDownItem});

    this.newSourceButton.DropDownMenu = menuNewContentSource;

    this.assignDocumentsDropDownItem = new MenuItem();
    this.validatedOperationDropDownItem = new MenuItem();
    this.selectedNodeOperationDropDownItem = new MenuItem();
    this.importNodeDropDownItem = new MenuItem();

    ContextMenu menuExplorer = new ContextMenu(new System.Windows.Forms.MenuItem[] {this.assignDocumentsDropDownItem, this.validatedOperationDropDownItem, this.selectedNodeOperationDropDownItem, this.importNodeDropDownItem});

    this.explorerButton.DropDownMenu = menuExplorer;

    this.verifyExportDropDownItem = new MenuItem();
    this.exportTermsDropDownItem = new MenuItem();
    this.exportNodeDropDownItem = new MenuItem();

    ContextMenu menuSearch = new ContextMenu(new System.Windows.Forms.MenuItem[] {this.verifyExportDropDownItem, this.exportTermsDropDownItem, this.exportNodeDropDownItem});

    this.searchButton.DropDownMenu = menuSearch;
  }

  /// <summary>
  /// Runs the search setup dialog at startup and again when the proxy server changes. A validation
  /// error ends the application through ShowConfigurationError, a categorized error is only shown,
  /// and the dialog is disposed in every case.
  /// </summary>
  private void RunSearchSetup() {
    searchDialog = new SettingsForm();

    try {
      this.RunSearchEngineDialog();
    } catch (ValidationException validationException) {
      MainForm.ShowConfigurationError(validationException);
    } catch (CategorizedException categorizedException) {
      MainForm.ShowCategorizedError(null, categorizedException);
    } finally {
      this.CleanupDialog();
    }
  }

  /// <summary>
  /// The four views are created once here and reused by ShowView for every selection; CreateControl
  /// creates each one before it is first shown.
  /// </summary>
  private void CreateViews() {
    tabbedView2 = new TabbedView2();
    tabbedView2.CreateControl();

    tabbedView = new TabbedView();
    tabbedView.CreateControl();

    extendedTabbedView = new ExtendedTabbedView();
    extendedTabbedView.CreateControl();

    documentView = new DocumentView();
    documentView.CreateControl();
  }

  /// <summary>
  /// Passes each command type to the registry together with the menu items and buttons listed for
  /// it. The registry instance is taken before this form's activeFlags (0 from the constructor) is
  /// passed to ActiveFlags.
  /// </summary>
  private void RegisterCommands() {
    CommandRegistry dialogManager = CommandRegistry.ActiveFlags();

    CommandRegistry.ActiveFlags(activeFlags);

    dialogManager.Execute(typeof(RemoveNodeCommand), new object[] {this.removeNodeMenuItem, this.newSourceButton, this.removeNodeDropDownItem});
    dialogManager.Execute(typeof(CopyNodeCommand), new object[] {this.copyNodeMenuItem, this.copyNodeDropDownItem});
    dialogManager.Execute(typeof(SelectNodeCommand), new object[] {this.selectNodeMenuItem, this.selectNodeDropDownItem});

    dialogManager.Execute(typeof(AssignDocumentsCommand), new object[] {this.assignDocumentsMenuItem, this.explorerButton, this.assignDocumentsDropDownItem});
    dialogManager.Execute(typeof(ValidatedOperation), new object[] {this.validatedOperationMenuItem, this.validatedOperationDropDownItem});
    dialogManager.Execute(typeof(SelectedNodeOperation), new object[] {this.selectedNodeOperationMenuItem, this.selectedNodeOperationDropDownItem});
    dialogManager.Execute(typeof(ImportNodeCommand), new object[] {this.importNodeMenuItem, this.importNodeDropDownItem});

    dialogManager.Execute(typeof(VerifyExportCommand), new object[] {this.verifyExportMenuItem, this.searchButton, this.verifyExportDropDownItem});
    dialogManager.Execute(typeof(ExportTermsCommand), new object[] {this.exportTermsMenuItem, this.exportTermsDropDownItem});
    dialogManager.Execute(typeof(ExportNodeCommand), new object[] {this.exportNodeMenuItem, this.exportNodeDropDownItem});

    dialogManager.Execute(typeof(SelectionEnabledCommand), new object[] {this.selectionEnabledMenuItem});

    dialogManager.Execute(typeof(DeleteNodeCommand), new object[] {this.deleteNodeMenuItem});
    dialogManager.Execute(typeof(DocumentSelectionCommand), new object[] {this.documentSelectionMenuItem});
    dialogManager.Execute(typeof(EnableOnSelectionCommand), new object[] {this.enableOnSelectionMenuItem});

    dialogManager.Execute(typeof(EditTermCommand), new object[] {this.editTermMenuItem});
    dialogManager.Execute(typeof(RemoveTermsCommand), new object[] {this.removeTermsMenuItem});
    dialogManager.Execute(typeof(RemoveSelectedTermsCommand), new object[] {this.removeSelectedTermsMenuItem});

    dialogManager.Execute(typeof(PlaceholderCommand), new object[] {this.placeholderMenuItem});

    dialogManager.Execute(typeof(CloseFormCommand), new object[] {this.closeFormMenuItem});

    dialogManager.Execute(typeof(ClearSearchHistoryCommand), new object[] {this.clearSearchHistoryMenuItem, this.clearSearchHistoryButton});
    dialogManager.Execute(typeof(ResetSearchCommand), new object[] {this.resetSearchMenuItem, this.resetSearchButton});
    dialogManager.Execute(typeof(ForwardCommand), new object[] {this.forwardMenuItem, this.forwardButton});
    dialogManager.Execute(typeof(HelpCommand), new object[] {this.helpMenuItem, this.helpButton});
    dialogManager.Execute(typeof(ContextHelpCommand), new object[] {this.contextHelpMenuItem});

    dialogManager.Execute(typeof(ShowDialogAction), new object[] {this.showDialogActionMenuItem});

    // This command is registered with an empty control list.
    dialogManager.Execute(typeof(OpenDocumentCommand), new object[0]);

    dialogManager.Execute(typeof(OpenOriginalDocumentCommand), new object[] {this.openOriginalDocumentMenuItem});
    dialogManager.Execute(typeof(DocumentPropertiesCommand), new object[] {this.documentPropertiesMenuItem});
    dialogManager.Execute(typeof(ShowDialogCommand), new object[] {this.showDialogMenuItem});
    dialogManager.Execute(typeof(RenameNodeCommand), new object[] {this.renameNodeMenuItem});

    dialogManager.Execute(typeof(ReloadConfigCommand), new object[] {this.reloadConfigMenuItem});

    // After the document list command runs, the notification panel is removed from the status bar.
    Type dialogType = typeof(ShowDocumentListCommand);
    dialogManager.Execute(dialogType, new object[] {this.showDocumentListMenuItem});
    UiAction showDocumentList = dialogManager.GetPlugin(dialogType);

    showDocumentList.AddAfterPerform(new UiAction.ActionHandler2(this.RemoveNotificationPanel));

    dialogManager.Execute(typeof(LicenseActivateCommand), new object[] {this.licenseActivateMenuItem});
    dialogManager.Execute(typeof(PurchaseLicenseCommand), new object[] {this.purchaseLicenseMenuItem});
  }

  /// <summary>
  /// Throws for a handle that is not a window, which includes a zero MainWindowHandle. Show command
  /// 1 is the Win32 show-normal command, which restores a minimized window before it is brought to
  /// the foreground.
  /// </summary>
  private static void ActivateWindow(IntPtr mainWindowHandle) {
    if (NativeMethods.IsWindow(mainWindowHandle) == false) {
      throw new CategorizedException(StringDecoder.Decode("QQIN9cEnSYd29bFO3dxkzYZHW9HJHduW"));
    }

    NativeMethods.ShowWindowAsync(mainWindowHandle, 1);
    NativeMethods.SetForegroundWindow(mainWindowHandle);
  }

  /// <summary>
  /// ShowView keeps at most one control in the view panel, so index 0 is the current view; null
  /// means no view is shown.
  /// </summary>
  private ViewBase GetCurrentView() {
    if (this.viewPanel.Controls.Count > 0) {
      return (ViewBase) this.viewPanel.Controls[0];
    } else {
      return null;
    }
  }

  /// <summary>
  /// Raises the form's minimum width so the right pane keeps MinimumPaneSize. Example with a
  /// 3-pixel splitter: e.X = 700 gives 700 + 25 + 3 = 728, which is above 600, so the minimum
  /// becomes 728 unless the form is narrower, in which case it is capped at the current width. The
  /// minimum height is unchanged.
  /// </summary>
  private void OnSplitterMoved(object sender, SplitterEventArgs e) {
    int minimumFrameWidth = this.minimumWidth;

    if (e.X + MinimumPaneSize + this.splitter.Width > this.minimumWidth) {
      minimumFrameWidth = e.X + MinimumPaneSize + this.splitter.Width;
    }

    if (minimumFrameWidth > this.Width) {
      minimumFrameWidth = this.Width;
    }

    this.MinimumSize = new Size(minimumFrameWidth, this.MinimumSize.Height);
  }

  /// <summary>
  /// Keeps at least MinimumPaneSize on both sides of the splitter. With the constants shown, 207 is
  /// not below 25, and the remaining width is 830 - 207 - 3 = 620, which is not below 25, so 207 is
  /// returned unchanged.
  /// </summary>
  private int GetInitialTreeWidth() {
    int constrainedTreeViewWidth = DefaultTreeViewWidth;

    if (constrainedTreeViewWidth < MinimumPaneSize) {
      constrainedTreeViewWidth = MinimumPaneSize;
    } else {
      int remainingWidth = DefaultClientWidth - constrainedTreeViewWidth - SplitterWidth;

      if (remainingWidth < MinimumPaneSize) {
        constrainedTreeViewWidth -= MinimumPaneSize - remainingWidth;
      }
    }

    return constrainedTreeViewWidth;
  }

  /// <summary>
  /// Adds the panel without a Contains check; RemoveNotificationPanel removes it only when present.
  /// </summary>
  private void AddNotificationPanel() {
    this.statusBar.Panels.Add(this.notificationPanel);
  }

  private void RemoveNotificationPanel() {
    if (this.statusBar.Panels.Contains(this.notificationPanel)) {
      this.statusBar.Panels.Remove(this.notificationPanel);
    }
  }

  /// <summary>
  /// Returns the instance StartupRunner.RunApplication stores in current; it is null before that.
  /// </summary>
  public static Form GetMainForm() {
    return current;
  }

  /// <summary>
  /// Write-only: a value goes straight into the status panel's text.
  /// </summary>
  public virtual String StatusBarMessage {
    set {
      this.statusPanel.Text = value;
    }
  }

  /// <summary>
  /// Registered on Application.ThreadException, so unhandled UI-thread exceptions go to ShowError.
  /// </summary>
  private static void OnThreadException(Object sender, System.Threading.ThreadExceptionEventArgs args) {
    MainForm.ShowError(args.Exception);
  }

  /// <summary>
  /// Builds a map from the topic buttons to help anchors and hit-tests each toolbar button against
  /// the mouse position converted to toolbar client coordinates. Separators and buttons missing
  /// from the map leave the request unhandled.
  /// </summary>
  private void OnToolBarHelpRequested(Object sender, HelpEventArgs args) {
    System.Collections.Hashtable toolBarButtonHelp = new System.Collections.Hashtable();

    toolBarButtonHelp[this.newSourceButton] = AppStrings.NewSourceButtonHelp;

    toolBarButtonHelp[this.clearSearchHistoryButton] = AppStrings.ClearSearchHistoryButtonHelp;
    toolBarButtonHelp[this.helpButton] = AppStrings.HelpButtonHelp;

    toolBarButtonHelp[this.resetSearchButton] = AppStrings.ResetSearchButtonHelp;
    toolBarButtonHelp[this.explorerButton] = AppStrings.ExplorerButtonHelp;
    toolBarButtonHelp[this.forwardButton] = AppStrings.ForwardButtonHelp;

    toolBarButtonHelp[this.searchButton] = AppStrings.SearchButtonHelp;

    ToolBar toolBar = (ToolBar) sender;
    Point controlCoords = toolBar.PointToClient(args.MousePos);

    foreach (ToolBarButton toolBarButton in toolBar.Buttons) {
      if (toolBarButton.Rectangle.Contains(controlCoords)) {
        TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("ebfiZRaNpx/qZKkaKLvbwzVkj487IUDHVseLQ0j8KqI0TZcm9EM9jAP3") + toolBarButton.ToolTipText);
        
        String buttonHelpAnchor = (String) toolBarButtonHelp[toolBarButton];

        if (buttonHelpAnchor != null) {
          Help.ShowHelp(this, AppStrings.StartupFolderPath, HelpNavigator.Topic, buttonHelpAnchor);
          args.Handled = true;
        }
      }
    }
  }

  /// <summary>
  /// Shows the view of the node's kind in the right pane, for that node.
  /// </summary>
  private void ShowView(TreeNode node) {
    ViewBase view = null;
    ulong uid = 0;

    if (node != null) {
      // Every tree node's Tag is expected to be a ResultsPanel.NodeKey; it gives both the node id
      // and the kind.
      ResultsPanel.NodeKey key = (ResultsPanel.NodeKey) node.Tag;
      uid = key.NodeId();

      // Workspace, project and search nodes each get their own tabbed view, and every other kind
      // uses the document view.
      switch (key.NodeType()) {
        case BackendService.ItemNode.ItemKind.Workspace:
          view = this.tabbedView;
          break;
        case BackendService.ItemNode.ItemKind.Project:
          view = this.tabbedView2;
          break;
        case BackendService.ItemNode.ItemKind.Search:
          view = this.extendedTabbedView;
          break;
        default:
          view = this.documentView;
          break;
      }
    }

    // The panel is always cleared, so a null node leaves it empty; layout is suspended so the old
    // and new views are laid out only once.
    this.viewPanel.SuspendLayout();
    this.viewPanel.Controls.Clear();

    if (view != null) {
      // Tabbed views stop drawing while ReinitializeView refills them for the new uid.
      TabbedViewBase tabbed = view as TabbedViewBase;

      if (tabbed != null) {
        tabbed.SuspendDrawing();
      }

      view.ReinitializeView(uid);
      view.Dock = DockStyle.Fill;
      this.viewPanel.Controls.Add(view);

      if (tabbed != null) {
        tabbed.ResumeDrawing();
      }
    }

    this.viewPanel.ResumeLayout();
  }

  /// <summary>
  /// Applies the search configuration updates that were found.
  /// </summary>
  private void ApplySearchUpdates(SearchManager.UpdateEventArgs args) {
    // The update itself is done by the callback carried in the event args.
    args.Callback();
  }

  /// <summary>
  /// Receives the ratings that the browser's toolbar sends.
  /// </summary>
  protected override void WndProc(ref Message m) {
    // Copy-data messages are decoded here, and the result returned to the sender is the message
    // result; the data they point to is read before returning. All other messages go to the base
    // handler.
    if (m.Msg == BrowserRating.WM_COPYDATA) {
      BrowserRating.COPYDATASTRUCT data = (BrowserRating.COPYDATASTRUCT) m.GetLParam(typeof(BrowserRating.COPYDATASTRUCT));
      m.Result = MainForm.ReceiveRating(ref data);
      return;
    }

    base.WndProc(ref m);
  }

  /// <summary>
  /// Rates the document that the rating names, or adds the rated page to the destination chosen;
  /// answers whether it did.
  /// </summary>
  internal static IntPtr ReceiveRating(ref BrowserRating.COPYDATASTRUCT data) {
    BrowserRating rating;

    // A message that cannot be decoded is logged and answered FALSE, as is one that decodes to
    // null.
    try {
      rating = BrowserRating.Decode(ref data);
    } catch (Exception ex) {
      TraceLogger.GetInstance().LogWarning("The rating message could not be read: " + ex.Message);
      return BrowserRating.FALSE;
    }

    if (rating == null) {
      return BrowserRating.FALSE;
    }

    DocumentService documents = DocumentService.GetInstance();
    bool known = false;

    // The document counts as known only when the UID is valid and the service confirms it; a
    // ValidationException leaves it unknown, so the page falls through to being added.
    try {
      known = rating.IsUIDValid && documents.CheckDocument(rating.UID);
    } catch (ValidationException) {
      // the document was deleted since it was opened: the page is added as a new one
    }

    // A known document only gets its rating updated.
    if (known) {
      documents.SetRating(CommandRegistry.ActiveFlags(), rating.UID, rating.PageRating);
      return BrowserRating.TRUE;
    }

    ulong target;

    // Current destination: the page is added to the selected tree node only when that node holds
    // documents. File-later destination: it goes to the connection settings' UID. Any other
    // combination is answered FALSE.
    if (rating.PageDestination == BrowserRating.Destination.CURRENT && ServiceLocator.GetTreeViewSelection().IsDocumentContainerSelected()) {
      target = ServiceLocator.GetTreeViewSelection().SelectedNodeId;
    } else if (rating.PageDestination == BrowserRating.Destination.FILE_LATER) {
      target = ConnectionState.GetInstance().GetConnectionSettings().UID;
    } else {
      return BrowserRating.FALSE;
    }

    System.Collections.ArrayList changes = new System.Collections.ArrayList();
    changes.Add(new DocumentService.AddDocumentChange(target, new Uri(rating.Location), rating.PageRating, StringDecoder.Decode("\u000F)?(z\u001659;6")));

    try {
      // Pages the service cannot add are logged and answered FALSE; on success, every command's
      // state is refreshed.
      documents.ApplyChanges(CommandRegistry.ActiveFlags(), changes);
    } catch (FailedUrisException ex) {
      TraceLogger.GetInstance().LogWarning(ex.Message);
      return BrowserRating.FALSE;
    }

    CommandRegistry.ActiveFlags().UpdateAll();
    return BrowserRating.TRUE;
  }

  /// <summary>
  /// On each tree selection, shows the node's view, clears the status text and refreshes every
  /// command's state.
  /// </summary>
  private void OnAfterSelect(Object sender, TreeViewEventArgs args) {
    this.ShowView(args.Node);

    this.ResetStatusBar();
    CommandRegistry.ActiveFlags().UpdateAll();
  }

  /// <summary>
  /// A changed proxy server reruns the search setup dialog.
  /// </summary>
  private void OnProxyServerChanged() {
    this.RunSearchSetup();
  }

  /// <summary>
  /// Only clicks on the notification panel open the document list; a missing plugin for it raises a
  /// ValidationException.
  /// </summary>
  private void OnStatusPanelClick(Object sender, StatusBarPanelClickEventArgs args) {
    if (args.StatusBarPanel == this.notificationPanel) {
      UiAction dialog = CommandRegistry.ActiveFlags().GetPlugin(typeof(ShowDocumentListCommand));

      if (dialog == null) {
        throw new ValidationException(StringDecoder.Decode("5yNydEtEAW9tZQuWU2/uyHLAt9oieiRsKTdpZTetUe1lYiCqt4vAZ7eezk7B0dxaI2mp12NxaeE7gSY+zITgwyk7Ash1iqiExApQqL2LiJ2FOUUB+OhPvF001IL95UaE2HaLsby4kqBuGA=="));
      }

      dialog.Perform(this);
    }
  }

  /// <summary>
  /// Builds the menus, toolbar, status bar, tree, splitter and view panel. The tree width comes
  /// from GetInitialTreeWidth. The notification panel is set up but not added to the status bar;
  /// AddNotificationPanel adds it later. Controls are added with the fill panel first, because
  /// Windows Forms docks the last-added controls first, so the toolbar, status bar, tree and
  /// splitter take their edges before the view panel fills the rest.
  /// </summary>
  private void InitializeComponent() {
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));

    this.components = new System.ComponentModel.Container();

    this.mainMenu = new MainMenu();

    this.fileMenu = new MenuItem();
    this.removeNodeMenuItem = new MenuItem();
    this.selectNodeMenuItem = new MenuItem();
    this.copyNodeMenuItem = new System.Windows.Forms.MenuItem();
    this.fileSeparator1 = new System.Windows.Forms.MenuItem();
    this.assignDocumentsMenuItem = new System.Windows.Forms.MenuItem();
    this.validatedOperationMenuItem = new System.Windows.Forms.MenuItem();
    this.selectedNodeOperationMenuItem = new System.Windows.Forms.MenuItem();
    this.importNodeMenuItem = new System.Windows.Forms.MenuItem();
    this.verifyExportMenuItem = new System.Windows.Forms.MenuItem();
    this.exportTermsMenuItem = new System.Windows.Forms.MenuItem();
    this.exportNodeMenuItem = new System.Windows.Forms.MenuItem();
    this.fileSeparator2 = new System.Windows.Forms.MenuItem();
    this.closeFormMenuItem = new System.Windows.Forms.MenuItem();

    this.editMenu = new MenuItem();
    this.clearSearchHistoryMenuItem = new MenuItem();
    this.resetSearchMenuItem = new MenuItem();
    this.editSeparator1 = new MenuItem();
    this.deleteNodeMenuItem = new MenuItem();
    this.renameNodeMenuItem = new System.Windows.Forms.MenuItem();
    this.editSeparator2 = new System.Windows.Forms.MenuItem();
    this.selectionEnabledMenuItem = new System.Windows.Forms.MenuItem();
    this.placeholderMenuItem = new System.Windows.Forms.MenuItem();
    this.documentSelectionMenuItem = new System.Windows.Forms.MenuItem();
    this.editSeparator3 = new System.Windows.Forms.MenuItem();
    this.editSeparator4 = new System.Windows.Forms.MenuItem();
    this.editTermMenuItem = new System.Windows.Forms.MenuItem();
    this.removeTermsMenuItem = new System.Windows.Forms.MenuItem();
    this.removeSelectedTermsMenuItem = new System.Windows.Forms.MenuItem();

    this.viewMenu = new System.Windows.Forms.MenuItem();
    this.openOriginalDocumentMenuItem = new System.Windows.Forms.MenuItem();
    this.documentPropertiesMenuItem = new System.Windows.Forms.MenuItem();

    this.toolsMenu = new MenuItem();
    this.forwardMenuItem = new MenuItem();
    this.reloadConfigMenuItem = new MenuItem();
    this.showDialogMenuItem = new MenuItem();

    this.helpMenu = new MenuItem();
    this.helpMenuItem = new MenuItem();
    this.contextHelpMenuItem = new MenuItem();
    this.helpSeparator1 = new System.Windows.Forms.MenuItem();
    this.licenseActivateMenuItem = new System.Windows.Forms.MenuItem();
    this.purchaseLicenseMenuItem = new System.Windows.Forms.MenuItem();
    this.helpSeparator2 = new System.Windows.Forms.MenuItem();
    this.showDialogActionMenuItem = new System.Windows.Forms.MenuItem();
    this.enableOnSelectionMenuItem = new System.Windows.Forms.MenuItem();
    this.showDocumentListMenuItem = new System.Windows.Forms.MenuItem();

    this.toolBar = new System.Windows.Forms.ToolBar();
    this.newSourceButton = new System.Windows.Forms.ToolBarButton();
    this.explorerButton = new System.Windows.Forms.ToolBarButton();
    this.searchButton = new System.Windows.Forms.ToolBarButton();
    this.toolBarSeparator1 = new System.Windows.Forms.ToolBarButton();
    this.forwardButton = new System.Windows.Forms.ToolBarButton();
    this.toolBarSeparator2 = new System.Windows.Forms.ToolBarButton();
    this.clearSearchHistoryButton = new System.Windows.Forms.ToolBarButton();
    this.resetSearchButton = new System.Windows.Forms.ToolBarButton();
    this.toolBarSeparator3 = new System.Windows.Forms.ToolBarButton();
    this.helpButton = new System.Windows.Forms.ToolBarButton();
    this.toolTip = new System.Windows.Forms.ToolTip(this.components);
    this.statusBar = new System.Windows.Forms.StatusBar();
    this.statusPanel = new System.Windows.Forms.StatusBarPanel();
    this.notificationPanel = new System.Windows.Forms.StatusBarPanel();
    this.overviewTree = this.CreateOverviewTree();
    this.splitter = new System.Windows.Forms.Splitter();
    this.viewPanel = new System.Windows.Forms.Panel();

    ((System.ComponentModel.ISupportInitialize)(this.statusPanel)).BeginInit();
    this.SuspendLayout();

    // 
    // mainMenu
    // 
    this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.fileMenu,
                                                                       this.editMenu,
                                                                       this.viewMenu, this.toolsMenu, this.helpMenu});

    // 
    // fileMenu
    // 
    this.fileMenu.Index = 0;
    this.fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.removeNodeMenuItem,
                                                                       this.copyNodeMenuItem,
                                                                       this.selectNodeMenuItem,
                                                                       this.fileSeparator1,
                                                                       this.assignDocumentsMenuItem,
                                                                       this.validatedOperationMenuItem,
                                                                       this.selectedNodeOperationMenuItem,
                                                                       this.importNodeMenuItem,
                                                                       this.verifyExportMenuItem,
                                                                       this.exportTermsMenuItem,
                                                                       this.exportNodeMenuItem,
                                                                       this.fileSeparator2, this.closeFormMenuItem});

    this.fileMenu.Text = StringDecoder.Decode("|\u001C36?");

    this.removeNodeMenuItem.Index = 0;
    this.removeNodeMenuItem.Text = StringDecoder.Decode("8SoiwRSi7uieSgtWe9rz5A==");

    // 
    // copyNodeMenuItem
    // 
    this.copyNodeMenuItem.Index = 1;
    this.copyNodeMenuItem.Text = StringDecoder.Decode("8SoiwRSi7uibKLF+u1DPTg==");

    // 
    // selectNodeMenuItem
    // 
    this.selectNodeMenuItem.Index = 2;
    this.selectNodeMenuItem.Text = StringDecoder.Decode("8SoiwRSi7uiQ7520t45O+Q==");

    this.fileSeparator1.Index = 3;
    this.fileSeparator1.Text = StringDecoder.Decode("w");

    this.assignDocumentsMenuItem.Index = 4;
    this.assignDocumentsMenuItem.Text = StringDecoder.Decode("SeF+ladNBiEDpkqEAE34rQ==");

    this.validatedOperationMenuItem.Enabled = false;
    this.validatedOperationMenuItem.Index = 5;
    this.validatedOperationMenuItem.Text = StringDecoder.Decode("85ZhCU9/z7wYRZfTzEEvbw==");

    this.selectedNodeOperationMenuItem.Enabled = false;
    this.selectedNodeOperationMenuItem.Index = 6;
    this.selectedNodeOperationMenuItem.Text = StringDecoder.Decode("Fy9PCTjd02YBaDyP8Sq7Mg==");

    this.importNodeMenuItem.Enabled = false;
    this.importNodeMenuItem.Index = 7;
    this.importNodeMenuItem.Text = StringDecoder.Decode("BEd90WAV4k5+6CTPkA/H4g==");

    this.verifyExportMenuItem.Enabled = false;
    this.verifyExportMenuItem.Index = 8;
    this.verifyExportMenuItem.Text = StringDecoder.Decode("wFe14D3gaBBfNIATht5BeA==");

    this.exportTermsMenuItem.Enabled = false;
    this.exportTermsMenuItem.Index = 9;
    this.exportTermsMenuItem.Text = StringDecoder.Decode("/IWPiarb42u6q9jJgkyqaQ==");

    this.exportNodeMenuItem.Enabled = false;
    this.exportNodeMenuItem.Index = 10;
    this.exportNodeMenuItem.Text = StringDecoder.Decode("cmQzKQi8Wnln+Qy/M1KO8Q==");

    this.fileSeparator2.Index = 11;
    this.fileSeparator2.Text = StringDecoder.Decode("w");

    this.closeFormMenuItem.Enabled = false;
    this.closeFormMenuItem.Index = 12;
    this.closeFormMenuItem.Text = StringDecoder.Decode("4Gy5UejrMH75B9kEJVieYQ==");

    this.editMenu.Index = 1;
    this.editMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.clearSearchHistoryMenuItem,
                                                                       this.resetSearchMenuItem,
                                                                       this.editSeparator1,
                                                                       this.deleteNodeMenuItem,
                                                                       this.renameNodeMenuItem,
                                                                       this.editSeparator2,
                                                                       this.enableOnSelectionMenuItem,
                                                                       this.editSeparator3,
                                                                       this.selectionEnabledMenuItem,
                                                                       this.placeholderMenuItem,
                                                                       this.documentSelectionMenuItem,
                                                                       this.editSeparator4,
                                                                       this.editTermMenuItem,
                                                                       this.removeTermsMenuItem,
                                                                       this.removeSelectedTermsMenuItem});

    this.editMenu.Text = StringDecoder.Decode("|\u001F>3.");

    this.clearSearchHistoryMenuItem.Index = 0;
    this.clearSearchHistoryMenuItem.Text = StringDecoder.Decode("YugFdAl5UKhpb5HYq717zw==");

    this.resetSearchMenuItem.Index = 1;
    this.resetSearchMenuItem.Text = StringDecoder.Decode("5/AbB7Vd5DModqR2OZvvaw==");

    this.editSeparator1.Index = 2;
    this.editSeparator1.Text = StringDecoder.Decode("w");

    this.deleteNodeMenuItem.Index = 3;
    this.deleteNodeMenuItem.Text = StringDecoder.Decode("5yf7oEbBb4G/qI1NSqPgcQ==");

    this.renameNodeMenuItem.Index = 4;
    this.renameNodeMenuItem.Text = StringDecoder.Decode("WDuFc+BZ9vbFYMbvNudNsw==");

    this.editSeparator2.Index = 5;
    this.editSeparator2.Text = StringDecoder.Decode("w");

    this.enableOnSelectionMenuItem.Index = 6;
    this.enableOnSelectionMenuItem.Text = StringDecoder.Decode("8SJptu6lblCQhvocCOQPyA==");

    this.editSeparator3.Index = 7;
    this.editSeparator3.Text = StringDecoder.Decode("w");

    this.selectionEnabledMenuItem.Index = 8;
    this.selectionEnabledMenuItem.Text = StringDecoder.Decode("AapzoFaetPjCGUkUzPYrXA==");

    this.placeholderMenuItem.Index = 9;
    this.placeholderMenuItem.Text = StringDecoder.Decode("jzFtgc4hlO255eiyxfj7eg==");

    this.documentSelectionMenuItem.Index = 10;
    this.documentSelectionMenuItem.Text = StringDecoder.Decode("OSFmzp7F9G5ERbgUZAwAQA==");

    this.editSeparator4.Index = 11;
    this.editSeparator4.Text = StringDecoder.Decode("w");

    this.editTermMenuItem.Index = 12;
    this.editTermMenuItem.Text = StringDecoder.Decode("GPepmP9KaOeMNB3CY5xIyg==");

    this.removeTermsMenuItem.Index = 13;
    this.removeTermsMenuItem.Text = StringDecoder.Decode("REl51CQL2UCYQHWIrbXJ+w==");

    this.removeSelectedTermsMenuItem.Index = 14;
    this.removeSelectedTermsMenuItem.Text = StringDecoder.Decode("oa8JALXffDeDDHu0z/xOsA==");

    this.viewMenu.Index = 2;
    this.viewMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.openOriginalDocumentMenuItem,
                                                                     this.documentPropertiesMenuItem,
                                                                     this.showDocumentListMenuItem});

    this.viewMenu.Text = StringDecoder.Decode("|\u000C3?-");

    this.openOriginalDocumentMenuItem.Index = 0;
    this.openOriginalDocumentMenuItem.Text = StringDecoder.Decode("4vrTd/0XNIyraQbGZz8m0A==");

    this.documentPropertiesMenuItem.Index = 1;
    this.documentPropertiesMenuItem.Text = StringDecoder.Decode("NV6t04zhERGX8y/GfhBcbA==");

    this.showDocumentListMenuItem.Index = 2;
    this.showDocumentListMenuItem.Text = StringDecoder.Decode("1Q6t8YIuJq0MGcIyV5E/tw==");

    this.toolsMenu.Index = 3;
    this.toolsMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.forwardMenuItem,
                                                                       this.reloadConfigMenuItem,
                                                                       this.showDialogMenuItem});

    this.toolsMenu.Text = StringDecoder.Decode("|\u000E556)");

    this.forwardMenuItem.Index = 0;
    this.forwardMenuItem.Text = StringDecoder.Decode("hhfGCFXgNBxFtYkxt0NcSw==");

    this.reloadConfigMenuItem.Index = 1;
    this.reloadConfigMenuItem.Text = StringDecoder.Decode("0BSpxlR4keDl1taXSU/CAg==");

    this.showDialogMenuItem.Index = 2;
    this.showDialogMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {});

    this.helpMenu.Index = 4;
    this.helpMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.helpMenuItem,
                                                                       this.contextHelpMenuItem,
                                                                       this.helpSeparator1,
                                                                       this.purchaseLicenseMenuItem,
                                                                       this.licenseActivateMenuItem,
                                                                       this.helpSeparator2,
                                                                       this.showDialogActionMenuItem});

    this.helpMenu.Text = StringDecoder.Decode("|\u0012?6*");

    this.helpMenuItem.Index = 0;
    this.helpMenuItem.Text = StringDecoder.Decode("odopYzvverK3pe7gHB9Z9w==");

    this.contextHelpMenuItem.Index = 1;
    this.contextHelpMenuItem.Text = StringDecoder.Decode("0K/Q2tLHFA9eSKEkh7XLQA==");

    this.helpSeparator1.Index = 2;
    this.helpSeparator1.Text = StringDecoder.Decode("w");

    this.purchaseLicenseMenuItem.Index = 3;
    this.purchaseLicenseMenuItem.Text = StringDecoder.Decode("BCS/U/SD/NKty5OI8iJAIA==");

    this.licenseActivateMenuItem.Index = 4;
    this.licenseActivateMenuItem.Text = StringDecoder.Decode("Bw==");

    this.helpSeparator2.Index = 5;
    this.helpSeparator2.Text = StringDecoder.Decode("w");

    this.showDialogActionMenuItem.Index = 6;
    this.showDialogActionMenuItem.Text = StringDecoder.Decode("kPD1KVzKAkrJRyQtEyEN9g==");

    // 
    // toolBar
    // 
    this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
    this.toolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;

    this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {this.newSourceButton,
                                                                          this.explorerButton,
                                                                          this.searchButton,
                                                                          this.toolBarSeparator1,
                                                                          this.forwardButton,
                                                                          this.toolBarSeparator2,
                                                                          this.clearSearchHistoryButton,
                                                                          this.resetSearchButton,
                                                                          this.toolBarSeparator3,
                                                                          this.helpButton});

    this.toolBar.DropDownArrows = true;
    this.toolBar.Location = new System.Drawing.Point(0, 0);
    this.toolBar.Name = StringDecoder.Decode("\u0005.556\u0018;(");
    this.toolBar.ShowToolTips = true;
    this.toolBar.Size = new System.Drawing.Size(672, 28);
    this.toolBar.TabIndex = 0;

    this.newSourceButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
    this.explorerButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
    this.searchButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;

    this.toolBarSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    this.toolBarSeparator1.Tag = StringDecoder.Decode("\t?*;(;.5(");

    this.toolBarSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    this.toolBarSeparator2.Tag = StringDecoder.Decode("\t?*;(;.5(");

    this.toolBarSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
    this.toolBarSeparator3.Tag = StringDecoder.Decode("\t?*;(;.5(");

    // 
    // statusBar
    // 
    this.statusBar.Location = new System.Drawing.Point(0, 498);
    this.statusBar.Name = StringDecoder.Decode("\u0005).;./)\u0018;(");
    this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {this.statusPanel});
    this.statusBar.ShowPanels = true;
    this.statusBar.Size = new System.Drawing.Size(672, 22);
    this.statusBar.TabIndex = 6;
    this.statusBar.PanelClick += new System.Windows.Forms.StatusBarPanelClickEventHandler(this.OnStatusPanelClick);

    // 
    // statusPanel
    // 
    this.statusPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
    this.statusPanel.Text = StringDecoder.Decode("\u0008?;>#");
    this.statusPanel.Width = 656;

    this.notificationPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
    this.notificationPanel.Icon = SystemIcons.Information;
    this.notificationPanel.ToolTipText = AppStrings2.ImportPathText;

    // 
    // overviewTree
    // 
    this.overviewTree.Dock = System.Windows.Forms.DockStyle.Left;
    this.overviewTree.Location = new System.Drawing.Point(0, 28);
    this.overviewTree.Name = StringDecoder.Decode("\u0005.(??\u000C3?-");

    this.overviewTree.Size = new System.Drawing.Size(this.GetInitialTreeWidth(), 470);
    this.overviewTree.TabIndex = 8;

    this.splitter.Location = new System.Drawing.Point(overviewTree.Right, 28);
    this.splitter.Name = StringDecoder.Decode("\u0005)*63..?(");
    this.splitter.Size = new System.Drawing.Size(SplitterWidth, 470);
    this.splitter.MinSize = MinimumPaneSize;
    this.splitter.MinExtra = MinimumPaneSize;
    this.splitter.TabIndex = 9;
    this.splitter.TabStop = false;

    this.viewPanel.AutoScroll = true;
    this.viewPanel.AutoScrollMinSize = new System.Drawing.Size(454, 420);
    this.viewPanel.BackColor = FormStyler.WindowColor;
    this.viewPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
    this.viewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
    this.viewPanel.Location = new System.Drawing.Point(this.splitter.Right, 28);
    this.viewPanel.Name = StringDecoder.Decode("\u000585>#\n;4?6");
    this.viewPanel.Size = new System.Drawing.Size(461, 470);
    this.viewPanel.TabIndex = 10;

    // 
    // MainForm
    // 
    this.ClientSize = new System.Drawing.Size(DefaultClientWidth, 520);
    this.AutoScaleBaseSize = Form.GetAutoScaleSize(this.Font).ToSize();

    this.Controls.Add(this.viewPanel);
    this.Controls.Add(this.splitter);
    this.Controls.Add(this.overviewTree);
    this.Controls.Add(this.statusBar);
    this.Controls.Add(this.toolBar);

    this.Icon = (Icon) resources.GetObject(StringDecoder.Decode("~.23)t\u0013954"));
    this.Menu = this.mainMenu;
    this.Name = StringDecoder.Decode("\u0017;34\u001C(;7?");
    this.Text = StringDecoder.Decode("\u001B-;(?");

    ((System.ComponentModel.ISupportInitialize)(this.statusPanel)).EndInit();
    this.ResumeLayout(false);
  }

  /// <summary>
  /// Shared modal dialog used for every error and notice shown by the static methods.
  /// </summary>
  private static MessageDialog messageDialog;
  /// <summary>
  /// Path of the state file that LoadState reads and ReplaceStateFile replaces.
  /// </summary>
  private static string stateFilePath;
  private int minimumWidth;
  private int minimumHeight;
  /// <summary>
  /// Non-null only while RunSearchSetup is running.
  /// </summary>
  protected SettingsForm searchDialog;
  protected ResultsPanel overviewTree;
  /// <summary>
  /// True until the options dialog has been shown; starts true and may be set from the state file.
  /// </summary>
  protected bool firstActivation;
  private BackendService backend;
  private DataFacade dataFacade;
  /// <summary>
  /// Passed to CommandRegistry.ActiveFlags in RegisterCommands; the constructor sets it to 0.
  /// </summary>
  private ushort activeFlags;
  /// <summary>
  /// Set when the first request for the backend failed; RunApplication shows it after construction.
  /// </summary>
  private CategorizedException startupException;
  private System.Windows.Forms.MenuItem fileMenu;
  private System.Windows.Forms.MenuItem editMenu;
  private System.Windows.Forms.MenuItem toolsMenu;
  private System.Windows.Forms.MenuItem showDialogMenuItem;
  private System.Windows.Forms.MenuItem helpMenu;
  private System.Windows.Forms.MenuItem removeNodeMenuItem;
  private System.Windows.Forms.MenuItem selectNodeMenuItem;
  private System.Windows.Forms.MenuItem copyNodeMenuItem;
  private System.Windows.Forms.MainMenu mainMenu;
  private System.Windows.Forms.MenuItem clearSearchHistoryMenuItem;
  private System.Windows.Forms.MenuItem resetSearchMenuItem;
  private System.Windows.Forms.MenuItem forwardMenuItem;
  private System.Windows.Forms.MenuItem reloadConfigMenuItem;
  private System.Windows.Forms.MenuItem contextHelpMenuItem;
  private System.Windows.Forms.MenuItem helpMenuItem;
  private System.Windows.Forms.MenuItem showDialogActionMenuItem;
  private System.Windows.Forms.MenuItem fileSeparator1;
  private System.Windows.Forms.MenuItem fileSeparator2;
  private System.Windows.Forms.MenuItem editSeparator1;
  private System.Windows.Forms.MenuItem editSeparator2;
  private System.Windows.Forms.MenuItem editSeparator3;
  private System.Windows.Forms.MenuItem editSeparator4;
  private System.Windows.Forms.MenuItem helpSeparator1;
  private System.Windows.Forms.MenuItem helpSeparator2;
  private System.Windows.Forms.MenuItem closeFormMenuItem;
  private System.Windows.Forms.MenuItem viewMenu;
  private System.Windows.Forms.MenuItem openOriginalDocumentMenuItem;
  private System.Windows.Forms.MenuItem placeholderMenuItem;
  private System.Windows.Forms.MenuItem assignDocumentsMenuItem;
  private System.Windows.Forms.MenuItem validatedOperationMenuItem;
  private System.Windows.Forms.MenuItem selectedNodeOperationMenuItem;
  private System.Windows.Forms.MenuItem importNodeMenuItem;
  private System.Windows.Forms.MenuItem verifyExportMenuItem;
  private System.Windows.Forms.MenuItem exportTermsMenuItem;
  private System.Windows.Forms.MenuItem exportNodeMenuItem;
  private System.Windows.Forms.MenuItem selectionEnabledMenuItem;
  private System.Windows.Forms.MenuItem deleteNodeMenuItem;
  private System.Windows.Forms.MenuItem editTermMenuItem;
  private System.Windows.Forms.MenuItem removeTermsMenuItem;
  private System.Windows.Forms.MenuItem removeSelectedTermsMenuItem;
  private System.Windows.Forms.MenuItem documentPropertiesMenuItem;
  private System.Windows.Forms.MenuItem renameNodeMenuItem;
  private System.Windows.Forms.MenuItem documentSelectionMenuItem;
  private System.Windows.Forms.MenuItem enableOnSelectionMenuItem;
  private System.Windows.Forms.MenuItem showDocumentListMenuItem;
  private System.Windows.Forms.MenuItem licenseActivateMenuItem;
  private System.Windows.Forms.MenuItem purchaseLicenseMenuItem;
  private System.Windows.Forms.MenuItem removeNodeDropDownItem;
  private System.Windows.Forms.MenuItem selectNodeDropDownItem;
  private System.Windows.Forms.MenuItem copyNodeDropDownItem;
  private System.Windows.Forms.MenuItem assignDocumentsDropDownItem;
  private System.Windows.Forms.MenuItem validatedOperationDropDownItem;
  private System.Windows.Forms.MenuItem selectedNodeOperationDropDownItem;
  private System.Windows.Forms.MenuItem importNodeDropDownItem;
  private System.Windows.Forms.MenuItem verifyExportDropDownItem;
  private System.Windows.Forms.MenuItem exportTermsDropDownItem;
  private System.Windows.Forms.MenuItem exportNodeDropDownItem;
  private System.Windows.Forms.ToolBar toolBar;
  private System.Windows.Forms.ToolBarButton clearSearchHistoryButton;
  private System.Windows.Forms.ToolBarButton resetSearchButton;
  private System.Windows.Forms.ToolBarButton helpButton;
  private System.Windows.Forms.ToolBarButton toolBarSeparator1;
  private System.Windows.Forms.ToolBarButton newSourceButton;
  private System.Windows.Forms.ToolBarButton forwardButton;
  private System.Windows.Forms.ToolBarButton explorerButton;
  private System.Windows.Forms.ToolBarButton searchButton;
  private System.Windows.Forms.ToolBarButton toolBarSeparator2;
  private System.Windows.Forms.ToolBarButton toolBarSeparator3;
  private System.ComponentModel.IContainer components;
  private System.Windows.Forms.ToolTip toolTip;
  private System.Windows.Forms.StatusBar statusBar;
  private System.Windows.Forms.StatusBarPanel statusPanel;
  private System.Windows.Forms.StatusBarPanel notificationPanel;
  private System.Windows.Forms.Splitter splitter;
  private System.Windows.Forms.Panel viewPanel;
  private TabbedView2 tabbedView2;
  private TabbedView tabbedView;
  private DocumentView documentView;
  private ExtendedTabbedView extendedTabbedView;
  /// <summary>
  /// Cursor that was current before a wait cursor was shown; RestoreCursor puts it back and clears
  /// it.
  /// </summary>
  private System.Windows.Forms.Cursor savedCursor;
  private OptionsDialog optionsDialog;
  /// <summary>
  /// The proxy-change handler currently subscribed, kept so that it can be removed again.
  /// </summary>
  private com.renbeNor.aware.connectivity.Connections.ProxyServerChangedHandler proxyServerChangedHandler;

  private static bool staticsInitialized;
  /// <summary>
  /// Next value NextId returns.
  /// </summary>
  private static ushort nextId;
  /// <summary>
  /// Set by ShowConfigurationError; stops Dispose from saving state and changes how the workspace
  /// is closed.
  /// </summary>
  private static bool configurationFailed;
  
  /// <summary>
  /// The running main window, set by StartupRunner.RunApplication.
  /// </summary>
  protected static MainForm current;

  /// <summary>
  /// Interactive start path: RunApplication runs the main window, and AlreadyRunning hands over to
  /// an existing instance.
  /// </summary>
  private class StartupRunner : ISingleInstanceHost {
    public void AlreadyRunning() {
      IntPtr windowHandle = IntPtr.Zero;

      try {
        // Looks for another process with the same process name and a matching main module name;
        // the window of the last match found is used. Reading another process's MainModule can
        // throw, which also leads to the catch.
        Process[] processes = System.Diagnostics.Process.GetProcessesByName(StringDecoder.Decode(";-;(?"));
        Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();

        Boolean alreadyRunning = false;

        foreach (Process process in processes) {
          if ((process.Id != 0) && (process.Id != currentProcess.Id)) {
            ProcessModule processMainModule = process.MainModule;

            String processMainModuleName = processMainModule.ModuleName;

            if (processMainModuleName.Equals(StringDecoder.Decode("2gv8SRor03LdMXpr"))) {
              alreadyRunning = true;
              windowHandle = process.MainWindowHandle;
            }
          }
        }

        if (alreadyRunning == false) {
          // Throwing when no other instance is found routes that case into the same catch, which
          // shows the message dialog.
          throw new CategorizedException();
        }

        MainForm.ActivateWindow(windowHandle);
      } catch (Exception) {
        MainForm.messageDialog.SetHeading(StringDecoder.Decode("\u001B-;(?z\r;(434="));
        MainForm.messageDialog.Text = StringDecoder.Decode("fra3O3CfJDlutrhmj6f5QqlhAHXMDNU3");
        MainForm.messageDialog.ShowDialog();
      }
    }

    public void RunApplication() {
      // The exception handler is attached before the form is built, so errors during construction
      // and Run are shown through ShowError.
      Application.ThreadException += MainForm.OnThreadException;

      MainForm.current = new MainForm(true);

      if (MainForm.current.startupException != null) {
        MainForm.ShowError(MainForm.current.startupException);
      }

      Application.Run(MainForm.current);
    }
  }

  /// <summary>
  /// Win32 window functions from User32.dll used to find, show and activate the window of another
  /// instance.
  /// </summary>
  private class NativeMethods {

    [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "FindWindow")]
    public static extern IntPtr FindWindow(String windowClassName, String windowText);

    [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
    public static extern bool ShowWindowAsync(IntPtr windowHandle, int nCmdShow);

    [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(IntPtr windowHandle);

    [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "IsWindow")]
    public static extern bool IsWindow(IntPtr windowHandle);
  }

  /// <summary>
  /// Check run by InvokeWithWaitCursor for one domain object id.
  /// </summary>
  public delegate bool DomainObjectPredicate(ulong domainObjectUID);

  public delegate void ExceptionHandler(Exception e);

  /// <summary>
  /// Rating operation run by InvokeListWithWaitCursor for a list of ids with one rating value.
  /// </summary>
  public delegate void RatingHandler(ushort context, System.Collections.ArrayList uids, int rating);
}
