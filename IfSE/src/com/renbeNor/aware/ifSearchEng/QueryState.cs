using System;

namespace com.renbeNor.aware.ifSearchEng
{
	/// <summary>
	/// State of a query submitted to a search proxy/engine, handed back to it
	/// to collect the results.
	/// </summary>
	[Serializable]
	public class QueryState
	{
		private bool _finished;	//true once the search has no more results to give

		/// <summary>
		/// Create query state
		/// </summary>
		/// <param name="finished">true if the search is finished, false if it still
		/// needs to be executed</param>
		public QueryState(bool finished)
		{
			_finished = finished;
		}

		/// <summary>
		/// Gets whether the search is finished.  If not, hand the state to
		/// ISearchEngine.GetResults to collect more results.
		/// </summary>
		public bool Finished
		{
			get
			{
				return _finished;
			}
		}
	}
}
