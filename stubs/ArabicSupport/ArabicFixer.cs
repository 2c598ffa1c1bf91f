// Stand-in for an Arabic text fixer (ArabicSupport.ArabicFixer): shapes Arabic letters into
// presentation forms and reorders each line for a left-to-right renderer.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Forms per letter as "isolated final initial medial"; '\0' where a form does not exist.
        private static readonly Dictionary<char, string> Forms = BuildForms();

        public static string Fix(string text)
        {
            if (string.IsNullOrEmpty(text) || !HasArabic(text))
            {
                return text;
            }
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = HasArabic(lines[i]) ? Reorder(Shape(lines[i])) : lines[i];
            }
            return string.Join("\n", lines);
        }

        private static Dictionary<char, string> BuildForms()
        {
            // Number of Presentation Forms-B glyphs for U+0621..U+064A, in order from U+FE80.
            const string counts = "12222424244444222244444444000000444444422" + "4";
            var forms = new Dictionary<char, string>();
            int code = 0xFE80;
            for (int i = 0; i < counts.Length; i++)
            {
                int n = counts[i] - '0';
                var f = new char[4];
                for (int k = 0; k < n; k++)
                {
                    f[k] = (char)(code + k);
                }
                code += n;
                if (n > 0)
                {
                    forms[(char)(0x0621 + i)] = new string(f);
                }
            }
            forms['\u0640'] = "\u0640\u0640\u0640\u0640";                 // tatweel joins both ways
            forms['\u0649'] = "\uFEEF\uFEF0\uFBE8\uFBE9";                 // alef maksura
            forms['\u067E'] = "\uFB56\uFB57\uFB58\uFB59";                 // peh
            forms['\u0686'] = "\uFB7A\uFB7B\uFB7C\uFB7D";                 // tcheh
            forms['\u0698'] = "\uFB8A\uFB8B\0\0";                         // jeh
            forms['\u06A9'] = "\uFB8E\uFB8F\uFB90\uFB91";                 // keheh
            forms['\u06AF'] = "\uFB92\uFB93\uFB94\uFB95";                 // gaf
            forms['\u06CC'] = "\uFBFC\uFBFD\uFBFE\uFBFF";                 // farsi yeh
            return forms;
        }

        private static bool IsMark(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670' || (c >= '\u06D6' && c <= '\u06ED' && c != '\u06DD' && c != '\u06DE' && c != '\u06E5' && c != '\u06E6' && c != '\u06E9');
        }

        private static bool IsArabicDigit(char c)
        {
            return (c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9');
        }

        private static bool IsArabic(char c)
        {
            return ((c >= '\u0600' && c <= '\u06FF') || (c >= '\u0750' && c <= '\u077F')
                || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF' && c != '\uFEFF'))
                && !IsArabicDigit(c);
        }

        private static bool HasArabic(string s)
        {
            foreach (char c in s)
            {
                if (IsArabic(c))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool JoinsNext(char c)
        {
            return Forms.TryGetValue(c, out string f) && f[2] != '\0';
        }

        private static bool JoinsPrev(char c)
        {
            return Forms.TryGetValue(c, out string f) && f[1] != '\0';
        }

        private static int Base(string s, int i, int step)
        {
            for (i += step; i >= 0 && i < s.Length; i += step)
            {
                if (!IsMark(s[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        private static string Shape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (!Forms.TryGetValue(c, out string f))
                {
                    sb.Append(c);
                    continue;
                }
                int prev = Base(s, i, -1);
                int next = Base(s, i, 1);
                bool joinPrev = f[1] != '\0' && prev >= 0 && JoinsNext(s[prev]);
                int alef = next >= 0 ? "\u0622\u0623\u0625\u0627".IndexOf(s[next]) : -1;
                if (c == '\u0644' && alef >= 0)
                {
                    // Lam-alef ligature (isolated/final); marks of both letters follow it.
                    sb.Append((char)(0xFEF5 + 2 * alef + (joinPrev ? 1 : 0)));
                    sb.Append(s, i + 1, next - i - 1);
                    i = next;
                    continue;
                }
                bool joinNext = f[2] != '\0' && next >= 0 && JoinsPrev(s[next]);
                sb.Append(f[joinPrev ? (joinNext ? 3 : 1) : (joinNext ? 2 : 0)]);
            }
            return sb.ToString();
        }

        private static string Reorder(string s)
        {
            // Mark Arabic characters, plus spaces lying between two Arabic characters.
            var arabic = new bool[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                arabic[i] = IsArabic(s[i]);
            }
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != ' ')
                {
                    continue;
                }
                int end = i;
                while (end < s.Length && s[end] == ' ')
                {
                    end++;
                }
                bool between = i > 0 && end < s.Length && arabic[i - 1] && arabic[end];
                for (int k = i; k < end; k++)
                {
                    arabic[k] = between;
                }
                i = end - 1;
            }

            var runs = new List<string>();
            for (int start = 0; start < s.Length;)
            {
                int end = start;
                while (end < s.Length && arabic[end] == arabic[start])
                {
                    end++;
                }
                string run = s.Substring(start, end - start);
                runs.Add(arabic[start] ? ReverseGraphemes(run) : run);
                start = end;
            }
            runs.Reverse();
            return string.Concat(runs);
        }

        private static string ReverseGraphemes(string s)
        {
            var sb = new StringBuilder(s.Length);
            int end = s.Length;
            while (end > 0)
            {
                int start = end - 1;
                while (start > 0 && IsMark(s[start]))
                {
                    start--;
                }
                sb.Append(s, start, end - start);
                end = start;
            }
            return sb.ToString();
        }
    }
}
