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
	}
}
