using System.Windows.Forms;
using System.Collections;
using System.Drawing;

/// <summary>
/// Implements the Quick Search panel.
/// </summary>
public partial class QuickSearchPanel : HelpAwarePanel {
    private System.Windows.Forms.Button assignDocumentsButton;
    private System.Windows.Forms.Label documentCountLabel;
    private System.Windows.Forms.Label documentCountSuffixLabel;
    private System.Windows.Forms.TextBox keywordsTextBox;
    private System.Windows.Forms.TextBox searchNameTextBox;
    private System.Windows.Forms.ComboBox sourceComboBox;
    private System.Windows.Forms.Button quickSearchButton;
    /*Internal state*/
    private ulong documentUid;
    private SearchTermsState searchTerms;
    private CacheService.FlushHandler flushedHandler;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="initialSize">Initial size of the panel view</param>
	public QuickSearchPanel(System.Drawing.Size initialSize) : base(initialSize) {
		//Create the last search terms holder
		searchTerms = new SearchTermsState();

		/*Install the QueryPanelPanel delegate*/
		if(!ServiceLocator.HasQuickSearchSource()) {
			ServiceLocator.SetQuickSearchSourceInstance(new QuickSearchAdapter(null));
		}
		InstallEventHandlers();
		InstallHelpHandlers();
	}

	public void SwitchDocument(ulong uid, System.Collections.Hashtable viewSettings) {
		if(uid==GetNodeId()) {
			return;
		}

		SaveKeywords ();
		if (uid==0)
			//Show an empty panel
			{
			SaveViewState(viewSettings);
			SetNodeId (0);
			return;
		}

		if(HasNode()) {
			SaveViewState(viewSettings);
		}

		SetNodeId(uid);
		RestoreViewState(viewSettings);
	}

