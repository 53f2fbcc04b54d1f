/*
 * Declares the partial _Imports class, whose only member is an empty method.
 */
namespace TELTATRO.UI.Components;

public partial class _Imports
{ 
    /// <summary>
    /// Returns immediately without doing anything.
    /// </summary>
    protected void Execute() { }
}
