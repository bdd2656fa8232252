/*
 * Implements ISearchIndex without storing anything: Add and the list-taking Remove only check
 * their arguments, and both searches check theirs and return one shared read-only empty list.
 * Callers get the same argument errors as the real index but never find a result.
 */
using System.Collections;

public sealed class NullSearchIndex : ISearchIndex
{
    /// <summary>
    /// Read-only, so no caller can add to the one instance every search returns.
    /// </summary>
    private static readonly ArrayList empty = ArrayList.ReadOnly(new ArrayList());

	public NullSearchIndex()
	{
	}

	public void Add(string content, ulong contextId, ulong contentId)
	{
        ValidationException.RequireNonNull(new object[] { content });
	}

	public void Remove(ArrayList context)
	{
        ValidationException.RequireNonNull(new object[] { context });
        ValidationException.RequireElementsOfType(context, typeof(ulong));
	}

	public void Remove(ulong contentId)
	{
	}

	public ArrayList FindInDocuments(string text, ArrayList ids)
	{
        ValidationException.RequireNonNull(new object[] { text, ids });
        ValidationException.RequireElementsOfType(ids, typeof(ulong));

        return empty;
	}

	public ArrayList FindInContext(string text, ArrayList ids)
	{
        ValidationException.RequireNonNull(new object[] { text, ids });
        ValidationException.RequireElementsOfType(ids, typeof(ulong));

		return empty;
	}

	public void Flush()
	{
	}
}