	/// <summary>
	/// Intitializes the component given a size for the panel.
	/// </summary>
	/// <param name="panelSize">Size of the component</param>
	protected override void InitializeSizedComponent(System.Drawing.Size panelSize) {
		//Add your components
		int iconWidth = 24;
		int iconHeight = 24;
		int iconLeft = 18+iconWidth+4;
		int labelLeft = iconLeft+iconWidth+4;
		int labelWidth = 24+102;
		int fieldLeft = labelLeft+labelWidth;
		int rowSpacing = 12;
		int top = 18;
		int textOffset = 4;

		////
		System.Windows.Forms.PictureBox headerIcon = new System.Windows.Forms.PictureBox();
		headerIcon.Image = 
			new System.Drawing.Bitmap(16, 16);

		headerIcon.Location = new System.Drawing.Point(18, top-textOffset);
		headerIcon.Size = new System.Drawing.Size(iconWidth,iconHeight);
		headerIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
		headerIcon.TabIndex = 0;
		//

		System.Windows.Forms.Label headerLabel = new System.Windows.Forms.Label();
		headerLabel.Font = FormStyler.BoldFont10;
		headerLabel.Text = StringDecoder.Decode("\u0014?-z)?;(92");
		headerLabel.Location = new System.Drawing.Point(18+iconWidth+4, top);
		headerLabel.TabIndex = 1;
		headerLabel.Size = new System.Drawing.Size(headerLabel.PreferredWidth+4,24);
		//

		System.Windows.Forms.Label headerSuffixLabel = new System.Windows.Forms.Label();
		headerSuffixLabel.Font = FormStyler.RegularFont8Point25;
		headerSuffixLabel.Text = StringDecoder.Decode("");
		headerSuffixLabel.Location = new System.Drawing.Point(headerLabel.Location.X+headerLabel.Size.Width, top+2);
		headerSuffixLabel.TabIndex = 2;
		headerSuffixLabel.Size = new System.Drawing.Size(headerSuffixLabel.PreferredWidth+4,24);
		//

		top = top+iconHeight+rowSpacing;

		//////

		System.Windows.Forms.PictureBox assignIcon = new System.Windows.Forms.PictureBox();
		assignIcon.Image = 
			new System.Drawing.Bitmap(16, 16);
		assignIcon.Location = new System.Drawing.Point(iconLeft, top);
		assignIcon.Size = new System.Drawing.Size(iconWidth,iconHeight);
		assignIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
		assignIcon.TabIndex = 3;

		//

		System.Windows.Forms.Label assignLabel = new System.Windows.Forms.Label();
		assignLabel.Font = FormStyler.RegularFont8Point25;
		assignLabel.Text = StringDecoder.Decode("");
		assignLabel.Location = new System.Drawing.Point(labelLeft, top+textOffset);
		assignLabel.TabIndex = 4;
		assignLabel.Size = new System.Drawing.Size(assignLabel.PreferredWidth+4,24);
		//

		int assignButtonWidth = 64;
		assignDocumentsButton = new System.Windows.Forms.Button();
		assignDocumentsButton.BackColor = FormStyler.ControlColor;
		assignDocumentsButton.Location = new System.Drawing.Point(fieldLeft, top);
		assignDocumentsButton.Name = StringDecoder.Decode("\u0005)?6?9.\u0018/..54");
		assignDocumentsButton.Size = new System.Drawing.Size(assignButtonWidth,iconHeight);
		assignDocumentsButton.TabIndex = 5;
		assignDocumentsButton.Text = StringDecoder.Decode("\t?|6?9.");
		//

		documentCountLabel = new System.Windows.Forms.Label();
		documentCountLabel.Font = FormStyler.RegularFont8Point25;
		documentCountLabel.Text = StringDecoder.Decode("j");
		documentCountLabel.TabIndex = 6;
		documentCountLabel.Location = new System.Drawing.Point(fieldLeft+assignButtonWidth+8, top+textOffset);
		documentCountLabel.Size = new System.Drawing.Size(documentCountLabel.PreferredWidth+4,24);

		//

		documentCountSuffixLabel = new System.Windows.Forms.Label();
		documentCountSuffixLabel.Font = FormStyler.RegularFont8Point25;
		documentCountSuffixLabel.Text = StringDecoder.Decode(")?6?9.?>");
		documentCountSuffixLabel.Location = new System.Drawing.Point(documentCountLabel.Location.X+documentCountLabel.Size.Width, top+textOffset);
		documentCountSuffixLabel.TabIndex = 7;
		documentCountSuffixLabel.Size = new System.Drawing.Size(documentCountSuffixLabel.PreferredWidth+4,24);
		top = top+iconHeight+rowSpacing;

		//////

		System.Windows.Forms.PictureBox keywordsIcon = new System.Windows.Forms.PictureBox();
		keywordsIcon.Image = 
			new System.Drawing.Bitmap(16, 16);
		keywordsIcon.Location = new System.Drawing.Point(iconLeft, top);
		keywordsIcon.Size = new System.Drawing.Size(iconWidth,iconHeight);
		keywordsIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
		keywordsIcon.TabIndex = 8;

		//

		System.Windows.Forms.Label keywordsLabel = new System.Windows.Forms.Label();
		keywordsLabel.Font = FormStyler.RegularFont8Point25;
		keywordsLabel.Text = StringDecoder.Decode("");
		keywordsLabel.Location = new System.Drawing.Point(labelLeft, top+textOffset);
		keywordsLabel.TabIndex = 9;
		keywordsLabel.Size = new System.Drawing.Size(keywordsLabel.PreferredWidth+4,24);
		//

		int keywordsWidth = 232;
		int textBoxHeight = 20;
		keywordsTextBox = new System.Windows.Forms.TextBox();
		keywordsTextBox.Font = FormStyler.RegularFont8Point25;
		keywordsTextBox.Location = new System.Drawing.Point(fieldLeft,top);
		keywordsTextBox.Name = StringDecoder.Decode("\u00051?#-5(>)\u000E?\".\u00185\"");
		keywordsTextBox.Size = new System.Drawing.Size(keywordsWidth,textBoxHeight);
		keywordsTextBox.TabIndex = 10;
		keywordsTextBox.Text = StringDecoder.Decode("");
		top = top+textBoxHeight+rowSpacing+18;
		//////

		System.Windows.Forms.PictureBox searchNameIcon = new System.Windows.Forms.PictureBox();
		System.Windows.Forms.Label searchNameLabel = new System.Windows.Forms.Label();
		searchNameTextBox = new System.Windows.Forms.TextBox();
		System.Windows.Forms.PictureBox sourceIcon = new System.Windows.Forms.PictureBox();
		System.Windows.Forms.Label sourceLabel = new System.Windows.Forms.Label();
		sourceComboBox = new System.Windows.Forms.ComboBox();
		int groupWidth = 414;
		int groupHeight = 96;

		////

		System.Windows.Forms.GroupBox optionsGroup = new System.Windows.Forms.GroupBox();
		optionsGroup.SuspendLayout();

		optionsGroup.Text = StringDecoder.Decode("\u0015*.354;6");
		optionsGroup.Location = new System.Drawing.Point(18, top);
		optionsGroup.Size = new System.Drawing.Size(groupWidth,groupHeight);
		optionsGroup.Controls.AddRange(
			new System.Windows.Forms.Control[] 
			{
				searchNameIcon,
				searchNameLabel,
				searchNameTextBox,
				sourceIcon,
				sourceLabel,
				sourceComboBox
			}
			);
		optionsGroup.TabIndex = 11;

		//

		int groupTop;

		//
		groupTop = 18;

		searchNameIcon.Image = 
			new System.Drawing.Bitmap(16, 16);
		searchNameIcon.Location = new System.Drawing.Point(iconLeft-18, groupTop);
		searchNameIcon.Size = new System.Drawing.Size(iconWidth,iconHeight);
		searchNameIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
		searchNameIcon.TabIndex = 0;

		//

		searchNameLabel.Font = FormStyler.RegularFont8Point25;
		searchNameLabel.Text = StringDecoder.Decode("");
		searchNameLabel.Location = new System.Drawing.Point(labelLeft-18, groupTop+textOffset);
		searchNameLabel.TabIndex = 1;
		searchNameLabel.Size = new System.Drawing.Size(searchNameLabel.PreferredWidth+4,24);

		//

		int optionFieldWidth = 214;
		searchNameTextBox.Font = FormStyler.RegularFont8Point25;
		searchNameTextBox.Location = new System.Drawing.Point(fieldLeft-18, groupTop);
		searchNameTextBox.Name = StringDecoder.Decode("\u0005)?;(92\u0014;7?\u000E?\".\u00185\"");
		searchNameTextBox.Size = new System.Drawing.Size(optionFieldWidth,textBoxHeight);
		searchNameTextBox.TabIndex = 2;
		searchNameTextBox.Text = StringDecoder.Decode("");
		groupTop = groupTop+textBoxHeight+18;

		//

		sourceIcon.Image = 
			new System.Drawing.Bitmap(16, 16);
		sourceIcon.Location = new System.Drawing.Point(iconLeft-18, groupTop);
		sourceIcon.Size = new System.Drawing.Size(iconWidth,iconHeight);
		sourceIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
		sourceIcon.TabIndex = 3;

		//

		sourceLabel.Font = FormStyler.RegularFont8Point25;
		sourceLabel.Text = StringDecoder.Decode("");
		sourceLabel.Location = new System.Drawing.Point(labelLeft-18, groupTop+textOffset);
		sourceLabel.TabIndex = 4;
		sourceLabel.Size = new System.Drawing.Size(sourceLabel.PreferredWidth+4,24);

		//

		//
		sourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		sourceComboBox.Location = new System.Drawing.Point(fieldLeft-18,groupTop);
		sourceComboBox.Name = StringDecoder.Decode("\u0005)5/(9?)\u00195785\u00185\"");
		sourceComboBox.Size = new System.Drawing.Size(optionFieldWidth,textBoxHeight);
		sourceComboBox.TabIndex = 5;
		top = top+groupHeight+rowSpacing;
		////

		/////

		top = top+24+rowSpacing;

		quickSearchButton = new System.Windows.Forms.Button();
		quickSearchButton.BackColor = FormStyler.ControlColor;
		quickSearchButton.Enabled = false;
		quickSearchButton.Location = new System.Drawing.Point(fieldLeft, top);
		quickSearchButton.Name = StringDecoder.Decode("\u0005).;(.\t?;(92\u0018/..54");
		quickSearchButton.Size = new System.Drawing.Size(128,iconHeight);
		quickSearchButton.TabIndex=12;
		quickSearchButton.Text = StringDecoder.Decode("|\t.;(.z\t?;(92{");

		this.SuspendLayout();
		//
		this.BackColor = System.Drawing.SystemColors.Window;
		this.Name = StringDecoder.Decode("\u000B/391\t?;(92\n;4?6");
		this.Size = panelSize;
		this.Anchor = System.Windows.Forms.AnchorStyles.Left ^ System.Windows.Forms.AnchorStyles.Top 
			^ System.Windows.Forms.AnchorStyles.Bottom ^ System.Windows.Forms.AnchorStyles.Right;

		this.Controls.AddRange(
			new System.Windows.Forms.Control[] 
			{
				headerIcon, headerLabel, headerSuffixLabel, 
				assignIcon, assignLabel, assignDocumentsButton, documentCountLabel, documentCountSuffixLabel, 
				keywordsIcon, keywordsLabel, keywordsTextBox, optionsGroup, quickSearchButton
			}
			);
		this.ResumeLayout(false);
	}

