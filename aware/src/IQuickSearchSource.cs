public interface IQuickSearchSource {
  ulong QuickSearchUid { get; }
  /// <summary>
  /// The actual (unparsed) query string object (with "anchors").
  /// </summary>
  string Keywords { get; }
  string QuickSearchName { get; }
  string Source { get; }
  bool SearchingTermsExist();
  bool IsViewReady();
}
