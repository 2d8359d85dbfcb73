namespace SELSALIO.Game.Tysacha
{
	/// <summary>
	/// Thousand table view. The model reaches EVRONIATysacha directly, so nothing is added to ILGVGame.
	/// </summary>
	public interface ILGVTysacha : ILGVGame
	{
	}
}
