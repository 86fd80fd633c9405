// Stand-in for the package UnidecodeSharpFork, which is not served here: only the member that
// JxB calls, handing the work on to the served package Diacritics.
using Diacritics.Extensions;

namespace UnidecodeSharpFork
{
    public static class Unidecoder
    {
        /// <summary>
        /// Returns the text with its diacritics removed, e.g. "Åsa Öberg" gives "Asa Oberg".
        /// </summary>
        public static string Unidecode(string input)
        {
            return input.RemoveDiacritics();
        }
    }
}
