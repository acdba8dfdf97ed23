using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using WordSearchAssistant.classes;

namespace WordSearchAssistant.Tests
{
    /// <summary>
    /// FindInput's only constructor reads the main window, so the tests build it without one and
    /// set what bgwFind_DoWork would hand on.
    /// </summary>
    internal static class Input
    {
        public static FindInput Find(string[] letters, IEnumerable<string> words, string sort = null,
            int c3 = -1, int c2 = -1, int x3 = -1, int x2 = -1)
        {
            var input = (FindInput)RuntimeHelpers.GetUninitializedObject(typeof(FindInput));
            var dictionary = words.GroupBy(word => word[..2]).ToDictionary(group => group.Key, group => group.ToHashSet());
            typeof(FindInput).GetField("<Dictionary>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(input, dictionary);
            input.Letters = letters;
            input.Sort = sort;
            input.C3 = c3;
            input.C2 = c2;
            input.X3 = x3;
            input.X2 = x2;
            input.NumberWords = 500;
            input.MMin = 2;
            input.KMin = 1;
            input.WeightValueNumberWords = input.WeightValueLengthWords = 25;
            input.WeightValuePointsWords = input.WeightValuePointsLetter = 25;
            return input;
        }

        /// <summary>25 cells, row by row; "." is a letter no test word holds.</summary>
        public static string[] Grid(string cells)
        {
            return cells.Replace(".", "щ").Select(c => c.ToString()).ToArray();
        }
    }
}
