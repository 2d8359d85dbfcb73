/*
 * Chooses and builds the adapter for a game name, based on which config category the name falls
 * into.
 */
using SELSALIO.Common;
using SELSALIO.Config;

namespace SELSALIO.Game
{
    public class LGAdapterCreator : LGObject
    {
        public static ILGAdapter adapter(string gameName)
        {
            // The first matching check wins, so this order decides the result for a name in
            // several categories.
            if (LGConfig.isOfflineGame(gameName))
            {
                // Offline games get null rather than an adapter.
                return null;
            }
            else if (LGConfig.isExternalGame(gameName))
            {
                return new LGAdapterExternal(gameName);
            }
            else if (LGConfig.isCasinoGame(gameName))
            {
                return new LGAdapterCasino(gameName);
            }
            else if (LGConfig.isSlotGame(gameName))
            {
                return new LGAdapterSlot(gameName);
            }
            // Names matching no category fall back to the standard adapter.
            return new LGAdapterStandard(gameName);
        }
    }
}
