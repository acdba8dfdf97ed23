/*
 * Tests Field on a 5 × 5 grid given row by row. The Search helper runs FormGraph, ComputeWords,
 * FirstSortWords, DiscardDuplicates and SortWords in that order and returns the words with the
 * column that SortWords reports. The cases cover letter and word multipliers, adjacency and single
 * use of cells, one word found on two paths, the five sort choices, and stopping on a cancelled
 * worker.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WordSearchAssistant.classes;
using Xunit;

namespace WordSearchAssistant.Tests
{
    public class FieldTests
    {
        // The steps bgwFind_DoWork runs for КЗ, Лички and Турнир.
        private static (List<WordRec> Words, int Column) Search(FindInput input)
        {
            var field = new Field(input);
            field.FormGraph();
            // The worker is never cancelled, so ComputeWords is expected to run to the end and
            // return true.
            Assert.True(field.ComputeWords(new BackgroundWorker()));
            field.FirstSortWords();
            field.DiscardDuplicates();
            int column = field.SortWords();
            return (field.Words, column);
        }

        [Fact]
        public void Search_ListsGridWordsWithPointsSortedByPoints()
        {
            var input = Input.Find(Input.Grid("кот.." + "....." + "....." + "....." + "....."),
                new[] { "кот", "кон", "ток", "от" }, "по кол-ву очков (убыв.)", x3: 2);

            // кон cannot be spelled because the grid has no н, so three of the four words come
            // back.
            var (words, column) = Search(input);

            // x3 on "т" (cell 2): кот 1 + 2 + 9, ток 3 + 2 + 3, от 1 + 6.
            Assert.Equal(new[] { "кот", "ток", "от" }, words.Select(w => w.Word));
            Assert.Equal(new[] { 12, 8, 7 }, words.Select(w => w.Points));
            // Path lists cell indices in letter order, here the top row from the left.
            Assert.Equal(new[] { 0, 1, 2 }, words[0].Path);
            Assert.Equal(Const.ColPoints, column);
        }

        [Fact]
        public void Search_FollowsOnlyAdjacentUnusedCells()
        {
            // о (1) touches с (6) diagonally but not т (3); the one к cannot be used twice.
            var input = Input.Find(Input.Grid("ко.т." + ".с..." + "....." + "....." + "....."),
                new[] { "кот", "кос", "кок" });

            Assert.Equal(new[] { "кос" }, Search(input).Words.Select(w => w.Word));
        }

        [Fact]
        public void Search_MultipliesLettersAndTheWholeWord()
        {
            // x2 doubles the second letter; c3 and c2 on the path multiply the sum by 6.
            var input = Input.Find(Input.Grid("кот.." + "....." + "....." + "....." + "....."),
                new[] { "кот" }, c3: 0, c2: 2, x2: 1);

            // c3 on cell 0 and c2 on cell 2 give 3 × 2 = 6, and x2 on cell 1 turns the о's 2 into
            // 4, so the score is 8 × 6 = 48.
            Assert.Equal((1 + 4 + 3) * 6, Search(input).Words.Single().Points);
        }

        [Fact]
        public void Search_KeepsAWordOnTwoPathsOnceWithTheHigherScore()
        {
            var input = Input.Find(Input.Grid("кот.." + ".т..." + "....." + "....." + "....."),
                new[] { "кот" }, x3: 6);

            // т sits at cells 2 and 6, so кот is found twice: through cell 2 it scores 1 + 2 + 3 =
            // 6, through the tripled cell 6 it scores 1 + 2 + 9 = 12, and only the second survives
            // DiscardDuplicates.
            var word = Search(input).Words.Single();

            Assert.Equal(12, word.Points);
            Assert.Equal(new[] { 0, 1, 6 }, word.Path);
        }

        [Fact]
        public void SortWords_OrdersBySortAndNamesTheColumn()
        {
            var cases = new (string Sort, string[] Order, int Column)[]
            {
                ("по длине слов (убыв.)", new[] { "кошка", "дом", "ум" }, Const.ColLengths),
                ("по длине слов (возр.)", new[] { "ум", "дом", "кошка" }, Const.ColLengths),
                ("по кол-ву очков (убыв.)", new[] { "дом", "ум", "кошка" }, Const.ColPoints),
                ("по кол-ву очков (возр.)", new[] { "кошка", "ум", "дом" }, Const.ColPoints),
                (null, new[] { "ум", "кошка", "дом" }, Const.ColPointsAndLengths),
            };
            // A null sort gives the combined order ум, кошка, дом, which follows neither the
            // lengths nor the points alone.
            foreach (var (sort, order, column) in cases)
            {
                // With no grid and an empty dictionary, SortWords reorders only the Words set
                // here, each given as word, length, points and an empty path.
                var field = new Field(Input.Find(null, new string[0], sort))
                {
                    Words = new List<WordRec>
                    {
                        new("ум", 2, 20, new List<int>()),
                        new("кошка", 5, 15, new List<int>()),
                        new("дом", 3, 30, new List<int>()),
                    }
                };

                Assert.Equal(column, field.SortWords());
                Assert.Equal(order, field.Words.Select(w => w.Word));
            }
        }

        [Fact]
        public void ComputeWords_ReturnsFalseOnceCancelled()
        {
            var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            // As in the Грааль test, cancellation is pending before ComputeWords starts.
            worker.CancelAsync();
            var field = new Field(Input.Find(Input.Grid("кот.." + "....." + "....." + "....." + "....."), new[] { "кот" }));
            field.FormGraph();

            Assert.False(field.ComputeWords(worker));
        }
    }
}