	/// <summary>
	/// Defines actions.
	/// </summary>
	protected override void InitializeActions() {
		/*Define panel actions*/
		CommandRegistry registry = CommandRegistry.ActiveFlags();
		registry.Execute(typeof(QuickSearchCommand), new object[] { quickSearchButton });
		registry.Execute(typeof(AssignDocumentsCommand), new object[] { assignDocumentsButton });
	}

	/// <summary>
	/// Adds tooltips to the given panel tooltip component.
	/// </summary>
	/// <param name="panelToolTip">The tooltip component</param>
	protected override void AddToolTips(System.Windows.Forms.ToolTip panelToolTip) {
		panelToolTip.SetToolTip(assignDocumentsButton, StringDecoder.Decode(""));
		panelToolTip.SetToolTip(keywordsTextBox, StringDecoder.Decode(""));
		panelToolTip.SetToolTip(searchNameTextBox, StringDecoder.Decode(""));
		panelToolTip.SetToolTip(sourceComboBox, StringDecoder.Decode(""));
		panelToolTip.SetToolTip(quickSearchButton, CommandRegistry.ActiveFlags().GetPlugin(typeof(QuickSearchCommand)).ToolTip());
	}

	/// <summary>
	/// Return the context sensitive help string of this view
	/// </summary>
	protected override string GetPanelHelp() { return AppStrings.QuickSearchHelp; }

