using UnityEngine;
using System.Collections.Generic;
using System;

namespace GameCommands
{
    public class CommandEvent : CommandList
    {
        public string Name;
        public object[] Params;//passed parameters (accessed through @1 etc.)
        public Dictionary<string, int> ParamNames = new Dictionary<string, int>();
        public CodeClass Owner;

        public override bool Execute()
        {
            return base.Execute();
        }

        public void FireEvent(object[] values)
        {
            Params = values;

            //load context
            VM.Instance.PushContext(this);

            //execute
            if (!Execute())
                VM.Instance.AddPending(this);//couln't execute, this adds us to the pending list, where we will be later called via PendingWait

            //return context
            VM.Instance.ReturnContext(this);
        }

        public override CodeClass GetClass()
        {
            return Owner;
        }

        public override CommandEvent GetEvent()
        {
            return this;
        }

    }

    public class CommandList : GameCommand
    {
        public List<GameCommand> Commands = new List<GameCommand>();//our commands

        public int Current = 0;//currently executing, VM always executes the first one, and we jump around in the list using this pointer

        public bool BreakExecution;//if true, we won't execute anything after this command, but return to the pending list
        protected int prevCurrent = 0;

        public override bool IsExecuting
        {
            get
            {
                return Current < Commands.Count;
            }
        }

        public override bool IsBlocking
        {
            get
            {
                if (IsExecuting)
                    return Commands[Current].IsBlocking;
                else
                    return base.IsBlocking;
            }
        }

        public void AddCommand(GameCommand command)
        {
            Commands.Add(command);
            command.Parent = this;
        }

        public override bool Execute()
        {
            //if we stopped halfway, continue. This happens when commands decide to break execution to return into the game loop,
            //we take them literally and allow them to resume
            if (Current >= Commands.Count)
                Current = 0;

            while (Current < Commands.Count)
            {
                var cmd = Commands[Current];

                //perform command
                if (!VM.ExecuteCommand(this, cmd))
                {
                    return false;//this command is blocking or a pendee, exit
                }
                Current++;

                CommandEvent ev = GetEvent();
                if (BreakExecution || (ev != null && ev.BreakExecution))
                {
                    BreakExecution = false;
                    Current = Commands.Count;
                    return true;//this  is considered done since BreakExecution means coroutine laoded into this
                }
            }

            return true;
        }


        public int GetAllCommands<T>(List<T> list) where T : GameCommand
        {
            int found = 0;
            foreach (var cmd in Commands)
            {
                var tCast = cmd as T;
                if (tCast != null)
                {
                    list.Add(tCast);
                    found++;
                }
                else
                {
                    var cCast = cmd as CommandList;
                    if (cCast != null)
                    {
                        found += cCast.GetAllCommands(list);
                    }
                    else
                    {
                        var sCast = cmd as SwitchList;
                        if (sCast != null)
                        {
                            found += sCast.GetAllCommands(list);
                        }
                        else
                        {
                            var cdCast = cmd as Conditional;
                            if (cdCast != null)
                            {
                                found += cdCast.GetAllCommands(list);
                            }
                        }
                    }
                }
            }

            return found;
        }

        public GameCommand GetCommand(Type type)
        {
            foreach (var cmd in Commands)
            {
                if (cmd.GetType() == type)
                    return cmd;

                var cmdList = cmd as CommandList;
                if (cmdList != null)
                {
                    //recursion is frowned upon but we really need it here
                    var found = cmdList.GetCommand(type);
                    if (found != null)
                        return found;
                }
                else
                {
                    var cmdSwitch = cmd as SwitchList;
                    if (cmdSwitch != null)
                    {
                        var found = cmdSwitch.GetCommand(type);
                        if (found != null)
                            return found;
                    }
                    else
                    {
                        var cmdCond = cmd as Conditional;
                        if (cmdCond != null)
                        {
                            var found = cmdCond.GetCommand(type);
                            if (found != null)
                                return found;
                        }
                    }
                }

            }

            return null;
        }
        public bool ContainsCommand(Type type)
        {
            return GetCommand(type) != null;
        }

    }



}
