namespace SELSALIO.Game
{
	/// <summary>
	/// What the game chose to do with the seat the server offered in client_ready; the values are the
	/// ones the adapters send back (1 and 3 answer a player offer, 2 a watcher offer).
	/// </summary>
	public enum LGEGameIntention
	{
		LGEGameIntentionPlayerPlaceDefaultSelect = 1,
		LGEGameIntentionWatcher = 2,
		LGEGameIntentionPlayerPlaceAutoSelect = 3
	}
}
