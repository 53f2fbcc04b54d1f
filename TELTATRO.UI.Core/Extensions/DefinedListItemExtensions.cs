using Humanizer;

namespace TELTATRO.UI.Core.Extensions
{
    public static class DefinedListItemExtensions
    {
        /// <summary>
        /// Turns a stored defined-list text into a heading, e.g. "NorthEast" becomes "North East".
        /// </summary>
        public static string HumanizeDefinedListItemText(this string text) => text?.Humanize(LetterCasing.Title);
    }
}
