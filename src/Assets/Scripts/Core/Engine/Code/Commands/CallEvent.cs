/*
 * Turns a script line into an event call and runs it. Compile accepts either "Call <object>
 * <event> args..." or "<event> args...", keeps the event name and string parameters, and queues
 * itself for PostCompile. PostCompile picks the target script: the named object's CustomScript, or
 * else the compiling object's, walking up Master links until one has the event. Execute fires that
 * event with the stored parameters and always reports itself done.
 */
using UnityEngine;
using System;

namespace GameCommands
{
    [CommandCompilerData("Call", 2)]
    internal class CallEvent : GameCommand
    {
        public string EventName;
        public CodeClass Owner;
        public ScreenObject OwnerHolder;

        public string[] Params;

        public int codeLine;

        public override bool Execute()
        {
            // Owner stays null if the target couldn't be resolved, and the call then does nothing.
            if (Owner != null)
                Owner.FireEvent(EventName, Params);
            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
            if (words[0] == "Call")
            {
                OwnerHolder = cc.FindSceneObject<ScreenObject>(words[1]);
                if (OwnerHolder == null)
                {
                    Debug.LogError("Couldn't find target for event call " + words[1]);
                    return;
                }

                EventName = words[2];

                // Words after the object and event names become parameters, e.g. "Call Door Open a
                // b" gives Params {"a","b"}.
                Params = new string[words.Length - 3];
                for (int i = 0; i < Params.Length; i++)
                {
                    Params[i] = words[3 + i];
                }

            }
            else
            {
                EventName = words[0];

                Params = new string[words.Length - 1];
                for (int i = 0; i < Params.Length; i++)
                {
                    Params[i] = words[1 + i];
                }
            }

            cc.AddPostCompileTask(this);
        }

        protected bool CheckOwner()
        {
            if (Owner == null)
                return false;

            // With default arguments, HasEvent also finds events defined in any of the script's
            // states.
            return Owner.HasEvent(EventName);
        }

        public override void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
        {
            if (OwnerHolder != null)
            {
                Owner = OwnerHolder.CustomScript;
                if (!CheckOwner())
                {
                    if (Owner != null)
                        foreach (var e in Owner.Events)
                            Debug.Log(e.Key);

                    Debug.LogWarning("Can't locate custom event " + EventName + " in object script " + OwnerHolder.FullName, OwnerHolder);
                }
                return;
            }

            OwnerHolder = scrObject;//embrace yourself, logic ahead!
            Owner = scrObject.CustomScript;
            // An event missing on the object but present on its Master resolves to the Master's
            // script; running out of Masters throws.
            while (!CheckOwner())
            {

                scrObject = scrObject.Master;
                if (scrObject == null)
                    throw new Exception("Can't locate custom event " + EventName + " in object script " + OwnerHolder.FullName);

                Owner = scrObject.CustomScript;
            }


        }
    }


}
