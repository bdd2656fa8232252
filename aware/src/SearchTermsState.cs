using System;

/// <summary>
/// The search whose terms the quick search panel shows: whether that search holds terms, so that a
/// quick search can run on its terms alone when no keywords are given.
/// </summary>
public class SearchTermsState
{
    private ulong searchUid;

    /// <summary>
    /// Follows the terms of the search of the id.
    /// </summary>
    public void Follow(ulong uid)
    {
        searchUid = uid;
    }

    /// <summary>
    /// Lets the search go.
    /// </summary>
    public void Release()
    {
        searchUid = 0;
    }

    /// <summary>
    /// Whether the followed search holds terms.
    /// </summary>
    public bool HasTerms()
    {
        return searchUid != 0 && TermManager.GetInstance().HasTerms(searchUid);
    }
}
