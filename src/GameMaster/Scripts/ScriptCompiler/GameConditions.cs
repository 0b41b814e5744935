/*
 * Defines base types for script conditions: Boolean and integer conditions compiled from command
 * words. Their compile hooks do nothing, and Evaluate defaults to false and -1 for subclasses that
 * don't override it. NotCondition inverts a wrapped condition.
 */
namespace GameCommands
{
    public class BoolGameCondition : ICompilable
    {
        public virtual bool Evaluate()
        {
            return false;
        }

        public virtual void Compile(Compiler cc, string[] words)
        {
        }

        public virtual void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
        {
        }
    }

    public class NotCondition : BoolGameCondition
    {
        public BoolGameCondition Condition;

        public NotCondition(BoolGameCondition cond)
        {
            Condition = cond;
        }

        public override bool Evaluate()
        {
            // The inversion happens on each call, so the result follows the wrapped condition's
            // current state.
            return !Condition.Evaluate();
        }
    }

    public class IntGameCondition : ICompilable
    {
        public virtual int Evaluate()
        {
            return -1;
        }

        public virtual void Compile(Compiler cc, string[] words)
        {
        }

        public virtual void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext)
        {
        }
    }
}
