public interface IKeywordSource {
  bool SearchingTermsExist();
  /// <summary>
  /// The actual (unparsed) query string object (with "anchors").
  /// </summary>
  string Keywords { get; }
  bool IsViewReady();
}
