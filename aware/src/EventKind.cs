/// <summary>
/// What happened to a document.
/// </summary>
public enum EventKind
{
	ContentLoaded,
	KeyTermsChanged,
	TitleChanged,
	MarkedChanged
}
