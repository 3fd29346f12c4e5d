// Stand-in for SQL Server: the one place where the T-SQL the project sends is turned into SQLite
// SQL, and SQLite's errors into SQL Server's error numbers. Bracketed names and @name parameters
// are SQLite syntax already; only what the project's SQL and schema scripts need is translated.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
    public static class TSqlTranslator
    {
        private static readonly Regex GoLine = new Regex(@"\GGO[ \t]*(\r?\n|$)", RegexOptions.IgnoreCase);
        private static readonly Regex Word = new Regex(@"\G@{0,2}\w+(\s*\(\s*max\s*\))?", RegexOptions.IgnoreCase);

        /// <summary>
        /// Splits a batch into statements at ';' and at lines holding only GO, outside string
        /// literals, quoted or bracketed names and comments, and translates each one.
        /// </summary>
        public static List<string> Translate(string batch)
        {
            List<string> statements = new List<string>();
            StringBuilder current = new StringBuilder();
            int i = 0;
            while (i < batch.Length)
            {
                char c = batch[i];
                int end = i + 1;
                if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    end = batch.IndexOf(close, i + 1);
                    end = end < 0 ? batch.Length : end + 1;
                }
                else if (c == '-' && i + 1 < batch.Length && batch[i + 1] == '-')
                {
                    end = batch.IndexOf('\n', i);
                    end = end < 0 ? batch.Length : end;
                }
                else if (c == '/' && i + 1 < batch.Length && batch[i + 1] == '*')
                {
                    end = batch.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? batch.Length : end + 2;
                }
                else if (c == ';' || ((c == 'G' || c == 'g') && IsLineStart(batch, i) && GoLine.IsMatch(batch, i)))
                {
                    Add(statements, current);
                    i += c == ';' ? 1 : 2;
                    continue;
                }
                else if (c == '@' || char.IsLetter(c))
                {
                    end = i + Word.Match(batch, i).Length;
                }
                current.Append(TranslateToken(batch.Substring(i, end - i)));
                i = end;
            }
            Add(statements, current);
            return statements;
        }

        private static bool IsLineStart(string text, int index)
        {
            int lineStart = text.LastIndexOf('\n', Math.Max(index - 1, 0)) + 1;
            return index == 0 || text.Substring(lineStart, index - lineStart).Trim().Length == 0;
        }

        private static void Add(List<string> statements, StringBuilder current)
        {
            if (current.ToString().Trim().Length > 0)
            {
                statements.Add(current.ToString().Trim());
            }
            current.Length = 0;
        }

        private static string TranslateToken(string token)
        {
            if (string.Equals(token, "@@IDENTITY", StringComparison.OrdinalIgnoreCase))
            {
                return "last_insert_rowid()";
            }
            // nvarchar(max), varchar(max), varbinary(max): SQLite takes no length.
            return Regex.Replace(token, @"\s*\(\s*max\s*\)$", "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The SQL Server error number and message for a SQLite error message.
        /// </summary>
        public static KeyValuePair<int, string> TranslateError(string sqliteMessage)
        {
            string message = sqliteMessage.Replace("SQLite error", "").Trim();
            Match match = Regex.Match(message, "no such table: (.+)");
            if (match.Success)
            {
                return new KeyValuePair<int, string>(208, "Invalid object name '" + match.Groups[1].Value + "'.");
            }
            match = Regex.Match(message, "no such column: (.+)");
            if (match.Success)
            {
                return new KeyValuePair<int, string>(207, "Invalid column name '" + match.Groups[1].Value + "'.");
            }
            if (message.Contains("syntax error"))
            {
                return new KeyValuePair<int, string>(102, "Incorrect syntax: " + message);
            }
            return new KeyValuePair<int, string>(50000, message);
        }
    }
}
