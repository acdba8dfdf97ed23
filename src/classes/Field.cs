/*
 * Finds every word that can be traced on a 5x5 letter grid by moving between touching cells
 * without reusing a cell, scores each path and orders the results. The constructor builds the
 * fixed adjacency graph. FormGraph must then copy letters and bonus marks from Params before
 * ComputeWords runs, because the search reads only the graph. ComputeWords seeds a depth-first
 * search from every pair of adjacent cells and collects the matches in Words. Calling
 * FirstSortWords before DiscardDuplicates keeps the best-scoring copy of each word; SortWords then
 * applies the chosen order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace WordSearchAssistant.classes
{
    public class Field
    {
        #region Свойства

        /// <summary>
        /// Its Dictionary is keyed by the letters of two adjacent cells, and the set stored under a
        /// key is the candidate list for paths that start on those two cells.
        /// </summary>
        public FindInput Params { get; set; }

        private List<GraphEl> Graph { get; set; }

        /// <summary>
        /// Holds one entry per matching path, so the same word can appear several times until
        /// DiscardDuplicates runs.
        /// </summary>
        public List<WordRec> Words { get; set; }

        #endregion

        #region Конструктор

        public Field(FindInput findInput)
            {
            // A cell's index is row*5 + column, and each cell lists its eight-way neighbours, so
            // corners have 3, edge cells 5 and inner cells 8. For example, cell 6 (row 1, column
            // 1) touches 0, 1, 2, 5, 7, 10, 11 and 12.
            List<GraphEl> graph = new();

            graph.Add(new GraphEl("", "", new[] { 1, 5, 6 }));
            graph.Add(new GraphEl("", "", new[] { 0, 2, 5, 6, 7 }));
            graph.Add(new GraphEl("", "", new[] { 1, 3, 6, 7, 8 }));
            graph.Add(new GraphEl("", "", new[] { 2, 4, 7, 8, 9 }));
            graph.Add(new GraphEl("", "", new[] { 3, 8, 9 }));
            graph.Add(new GraphEl("", "", new[] { 0, 1, 6, 10, 11 }));
            graph.Add(new GraphEl("", "", new[] { 0, 1, 2, 5, 7, 10, 11, 12 }));
            graph.Add(new GraphEl("", "", new[] { 1, 2, 3, 6, 8, 11, 12, 13 }));
            graph.Add(new GraphEl("", "", new[] { 2, 3, 4, 7, 9, 12, 13, 14 }));
            graph.Add(new GraphEl("", "", new[] { 3, 4, 8, 13, 14 }));
            graph.Add(new GraphEl("", "", new[] { 5, 6, 11, 15, 16 }));
            graph.Add(new GraphEl("", "", new[] { 5, 6, 7, 10, 12, 15, 16, 17 }));
            graph.Add(new GraphEl("", "", new[] { 6, 7, 8, 11, 13, 16, 17, 18 }));
            graph.Add(new GraphEl("", "", new[] { 7, 8, 9, 12, 14, 17, 18, 19 }));
            graph.Add(new GraphEl("", "", new[] { 8, 9, 13, 18, 19 }));
            graph.Add(new GraphEl("", "", new[] { 10, 11, 16, 20, 21 }));
            graph.Add(new GraphEl("", "", new[] { 10, 11, 12, 15, 17, 20, 21, 22 }));
            graph.Add(new GraphEl("", "", new[] { 11, 12, 13, 16, 18, 21, 22, 23 }));
            graph.Add(new GraphEl("", "", new[] { 12, 13, 14, 17, 19, 22, 23, 24 }));
            graph.Add(new GraphEl("", "", new[] { 13, 14, 18, 23, 24 }));
            graph.Add(new GraphEl("", "", new[] { 15, 16, 21 }));
            graph.Add(new GraphEl("", "", new[] { 15, 16, 17, 20, 22 }));
            graph.Add(new GraphEl("", "", new[] { 16, 17, 18, 21, 23 }));
            graph.Add(new GraphEl("", "", new[] { 17, 18, 19, 22, 24 }));
            graph.Add(new GraphEl("", "", new[] { 18, 19, 23 }));

            Graph = graph;
            Params = findInput;
            Words = new List<WordRec>();
            }

        #endregion

        #region Методы

        #region Поиск слов

        /// <summary>
        /// Requires Params.Letters to hold at least 25 entries, one per cell in index order. The
        /// else-if chain gives a cell at most one mark, so if two bonus indexes name the same cell,
        /// the order of precedence is c3, then c2, x3 and x2. A cell named by no index keeps the
        /// mark it already had.
        /// </summary>
        public void FormGraph()
            {
            for (int i = 0; i < Graph.Count; i++)
                {
                Graph[i].letter = Params.Letters[i];

                if (i == Params.C3)
                    {
                    Graph[i].mult = "c3";
                    }
                else if (i == Params.C2)
                    {
                    Graph[i].mult = "c2";
                    }
                else if (i == Params.X3)
                    {
                    Graph[i].mult = "x3";
                    }
                else if (i == Params.X2)
                    {
                    Graph[i].mult = "x2";
                    }
                }
            }

        /// <summary>
        /// Returns false as soon as the worker requests cancellation and true after all 25 cells
        /// are done; without a worker it always runs to the end.
        /// </summary>
        public bool ComputeWords(BackgroundWorker backgroundWorker = null)
            {
            for (int i = 0; i < Graph.Count; i++)
                {
                for (int j = 0; j < Graph[i].neighbors.Length; j++)
                    {
                    // The path begins with cell i and one of its neighbours. Their two letters
                    // form the key into Params.Dictionary, and pairs with no entry are skipped.
                    var startWordIndexes = new List<int>();
                    startWordIndexes.Add(i);
                    startWordIndexes.Add(Graph[i].neighbors[j]);

                    string startWord = Graph[i].letter + Graph[Graph[i].neighbors[j]].letter;

                    if (Params.Dictionary.ContainsKey(startWord))
                        {
                        GetWords(Params.Dictionary[startWord], startWordIndexes);
                        }
                    }

                // h is 25/100 = 0.25, and every integer i is a multiple of it. The check therefore
                // runs after every cell and reports (i+1)/0.25, giving 4, 8 and so on up to 100.
                double h = Graph.Count / 100d;

                if (i % h == 0 && backgroundWorker != null)
                    {
                    if (backgroundWorker.CancellationPending)
                        {
                        return false;
                        }

                    if (backgroundWorker.WorkerReportsProgress)
                        {
                        backgroundWorker.ReportProgress((int)Math.Round((i + 1) / h));
                        }
                    }
                }

            return true;
            }

        /// <summary>
        /// Handles one step of the depth-first search for a single path. It joins the letters along
        /// the path, records the string if it is in the candidate set, narrows the set to entries
        /// starting with that string, and recurses into each unvisited neighbour of the last cell.
        /// Recursion stops when nothing starts with the string, or when the only remaining
        /// candidate is the string just recorded.
        /// </summary>
        private void GetWords(HashSet<string> dictionary, List<int> startWordIndexes)
            {
            string fullWord = "";
            for (int k = 0; k < startWordIndexes.Count; k++)
                {
                fullWord += Graph[startWordIndexes[k]].letter;
                }

            bool flagWord = false;
            if (dictionary.Contains(fullWord))
                {
                flagWord = true;
                Words.Add(NewWord(fullWord, startWordIndexes));
                }

            HashSet<string> newDictionary = new HashSet<string>();
            foreach (string word in dictionary)
                {
                if (word.StartsWith(fullWord))
                    {
                    newDictionary.Add(word);
                    }
                }

            if (newDictionary.Count != 0 && !(newDictionary.Count == 1 & flagWord))
                {
                for (int i = 0; i < Graph[startWordIndexes.Last()].neighbors.Length; i++)
                    {
                    // Skipping cells already on the path limits each cell to one use per word.
                    if (!startWordIndexes.Contains(Graph[startWordIndexes.Last()].neighbors[i]))
                        {
                        // Each branch gets its own copy of the path, so adding one neighbour's
                        // index does not show up in sibling branches.
                        HashSet<string> newDictionary1 = new HashSet<string>();
                        foreach (var word in newDictionary)
                            {
                            newDictionary1.Add(word);
                            }

                        var newStartWordIndexes = new List<int>();
                        for (int j = 0; j < startWordIndexes.Count; j++)
                            {
                            newStartWordIndexes.Add(startWordIndexes[j]);
                            }
                        newStartWordIndexes.Add(Graph[startWordIndexes.Last()].neighbors[i]);

                        GetWords(newDictionary1, newStartWordIndexes);
                        }
                    }
                }
            }

        /// <summary>
        /// The letter at 0-based position i is worth i+1. An x3 or x2 cell multiplies only that
        /// letter's value. A c3 or c2 cell counts plain but multiplies the whole total at the end,
        /// by 6 if both are on the path. Example over three cells with x2 on the second: 1 + 2*2 +
        /// 3 = 8; with c3 on any one cell instead: (1+2+3)*3 = 18.
        /// </summary>
        private WordRec NewWord(string str, List<int> startWordIndexes)
            {
            int points = 0;
            bool flag3 = false;
            bool flag2 = false;

            for (int i = 0; i < startWordIndexes.Count; i++)
                {
                if (Graph[startWordIndexes[i]].mult == "x3")
                    {
                    points += (i + 1) * 3;
                    }
                else if (Graph[startWordIndexes[i]].mult == "x2")
                    {
                    points += (i + 1) * 2;
                    }
                else if (Graph[startWordIndexes[i]].mult == "c3")
                    {
                    points += (i + 1);
                    flag3 = true;
                    }
                else if (Graph[startWordIndexes[i]].mult == "c2")
                    {
                    points += (i + 1);
                    flag2 = true;
                    }
                else
                    {
                    points += (i + 1);
                    }
                }

            if (flag3)
                {
                points *= 3;
                }
            if (flag2)
                {
                points *= 2;
                }

            return new WordRec(str, str.Length, points, startWordIndexes);
            }

        /// <summary>
        /// Sorts ascending by points, so that DiscardDuplicates, which keeps the copy nearest the
        /// end, keeps each word's highest-scoring path.
        /// </summary>
        public void FirstSortWords()
            {
            Words.Sort(delegate (WordRec a, WordRec b)
            {
                return a.Points.CompareTo(b.Points);
            });
            }

        public void DiscardDuplicates()
            {
            HashSet<string> uniqueWords = new HashSet<string>();

            // Walks backwards so that RemoveAt never shifts entries still to be visited; the first
            // copy met from the end is the one kept.
            for (int i = Words.Count - 1; i > -1; i--)
                {
                if (uniqueWords.Contains(Words[i].Word))
                    {
                    Words.RemoveAt(i);
                    }
                else
                    {
                    uniqueWords.Add(Words[i].Word);
                    }
                }
            }

        /// <summary>
        /// Sorts by the chosen option and returns the matching column code. A Sort value that
        /// matches none of the four cases, such as null, leaves Words in its current order and
        /// returns ColPointsAndLengths.
        /// </summary>
        public int SortWords()
            {
            switch (Params.Sort)
                {
                case Const.SortLengthDown:
                    {
                    Words.Sort(delegate (WordRec a, WordRec b)
                    {
                        return b.Len.CompareTo(a.Len);
                    });
                    return Const.ColLengths;
                    }
                case Const.SortLengthUp:
                    {
                    Words.Sort(delegate (WordRec a, WordRec b)
                    {
                        return a.Len.CompareTo(b.Len);
                    });
                    return Const.ColLengths;
                    }
                case Const.SortPointsDown:
                    {
                    Words.Sort(delegate (WordRec a, WordRec b)
                    {
                        return b.Points.CompareTo(a.Points);
                    });
                    return Const.ColPoints;
                    }
                case Const.SortPointsUp:
                    {
                    Words.Sort(delegate (WordRec a, WordRec b)
                    {
                        return a.Points.CompareTo(b.Points);
                    });
                    return Const.ColPoints;
                    }
                default:
                    {
                    return Const.ColPointsAndLengths;
                    }
                }
            }

        #endregion

        #endregion
        }
    }
