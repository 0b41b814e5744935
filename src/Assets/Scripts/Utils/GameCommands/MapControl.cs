/*
 * Locks or unlocks a named map location or map block, or switches fast travel on or off globally,
 * through static GameMaster members. For the four named forms, Compile records the action and the
 * name in words[1]. Execute passes that name straight to the matching GameMaster method.
 */
using UnityEngine;
using GameCommands;

namespace GameCommands
{
    [CommandCompilerData("LockLocation", 1)]
    [CommandCompilerData("UnlockLocation", 1)]
    [CommandCompilerData("LockMap", 1)]
    [CommandCompilerData("UnlockMap", 1)]
    [CommandCompilerData("LockFastTravel", 0)]
    [CommandCompilerData("UnlockFastTravel", 0)]
    class MapControl : GameCommand
    {
        protected enum ActionType
        {
            Lock,
            Unlock,
            LockMap,
            UnlockMap,
            LockAll,
            UnlockAll,
        }

        protected ActionType _type;

        /// <summary>
        /// Location or block name; it stays null for the fast-travel commands.
        /// </summary>
        protected string target;

        public override bool Execute()
        {
            switch (_type)
            {
                case ActionType.Lock:
                    GameMaster.LockMapLocation(target);
                    break;
                case ActionType.Unlock:
                    GameMaster.UnLockMapLocation(target);
                    break;
                case ActionType.LockMap:
                    GameMaster.LockMapBlock(target);
                    break;
                case ActionType.UnlockMap:
                    GameMaster.UnLockMapBlock(target);
                    break;
                // The fast-travel actions ignore target and only set the FastTravelLocked flag.
                case ActionType.LockAll:
                    GameMaster.FastTravelLocked = true;
                    break;
                case ActionType.UnlockAll:
                    GameMaster.FastTravelLocked = false;
                    break;
                default:
                    break;
            }

            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
            switch (words[0])
            {
                case "LockLocation":
                    this._type = ActionType.Lock;
                    break;
                case "UnlockLocation":
                    this._type = ActionType.Unlock;
                    break;
                case "LockMap":
                    this._type = ActionType.LockMap;
                    break;
                case "UnlockMap":
                    this._type = ActionType.UnlockMap;
                    break;
                // The fast-travel keywords take no argument, so they return before words[1] is
                // read.
                case "LockFastTravel":
                    this._type = ActionType.LockAll;
                    return;
                case "UnlockFastTravel":
                    this._type = ActionType.UnlockAll;
                    return;
                default:
                    Debug.LogError("Unhandled command type " + words[0]);
                    break;
            }
            // For example, UnlockMap north stores target north, and Execute then calls
            // GameMaster.UnLockMapBlock with north. An unknown keyword also reaches this line,
            // with _type left at Lock.
            this.target = words[1];
        }
    }
}
