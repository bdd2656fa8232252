using System;
using System.Windows.Forms;

using System.Collections;


/// <summary>
/// Common interface for the Commands that are sensitive to information about the selected document(s).
/// </summary>
public interface ISelectedDocumentView {
  /// <summary>
  /// Whether the view is ready to provide information about
  /// the selected document(s).
  /// </summary>
  bool IsViewReady();

  /// <summary>
  /// Returns the path to the selected document.
  /// </summary>
  string GetSelectedDocumentPath();

  /// <summary>
  /// Returns the original path to the selected document, or
  /// null if there is no such Uri.
  /// </summary>
  Uri GetSelectedDocumentOriginalUri();

  /// <summary>
  /// Returns the ids of the selected documents.
  /// </summary>
  ArrayList GetSelectedDocumentIds();

  /// <summary>
  /// Indicates whether the selected document is marked ignored.
  /// </summary>
  bool IsSelectedDocumentIgnored();

  /// <summary>
  /// Indicates whether the selected document is a result/hit from a search.
  /// </summary>
  bool IsSelectedDocumentResult();

  /// <summary>
  /// Indicates whether the active window contains the focus.
  /// </summary>
  bool ContainsFocus { get; }
}