	/// <summary>
	/// Overriden.
	/// </summary>
	protected override void OnLoad(System.EventArgs arg) {
		base.OnLoad(arg);
		//Update the view
		LoadSources();
		//Install local event handlers
		CacheService.Instance.AddFlushedHandler(flushedHandler);
	}

	protected override void Dispose (bool disposing)
	{
		if (disposing) {
			//Remove local event handlers
			CacheService.Instance.RemoveFlushedHandler(flushedHandler);
			if (HasNode()) {
				RemoveEventHandlers();
			}
		}
		
		base.Dispose(disposing);
	}

	private void LoadSources() {
		sourceComboBox.BeginUpdate();
		sourceComboBox.Items.Clear();

		CacheService cache = CacheService.Instance;

		System.Collections.ArrayList keys = cache.GetKeys();
		foreach(string key in keys) {
			sourceComboBox.Items.Add(key);
		}

		foreach(string key in keys) {
			AddUnknownSources(cache.LookupValues(key));
		}

		AddUnknownSources(cache.GetValues());
		sourceComboBox.EndUpdate();

		SelectCurrentSource();
	}

	private void AddUnknownSources(ICollection sources) {
		bool separatorAdded = false;
		foreach(string source in sources) {
			if(!sourceComboBox.Items.Contains(source)) {
				if(!separatorAdded) {
					sourceComboBox.Items.Add(StringDecoder.Decode(""));
					separatorAdded = true;
				}
				sourceComboBox.Items.Add(source);
			}
		}
	}

