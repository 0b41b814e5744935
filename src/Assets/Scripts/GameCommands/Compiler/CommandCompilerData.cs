/*
 * Attribute that tags a command class with a script word it answers to; AllowMultiple lets one
 * class carry several words, each with its own parameter count.
 */
using System;

namespace GameCommands
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CommandCompilerData : Attribute
    {
        public string Name;
        public Type ClassType;
        
        /// <summary>
        /// -1 means no count was given.
        /// </summary>
        public int RequiredParamCount = -1;
        
        public CommandCompilerData(string name)
        {
            this.Name = name;
            this.RequiredParamCount = -1;
        }
        
        public CommandCompilerData(string name, int paramCount)
        {
            this.Name = name;
            this.RequiredParamCount = paramCount;
        }
    }
}
