/// <summary>
/// Gives access to a TermIndex held by the implementer.
/// </summary>
public interface ITermCollectionHolder {
  TermIndex TermCollection { get; }
}