    private void InstallEventHandlers() {
        keywordsTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(OnTextBoxKeyPress);
		keywordsTextBox.Leave += new System.EventHandler(OnKeywordsLeave);
		keywordsTextBox.KeyDown +=  new System.Windows.Forms.KeyEventHandler(OnKeywordsKeyDown);
		keywordsTextBox.TextChanged +=  new System.EventHandler(OnKeywordsTextChanged);
		
        searchNameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(OnTextBoxKeyPress);
		searchNameTextBox.Leave += new System.EventHandler(OnSearchNameLeave);
		searchNameTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(OnSearchNameKeyDown);

		sourceComboBox.SelectionChangeCommitted +=  new System.EventHandler(OnSourceSelectionCommitted);

        sourceComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(OnSourceKeyDown);

		flushedHandler = new CacheService.FlushHandler(LoadSources);

		CommandRegistry.ActiveFlags ().GetPlugin(typeof(QuickSearchCommand)).AddBeforePerform(new UiAction.ActionHandler (PrepareQuickSearch));
    }

	private void  SaveKeywords() {
		if(!HasNode())
			return;
        DataFacade facade = DataFacade.GetInstance();
        string storedKeywords = facade.GetKeywords(GetNodeId());
		keywordsTextBox.Text = keywordsTextBox.Text.Trim();
        if(!keywordsTextBox.Text.Equals(storedKeywords)) {
			facade.SetKeywords(GetNodeId(), keywordsTextBox.Text);
        }
    }
    
    private void SaveViewState(System.Collections.Hashtable viewSettings) {
        viewSettings[StringDecoder.Decode("\u000B/391\t?;(92\n;4?6\u0005+/391\t?;(92\u000F\u0013\u001E")] = GetNodeId();
        viewSettings[StringDecoder.Decode("\u000B/391\t?;(92\n;4?6\u0005)?;(92\u0014;7?")] = searchNameTextBox.Text.Trim();
		RemoveEventHandlers();
		searchTerms.Release ();
        ServiceLocator.SetQuickSearchSourceInstance(new QuickSearchAdapter(null));
    }
    private void RestoreViewState(System.Collections.Hashtable viewSettings) {
        bool hasStoredName = viewSettings.Contains(StringDecoder.Decode("\u000B/391\t?;(92\n;4?6\u0005)?;(92\u0014;7?")) 
            && viewSettings.Contains(StringDecoder.Decode("\u000B/391\t?;(92\n;4?6\u0005+/391\t?;(92\u000F\u0013\u001E")) 
            && (ulong) viewSettings[StringDecoder.Decode("\u000B/391\t?;(92\n;4?6\u0005+/391\t?;(92\u000F\u0013\u001E")] == GetNodeId();
        searchNameTextBox.Text = hasStoredName ? (string) viewSettings[StringDecoder.Decode("\u000B/391\t?;(92\n;4?6\u0005)?;(92\u0014;7?")] : DataFacade.GetInstance().GetSearchName(GetNodeId());
        documentUid = DocumentService.GetInstance().FindDocumentUid(GetNodeId());
		searchTerms.Follow(GetNodeId ());
        AddBackendHandlers();
        keywordsTextBox.Text = DataFacade.GetInstance().GetKeywords(GetNodeId());
		System.Collections.IList documents = GetQuickSearchDocuments();
		documentCountLabel.Text = documents.Count.ToString ();
		AdjustCountLabel();
        SelectCurrentSource();
		ServiceLocator.SetQuickSearchSourceInstance(new QuickSearchAdapter(this));
    }

    private void SelectCurrentSource() {
		if (!HasNode ())
			return;
		
        sourceComboBox.SelectedIndex = -1;
        int index = -1;
        try {
            sourceComboBox.Items.Remove(StringDecoder.Decode("wz\u001957834;.354zw"));
        } catch (System.ArgumentOutOfRangeException) {
        }
        string sourceName = FindSourceName(DataFacade.GetInstance().GetSources(GetNodeId()));
        if(sourceName==StringDecoder.Decode("wz\u001957834;.354zw")) {
            sourceComboBox.Items.Add(StringDecoder.Decode("wz\u001957834;.354zw"));
        }
        index = sourceComboBox.FindStringExact(sourceName);
        if(index >= 0) {
            sourceComboBox.SelectedIndex = index;
        }
    }
    
    private System.Collections.IList GetQuickSearchDocuments() {
        return DocumentService.GetInstance().GetDocuments(documentUid, new DocumentService.DocumentChangedDelegate(ShowDocumentCount));
    }
    
