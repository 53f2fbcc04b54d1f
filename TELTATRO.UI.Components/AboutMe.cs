/*
 * Declares an empty internal class with no members.
 */
namespace TELTATRO.UI.Components
{
    class AboutMe
    {
    }
}
