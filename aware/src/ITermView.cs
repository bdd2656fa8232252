/// <summary>
/// Term view state read by commands: readiness, focus, editing, the focused, selected and visible
/// terms, the term count, and the new term's text.
/// </summary>
public interface ITermView {
  string GetNewTermText();

  ulong GetViewUID();

  bool IsViewReady();

  bool ContainsFocus { get; }

  bool IsTermEdited { get; }

  bool AreAnyTermsSelected { get; }

  System.Collections.ArrayList SelectedTerms { get; }

  TermManager.TermItem FocusedTerm { get; }

  int TermCount { get; }

  bool AreAnyTermsVisible { get; }

  bool AreAnyNonFocusTermsSelected { get; }

  bool IsNewTermEdited { get; }
}
