using System;

public partial class SearchManager
{
    public partial class StatusEventArgs
    {
        /// <summary>
        /// What the search configuration is doing.
        /// </summary>
        public enum EngineStatus
        {
            Idle,
            LoadingConfiguration,
            CheckingAvailability,
            Unavailable,
            CheckingForUpdates,
            UpdateCheckFailed,
            NoUpdates,
            UpdatesAvailable,
            Updating,
            UpdateFailed
        }

        private EngineStatus status;

        public StatusEventArgs(EngineStatus status)
        {
            this.status = status;
        }
    }
}
