/*
 * Static helpers for scores and localized text. CreateScoreString and ParseScoreString convert
 * between a list of per-period scores and a single underscore-separated string stored in the
 * database. GetTotalScore and GetTotalScoreExcludingLastPeriod sum that list, and ResolveString
 * looks up a localized string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using WPFLocalizeExtension.Extensions;

namespace LorriTix
{
    /// <summary>
    /// Helper class
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Timeout for GPI thread to shut down
        /// </summary>
        public static readonly int AbortThreadTimeout = 5000;

        /// <summary>
        /// Number of seconds in a minute
        /// </summary>
        public static readonly double SecondsInMinutes = 60.0;

        /// <summary>
        /// The period scores separator
        /// </summary>
        private static readonly string PeriodsSeparator = "_";


        /// <summary>
        /// Creates a string for database score values from the periodScore array
        /// </summary>
        public static string CreateScoreString(IReadOnlyList<int> periodScore)
        {
            // A null or empty list still produces a quoted zero, so the caller always gets a
            // non-empty quoted value.
            if (periodScore == null || periodScore.Count == 0)
            {
                return "'0'";
            }

            StringBuilder sb = new StringBuilder();
            // The first score opens the quote and each later score is prefixed by the separator,
            // so [3, 5, 2] becomes '3_5_2' once the closing quote is added.
            foreach (var p in periodScore)
            {
                if (sb.Length > 0)
                {
                    sb.AppendFormat("{0}{1}", PeriodsSeparator, p);
                }
                else
                {
                    sb.AppendFormat("'{0}", p);
                }
            }

            if (sb.Length > 0)
            {
                sb.Append("'");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parses the score string from a database and creates a period score List
        /// </summary>
        public static void ParseScoreString(string scoreStr, List<int> periodsScore)
        {
            if (periodsScore == null)
            {
                return;
            }

            // The target list is emptied first, so a null or empty string leaves it empty rather
            // than keeping old scores.
            periodsScore.Clear();
            if (string.IsNullOrEmpty(scoreStr))
            {
                return;
            }

            var periodsScoreStr = scoreStr.Split('_');
            foreach (var p in periodsScoreStr)
            {
                int score;
                // Parts that do not parse as integers are skipped, so the result can hold fewer
                // entries than there are separators plus one.
                if (int.TryParse(p, out score))
                {
                    periodsScore.Add(score);
                }
            }
        }

        /// <summary>
        /// Adds up every period score and returns 0 for a null list; for example [3, 5, 2] gives
        /// 10.
        /// </summary>
        public static int GetTotalScore(IReadOnlyList<int> periodScore)
        {
            if (periodScore == null)
            {
                return 0;
            }

            int totalScore = 0;
            foreach (var p in periodScore)
            {
                totalScore += p;
            }

            return totalScore;
        }

        public static int GetTotalScoreExcludingLastPeriod(IReadOnlyList<int> periodScore)
        {
            if (periodScore == null)
            {
                return 0;
            }

            int totalScore = 0;
            if (periodScore.Count <= 0)
            {
                return totalScore;
            }

            // The loop stops before the last index, so [3, 5, 2] gives 8, and a single-period list
            // gives 0.
            for(int period = 0; period < periodScore.Count - 1; period++)
            {
                totalScore += periodScore[period];
            }
            
            return totalScore;
        }

        /// <summary>
        /// Gets the Resource Extension value
        /// </summary>
        public static string ResolveString(string locExtString)
        {
            // Any failure, whether a failed lookup or an exception, yields an empty string, so
            // callers never get null.
            try
            {                
                string resolvedString;
                if (!new LocExtension(locExtString).ResolveLocalizedValue(out resolvedString))
                {
                    resolvedString = string.Empty;
                }
                return resolvedString;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
