namespace com.torvinex.rpc
{
	// Auth statuses
	public enum AuthResponseStatus
	{
		/// <summary>
		/// OK is 0, so a default or unset AuthResponseStatus reads as OK.
		/// </summary>
		OK = 0,
		NOT_AUTHORISED = 1              // login failed: send login
    }
}
