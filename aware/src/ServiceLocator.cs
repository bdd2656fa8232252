public class ServiceLocator {
	public ServiceLocator() { }

	static private ITermView mObjectDeterminationHelper = null;
	static public ITermView GetThemeManager() {
		if (mObjectDeterminationHelper == null) {
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mObjectDeterminationHelper;
	}
	static public void SetThemeManagerInstance(ITermView value) {
		ValidationException.RequireNonNull(new object[] { value });
		mObjectDeterminationHelper = value;
	}
	static public bool HasThemeManager() {
		return (mObjectDeterminationHelper != null);
	}

	static private IKeywordSource mServiceConfigurationHelper = null;
	static public IKeywordSource GetLocalizationManager() {
		if (mServiceConfigurationHelper == null) {
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mServiceConfigurationHelper;
	}
	static public void SetLocalizationManagerInstance(IKeywordSource value) {
		ValidationException.RequireNonNull(new object[] { value });
		mServiceConfigurationHelper = value;
	}
	static public bool HasLocalizationManager() {
		return (mServiceConfigurationHelper != null);
	}

	static private ITreeViewSelection mAWAREApplicationHelper = null;
	static public ITreeViewSelection GetDataContext() {
		if (mAWAREApplicationHelper == null) {
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mAWAREApplicationHelper;
	}
	static public void SetDataContextInstance(ITreeViewSelection value) {
		ValidationException.RequireNonNull(new object[] { value });
		mAWAREApplicationHelper = value;
	}
	static public bool HasDataContext() {
		return (mAWAREApplicationHelper != null);
	}

	static private ISelectedDocumentView mActionHelper = null;
	static public ISelectedDocumentView GetSessionManager() {
		if (mActionHelper == null) {
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mActionHelper;
	}
	static public void SetSessionManagerInstance(ISelectedDocumentView value) {
		ValidationException.RequireNonNull(new object[] { value });
		mActionHelper = value;
	}
	static public bool HasSessionManager() {
		return (mActionHelper != null);
	}

	static private IQuickSearchSource mClientHelper = null;
	static public IQuickSearchSource GetNavigationService() {
		if (mClientHelper == null) {
			throw new ValidationException(StringDecoder.Decode(""));
		}
		return mClientHelper;
	}
	static public void SetNavigationServiceInstance(IQuickSearchSource value) {
		ValidationException.RequireNonNull(new object[] { value });
		mClientHelper = value;
	}
	static public bool HasNavigationService() {
		return (mClientHelper != null);
	}
}
