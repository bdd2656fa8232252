using System.Collections;


namespace com.renbeNor.aware.ifSearchEng
{
	/// <summary>
	/// Search proxy/engine that executes queries and returns results.
	/// </summary>
	public interface ISearchEngine
	{
		/// <summary>
		/// Get the unique name of the search proxy/engine
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// Gets the results from an expired query.
		/// </summary>
		/// <param name="state">Query state of previous timed out search execution</param>
		/// <param name="nextState">State of search when function exists.  State will
		/// show that search if finished or still needs to be executed.</param>
		/// <returns>ICollection of search results on this function pass.  Call repeatedly from the
		/// calling function until the state object shows that the search is complete and results show
		/// search result count.</returns>
		ICollection GetResults(QueryState state, out QueryState nextState);

		/// <summary>
		/// Submits a query to a search engine.  Use of this function returns the
		/// search results immediately to the presentation layer.
		/// </summary>
		/// <param name="query">Query containing terms to search</param>
		/// <returns>QueryState used to start the GetResults functionality</returns>
		QueryState SubmitQuery(QueryNode query);
	}
}
