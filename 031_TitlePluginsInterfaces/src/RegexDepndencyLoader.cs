/*
 * Builds TextBlockDependencyPair objects from parameter entries whose key has at least three '+'
 * parts and starts with Regex, in any letter case. LoadDependencies reads the dependent and main
 * names from the key and the mappings from the value. CheckAndAddDependencyPair then drops pairs
 * with an empty name and passes the same pair instance to each non-null user. Entries without the
 * prefix are skipped.
 */
using System;
using System.Collections.Generic;
using TitlePluginsInterfaces.Interfaces;

namespace TitlePluginsInterfaces
{
    public class RegexDepndencyLoader : ITextBlockDependencyLoader
    {
        private static readonly string s_regexPrefix = "Regex";

        private static readonly char[] s_namesSeparators = new []{ '+' };
        private static readonly string[] s_groupsSeparators = new[] { ";;" };
        private static readonly char[] s_inGroupSeparators = new[] { ';' };
        
        public void LoadDependencies(IDependencyPairUser[] dependencyPairUsers, Dictionary<string, string> paramsDict)
        {
            if (dependencyPairUsers == null)
            {
                throw new ArgumentNullException("dependencyPairUsers");
            }

            if (paramsDict == null)
            {
                throw new ArgumentNullException("paramsDict");
            }

            foreach (var pair in paramsDict)
            {
                // The key splits into at most three parts, so any '+' after the second separator
                // stays in the main name: 'Regex+Score+Team+Name' gives dependent 'Score' and main
                // 'Team+Name'.
                var names = pair.Key.Split(s_namesSeparators, 3);
                if (names.Length >= 3 && string.Compare(names[0], s_regexPrefix, true) == 0)
                {
                    var dependencyPair = new TextBlockDependencyPair();
                    dependencyPair.Dependent = names[1];
                    dependencyPair.Main = names[2];

                    // Value 'A;1;;B;2;;X' splits into 'A;1', 'B;2' and 'X', so A maps to 1, B maps
                    // to 2 and X becomes the default. Only the first single-part group sets the
                    // default, the first mapping for a key wins, and parts past the second are
                    // ignored.
                    foreach (var strGroup in pair.Value.Split(s_groupsSeparators, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var inGroup = strGroup.Split(s_inGroupSeparators);
                        if (inGroup.Length == 1 &&  dependencyPair.DefaultValue == null)
                        {
                            dependencyPair.DefaultValue = inGroup[0];
                        }
                        if (inGroup.Length > 1 && !dependencyPair.Dependencies.ContainsKey(inGroup[0]))
                        {
                            dependencyPair.Dependencies.Add(inGroup[0], inGroup[1]);
                        }
                    }

                    CheckAndAddDependencyPair(dependencyPairUsers, dependencyPair);
                }
            }
        }

        private void CheckAndAddDependencyPair(IDependencyPairUser[] dependencyPairUsers, TextBlockDependencyPair pair)
        {
            if (!string.IsNullOrEmpty(pair.Dependent) && !string.IsNullOrEmpty(pair.Main))
            {
                foreach (var user in dependencyPairUsers)
                {
                    user?.AddTxtBlockDependencyPair(pair);
                }
            }
        }
    }
}
