using System;
using System.Windows.Forms;

/// <summary>
/// Runs the search of the selected node: a search itself, the quick search of a project, the
/// search that owns a folder. When the subclass uses the seed query, the keywords typed in the
/// keyword view become the search's keywords first. The run goes on away from the window.
/// </summary>
public abstract class SeedQueryCommand : UiAction
{
	public SeedQueryCommand()
	{
		Enabled(false);
	}

	/// <summary>
	/// Whether the search of the selected node has keywords or rated terms to search with.
	/// </summary>
	public bool IsKeywordSearchReady()
	{
		ulong searchUid = SearchUid();
		if (searchUid == 0)
		{
			return false;
		}
		if (SeedKeywords().Length > 0)
		{
			return true;
		}
		return DataFacade.GetInstance().GetKeywords(searchUid).Trim().Length > 0 || TermManager.GetInstance().HasTerms(searchUid);
	}

	/// <summary>
	/// Whether the keywords typed in the keyword view are searched for.
	/// </summary>
	protected virtual bool UseSeedQuery()
	{
		return false;
	}

	protected override bool InternalPerform(Control sender)
	{
		ulong searchUid = SearchUid();
		if (searchUid == 0)
		{
			return false;
		}
		DataFacade facade = DataFacade.GetInstance();
		string seed = SeedKeywords();
		if (seed.Length > 0)
		{
			facade.SetKeywords(searchUid, seed);
		}
		string keywords = facade.GetKeywords(searchUid).Trim();
		string name = keywords.Length > 0 ? keywords : facade.GetSearchName(searchUid);
		Control owner = sender != null ? sender : MainForm.GetMainForm();
		if (owner == null)
		{
			RunSearch(searchUid, name);
		}
		else
		{
			new AsyncInvoker(owner).InvokeAsync(new AsyncInvoker.AsyncAction(this.RunSearch), new object[] { searchUid, name });
		}
		return true;
	}

	private void RunSearch(params object[] args)
	{
		DataFacade.GetInstance().RunSearch(CommandRegistry.ActiveFlags(), (ulong)args[0], (string)args[1]);
	}

	/// <summary>
	/// The search shown by the selected node, 0 for none.
	/// </summary>
	protected static ulong SearchUid()
	{
		if (!NodeSelection.Exists())
		{
			return 0;
		}
		return DataFacade.GetInstance().GetSearchUid(NodeSelection.Uid());
	}

	/// <summary>
	/// The keywords typed for the search: in the keyword view, or in the quick search view when
	/// that shows the quick search being run.
	/// </summary>
	private string SeedKeywords()
	{
		string keywords = null;
		if (!UseSeedQuery())
		{
			return string.Empty;
		}
		if (ServiceLocator.HasKeywordSource() && ServiceLocator.GetKeywordSource().IsViewReady())
		{
			keywords = ServiceLocator.GetKeywordSource().Keywords;
		}
		else if (ServiceLocator.HasQuickSearchSource())
		{
			IQuickSearchSource quickSearch = ServiceLocator.GetQuickSearchSource();
			if (quickSearch.IsViewReady() && quickSearch.QuickSearchUid != 0 && quickSearch.QuickSearchUid == SearchUid())
			{
				keywords = quickSearch.Keywords;
			}
		}
		return keywords == null ? string.Empty : keywords.Trim();
	}
}
