/*
 * Offers static lookups keyed by game name, each of which first asks LGConfig whether the game is
 * included. Included games are read from PeltaTiatorage's game descriptions, which supply the
 * adapter for createGame and the two version strings.
 */
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;

namespace SELSALIO.Game
{
    public class LGGames : LGObject
    {
        //============================================
        // static
        static public LGAGame createGame(string name)
        {
            if (!LGConfig.isIncludedGame(name)) return null;

            LGGame game = PeltaTiatorage.getGameDescription(name) as LGGame;

            // The description is cast to LGGame and asked for its adapter through
            // getNewGameAdapter.
            return game.getNewGameAdapter();
        }

        //============================================
        static public LGObject createAI(string name)
        {
            if (!LGConfig.isIncludedGame(name)) return null;

            return null;
        }

        //==================================================
        static public string serverVersionForGameWithName(string name)
        {
            if (!LGConfig.isIncludedGame(name))
            {
                return "1.0";
            }
            return PeltaTiatorage.getGameDescription(name).serverVersion;
        }

        //**************************************************
        static public string clientVersionForGameWithName(string name)
        {
            if (!LGConfig.isIncludedGame(name))
            {
                return "1.0";
            }
            return PeltaTiatorage.getGameDescription(name).clientVersion;
        }

        static public string versionForGameWithName(string name)
        {
            // Joins the server and client versions around a fixed middle part. For a game that is
            // not included, both fall back to 1.0, giving "1.0,0.0,1.0".
            return serverVersionForGameWithName(name) + ",0.0," + clientVersionForGameWithName(name);
        }
    }
}
