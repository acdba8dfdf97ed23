/*
 * Searches a 5x5 grid in which each cell can hold several letters. FormGraph gathers each cell's
 * letters from five 25-entry layers of Params.Letters and marks the bonus cells. ComputeWords then
 * tests every candidate under a two-letter key with a breadth-first walk over the same eight-way
 * adjacency as Field, adding one scored entry per complete path. After FirstSortWords and
 * DiscardDuplicates, GroupWords keeps the top words, clusters them by a shared tail of letters on
 * the same cells, rates the clusters and rebuilds Words group by group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace WordSearchAssistant.classes
    {
    public class FieldGraal
        {
        #region Свойства

        public FindInput Params { get; set; }

        private List<GraphElGraal> Graph { get; set; }
        public List<WordRec> Words { get; set; }

        #endregion

        #region Конструктор

        public FieldGraal(FindInput findInput)
            {
            // Uses the same adjacency as Field: index row*5 + column with eight-way neighbours.
            // Each cell starts with an empty letter list and no mark.
            List<GraphElGraal> graph = new();

            graph.Add(new GraphElGraal(new(), "", new[] { 1, 5, 6 } ));
            graph.Add(new GraphElGraal(new(), "", new[] { 0, 2, 5, 6, 7 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 1, 3, 6, 7, 8 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 2, 4, 7, 8, 9 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 3, 8, 9 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 0, 1, 6, 10, 11 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 0, 1, 2, 5, 7, 10, 11, 12 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 1, 2, 3, 6, 8, 11, 12, 13 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 2, 3, 4, 7, 9, 12, 13, 14 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 3, 4, 8, 13, 14 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 5, 6, 11, 15, 16 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 5, 6, 7, 10, 12, 15, 16, 17 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 6, 7, 8, 11, 13, 16, 17, 18 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 7, 8, 9, 12, 14, 17, 18, 19 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 8, 9, 13, 18, 19 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 10, 11, 16, 20, 21 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 10, 11, 12, 15, 17, 20, 21, 22 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 11, 12, 13, 16, 18, 21, 22, 23 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 12, 13, 14, 17, 19, 22, 23, 24 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 13, 14, 18, 23, 24 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 15, 16, 21 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 15, 16, 17, 20, 22 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 16, 17, 18, 21, 23 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 17, 18, 19, 22, 24 }));
            graph.Add(new GraphElGraal(new(), "", new[] { 18, 19, 23 }));

            Graph = graph;
            Params = findInput;
            Words = new List<WordRec>();
            }

        #endregion

        #region Методы

        #region Поиск слов

        /// <summary>
        /// Needs Params.Letters to hold at least 125 entries: cell i takes entries i, i+25, i+50,
        /// i+75 and i+100. The HashSet drops repeats, so a cell whose five layers hold the same
        /// letter ends up with a single-element list. Marks follow the same rules as
        /// Field.FormGraph: at most one per cell, with c3 taking precedence over c2, x3 and x2.
        /// </summary>
        public void FormGraph()
            {
            for (int i = 0; i < Graph.Count; i++)
                {
                HashSet<string> letters = new();
                letters.Add(Params.Letters[i]);
                letters.Add(Params.Letters[i + 25]);
                letters.Add(Params.Letters[i + 50]);
                letters.Add(Params.Letters[i + 75]);
                letters.Add(Params.Letters[i + 100]);
                Graph[i].Letters = letters.ToList();
                
                if (i == Params.C3)
                    {
                    Graph[i].Mult = "c3";
                    }
                else if (i == Params.C2)
                    {
                    Graph[i].Mult = "c2";
                    }
                else if (i == Params.X3)
                    {
                    Graph[i].Mult = "x3";
                    }
                else if (i == Params.X2)
                    {
                    Graph[i].Mult = "x2";
                    }
                }
            }

        /// <summary>
        /// The nested loops cover every letter on every cell, every neighbour, and every letter on
        /// that neighbour; each pair of letters forms a key into Params.Dictionary. Cancellation is
        /// checked after each such pair and returns false; finishing all cells returns true.
        /// </summary>
        public bool ComputeWords(BackgroundWorker backgroundWorker = null)
            {
            for (int i = 0; i < Graph.Count; i++)
                {
                for (int j = 0; j < Graph[i].Letters.Count; j++)
                    {
                    for (int k = 0; k < Graph[i].Neighbors.Length; k++)
                        {
                        for (int l = 0; l < Graph[Graph[i].Neighbors[k]].Letters.Count; l++)
                            {
                            string startWord = Graph[i].Letters[j] + Graph[Graph[i].Neighbors[k]].Letters[l];
                            if (Params.Dictionary.ContainsKey(startWord))
                                {
                                foreach(var word in Params.Dictionary[startWord])
                                    {
                                    // Two-character entries are skipped, so a two-letter word is
                                    // never added. The key lookup is taken as matching the first
                                    // two characters, so the walk checks characters from index 2
                                    // onward.
                                    if (word.Length != 2)
                                        {
                                        // nodes holds every partial path that spells the first m
                                        // characters. Each round extends each path to every
                                        // unvisited neighbour of its last cell whose letters
                                        // include character m, so one word can branch into several
                                        // paths. Example: if character 2 appears on two free
                                        // neighbours, the single starting path becomes two.
                                        List<Node> nodes = new List<Node>();
                                        nodes.Add(new Node(word, 1, new List<int>() { i, Graph[i].Neighbors[k] }));

                                        List<Node> nodesNext = new List<Node>();
                              
                                        for (int m = 2; m < word.Length; m++)
                                            {
                                            // An empty round means no path can spell the word, so
                                            // the remaining characters are not tried.
                                            if (nodes.Count == 0)
                                                {
                                                break;
                                                }

                                            foreach(Node node in nodes)
                                                {
                                                var searchLetter = node.Word.Substring(m, 1);
                                                // Except removes cells already on the path, so no
                                                // cell is used twice within one word.
                                                foreach (int index in Graph[node.Path[node.Path.Count-1]].Neighbors.Except(node.Path))
                                                    {
                                                    if(Graph[index].Letters.Contains(searchLetter))
                                                        {
                                                        List<int> path = new List<int>();

                                                        for (int n = 0; n < node.Path.Count; n++)
                                                            {
                                                            path.Add(node.Path[n]);
                                                            }
                                                        path.Add(index);

                                                        nodesNext.Add(new Node(word, m + 1, path));
                                                        }
                                                    }
                                                }

                                            nodes = nodesNext;
                                            nodesNext = new List<Node>();
                                            }

                                        // Each surviving path becomes its own entry, so a word
                                        // reachable by two routes is added twice until
                                        // DiscardDuplicates runs.
                                        if(nodes.Count!=0)
                                            {
                                            foreach (var node in nodes)
                                                {
                                                Words.Add(NewWord(word, node.Path));
                                                }
                                            }
                                        }
                                    }
                                }

                            if (backgroundWorker != null && backgroundWorker.CancellationPending)
                                {
                                return false;
                                }
                            }
                        }
                    }
                    
                // h is 0.25, and every integer i is a multiple of it, so progress is reported
                // after each cell as 4, 8 and so on up to 100.
                double h = Graph.Count / 100d;
                if (i % h == 0 && backgroundWorker != null && backgroundWorker.WorkerReportsProgress)
                    {
                    backgroundWorker.ReportProgress((int)Math.Round((i + 1) / h));
                    }
                }

            return true;
            }

        /// <summary>
        /// Scores the path from its end: the cell at index i is worth path.Count - i, so the last
        /// cell walked is worth 1. x3 and x2 multiply one cell's value, while c3 and c2 multiply
        /// the total, by 6 if both are present. The string and path are then reversed, so the
        /// returned entry is numbered from its start, as in Field. Example: for three cells with x3
        /// on the first cell walked, the score is 3*3 + 2 + 1 = 12, and that cell ends up last in
        /// the returned word.
        /// </summary>
        private WordRec NewWord(string str, List<int> path)
            {
            int points = 0;
            bool flag3 = false;
            bool flag2 = false;

            for (int i = 0; i < path.Count; i++)
                {
                if (Graph[path[i]].Mult == "x3")
                    {
                    points += (path.Count - i) * 3;
                    }
                else if (Graph[path[i]].Mult == "x2")
                    {
                    points += (path.Count - i) * 2;
                    }
                else if (Graph[path[i]].Mult == "c3")
                    {
                    points += (path.Count - i);
                    flag3 = true;
                    }
                else if (Graph[path[i]].Mult == "c2")
                    {
                    points += (path.Count - i);
                    flag2 = true;
                    }
                else
                    {
                    points += (path.Count - i);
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

            str = new string(str.Reverse().ToArray());

            // List.Reverse works in place, so the caller's path list is reversed as well;
            // ComputeWords does not read that list afterwards.
            path.Reverse();

            return new WordRec(str, str.Length, points, path);
            }

        /// <summary>
        /// Sorts ascending by points, so DiscardDuplicates, which keeps the copy nearest the end,
        /// keeps each word's best path.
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

            // Walks backwards so that removals never shift unvisited entries; the copy nearest the
            // end is the one that survives.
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
        /// Expects Words to be sorted ascending by points with duplicates removed, because it takes
        /// the last NumberWords entries as the best ones. Each weight is divided by the sum of all
        /// four; at the defaults of 25, each becomes 0.25.
        /// </summary>
        public void GroupWords()
            {
            // Группировка слов для режима Грааль
            int N = Params.NumberWords;
            int m = Params.MMin;
            int k = Params.KMin;
            int sumWeight = Params.WeightValueNumberWords + Params.WeightValueLengthWords + Params.WeightValuePointsWords + Params.WeightValuePointsLetter;
            double wN = Params.WeightValueNumberWords / (double)sumWeight;
            double wK = Params.WeightValueLengthWords / (double)sumWeight;
            double wO = Params.WeightValuePointsWords / (double)sumWeight;
            double wB = Params.WeightValuePointsLetter / (double)sumWeight;

            List<WordRec> wordsList;
            // When Words has N or fewer entries, wordsList is Words itself. It is read only before
            // Words.Clear below, so clearing does not affect the grouping.
            if (Words.Count > N)
                {
                wordsList = Words.GetRange(Words.Count - N, N);
                }
            else
                {
                wordsList = Words;
                }

            // Для каждой группы вычислить рейтинг, учитывающий число слов, длина слов, очки за слова, и очки за буквы
            bool flag = true;
            // r is the length of the shared tail that defines a group. It starts at 12 and drops
            // by one while fewer than k keys reach m words, stopping at 5: at r = 6 it still drops
            // to 5, and at r = 5 the loop ends whatever the count. Example with m = 15 and k = 4:
            // if only two keys reach 15 words at r = 12, r becomes 11 and the counting is
            // repeated.
            int r = 12;
            Dictionary<string, int> dictionGroup = new Dictionary<string, int>();
            string dictKey;
            while (flag)
                {
                dictionGroup.Clear();
                foreach (var word in wordsList)
                    {
                    if (word.Path.Count >= r)
                        {
                        // The key pairs each of the last r characters with the cell index at the
                        // same distance from the end of the path. Two words therefore share a
                        // group only if they end in the same letters on the same cells.
                        dictKey = "";
                        for (int j = 0; j < r; j++)
                            {
                            dictKey += word.Word.Substring(word.Word.Length - r + j, 1) + word.Path[word.Path.Count - r + j].ToString();
                            }

                        if (dictionGroup.ContainsKey(dictKey))
                            {
                            dictionGroup[dictKey] += 1;
                            }
                        else
                            {
                            dictionGroup[dictKey] = 1;
                            }
                        }
                    }

                int countGroup = 0;
                foreach (string key in dictionGroup.Keys)
                    {
                    if (dictionGroup[key] >= m)
                        {
                        countGroup++;
                        }
                    }

                if (countGroup >= k)
                    {
                    flag = false;
                    }
                else
                    {
                    if (r >= 6)
                        {
                        r--;
                        }
                    else
                        {
                        flag = false;
                        }
                    }
                }

            // Groups are built from the keys of the final pass, so they use the last value of r,
            // even when that pass fell short of k groups.
            List<GroupGraal> groups = new List<GroupGraal>();
            List<string> groupKeys = new List<string>();
            foreach (var groupKey in dictionGroup.Keys)
                {
                groupKeys.Add(groupKey);
                groups.Add(new GroupGraal(groupKey));
                }

            int indexGroup;
            foreach(WordRec word in wordsList)
                {
                // Words shorter than r fall into no group and are left out of the rebuilt Words
                // list.
                if (word.Word.Length >= r)
                    {
                    dictKey = "";
                    for (int j = 0; j < r; j++)
                        {
                        dictKey += word.Word.Substring(word.Word.Length - r + j, 1) + word.Path[word.Path.Count - r + j].ToString();
                        }

                    indexGroup = groupKeys.IndexOf(dictKey);
                    groups[indexGroup].Words.Add(word);
                    groups[indexGroup].NumberWords += 1;
                    groups[indexGroup].NumberLetters += word.Len;
                    groups[indexGroup].NumberPoints += word.Points;
                    }
                }

            // Each factor is capped at 1: pN is words/m, pK is r divided by the average length
            // when that average exceeds r, pO is average points per word/1000, and pB is average
            // points per letter/100. Example with m = 15, r = 12 and all weights at 0.25: 10 words
            // of average length 13, with 500 points per word and 40 per letter, give 0.25*(0.667 +
            // 0.923 + 0.5 + 0.4), about 0.62.
            foreach (GroupGraal group in groups)
                {
                group.AverageLengthWords = group.NumberLetters / (double)group.NumberWords;
                group.AveragePointsOnWord = group.NumberPoints / (double)group.NumberWords;
                group.AveragePointsOnLetter = group.NumberPoints / (double)group.NumberLetters;
                double pN;
                if (group.NumberWords >= m)
                    {
                    pN = 1;
                    }
                else
                    {
                    pN = group.NumberWords / (double)m;
                    }
                double pK;
                if (group.AverageLengthWords <= r)
                    {
                    pK = 1;
                    }
                else
                    {
                    pK = r / group.AverageLengthWords;
                    }
                double pO;
                if (group.AveragePointsOnWord >= 1000)
                    {
                    pO = 1;
                    }
                else
                    {
                    pO = group.AveragePointsOnWord / 1000;
                    }

                double pB;
                if (group.AveragePointsOnLetter >= 100)
                    {
                    pB = 1;
                    }
                else
                    {
                    pB = group.AveragePointsOnLetter / 100;
                    }

                group.Total = pN * wN + pK * wK + pO * wO + pB * wB;
                }

            groups.Sort(delegate (GroupGraal a, GroupGraal b)
            {
                return b.Total.CompareTo(a.Total);
            });

            // Groups are added best-first, each sorted by descending points, and IndexOfGroup
            // alternates between 0 and 1 by the group's rank.
            Words.Clear();
            for (int i = 0; i < groups.Count; i++)
                {
                groups[i].Words.Sort(delegate (WordRec a, WordRec b)
                {
                    return b.Points.CompareTo(a.Points);
                });

                for (int j = 0; j < groups[i].Words.Count; j++)
                    {
                    groups[i].Words[j].IndexOfGroup = i % 2;
                    }
                Words.AddRange(groups[i].Words);
                }
            }

        #endregion

        #endregion
        }
    }
