/*
 * Base runtime command whose defaults report not executing, blocking, and an Execute that finishes
 * at once; GetClass and GetEvent walk up Parent until an override answers, returning null at the
 * chain's root.
 */
using UnityEngine;

namespace GameCommands
{
	public class GameCommand : ICompilable
	{
		public GameCommand Parent;

		public GameCommand ()
		{					
		}

		public virtual bool IsExecuting
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsBlocking
		{
			get
			{
				return true;
			}
		}

		public virtual bool Execute()
		{
			return true;
		}

		public override string ToString()
		{
			return GetType().Name;
		}

		public virtual void Compile(Compiler cc, string[] words)
		{
			// Subclasses that parse their arguments override this; the default only warns.
			Debug.LogWarning(ToString() + " has no deserialization support!");
		}

		public virtual void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
		{

		}

		public virtual CodeClass GetClass()
		{
			if (Parent == null) return null;
			return Parent.GetClass();
		}

		public virtual CommandEvent GetEvent()
		{
			if (Parent == null) return null;
			return Parent.GetEvent();
		}
	}
}