    /// <summary>
    /// Shows the number of documents of the quick search when they change.
    /// </summary>
    private void ShowDocumentCount(ulong uid, DocumentService.DocumentChangedEventArgs args) {
        if (args.ChangeType != DocumentService.DocumentChangedEventArgs.ChangeKind.DocumentChangeBegin
            && args.ChangeType != DocumentService.DocumentChangedEventArgs.ChangeKind.CollectionChangeBegin) {
            documentCountLabel.Text = args.Count.ToString();
            AdjustCountLabel();
        }
    }

    private void AddBackendHandlers() {
        BackendService.GetInstance().AddChangeCallback(new BackendService.ChangeCallback(OnQuickSearchChanged));
    }
    
    private void RemoveEventHandlers() {
        BackendService.GetInstance().RemoveChangeCallback(new BackendService.ChangeCallback(OnQuickSearchChanged));
        DocumentService.GetInstance().SubscribeToDocument(documentUid, new DocumentService.DocumentChangedDelegate(ShowDocumentCount));
    }

	private void AdjustCountLabel() {
		//Adjust position of length label
		documentCountLabel.Width = documentCountLabel.PreferredWidth;

		int x = documentCountLabel.Location.X + documentCountLabel.Width + 4;
		int y = documentCountSuffixLabel.Location.Y;
		documentCountSuffixLabel.Location = new System.Drawing.Point(x, y);
	}

