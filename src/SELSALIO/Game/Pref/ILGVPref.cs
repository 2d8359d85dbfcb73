namespace SELSALIO.Game.Pref
{
	/// <summary>
	/// Preferans table view. The model reaches EVRONIAPref directly, so nothing is added to ILGVGame.
	/// </summary>
	public interface ILGVPref : ILGVGame
	{
	}
}
