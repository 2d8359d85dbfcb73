/*
 * Progress view contract: create, hide progress, and retire with a destroy flag.
 */
namespace SELSALIO.Game.Match3 {
	public interface ILGVMatch3Progress {
		void create ();
		void hideProgress ();
		void retire (bool destroy);
	}
}
