/*
 * Shared constants for the application: file and folder names, the mode, input and sort option
 * strings with their defaults, the scoring and grouping defaults, and the pixel layout of the grid
 * and its controls. Some option strings are also compared in code. FindInput switches on the mode
 * constants and Field.SortWords switches on the sort constants, so editing one of these strings
 * changes which branch those switches take. The list beside each group of strings fixes the order
 * in which the options are enumerated.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WordSearchAssistant.classes
    {
    public static class Const
        {
        public const string SettingsFile = "settings.json";
        public const string ActivationKeyFile = "ActivationKey.json";

        public const string Dictionary = @"dict\dictionary.csv";
        public const string DictionaryDel = @"dict\dictionary_del.csv";
        public const string PersonalDictionary = @"dict\personal_dictionary.csv";
        public const string PersonalDictionaryDel = @"dict\personal_dictionary_del.csv";

        public const string DirLog = "Log";

        public const string HelpFile = "WordSearchAssistant.chm";

        public const string VersionDemo = "Демо-версия";
        public const string VersionTrial = "Trial-версия";
        public const string VersionFull = "Полная версия";

        public const string ModeKz = "КЗ";
        public const string ModeLk = "Лички";
        public const string ModeGraal = "Грааль";
        public const string ModeTour = "Турнир";
        /// <summary>
        /// Built from the constants above, so the list entries are the same strings that
        /// FindInput's switch matches.
        /// </summary>
        public static readonly List<string> ModesList = new List<string> { ModeKz, ModeLk, ModeGraal, ModeTour };

        public const string InputManual = "Ручной";
        public const string InputScreenshot = "Скриншоты";
        public static readonly List<string> InputList = new List<string> { InputManual, InputScreenshot };

        /// <summary>
        /// Each default is an alias of a listed option, so a default is always one of the choices
        /// in its list.
        /// </summary>
        public const string DefaultMode = ModeKz;
        public const string DefaultInput = InputManual;


        public const int DefaultScreenshotNumber = 100;


        /// <summary>
        /// Defaults that match the parameters FieldGraal.GroupWords reads: the word cap, the
        /// minimum group size and the minimum group count. With all four weights at 25, GroupWords
        /// divides each by their sum of 100, giving 0.25 apiece.
        /// </summary>
        public const int DefaultNumberWords = 500;
        public const int DefaultMMin = 15;
        public const int DefaultKMin = 4;
        public const int DefaultWeightValueNumberWords = 25;
        public const int DefaultWeightValueLengthWords = 25;
        public const int DefaultWeightValuePointsWords = 25;
        public const int DefaultWeightValuePointsLetter = 25;

        /// <summary>
        /// A length setting is written either as a range such as 2-7 or as a comma-separated list;
        /// the KZ default is an empty string.
        /// </summary>
        public const string DefaultLengthKz = "";
        public const string DefaultLengthLk = "2-7";
        public const string DefaultLengthTour = "4, 6, 8, 10, 12, 14";
        public const string DefaultLengthGraal = "8-13";
        /// <summary>
        /// Runs from 2 through 25. A path in Field never reuses a cell, so a word can span at most
        /// the grid's 25 cells.
        /// </summary>
        public static readonly List<int> AllLengths = new List<int> { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25 };


        public const string DefaultSortKz = SortPointsDown;
        public const string DefaultSortLk = SortPointsDown;
        public const string DefaultSortTour = SortLengthDown;

        /// <summary>
        /// Field.SortWords switches on these exact strings; any other value falls to its default
        /// branch and leaves the word list unsorted.
        /// </summary>
        public const string SortLengthUp = "по длине слов (возр.)";
        public const string SortLengthDown = "по длине слов (убыв.)";
        public const string SortPointsUp = "по кол-ву очков (возр.)";
        public const string SortPointsDown = "по кол-ву очков (убыв.)";
        public static readonly List<string> SortList = new List<string> { SortLengthUp, SortLengthDown, SortPointsUp, SortPointsDown };

        /// <summary>
        /// Column codes returned by Field.SortWords: ColLengths for length sorts, ColPoints for
        /// point sorts, and ColPointsAndLengths when no sort matched.
        /// </summary>
        public const int ColPoints = 0;
        public const int ColLengths = 1;
        public const int ColPointsAndLengths = 2;



        public static readonly List<string> DefaultEndsGraalList = new List<string> { "ирование", "ить", "ать", "нный", "ческий" };


        public const int FontSize = 30;
        public static readonly FontWeight FontWeight = FontWeights.Medium;

        /// <summary>
        /// Holds 25 coordinate pairs listed row by row, five to a row, with each coordinate
        /// stepping by 64, the same value as CellBorderWidth.
        /// </summary>
        public static readonly int[,] Cells = new int[,] {
            {9,47} ,{73,47} ,{137,47} ,{201,47} ,{265,47} ,
            {9,111},{73,111},{137,111},{201,111},{265,111},
            {9,175},{73,175},{137,175},{201,175},{265,175},
            {9,239},{73,239},{137,239},{201,239},{265,239},
            {9,303},{73,303},{137,303},{201,303},{265,303}
        };
        public const int CellBorderWidth = 64;


        public const int LetterBorderWidth = 64;
        public const int LetterSelectedWidth = 48;

        public static readonly Brush SelectColorFill = Brushes.Blue;
        public static readonly Brush SelectColorStroke = Brushes.White;

        public static readonly Brush SelectColorFirst = Brushes.Coral;
        public static readonly Brush SelectColorLetter = Brushes.White;


        public static readonly string[] Alphabet = new string[] { "а", "б", "в", "г", "д", "е", "ж", "з", "и", "й", "к", "л", "м", "н", "о", "п", "р", "с", "т", "у", "ф", "х", "ц", "ч", "ш", "щ", "ъ", "ы", "ь", "э", "ю", "я", "ш", "щ", "о", "э" };

        public static readonly int[,] Cxs = new int[,]
        {
            {57,375},{116,375},{175,375},{234,375}
        };
        public const int CxBorderWidth = 48;

        /// <summary>
        /// Holds five pairs on a single row, with x stepping by 64; each is sized by the two layer
        /// constants below.
        /// </summary>
        public static readonly int[,] Layers = new int[,]
        {
            {12,5},{76,5},{140,5},{204,5},{268,5}
        };
        public const int LayerBorderWidth = 58;
        public const int LayerBorderHeight = 36;
        }
    }