	private void InstallHelpHandlers() {
		assignDocumentsButton.HelpRequested += new System.Windows.Forms.HelpEventHandler(OnAssignHelp);
		keywordsTextBox.HelpRequested += new System.Windows.Forms.HelpEventHandler(OnKeywordsHelp);
		searchNameTextBox.HelpRequested += new System.Windows.Forms.HelpEventHandler(OnSearchNameHelp);
        sourceComboBox.HelpRequested += new System.Windows.Forms.HelpEventHandler(OnSourceHelp);
	}
    private string FindSourceName(System.Collections.ArrayList sources) {
        ValidationException.RequireNonNull(new object[] { sources });
        if(sources.Count==0) {
            return string.Empty;
        }
        if(sources.Count==1) {
            return (string)sources[0];
        }
        //Search for a source name which matches all entries
        CacheService cache = CacheService.Instance;
        System.Collections.ArrayList keys = cache.GetKeys();
        string s = null;
        foreach(string key in keys) {
            if(MatchesSource(sources,key)) {
                s = key;
            }
        }
        if(s==null) {
            s = StringDecoder.Decode("wz\u001957834;.354zw");
        }
        return s;
    }
    private bool MatchesSource(System.Collections.ArrayList sl, string source) {
        ValidationException.RequireNonNull(new object[] { sl, source });
        System.Collections.ArrayList values = CacheService.Instance.LookupValues(source);
        if(values.Count==sl.Count) {
            foreach(string value in sl) {
                if(!values.Contains(value)) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    private void OnTextBoxKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
        //Perform quick search
        if(e.KeyChar=='\r') {
            e.Handled = true;

			SaveKeywords ();
			//Remove leading and trailing whitespace
            searchNameTextBox.Text = searchNameTextBox.Text.Trim();

            //Click
            quickSearchButton.PerformClick();
        }
    }
    private void OnSourceKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
        //Perform quick search
        System.Windows.Forms.ComboBox cb = (System.Windows.Forms.ComboBox)sender;
        if (e.KeyValue==13 && !cb.DroppedDown) {
            e.Handled = true;

            //Click
            quickSearchButton.PerformClick();
        }
    }
    private void OnKeywordsKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
        //Keyboard shortcut
        if(e.Alt) {
			SaveKeywords ();
        }
    }
    private void OnKeywordsTextChanged(object sender, System.EventArgs e) {
        CommandRegistry.ActiveFlags().UpdateAll();
    }
    private void  OnSearchNameKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
        if(e.Alt) {
			//Remove leading and trailing whitespace
            searchNameTextBox.Text = searchNameTextBox.Text.Trim();
        }
    }
    private void OnKeywordsLeave(object sender, System.EventArgs e) {
		SaveKeywords ();
    }
    private void OnSearchNameLeave(object sender, System.EventArgs e) {
		//Remove leading and trailing whitespace
        searchNameTextBox.Text = searchNameTextBox.Text.Trim();
    }


    private void OnSourceSelectionCommitted(object sender, System.EventArgs e) {
        string s = sourceComboBox.Text;
        if(s.Equals(StringDecoder.Decode("wz\u001957834;.354zw"))) {
            return;
        }
        System.Collections.ArrayList sources = new System.Collections.ArrayList();
        if(s.Equals(StringDecoder.Decode(""))) {
            string key = CacheService.Instance.GetDefaultKey();
            if (key != null) {
                int index = sourceComboBox.FindStringExact(key);
                sourceComboBox.Text = (string)sourceComboBox.Items[index];
                s = sourceComboBox.Text;
            }
        }
        sources.Add(s);
        DataFacade.GetInstance().SetSources(GetNodeId(),sources);
        try {
            sourceComboBox.Items.Remove(StringDecoder.Decode("wz\u001957834;.354zw"));
        } catch (System.ArgumentOutOfRangeException) {
        }
    }

	private void OnQuickSearchChanged(ulong uid, BackendService.DocumentChangedArgs args) {
        if(uid.Equals(GetNodeId())) {
			searchNameTextBox.Text = args.GetNewName();
            CommandRegistry.ActiveFlags().UpdateAll();
        }
    }

	private void OnKeywordsHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent) {
		System.Windows.Forms.Help.ShowHelp(this,AppStrings.StartupFolderPath,System.Windows.Forms.HelpNavigator.Topic,AppStrings.KeywordsHelp);
		hlpevent.Handled = true;
	}

	private void OnSearchNameHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent) {
		System.Windows.Forms.Help.ShowHelp(this,AppStrings.StartupFolderPath,System.Windows.Forms.HelpNavigator.Topic,AppStrings.SearchNameHelp);
		hlpevent.Handled = true;
	}

	private void OnAssignHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent) {
		System.Windows.Forms.Help.ShowHelp(this,AppStrings.StartupFolderPath,System.Windows.Forms.HelpNavigator.Topic,AppStrings.AssignHelp);
		hlpevent.Handled = true;
	}
	private void OnSourceHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent) {
		System.Windows.Forms.Help.ShowHelp(this,AppStrings.StartupFolderPath,System.Windows.Forms.HelpNavigator.Topic,AppStrings.SourceHelp);
		hlpevent.Handled = true;
	}

	/// <summary>
	/// Prepares the view before a quick search is performed
	/// </summary>
	private void PrepareQuickSearch()
	{
		SaveKeywords ();
		searchNameTextBox.Text = searchNameTextBox.Text.Trim ();
	}

	/// <summary>
	/// Delegate interface for this view
	/// </summary>
	private class QuickSearchAdapter : IQuickSearchSource {
		private QuickSearchPanel view;

		public QuickSearchAdapter(QuickSearchPanel view) {
			this.view = view;
		}

		/// <summary>
		/// Delegate method
		/// </summary>
		public ulong QuickSearchUid {
			get {
				if(IsViewReady()) {
					return view.GetNodeId();
				}
				return 0;
			}
		}

		/// <summary>
		/// Delegate method
		/// </summary>
		public string Keywords {
			get {
				string s = StringDecoder.Decode("");
				if(IsViewReady()) {
					s = view.keywordsTextBox.Text;
				}
				return s;
			}
		}

		/// <summary>
		/// Delegate method
		/// </summary>
		public string QuickSearchName {
			get {
				string s = StringDecoder.Decode("");
				if(IsViewReady()) {
					s = view.searchNameTextBox.Text;
				}
				return s;
			}
		}

		/// <summary>
		/// Delegate method
		/// </summary>
		public string Source {
			get {
				string s = StringDecoder.Decode("");
				if(IsViewReady()) {
					s = view.sourceComboBox.Text;
				}
				return s;
			}
		}

		/// <summary>
		/// Delegate method
		/// </summary>
		public bool SearchingTermsExist() {
			return 
				IsViewReady() && view.searchTerms.HasTerms ();
		}

		/// <summary>
		/// Checks if the actual view is loaded
		/// </summary>
		public bool IsViewReady() {
			return !(view == null);
		}
	}
}
