/*
 * Accumulates words that share the ending End: a list of WordRec entries plus counts, averages and
 * a Total score. The constructor zeroes all of them and leaves them for other code to fill.
 */
using System.Collections.Generic;

namespace WordSearchAssistant.classes
{
    public class GroupGraal
    {
        public string End { get; set; }
        public List<WordRec> Words { get; set; }
        public int NumberWords { get; set; } //здесь и далее - только для слов
        public int NumberLetters { get; set; }
        public int NumberPoints { get; set; }
        public double AverageLengthWords { get; set; }
        public double AveragePointsOnWord { get; set; }
        public double AveragePointsOnLetter { get; set; }
        public double Total { get; set; }


        public GroupGraal(string end)
        {
            End = end;
            Words = new List<WordRec>();
            NumberWords = 0;
            NumberLetters = 0;
            NumberPoints = 0;
            AverageLengthWords = 0;
            AveragePointsOnWord = 0;
            AveragePointsOnLetter = 0;
            Total = 0;
        }
    }
}
