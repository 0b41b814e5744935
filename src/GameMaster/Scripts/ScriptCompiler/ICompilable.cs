namespace GameCommands
{
    /// <summary>
    /// compiled script element (command or condition) that can be finished after the whole script is compiled
    /// </summary>
    public interface ICompilable
    {
        void PostCompile(Compiler cc, ScreenObject scrObject, object codeContext);
    }
}
