/// <summary>
/// Holds one process-wide hashtable in a static field, null until something assigns it.
/// </summary>
internal class SharedRegistry {
  internal static System.Collections.Hashtable SharedEntries;
}
