/*
 * Progress view contract with create, hideProgress, and retire taking a destroy flag.
 */
namespace SELSALIO.Slot.Match3 {
	public interface ILGVMatch3Progress {
		void create ();
		void hideProgress ();
		void retire (bool destroy);
	}
}
