/*
 * Represents one hint target, keyed by ID. It is offered only while it is unused, while the player
 * holds RequiredItem if one is set, and while its Condition, if present, is enabled. ShowHint
 * finds the first active scene object tied to the ID and passes that object, with RequiredItem, to
 * GameMaster.
 */
using GameCommands;
using UnityEngine;

namespace Hints
{
    public class HintableAction
    {
        public HintableAction(string id, string item, HintCondition cond)
        {
            this.ID = id;
            this.RequiredItem = item;
            this.Condition = cond;
        }

        public bool IsAvailable {
            get {
                // The checks run in order, so a used action stays unavailable even when its
                // condition is enabled, and a null Condition counts as met.
                if(this.WasUsed)
                    return false;
                if (!string.IsNullOrEmpty(this.RequiredItem) && !GameMaster.HasItem(this.RequiredItem))
                    return false;
                if (this.Condition == null)
                    return true;
                return this.Condition.Enabled;
            }
        }
		
		public bool WasUsed {
			get { return this._wasUsed; }
			set { this._wasUsed = value; }
		}

        protected void ShowHint(ScreenObject obj)
        {
            GameMaster.ShowHintOnObject(obj, this.RequiredItem);
        }
		
        //Shows the hint for the specified id
        public void ShowHint()
        {
            Debug.Log("Showing hint for action " + this.ID);

            var objs = GameMaster.Instance.ActiveObjects;
            // Each object is matched first by its HintIdentifier and then by a non-blocking
            // HintCommand in its custom script. The first match returns at once, so later objects
            // are never examined.
            foreach (var obj in objs)
            {
                if (obj.HintIdentifier == this.ID)
                {
                    this.ShowHint(obj);
                    return;
                }

                //Check for HintCommand
                if (obj.CustomScript == null)
                    continue;

                var hints = obj.CustomScript.GetAllCommands<HintCommand>();
                foreach (var hint in hints)
                {
                    if (hint.HintActionID == this.ID && hint.HintBlock == false)
                    {
                        this.ShowHint(obj);
                        return;
                    }
                }
            }

            Debug.LogError("HINT " + this.ID + " was not found in the scene!!!!");
        }

		public string ID;
        public HintCondition Condition;
        public string RequiredItem;
        public bool Voluntary;

        protected bool _wasUsed;
    }
}
