/*
 * Pairs a word with an integer index and a list of integers named Path; the constructor stores the
 * given list itself.
 */
using System.Collections.Generic;

namespace WordSearchAssistant.classes
{
    public class Node
    {
        public string Word { get; set; }
        public int Index { get; set; }
        public List<int> Path { get; set; }

        public Node(string word, int index, List<int> path)
        {
            Word = word;
            Index = index;
            Path = path;
        }
    }
}
