// Small working replacement of I2 Localization's term lookup (third-party asset); terms come from Localization/Terms.csv.
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        static Dictionary<string, string> terms;

        /// <summary>The English text of the term, or null when the term is unknown.</summary>
        public static string Get(string Term)
        {
            if (terms == null)
                terms = Load(Path.Combine(AppContext.BaseDirectory, "Localization", "Terms.csv"));
            string text;
            return Term != null && terms.TryGetValue(Term, out text) ? text : null;
        }

        /// <summary>Reads lines of "Term,Text"; a text in quotes may hold commas, "" stands for a quote.</summary>
        static Dictionary<string, string> Load(string path)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (!File.Exists(path))
                return result;
            foreach (string line in File.ReadAllLines(path))
            {
                int comma = line.IndexOf(',');
                if (comma <= 0)
                    continue;
                string text = line.Substring(comma + 1);
                if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                    text = text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
                result[line.Substring(0, comma)] = text;
            }
            return result;
        }
    }
}
