/*
 * Tests FieldGraal on a 100-cell board made of four 25-cell layers, most of them empty, with a
 * dictionary that holds the words reversed. One test runs the whole pipeline in the order the
 * class needs, FormGraph before ComputeWords and GroupWords last, and checks the words, scores,
 * paths and groups. Another shows GroupWords removing short words, and the third shows
 * ComputeWords stopping on a worker whose cancellation is already pending.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WordSearchAssistant.classes;
using Xunit;

namespace WordSearchAssistant.Tests
{
    public class FieldGraalTests
    {
        // Layer 0 spells давать and вставать through the same "авать" cells and кошка below
        // them; the ш of кошка is on layer 2 only.
        private static readonly string[] Layers = Input.Grid("дтсв." + ".ават" + "....ь" + "ко..." + ".ка..")
            .Concat(Input.Grid(new string('.', 25)))
            .Concat(Input.Grid(new string('.', 20) + "ш...."))
            .Concat(Input.Grid(new string('.', 50)))
            .ToArray();

        // LoadDictionary keys Грааль words reversed, by their first two letters.
        private static FindInput Graal(params string[] words)
        {
            return Input.Find(Layers, words.Select(word => new string(word.Reverse().ToArray())), x3: 14);
        }

        [Fact]
        public void Search_FindsWordsAcrossLayersAndGroupsThemByEnding()
        {
            var field = new FieldGraal(Graal("давать", "вставать", "кошка"));
            field.FormGraph();
            Assert.True(field.ComputeWords(new BackgroundWorker()));
            field.FirstSortWords();
            field.DiscardDuplicates();
            field.GroupWords();

            // x3 on the last letter (cell 14): давать 1 + ... + 5 + 18, вставать 28 + 24.
            Assert.Equal(new[] { "вставать", "давать", "кошка" }, field.Words.Select(w => w.Word));
            // кошка has no multiplier on its path, so its letters score 1 to 5, which sums to 15.
            Assert.Equal(new[] { 52, 33, 15 }, field.Words.Select(w => w.Points));
            Assert.Equal(new[] { 3, 2, 1, 6, 7, 8, 9, 14 }, field.Words[0].Path);
            // The ш is given as 20, its position within layer 2, beside к at 15 and о at 16 of
            // layer 0.
            Assert.Equal(new[] { 15, 16, 20, 21, 22 }, field.Words[2].Path);
            // Both words ending in "авать" share group 0 and come first, the higher score leading,
            // while кошка forms group 1.
            Assert.Equal(new[] { 0, 0, 1 }, field.Words.Select(w => w.IndexOfGroup));
        }

        [Fact]
        public void GroupWords_DropsWordsShorterThanFive()
        {
            var field = new FieldGraal(Graal("кошка", "шок"));
            field.FormGraph();
            field.ComputeWords();
            // шок runs from the ш on layer 2 through о and к on layer 0, and ComputeWords alone
            // keeps it.
            Assert.Contains("шок", field.Words.Select(w => w.Word));

            field.GroupWords();

            Assert.Equal(new[] { "кошка" }, field.Words.Select(w => w.Word));
        }

        [Fact]
        public void ComputeWords_ReturnsFalseOnceCancelled()
        {
            var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            // With WorkerSupportsCancellation set, CancelAsync marks cancellation pending even
            // though the worker never runs; without that flag the call would throw.
            worker.CancelAsync();
            var field = new FieldGraal(Graal("кошка"));
            field.FormGraph();

            Assert.False(field.ComputeWords(worker));
        }
    }
}
