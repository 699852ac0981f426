/*
 * Static helpers used by the dialogs and converters. They join a list of per-period scores into
 * one quoted, underscore-separated string and parse such text back into a list. They also total a
 * score list, with or without its last period, and look up a localization key as text. Two
 * read-only properties expose fixed constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using WPFLocalizeExtension.Extensions;

namespace PriroRex
{
    public class Helper
    {
        private static int _sAbortThreadTimeout = 5000;
		public static int AbortThreadTimeout
		{
            get
            {
                return _sAbortThreadTimeout;
            }
		}
        private static double _sSecondsInMinutes = 60;
        public static double SecondsInMinutes
        {
            get
            {
                return _sSecondsInMinutes;
            }
        }
        /// <summary>
        /// CreateScoreString joins periods with this field, but ParseScoreString splits on a
        /// literal '_', so changing the field breaks the round trip between them.
        /// </summary>
        public static string _sPeriodsSeparator = "_";
        /// <summary>
        /// Returns "'0'" for a null or empty list or for a currPeriod of zero or less; currPeriod
        /// is used for nothing else. Otherwise the values are joined and wrapped in single quotes,
        /// e.g. [2, 0, 1] gives "'2_0_1'".
        /// </summary>
        static public string CreateScoreString(int currPeriod, List<int> periodScore)
        {
            if ((periodScore == null) || (currPeriod <= 0) || (periodScore.Count <= 0))
            {
                return "'0'";
            }
            var scoreStrBuilder = new StringBuilder();
            foreach (var p in periodScore)
            {
                if (scoreStrBuilder.Length > 0)
                {
                    scoreStrBuilder.AppendFormat("{0}{1}", _sPeriodsSeparator, p);
                }
                else
                {
                    scoreStrBuilder.AppendFormat("'{0}", p); // this way, it will be 4 instead of '4', because interpreted as number
                }
            }
            if (scoreStrBuilder.Length > 0)
            {
                scoreStrBuilder.Append("'");
            }

            return scoreStrBuilder.ToString();
        }

        /// <summary>
        /// Clears the target list first, so a null or empty string leaves it empty; a null list is
        /// left untouched. Tokens that int.TryParse rejects are dropped without error, e.g. "3_x_1"
        /// yields [3, 1].
        /// </summary>
        static public void ParseScoreString(string scoreStr, List<int> periodsScore)
        {
            if (periodsScore == null)
            {
                return;
            }
            periodsScore.Clear();
            if (string.IsNullOrEmpty(scoreStr))
            {
                return;
            }
            var strs = scoreStr.Split(new char[] { '_' });
            foreach (var s in strs)
            {
                int result = 0;
                if (int.TryParse(s, out result))
                {
                    periodsScore.Add(result);
                }
            }
        }
        static public int GetTotalScore(List<int> periodScore)
        {
            if (periodScore == null)
            {
                return 0;
            }
            var score = 0;
            foreach (var p in periodScore)
            {
                score += p;
            }
            return score;
        }
        /// <summary>
        /// Sums every entry but the last, e.g. [1, 2, 3] gives 3; a null, empty or one-element list
        /// gives 0.
        /// </summary>
        static public int GetTotalScoreExcludingLastPeriod(List<int> periodScore)
        {
            if (periodScore == null)
            {
                return 0;
            }
            var score = 0;
            if (periodScore.Count == 0)
            {
                return 0;
            }
            for (int i = 0; i < (periodScore.Count - 1); i++)
            {
                score += periodScore[i];
            }
            return score;
        }

        /// <summary>
        /// Builds a LocExtension for the key and asks it to resolve the value. An unresolved key or
        /// any exception gives an empty string instead of an error.
        /// </summary>
        static public string ResolveString(string locExtString)
        {
            try
            {
                string resStr;
                LocExtension _locExt = new LocExtension(locExtString);
                if (!_locExt.ResolveLocalizedValue(out resStr))
                {
                    resStr = string.Empty;
                }
                return resStr;
            }
            catch
            {
                return string.Empty;
            }
        }

    }
}
