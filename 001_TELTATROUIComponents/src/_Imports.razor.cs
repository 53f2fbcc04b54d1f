namespace TELTATRO.UI.Components;

public class _Imports
{ 
    /// <summary>
    /// Execute has no body, so calling it has no effect.
    /// </summary>
    protected void Execute() { }
}
