/*
 * Turns argument-free script keywords into one-off HUD actions on the GameMaster.Instance
 * singleton. These are clearing the held item, showing or hiding the adventure HUD or the zoom
 * frame, clearing the DetectiveCaseHidden flag, and playing the BookButton once. Compile maps each
 * keyword to an ActionType and Execute switches on it. Nothing is looked up at compile time, so
 * the singleton and its HUD objects must exist when the command runs.
 */
using UnityEngine;
using GameCommands;

namespace GameCommands
{
    [CommandCompilerData("ShowDetectiveCase", 0)]
    [CommandCompilerData("HideHud", 0)]
    [CommandCompilerData("ShowHud", 0)]
    [CommandCompilerData("ShowZoomFrame", 0)]
    [CommandCompilerData("HideZoomFrame", 0)]
    [CommandCompilerData("EmptyHand", 0)]
    [CommandCompilerData("PlayJournal", 0)]
    class HudScriptControl : GameCommand
    {
        protected enum ActionType
        {
            EmptyHand,
            HideHud,
            ShowHud,
            ShowFrame,
            HideFrame,
            PlayJournal,
            ShowDetectiveCase,
        }

        protected ActionType _type;

        public override bool Execute()
        {
            switch (_type)
            {
                case ActionType.PlayJournal:
                    GameMaster.Instance.BookButton.PlayOnce();
                    break;
                case ActionType.EmptyHand:
                    GameMaster.Instance.ClearHeldItem(false);
                    break;
                case ActionType.HideHud:
                    GameMaster.Instance.AdventureHUD.HudVisible = false;
                    break;
                case ActionType.ShowHud:
                    GameMaster.Instance.AdventureHUD.HudVisible = true;
                    break;
                case ActionType.ShowFrame:
                    GameMaster.Instance.ZoomFrameHUD.IsEnabled = true;
                    break;
                case ActionType.HideFrame:
                    GameMaster.Instance.ZoomFrameHUD.IsEnabled = false;
                    break;
                // Only this direction exists: no keyword sets DetectiveCaseHidden back to true.
                case ActionType.ShowDetectiveCase:
                    GameMaster.Instance.AdventureHUD.DetectiveCaseHidden = false;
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
                case "EmptyHand":
                    this._type = ActionType.EmptyHand;
                    break;
                case "HideHud":
                    this._type = ActionType.HideHud;
                    break;
                case "ShowHud":
                    this._type = ActionType.ShowHud;
                    break;
                // Keyword and enum names differ here: ShowZoomFrame and HideZoomFrame map to
                // ShowFrame and HideFrame.
                case "ShowZoomFrame":
                    this._type = ActionType.ShowFrame;
                    break;
                case "HideZoomFrame":
                    this._type = ActionType.HideFrame;
                    break;
                case "PlayJournal":
                    this._type = ActionType.PlayJournal;
                    break;
                case "ShowDetectiveCase":
                    this._type = ActionType.ShowDetectiveCase;
                    break;
                // An unknown keyword only logs. _type keeps its default, EmptyHand, the enum's
                // first member, so Execute would clear the held item.
                default:
                    Debug.LogError("Unhandled command type " + words[0]);
                    break;
            }
        }
    }
}
