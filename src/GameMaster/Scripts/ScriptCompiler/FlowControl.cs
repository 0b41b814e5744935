/*
 * An if/else command evaluates its condition once and then runs the chosen command list, possibly
 * over several Execute calls while that list reports it has not finished. alreadyActive marks a
 * branch in progress so the condition is not evaluated again until that branch completes.
 * conditionResult remembers which branch is running, and IsBlocking defers to that branch. The
 * helper methods search both branches for commands of a given type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace GameCommands
{
    public class Conditional : GameCommand
    {
        public BoolGameCondition Condition;
        
        public CommandList Main;
        public CommandList Alternative;
        
        /// <summary>
        /// Set when the chosen branch's Execute returned false, and cleared once it returns true.
        /// </summary>
        public bool alreadyActive;
        public bool conditionResult;

        public override bool IsExecuting { get { return alreadyActive;} }

        public override bool IsBlocking
        {
            get
            {
                if(IsExecuting)
                {
                    if(conditionResult)
                    {
                        return Main.IsBlocking;   
                    }
                    else
                    {
                        return Alternative.IsBlocking;
                    }
                }
                return base.IsBlocking;
            }
        }

        /// <summary>
        /// Returns true when Main finished during this call; false means Execute must be called
        /// again to continue it.
        /// </summary>
        protected bool CheckMain()
        {
            //spusti se hlavni cast podminky
            if(Main.Execute())
            {
                alreadyActive = false;
                return true;
            }
            else
            {
                alreadyActive = true;
                return false;
            }
        }
        protected bool CheckAlternative()
        {
            // A missing else branch counts as finished at once, and alreadyActive is left
            // unchanged.
            if(Alternative == null)
                return true;
            
            if(Alternative.Execute())
            {
                alreadyActive = false;
                return true;
            }
            else
            {
                alreadyActive = true;
                return false;
            }
        }
        public override bool Execute()
        {
            // Skipping evaluation mid-branch keeps the running branch from switching if the
            // condition changes between calls.
            if(!alreadyActive)
                conditionResult = Condition.Evaluate();
            if(conditionResult)//pokud je pravdiva podminka, provede se hlavni casti
            {
                return CheckMain();
            }
            return CheckAlternative();//pokud neni - zkontroluje se jestli tam je else
        }
        public int GetAllCommands<T>(List<T> list) where T:GameCommand
        {
            // Collects matching commands from both branches into list and returns the sum of the
            // counts the branches report.
            int numCommands = Main.GetAllCommands(list);
            if(Alternative != null)
                numCommands += (Alternative.GetAllCommands(list));
            return numCommands;
        }
        public GameCommand GetCommand(Type type)
        {
            // Main is searched first, so a match there wins over one in Alternative.
            var result = Main.GetCommand(type);
            if(result != null)
                return result;
            if(Alternative != null)
                return Alternative.GetCommand(type);
            return null;
        }
        public bool ContainsCommand(Type type)
        {
            return GetCommand(type) != null;
        }
    }
}
