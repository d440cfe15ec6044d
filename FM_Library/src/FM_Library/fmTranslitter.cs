/*
 * Transliterates Cyrillic to Latin one character at a time: each character is lowered, looked up
 * in a 32-entry table for а–я (ё is separate), then given a capital first letter if the source was
 * upper case; all other characters are copied unchanged.
 */
using System;
using System.Text;

namespace FM_Library
{
    /// <summary>
    /// Транслитерация русского текста латиницей (имена объектов в listener_table)
    /// </summary>
    public static class fmTranslitter
    {
        private static readonly string[] lower = {
            "a", "b", "v", "g", "d", "e", "zh", "z", "i", "y", "k", "l", "m", "n", "o", "p",
            "r", "s", "t", "u", "f", "kh", "ts", "ch", "sh", "shch", "", "y", "", "e", "yu", "ya" };

        public static string getTranslit(string text)
        {
            if (text == null)
                return null;
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                char lc = char.ToLowerInvariant(c);
                string t;
                if (lc >= 'а' && lc <= 'я')
                    t = lower[lc - 'а'];
                else if (lc == 'ё')
                    t = "yo";
                else
                {
                    sb.Append(c);
                    continue;
                }
                // Only the first Latin letter is raised, so "Щ" gives "Shch"; the length check
                // skips the empty entries for the hard and soft signs.
                if (char.IsUpper(c) && t.Length > 0)
                    t = char.ToUpperInvariant(t[0]) + t.Substring(1);
                sb.Append(t);
            }
            return sb.ToString();
        }
    }
}
