/*
 * Declares LGTimer, which adds no members to LGObjectUpdate.
 */
namespace SELSALIO.Common.Threads {
    public class LGTimer: LGObjectUpdate {

    }
}
