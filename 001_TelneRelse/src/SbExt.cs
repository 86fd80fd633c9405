/*
 * Returns the "<br>" tags to append so the builder ends with emp line breaks.
 */
using System;
using System.Text;

namespace TelneRel.se
{
    public static class SbExt
    {
        public static string newLine(this StringBuilder sb, int emp)
        {
            if (emp == 0) return string.Empty;

            int existingNewlinesCount = 0;
            string s = sb.ToString();
            string oneNewLine = "<br>";
            while (s.EndsWith(oneNewLine))
            {
                existingNewlinesCount++;
                oneNewLine += "<br>";
            }

            // Text ending "<br><br>" with emp 3 gives one tag; a count above emp adds none.
            int br2ins = emp - existingNewlinesCount;

            string n_l = string.Empty;
            for (int i = 0; i < br2ins; i++) n_l += "<br>";

            return n_l;
        }
    }
}
