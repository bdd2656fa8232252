/// <summary>
/// Holds five process-wide service slots in static fields, each with a getter, a setter and a Has
/// check. A getter throws ValidationException while its slot is empty instead of returning null. A
/// setter rejects a null argument and overwrites any earlier value. A setter must run before its
/// getter, and code that can run before then should test with the matching Has method first.
/// </summary>
public class ServiceLocator {
	public ServiceLocator() { }

	/// <summary>
	/// Stays null until SetTermViewInstance is called; nothing here clears it again.
	/// </summary>
	static private ITermView mTermView = null;
	static public ITermView GetTermView() {
		if (mTermView == null) {
			// Reached when GetTermView is called before any instance has been set.
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mTermView;
	}
	static public void SetTermViewInstance(ITermView value) {
		ValidationException.RequireNonNull(new object[] { value });
		// A second call replaces the earlier instance without any check or notice.
		mTermView = value;
	}
	/// <summary>
	/// Lets callers test for the service without catching the exception thrown by GetTermView.
	/// </summary>
	static public bool HasTermView() {
		return (mTermView != null);
	}

	/// <summary>
	/// The same get, set and test rules hold for this slot and for the three below.
	/// </summary>
	static private IKeywordSource mKeywordSource = null;
	static public IKeywordSource GetKeywordSource() {
		if (mKeywordSource == null) {
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mKeywordSource;
	}
	static public void SetKeywordSourceInstance(IKeywordSource value) {
		ValidationException.RequireNonNull(new object[] { value });
		mKeywordSource = value;
	}
	static public bool HasKeywordSource() {
		return (mKeywordSource != null);
	}

	static private ITreeViewSelection mTreeViewSelection = null;
	static public ITreeViewSelection GetTreeViewSelection() {
		if (mTreeViewSelection == null) {
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mTreeViewSelection;
	}
	static public void SetTreeViewSelectionInstance(ITreeViewSelection value) {
		ValidationException.RequireNonNull(new object[] { value });
		mTreeViewSelection = value;
	}
	static public bool HasTreeViewSelection() {
		return (mTreeViewSelection != null);
	}

	/// <summary>
	/// Empty until SetSelectedDocumentViewInstance runs, so GetSelectedDocumentView throws until
	/// then.
	/// </summary>
	static private ISelectedDocumentView mSelectedDocumentView = null;
	static public ISelectedDocumentView GetSelectedDocumentView() {
		if (mSelectedDocumentView == null) {
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mSelectedDocumentView;
	}
	static public void SetSelectedDocumentViewInstance(ISelectedDocumentView value) {
		ValidationException.RequireNonNull(new object[] { value });
		mSelectedDocumentView = value;
	}
	static public bool HasSelectedDocumentView() {
		return (mSelectedDocumentView != null);
	}

	static private IQuickSearchSource mQuickSearchSource = null;
	static public IQuickSearchSource GetQuickSearchSource() {
		if (mQuickSearchSource == null) {
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mQuickSearchSource;
	}
	static public void SetQuickSearchSourceInstance(IQuickSearchSource value) {
		ValidationException.RequireNonNull(new object[] { value });
		// Overwrites any instance set before.
		mQuickSearchSource = value;
	}
	static public bool HasQuickSearchSource() {
		return (mQuickSearchSource != null);
	}
}
