/*
 * An empty class whose Execute method does nothing.
 */
namespace TELTATRO.UI.Components.Basic;

public class _Imports
{
    protected void Execute()
    {
    }
}
