/*
 * Snapshots the main window's current choices into a single object that Field and FieldGraal read
 * during a search. The selected mode determines which dictionary, sort setting and letter array
 * are used. The bonus cell indexes and the grouping settings are copied as they stand.
 */
using WordSearchAssistant.windows;
using System.Collections.Generic;
using System.Windows;

namespace WordSearchAssistant.classes
    {
    public class FindInput
        {
        public string Mode { get; set; }
        public string Sort { get; set; }
        /// <summary>
        /// This property is get-only, so the dictionary chosen in the constructor stays in place
        /// for the life of the object.
        /// </summary>
        public Dictionary<string, HashSet<string>> Dictionary { get; }
        public string[] Letters { get; set; }

        public int C3 { get; set; }
        public int C2 { get; set; }
        public int X3 { get; set; }
        public int X2 { get; set; }

        public int NumberWords { get; set; }
        public int MMin { get; set; }
        public int KMin { get; set; }
        public int WeightValueNumberWords { get; set; }
        public int WeightValueLengthWords { get; set; }
        public int WeightValuePointsWords { get; set; }
        public int WeightValuePointsLetter { get; set; }

        public FindInput(MainWindow mainWindow)
            {
            Mode = (string)mainWindow.ComboBoxMode.SelectedValue;

            // A mode that matches no case leaves Dictionary, Sort and Letters null. The Graal case
            // takes LettersGraal and sets no Sort, so Field.SortWords would fall to its default
            // branch on such an input.
            switch (Mode)
                {
                case Const.ModeKz:
                    Dictionary = mainWindow.DictionaryKz;
                    Sort = mainWindow.Settings.SortKz;
                    Letters = mainWindow.Letters;
                    break;
                case Const.ModeLk:
                    Dictionary = mainWindow.DictionaryLk;
                    Sort = mainWindow.Settings.SortLk;
                    Letters = mainWindow.Letters;
                    break;
                case Const.ModeTour:
                    Dictionary = mainWindow.DictionaryTour;
                    Sort = mainWindow.Settings.SortTour;
                    Letters = mainWindow.Letters;
                    break;
                case Const.ModeGraal:
                    Dictionary = mainWindow.DictionaryGraal;
                    Letters = mainWindow.LettersGraal;
                    break;
                }

            // The bonus indexes and grouping settings are copied regardless of which mode is
            // selected.
            C3 = mainWindow.C3;
            C2 = mainWindow.C2;
            X3 = mainWindow.X3;
            X2 = mainWindow.X2;

            NumberWords = mainWindow.Settings.NumberWords;
            MMin = mainWindow.Settings.MMin;
            KMin = mainWindow.Settings.KMin;
            WeightValueNumberWords = mainWindow.Settings.WeightValueNumberWords;
            WeightValueLengthWords = mainWindow.Settings.WeightValueLengthWords;
            WeightValuePointsWords = mainWindow.Settings.WeightValuePointsWords;
            WeightValuePointsLetter = mainWindow.Settings.WeightValuePointsLetter;
            }
        }
    }
