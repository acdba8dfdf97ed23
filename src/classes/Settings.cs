/*
 * Holds the user's options: default mode and input, FTP targets, screenshot folder and number,
 * allowed word lengths per mode, sort choices, a Graal endings filter and numeric weights. Each
 * length option is kept twice, as the typed text and as the List<int> that Support.LengthToList
 * parses from it; the endings likewise pair a text with a list. The constructor fills everything
 * from Const defaults. UpdateSettings copies values back from a SettingsWindow and reports the
 * first invalid field as a numeric code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows.Controls.Primitives;
using WordSearchAssistant.windows;

namespace WordSearchAssistant.classes
{
    public class Settings
    {
        public string Mode { get; set; }
        public string Input { get; set; }
        public ObservableCollection<FtpEl> FtpList { get; set; }
        public string ScreenshotFolder { get; set; }
        public int ScreenshotNumber { get; set; }
        public string LengthKz { get; set; }
        public string LengthLk { get; set; }
        public string LengthTour { get; set; }
        public string LengthGraal { get; set; }
        public List<int> LengthKzList { get; set; }
        public List<int> LengthLkList { get; set; }
        public List<int> LengthTourList { get; set; }
        public List<int> LengthGraalList { get; set; }
        public string SortKz { get; set; }
        public string SortLk { get; set; }
        public string SortTour { get; set; }
        public List<string> EndsGraalList { get; set; }
        public string EndsGraal { get; set; }
        public int NumberWords { get; set; }
        public int MMin { get; set; }
        public int KMin { get; set; }
        public int WeightValueNumberWords { get; set; }
        public int WeightValueLengthWords { get; set; }
        public int WeightValuePointsWords { get; set; }
        public int WeightValuePointsLetter { get; set; }

        /// <summary>
        /// The length lists are derived from their default texts. Endings work the other way round:
        /// the list is the source, and GetEndsGraal builds the newline-joined text from it. The
        /// screenshot folder is a Screenshots subfolder beside the running assembly.
        /// </summary>
        public Settings()
        {
            Mode = Const.DefaultMode;
            Input = Const.DefaultInput;
            FtpList = new ObservableCollection<FtpEl>();
            FtpList.Add(new FtpEl { FtpName = "Пикачу", FtpIp = "192.168.0.101", FtpPort = "2221", FtpPath = "\\Camera\\Screenshots\\" });
            ScreenshotFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Screenshots";
            ScreenshotNumber = Const.DefaultScreenshotNumber;
            LengthKz = Const.DefaultLengthKz;
            LengthLk = Const.DefaultLengthLk;
            LengthTour = Const.DefaultLengthTour;
            LengthGraal = Const.DefaultLengthGraal;
            LengthKzList = Support.LengthToList(LengthKz);
            LengthLkList = Support.LengthToList(LengthLk);
            LengthTourList = Support.LengthToList(LengthTour);
            LengthGraalList = Support.LengthToList(LengthGraal);
            SortKz = Const.DefaultSortKz;
            SortLk = Const.DefaultSortLk;
            SortTour = Const.DefaultSortTour;
            EndsGraalList = Const.DefaultEndsGraalList;
            EndsGraal = Support.GetEndsGraal(EndsGraalList);
            NumberWords = Const.DefaultNumberWords;
            MMin = Const.DefaultMMin;
            KMin = Const.DefaultKMin;
            WeightValueNumberWords = Const.DefaultWeightValueNumberWords;
            WeightValueLengthWords = Const.DefaultWeightValueLengthWords;
            WeightValuePointsWords = Const.DefaultWeightValuePointsWords;
            WeightValuePointsLetter = Const.DefaultWeightValuePointsLetter;
        }

        /// <summary>
        /// Returns 0 on success and 5 if the screenshot number is not an integer. It returns 1 to 4
        /// for the first of the KZ, LK, Tour and Graal length texts that parses to an empty list,
        /// and 6 if any count or weight field is not an integer. Checks run in that order and stop
        /// at the first failure, so fields assigned before it keep their new values.
        /// </summary>
        public int UpdateSettings(SettingsWindow settingsWindow)
        {
            Mode = (string)settingsWindow.ComboBoxDefaultMode.SelectedItem;
            Input = (string)settingsWindow.ComboBoxDefaultInput.SelectedItem;
            ScreenshotFolder = settingsWindow.TextBoxScreenshotsFolder.Text;
            try
            {
                // An empty box is stored as -1 rather than treated as an error.
                if (settingsWindow.TextBoxScreenshotNumber.Text == "")
                    ScreenshotNumber = -1;
                else
                    ScreenshotNumber = int.Parse(settingsWindow.TextBoxScreenshotNumber.Text);
            }
            catch (Exception)
            {
                return 5;
            }
            // The text is stored even when it fails to parse. Empty text never fails here, because
            // LengthToList maps it to Const.AllLengths.
            LengthKz = settingsWindow.TextBoxLengthKz.Text;
            LengthKzList = Support.LengthToList(LengthKz);
            if (LengthKzList.Count == 0)
                return 1;
            LengthLk = settingsWindow.TextBoxLengthLk.Text;
            LengthLkList = Support.LengthToList(LengthLk);
            if (LengthLkList.Count == 0)
                return 2;
            LengthTour = settingsWindow.TextBoxLengthTour.Text;
            LengthTourList = Support.LengthToList(LengthTour);
            if (LengthTourList.Count == 0)
                return 3;
            LengthGraal = settingsWindow.TextBoxLengthGraal.Text;
            LengthGraalList = Support.LengthToList(LengthGraal);
            if (LengthGraalList.Count == 0)
                return 4;
            SortKz = (string)settingsWindow.ComboBoxSortKz.SelectedItem;
            SortLk = (string)settingsWindow.ComboBoxSortLk.SelectedItem;
            SortTour = (string)settingsWindow.ComboBoxSortTour.SelectedItem;
            EndsGraal = settingsWindow.TextBoxEndGraal.Text;
            // Endings are not validated; blank lines are dropped from the list.
            EndsGraalList = Support.EndsToList(EndsGraal);
            try
            {
                // int.Parse throws on empty or non-numeric text, so any blank box here yields code
                // 6, and the fields after it keep their old values.
                NumberWords = int.Parse(settingsWindow.TextBoxNumberWords.Text);
                MMin = int.Parse(settingsWindow.TextBoxMMin.Text);
                KMin = int.Parse(settingsWindow.TextBoxKMin.Text);

                WeightValueNumberWords = int.Parse(settingsWindow.TextBoxWeightValueNumberWords.Text);
                WeightValueLengthWords = int.Parse(settingsWindow.TextBoxWeightValueLengthWords.Text);
                WeightValuePointsWords = int.Parse(settingsWindow.TextBoxWeightValuePointsWords.Text);
                WeightValuePointsLetter = int.Parse(settingsWindow.TextBoxWeightValuePointsLetter.Text);
            }
            catch (Exception)
            {
                return 6;
            }
            return 0;
        }
    }
}
