namespace com.torvinex.network
{
    /// <summary>
    /// Where a call stands. The game's code names the states in two styles; the second names are the same states.
    /// </summary>
    public enum NetworkCallStatus
    {
        /// <summary>Waiting to be sent, or sent and waiting for its response.</summary>
        PENDING,

        /// <summary>Done: its response, if one came, has been handed on.</summary>
        COMPLETED,

        /// <summary>Its response did not come in time; it is waiting to be sent again.</summary>
        ERROR_NETWORK,

        /// <summary>Done without success: the server answered with an error, no answer came, or it was cancelled.</summary>
        ERROR_REQUEST_FAILED,

        Pending = PENDING,
        Completed = COMPLETED,
        Finished = COMPLETED,
        Stale = ERROR_NETWORK,
        Error = ERROR_REQUEST_FAILED,
        Fail = ERROR_REQUEST_FAILED
    }
}
