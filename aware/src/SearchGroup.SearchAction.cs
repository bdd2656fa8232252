using System;

public partial class SearchGroup
{
	public partial class SearchChangedEventArgs
	{
		/// <summary>
		///		What happened to the Search.
		/// </summary>
		public enum SearchAction
		{
			SEARCH_ADDED,
			SEARCH_REMOVED,
			LAUNCH_SEARCH
		}

		private SearchAction action;
	}
}
