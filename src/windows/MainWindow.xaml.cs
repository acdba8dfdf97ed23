/*
 * Drives a word search over a 5×5 letter grid, and over a 125-cell grid in five layers for the
 * Graal mode. The grid and four marker cells (C3, C2, X3, X2) are entered by typing and clicking
 * on the canvas, or read from screenshots that appear in a watched folder. An FTP worker can
 * download new files from a server into that folder. Four BackgroundWorker instances from the
 * window resources run the long jobs: screenshot recognition fills Letters or LettersGraal and
 * then starts the search, the search builds a Field or FieldGraal and returns a sorted word list,
 * and a separate worker computes multiplier combinations. Start, Find and Clear are meant to run
 * in that order, and Clear resets everything through InitScene. The constructor loads settings and
 * dictionaries, opens a session log and checks an activation key that sets Version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Timers;
using Emgu.CV;
using Emgu.CV.Structure;
using FluentFTP;
using WordSearchAssistant.classes;

namespace WordSearchAssistant.windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Read from Const.SettingsFile in the constructor, or replaced by new Settings() when
        /// reading or parsing throws. Its FtpList feeds the FTP combo box, and its ScreenshotFolder
        /// is the folder both the screenshot worker and the FTP worker use.
        /// </summary>
        public Settings Settings { get; set; }
        /// <summary>
        /// True while manual entry may change the grid: Start sets it for manual input, and Find
        /// and InitScene clear it. The text input and click handlers do nothing while it is false.
        /// Its value at the moment FTP is switched on also picks the FTP polling delay.
        /// </summary>
        private bool FlagInput { get; set; }
        /// <summary>
        /// Set true when a search starts and reset to false by InitScene.
        /// </summary>
        private bool FlagFind { get; set; }
        /// <summary>
        /// Each worker is fetched from the window resources by key. Clear and the FTP switch-off
        /// fetch them again after calling CancelAsync.
        /// </summary>
        public BackgroundWorker BgwKaras { get; set; }
        public BackgroundWorker BgwFind { get; set; }
        public BackgroundWorker BgwFtp { get; set; }           // FTP
        /// <summary>
        /// One worker serves every mode: its DoWork reads a single screenshot for KZ, LK and Tour,
        /// and five screenshots in a row for Graal.
        /// </summary>
        public BackgroundWorker BgwScreenshots { get; set; }   // сделано как-то коряво - в обработчики запихиваю обработку всех четырех видов скриншотов    
        /// <summary>
        /// Filled by Support.LoadDictionary. DeleteWords shows that entries are grouped by a word's
        /// first two letters, and that in the Graal dictionary the grouping uses the first two
        /// letters of the reversed word.
        /// </summary>
        public Dictionary<string, HashSet<string>> DictionaryKz { get; set; }
        public Dictionary<string, HashSet<string>> DictionaryLk { get; set; }
        public Dictionary<string, HashSet<string>> DictionaryTour { get; set; }
        public Dictionary<string, HashSet<string>> DictionaryGraal { get; set; }
        /// <summary>
        /// Coral frame over the cell that the next typed letter fills. Start creates it only for
        /// manual input, so in screenshot mode it stays null.
        /// </summary>
        public Rectangle RectangleLetter { get; set; }
        /// <summary>
        /// Frame over the marker slot (0..3) that the next cell click assigns. It stays hidden
        /// until the letters are complete or a slot icon is clicked.
        /// </summary>
        public Rectangle RectangleCx { get; set; }
        /// <summary>
        /// Frame over the active layer icon; used only in Graal manual entry.
        /// </summary>
        public Rectangle RectangleLayer { get; set; }
        /// <summary>
        /// Grid labels on the canvas: 25 in the ordinary modes, 125 in Graal manual entry. In
        /// Graal, label cell + 25 * layer holds that layer's letter, and only the active layer's 25
        /// labels are visible.
        /// </summary>
        public List<Label> TextLetters { get; set; }
        /// <summary>
        /// Lowercase letter for each cell 0..24, with "" for a cell not yet entered. InitScene
        /// refills it with "", and the screenshot worker's result replaces the whole array.
        /// </summary>
        public string[] Letters { get; set; }
        /// <summary>
        /// Graal letters in five layers of 25, indexed layer * 25 + cell. For example, cell 7 of
        /// layer 2 is index 57.
        /// </summary>
        public string[] LettersGraal { get; set; }
        /// <summary>
        /// C3, C2, X3 and X2 hold the cell indices (0..24) picked for the four marker images, or -1
        /// while unset. ActiveCx 0, 1, 2 and 3 assign them in that order, and each one that is set
        /// adds one step to the input progress.
        /// </summary>
        public int C3 { get; set; }
        public int C2 { get; set; }
        public int X3 { get; set; }
        public int X2 { get; set; }
        /// <summary>
        /// Cell 0..24 that the next typed letter fills. Typing advances it, and clicking a cell
        /// moves it.
        /// </summary>
        public int ActiveLetter { get; set; }
        /// <summary>
        /// Graal layer 0..4 that is being entered and shown.
        /// </summary>
        public int ActiveLayer { get; set; }
        /// <summary>
        /// Marker slot 0..3 that the next cell click assigns while RectangleCx is visible.
        /// </summary>
        public int ActiveCx { get; set; }
        /// <summary>
        /// Search result, used as the list view's source. Each WordRec provides Word, a Path of
        /// cell indices, Points, Len and an IsDelete flag that DeleteWords acts on.
        /// </summary>
        public List<WordRec> Words { get; set; }
        /// <summary>
        /// Canvas elements drawn for the selected word. They are recorded so the next selection can
        /// remove exactly these and leave the grid labels in place.
        /// </summary>
        public List<Line> ItemsSelectedLine { get; set; }
        public List<Rectangle> ItemsSelectedRect { get; set; }
        public List<Label> ItemsSelectedLetter { get; set; }

        // FTP
        public FtpClient FtpClient { get; set; }

        // программная защита
        public string Key1 { get; set; }
        /// <summary>
        /// Text read from ActivationKey.json. It must be 64 characters long: character 0 is 1 for
        /// trial or 0 for full, characters 1..8 hold a day, a month and a four-digit year, and the
        /// rest is compared with a hash built from Key1, the hash of the disk serial.
        /// </summary>
        public string Key2 { get; set; }
        /// <summary>
        /// Set to "Демо-версия", "Trial-версия" or "Полная версия" by the activation check.
        /// ListViewResult_Selected refuses to highlight Graal words when it holds the demo string.
        /// It stays null if reading the disk serial or hashing it fails.
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// Last moment the key counts as valid: 23:59:59 on the day encoded in Key2.
        /// </summary>
        public DateTime EndDate { get; set; }

        // файл с логами
        public string SessionLog { get; set; }

        /// <summary>
        /// The order of setup matters: the log path must exist before any Support.Log call, and
        /// settings must be loaded before the combo boxes and dictionaries. The activation check
        /// comes last because each failing step returns early and skips everything after it.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Hooked here so that deletions are saved and old screenshots trimmed however the
            // window is closed.
            Closing += MainWindow_Closing;

            // подготавливаем папку для логов
            var dirLog = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + Const.DirLog;
            if (!Directory.Exists(dirLog))
            {
                Directory.CreateDirectory(dirLog);
            }
            else
            {
                try
                {   // чистим старые логи, оставляем 50 последних
                    // Files are sorted oldest first by creation time, so deleting indices below
                    // Length - 50 keeps the newest 50. With 53 files, indices 0..2 are removed;
                    // with 50 or fewer, the loop does not run.
                    var logFiles = Directory.GetFiles(dirLog).OrderBy(d => new FileInfo(d).CreationTime ).ToArray();
                    for (int i = 0; i < logFiles.Length - 50; i++)
                        File.Delete(logFiles[i]);
                }
                catch (Exception e)
                {
                    // A failure here only warns; startup continues with whatever log files remain.
                    MessageBox.Show("Не получилось удалить старые логи!");
                }
            }
            // One log file per session, named after the start time down to the second, so each run
            // writes to its own file.
            SessionLog = dirLog + @"\Log-" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".log";
            Support.Log(SessionLog, "Начало сессии", null);


            try
            {   // грузим настройки
                // A missing file or malformed JSON lands in the catch, which switches to default
                // settings and logs the fact.
                var json = File.ReadAllText(Const.SettingsFile);
                Settings = JsonSerializer.Deserialize<Settings>(json);
                Support.Log(SessionLog, "Настройки загружены из файла");
            }
            catch (Exception e)
            {   // используем настройки по умолчанию
                Support.Log(SessionLog, "Используются настройки по умолчанию");
                Settings = new Settings();
            }

            // вставляем значения из настроек в комбо-боксы
            ComboBoxMode.ItemsSource = Const.ModesList;
            // The saved Mode and Input become selected only if they equal entries of
            // Const.ModesList and Const.InputList.
            ComboBoxMode.SelectedItem = Settings.Mode;
            ComboBoxInput.ItemsSource = Const.InputList;
            ComboBoxInput.SelectedItem = Settings.Input;
            ComboBoxFtp.ItemsSource = Settings.FtpList;

            // инициализируем бэкграунды
            BgwKaras = (BackgroundWorker)FindResource("bgwKaras");
            // The workers, and the DoWork, ProgressChanged and RunWorkerCompleted handlers below,
            // are attached in the XAML resources; FindResource throws if a key is missing.
            BgwFind = (BackgroundWorker)FindResource("bgwFind");
            BgwFtp = (BackgroundWorker)FindResource("bgwFtp");
            BgwScreenshots = (BackgroundWorker)FindResource("bgwScreenshots");

            // выставляем на первое значение в комбо-бокс с FTP
            if (Settings.FtpList.Count != 0)
                ComboBoxFtp.SelectedIndex = 0;
            // делаем неактивным комбо-бокс FTP и кнопку FTP
            if ((string)ComboBoxInput.SelectedValue == Const.InputScreenshot && (string)ButtonTestFtp.Content == "Включить")
                ComboBoxFtp.IsEnabled = true;
            else
                ComboBoxFtp.IsEnabled = false;

            // проявляем сцену (спрячем окна с картинками ввода)
            InitScene();

            // загружаем словари
            (DictionaryKz, DictionaryLk, DictionaryTour, DictionaryGraal) = Support.LoadDictionary(Settings, SessionLog);
            // Dictionaries are loaded before the activation check, so they are present in demo
            // mode and also when the check returns early.
            Support.Log(SessionLog, "Загрузили словари");

            // проверяем, что программа активирована
            string path;    // серийный номер системного диска
            string key;     // вспомогательная строка для сверки ключа
            try
            {
                // If the disk serial cannot be read, construction stops here: Version stays null
                // and no demo label is shown.
                path = Support.GetHddSerial();
            }
            catch (Exception e)
            {
                Support.Log(SessionLog, "Ошибка получения номера системного диска:", e);
                return;
            }
            try
            {
                // Key1 is the hash of the serial; its first 32 characters and the rest are both
                // mixed into the expected key below.
                Key1 = Support.sha256_hash(path);
            }
            catch (Exception e)
            {
                Support.Log(SessionLog, "Ошибка получения хеша номера системного диска:", e);
                return;
            }

            try
            {   // грузим ключ из файла
                // A missing file or invalid JSON falls back to demo mode without a message box,
                // unlike the failures further down.
                var jsonKey = File.ReadAllText("ActivationKey.json");
                Key2 = JsonSerializer.Deserialize<string>(jsonKey);
            }
            catch (Exception e)
            {
                Version = "Демо-версия";
                LabelVersion.Content = "Демо-версия";
                LabelVersion.Foreground = Brushes.Red;
                MenuActivation.Foreground = Brushes.Red;
                Support.Log(SessionLog, "Файл с ключом активации не найден или некорректен", e);
                return;
            }

            // The shape is checked before any Substring call, so a short key cannot throw below.
            // Only a leading 0 or 1 passes.
            if (Key2 == null || Key2.Length != 64 || (Key2.Substring(0, 1) != "0" && Key2.Substring(0, 1) != "1"))
            {
                Version = "Демо-версия";
                LabelVersion.Content = "Демо-версия";
                LabelVersion.Foreground = Brushes.Red;
                MenuActivation.Foreground = Brushes.Red;
                MessageBox.Show("Сохраненный ключ некорректен!");
                Support.Log(SessionLog, "Сохраненный ключ некорректен");
                return;
            }

            // The expected hash is built from the key type written as the text True or False, the
            // first 32 characters of Key1, Key2's date characters 1..8, and the rest of Key1 from
            // position 32.
            string ver = Key2.Substring(0, 1) == "1" ? "True" : "False";
            string s1 = Key1.Substring(0, 32);
            string s2 = Key2.Substring(1, 8);
            key = Key1;
            string ss = Support.sha256_hash(ver + s1 + s2 + key.Substring(32, key.Length - 32));

            // The first nine characters are copied from Key2 itself, so the joined string equals
            // Key2 exactly when Key2 from position 9 on matches the computed hash from position 9
            // on.
            key = Key2.Substring(0, 9);    // первые 9 знаков не проверяем, они информативные
            s2 = ss;
            if (key + s2.Substring(9, s2.Length - 9) != Key2)
            {
                Version = "Демо-версия";
                LabelVersion.Content = "Демо-версия";
                LabelVersion.Foreground = Brushes.Red;
                MenuActivation.Foreground = Brushes.Red;
                MessageBox.Show("Сохраненный ключ не подходит!");
                Support.Log(SessionLog, "Сохраненный ключ не подходит");
                return;
            }

            int year, month, day;
            try
            {
                // Day, month and year are read from the same eight characters that went into the
                // hash. A character that is not a digit throws into the catch.
                year = Int32.Parse(Key2.Substring(5, 4));
                month = Int32.Parse(Key2.Substring(3, 2));
                day = Int32.Parse(Key2.Substring(1, 2));
            }
            catch (Exception e)
            {
                Version = "Демо-версия";
                LabelVersion.Content = "Демо-версия";
                LabelVersion.Foreground = Brushes.Red;
                MenuActivation.Foreground = Brushes.Red;
                MessageBox.Show("Проблема с определением даты в ключе");
                Support.Log(SessionLog, "Проблема с определением даты в ключе", e);
                return;
            }
            // Using 23:59:59 keeps the key valid through the whole final day.
            EndDate = new DateTime(year, month, day, 23, 59, 59);

            // Expiry is judged against Support.GetNetworkTime rather than DateTime.Now; a result
            // above zero means the current time is already past EndDate.
            if (DateTime.Compare(Support.GetNetworkTime(), EndDate) > 0)
            {
                Version = "Демо-версия";
                LabelVersion.Content = "Демо-версия";
                LabelVersion.Foreground = Brushes.Red;
                MenuActivation.Foreground = Brushes.Red;
                MessageBox.Show("Ключ активации верный, но срок его активности истек!");
                Support.Log(SessionLog, "Ключ активации верный, но срок его активности истек");
                return;
            }

            // A key reaching this point has passed every check. A leading 1 means trial, and
            // otherwise the shape check guarantees a 0, meaning full.
            if (Key2.Substring(0, 1) == "1")
            {
                Version = "Trial-версия";
                // The "D" format writes EndDate as a long date in the current culture.
                LabelVersion.Content = "Trial-версия (до " + EndDate.ToString("D") + ")";
                LabelVersion.Foreground = Brushes.OrangeRed;
                Support.Log(SessionLog, "Ключ активации верный, trial-версия");
            }
            else
            {
                Version = "Полная версия";
                LabelVersion.Content = "Полная версия (до " + EndDate.ToString("D") + ")";
                LabelVersion.Foreground = Brushes.Black;
                MenuActivation.Foreground = Brushes.Black;
                Support.Log(SessionLog, "Ключ активации верный, полная версия");
            }

        }

        // действия на завершение программы
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // записываем в файлы удаляемые слова
            DeleteWords();

            // очистка папки со скриншотами от ненужных (старых) файлов
            if (Settings.ScreenshotNumber != -1 && Directory.Exists(Settings.ScreenshotFolder))
            {
                // A ScreenshotNumber of -1 turns cleanup off. Otherwise the oldest files by
                // creation time are deleted until ScreenshotNumber remain; for example, 12 files
                // with a limit of 10 lose the two oldest.
                try
                {
                    var pictFiles = Directory.GetFiles(Settings.ScreenshotFolder).OrderBy(d => new FileInfo(d).CreationTime).ToArray();
                    for (int i = 0; i < pictFiles.Length - Settings.ScreenshotNumber; i++)
                        File.Delete(pictFiles[i]);
                }
                catch (Exception ex)
                {
                    // Failures are only logged, since the window is closing anyway.
                    Support.Log(SessionLog, "Не получилось удалить лишние изображения из папки со скриншотами", ex);
                }
            }

            Support.Log(SessionLog, "Сессия завершена");
        }

        // проявление сцены
        private void InitScene()
        {
            // Returns the window to its state before Start: combo boxes enabled, both flags off,
            // marker images hidden, active cell, slot and layer at 0, empty letter arrays, and
            // only Start enabled. It does not touch the canvas children; Clear empties those
            // before calling it.
            ComboBoxMode.IsEnabled = true;
            ComboBoxInput.IsEnabled = true;
            FlagInput = false;
            FlagFind = false;
            CxImage.Visibility = Visibility.Hidden;
            LayersImage.Visibility = Visibility.Hidden;
            C3Image.Visibility = Visibility.Hidden;
            C2Image.Visibility = Visibility.Hidden;
            X3Image.Visibility = Visibility.Hidden;
            X2Image.Visibility = Visibility.Hidden;
            ActiveLetter = 0;
            ActiveCx = 0;
            ActiveLayer = 0;
            C3 = C2 = X3 = X2 = -1;   //  -1 принимаем, если число не задано, т.е. по умолчанию "3","2","-3","-2"
            // Every cell starts as "", which InputProgressDefine counts as not entered.
            Letters = new string[25];
            for (int i = 0; i < 25; i++)
            {
                Letters[i] = "";
            }
            LettersGraal = new string[125];
            for (int i = 0; i < 125; i++)
            {
                LettersGraal[i] = "";
            }
            ButtonStart.IsEnabled = true;
            ButtonFind.IsEnabled = false;
            ButtonClear.IsEnabled = false;

            // New lists for the highlight elements, since the canvas they referred to has been
            // cleared.
            ItemsSelectedLine = new List<Line>();
            ItemsSelectedRect = new List<Rectangle>();
            ItemsSelectedLetter = new List<Label>();
        }

        // нажатие на кнопку Старт
        private void button_Start_Click(object sender, RoutedEventArgs e)
        {
            Support.Log(SessionLog, "Нажата кнопка Старт");

            // параметры нажатия кнопки действуют до нажатия Сброс
            ComboBoxMode.IsEnabled = false;
            // Mode and input are locked so that the handlers below, which re-read both combo boxes
            // on every event, see the same choice until Clear.
            ComboBoxInput.IsEnabled = false;
            ButtonStart.IsEnabled = false;
            ButtonClear.IsEnabled = true;

            // Keyboard focus goes to the element named Canvas before typing starts.
            Canvas.Focus();

            if ((string)ComboBoxMode.SelectedValue == Const.ModeKz
                || (string)ComboBoxMode.SelectedValue == Const.ModeLk
                || (string)ComboBoxMode.SelectedValue == Const.ModeTour)
            {
                if ((string)ComboBoxInput.SelectedValue == Const.InputManual)
                {
                    // Labels start empty and unplaced; each one is positioned only when its letter
                    // is typed.
                    TextLetters = new List<Label> { };
                    for (int i = 0; i < 25; i++)
                    {
                        TextLetters.Add(new Label { Content = "" });
                        TextLetters[i].VerticalContentAlignment = VerticalAlignment.Center;
                        TextLetters[i].HorizontalContentAlignment = HorizontalAlignment.Center;
                        TextLetters[i].Width = Const.LetterBorderWidth;
                        TextLetters[i].Height = Const.LetterBorderWidth;
                        TextLetters[i].FontSize = Const.FontSize;
                        TextLetters[i].FontWeight = Const.FontWeight;
                        MainCanvas.Children.Add(TextLetters[i]);
                    }

                    // The letter frame starts on cell 0. The marker frame starts on slot 0 but
                    // hidden, so typing comes first.
                    RectangleLetter = new Rectangle { Height = Const.CellBorderWidth, Width = Const.CellBorderWidth };
                    Canvas.SetLeft(RectangleLetter, Const.Cells[0, 0]);
                    Canvas.SetTop(RectangleLetter, Const.Cells[0, 1]);
                    RectangleLetter.Stroke = Brushes.Coral;
                    RectangleLetter.StrokeThickness = 2;
                    MainCanvas.Children.Add(RectangleLetter);

                    RectangleCx = new Rectangle { Height = Const.CxBorderWidth, Width = Const.CxBorderWidth };
                    Canvas.SetLeft(RectangleCx, Const.Cxs[0, 0]);
                    Canvas.SetTop(RectangleCx, Const.Cxs[0, 1]);
                    RectangleCx.Stroke = Brushes.Coral;
                    RectangleCx.StrokeThickness = 2;
                    RectangleCx.Visibility = Visibility.Hidden;
                    MainCanvas.Children.Add(RectangleCx);
                    // Manual entry goes live only after the labels and frames exist, because the
                    // key and click handlers index them directly.
                    FlagInput = true;
                    // Tour uses no marker panel, so its letter entry ends without a marker step
                    // and its progress counts 25 steps.
                    if ((string)ComboBoxMode.SelectedValue != Const.ModeTour) CxImage.Visibility = Visibility.Visible;
                }
            }

            if ((string)ComboBoxMode.SelectedValue == Const.ModeGraal && (string)ComboBoxInput.SelectedValue == Const.InputManual)
            {
                TextLetters = new List<Label> { };
                // All 125 labels are created up front; layers 1..4 start hidden and are shown one
                // layer at a time.
                for (int i = 0; i < 125; i++)
                {
                    TextLetters.Add(new Label { Content = "" });
                    TextLetters[i].VerticalContentAlignment = VerticalAlignment.Center;
                    TextLetters[i].HorizontalContentAlignment = HorizontalAlignment.Center;
                    TextLetters[i].Width = Const.LetterBorderWidth;
                    TextLetters[i].Height = Const.LetterBorderWidth;
                    TextLetters[i].Visibility = Visibility.Hidden;
                    TextLetters[i].FontSize = Const.FontSize;
                    TextLetters[i].FontWeight = Const.FontWeight;
                    MainCanvas.Children.Add(TextLetters[i]);
                }
                for (int i = 0; i < 25; i++)
                {
                    TextLetters[i].Visibility = Visibility.Visible;
                }

                RectangleLetter = new Rectangle { Height = Const.CellBorderWidth, Width = Const.CellBorderWidth };
                Canvas.SetLeft(RectangleLetter, Const.Cells[0, 0]);
                Canvas.SetTop(RectangleLetter, Const.Cells[0, 1]);
                RectangleLetter.Stroke = Brushes.Coral;
                RectangleLetter.StrokeThickness = 2;
                MainCanvas.Children.Add(RectangleLetter);
                CxImage.Visibility = Visibility.Visible;

                RectangleCx = new Rectangle { Height = Const.CxBorderWidth, Width = Const.CxBorderWidth };
                Canvas.SetLeft(RectangleCx, Const.Cxs[0, 0]);
                Canvas.SetTop(RectangleCx, Const.Cxs[0, 1]);
                RectangleCx.Stroke = Brushes.Coral;
                RectangleCx.StrokeThickness = 2;
                RectangleCx.Visibility = Visibility.Hidden;
                MainCanvas.Children.Add(RectangleCx);

                // The layer picker appears with its frame on layer 0.
                LayersImage.Visibility = Visibility.Visible;
                RectangleLayer = new Rectangle { Height = Const.LayerBorderHeight, Width = Const.LayerBorderWidth };
                Canvas.SetLeft(RectangleLayer, Const.Layers[0, 0]);
                Canvas.SetTop(RectangleLayer, Const.Layers[0, 1]);
                RectangleLayer.Stroke = Brushes.Coral;
                RectangleLayer.StrokeThickness = 2;
                MainCanvas.Children.Add(RectangleLayer);
                FlagInput = true;
            }

            if ((string)ComboBoxInput.SelectedValue == Const.InputScreenshot)
            {
                // запуск обработчика для скриншотов
                var task = new ScreenInput((string)ComboBoxMode.SelectedValue, Settings.ScreenshotFolder);
                try
                {
                    // Recognition runs with the current mode and folder. Its result comes back in
                    // bgwScreenshots_RunWorkerCompleted, which fills the grid and starts the
                    // search itself. RunWorkerAsync throws if the worker is still busy.
                    BgwScreenshots.RunWorkerAsync(task);
                }
                catch (Exception ex)
                {
                    Support.Log(SessionLog, "Не получилось запустить поток распознавания скриншотов", ex);
                    Thread.Sleep(200);
                }
            }
        }

        // нажатие на кнопку Найти
        private void button_Find_Click(object sender, RoutedEventArgs e)
        {
            Support.Log(SessionLog, "Нажата кнопка Найти");

            // Entry is frozen: the button is disabled and FlagInput cleared, so later keys and
            // clicks change nothing while the search reads the grid.
            ButtonFind.IsEnabled = false;
            FlagInput = false;
            FlagFind = true;
            // скрыть пустую рамку ввода
            if ((string)ComboBoxInput.SelectedValue == Const.InputManual)
            {
                // The frames exist only for manual input and are null after screenshot input,
                // which is why this block checks the input type first.
                RectangleLetter.Visibility = Visibility.Hidden;
                RectangleCx.Visibility = Visibility.Hidden;
                if ((string)ComboBoxMode.SelectedValue == Const.ModeGraal)
                {
                    RectangleLayer.Visibility = Visibility.Hidden;
                }
            }

            CxImage.Visibility = Visibility.Hidden;
            LayersImage.Visibility = Visibility.Hidden;

            // запуск обработчика
            var task = new FindInput(this);

            try
            {
                // FindInput is given the window itself, so the search reads the grid state as it
                // is at this call. RunWorkerAsync throws if the worker is already busy, which
                // lands in the catch.
                BgwFind.RunWorkerAsync(task);
            }
            catch (Exception sse)
            {
                Support.Log(SessionLog, "Не получилось запустить поток поиска слов", sse);
                Thread.Sleep(200);
                return;
            }
        }

        // нажатие на кнопку Сброс
        private void button_Clear_Click(object sender, RoutedEventArgs e)
        {
            Support.Log(SessionLog, "Нажата кнопка Сброс");

            // Cancellation is only requested here. A cancelled search's ComputeWords returns false
            // and a cancelled recognition returns from its loop, in both cases leaving Result
            // null, so their completion handlers show nothing.
            if (BgwFind.IsBusy) BgwFind.CancelAsync();
            if (BgwScreenshots.IsBusy) BgwScreenshots.CancelAsync();

            // записываем в файлы удаляемые слова
            DeleteWords();

            // удаляем все, что на канве
            MainCanvas.Children.Clear();
            ProgressBarInput.Value = 0;
            ProgressBarFind.Value = 0;

            // убираем найденные слова
            BindingOperations.ClearAllBindings(ListViewResult);
            // Deletions were written just above, before Words is cleared, because DeleteWords
            // reads the IsDelete flags from it.
            Words?.Clear();
            ListViewResult.Items.Refresh();

            // переопределяем бэкграунд, чтобы отменить ожидающий отмены
            BgwFind = (BackgroundWorker)FindResource("bgwFind");
            BgwScreenshots = (BackgroundWorker)FindResource("bgwScreenshots");

            // проявляем сцену (спрячем окна с картинками ввода)
            InitScene();

            // обновляем пользовательский интерфейс
            UpdateLayout();
        }

        // нажата кнопка в тулбаре
        private void button_KarasCompute_Click(object sender, RoutedEventArgs e)
        {
            Support.Log(SessionLog, "Нажата кнопка Рассчитать (множители)");

            // The eight text box strings go to KarasInput unparsed. Karas.FindCombinations runs on
            // the worker, and its list of strings is shown in ListBoxKarasResult.
            var task = new KarasInput(TextBoxKarasSum.Text,
                TextBoxKarasK1.Text, TextBoxKarasK2.Text, TextBoxKarasK3.Text,
                TextBoxKarasK4.Text, TextBoxKarasK5.Text, TextBoxKarasK6.Text, TextBoxKarasKvideo.Text);
            try
            {
                // A second click while the worker is busy makes RunWorkerAsync throw; the catch
                // logs it and the running calculation continues.
                BgwKaras.RunWorkerAsync(task);
            }
            catch (Exception exception)
            {
                Support.Log(SessionLog, "Не получилось запустить поток поиска слов", exception);
                Thread.Sleep(200);
                return;
            }
        }

        // обработчик - вводить только цифры
        private void TextBox_Karas_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text must parse as an integer, so letters, punctuation and a lone sign are
            // rejected and digits get through.
            if (!Int32.TryParse(e.Text, out int i))
                e.Handled = true;
        }

        // обработчик - запрещаем вводить через Пробел
        private void TextBox_Karas_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In a WPF TextBox the space key does not pass through PreviewTextInput, so it has to
            // be stopped at key level.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        #region События фоновой обработки рассчета множителей
        private void bgwKaras_DoWork(object sender, DoWorkEventArgs e)
        {
            Support.Log(SessionLog, "Поток рассчета множителей запущен");

            // The result is a List<string>, cast back in the completion handler.
            e.Result = Karas.FindCombinations((KarasInput)e.Argument);
        }
        private void bgwKaras_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        private void bgwKaras_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in DoWork arrives here as e.Error instead of surfacing on the
            // worker thread.
            if (e.Error != null)
            {   // ошибка в потоке
                MessageBox.Show(e.Error.Message, "Произошла ошибка");
                Support.Log(SessionLog, "Произошла ошибка во время рассчета множителей", e.Error);
            }
            else
            {
                Support.Log(SessionLog, "Поток рассчета множителей завершен");
                // The new list replaces whatever result was shown before.
                ListBoxKarasResult.ItemsSource = (List<string>)e.Result;
            }
        }
        #endregion

        // изменение в комбо с выбором ввода, для FTP
        private void ComboBoxInput_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The FTP controls are enabled only for screenshot input with at least one configured
            // server. With screenshot input and an empty list, they keep their previous state.
            if ((string)ComboBoxInput.SelectedValue != Const.InputScreenshot)
            {
                ComboBoxFtp.IsEnabled = false;
                ButtonTestFtp.IsEnabled = false;
            }
            else if (Settings.FtpList.Count != 0)
            {
                ComboBoxFtp.IsEnabled = true;
                ButtonTestFtp.IsEnabled = true;
            }

            Support.Log(SessionLog, "Выбран режим ввода " + ComboBoxInput.SelectedValue);
        }

        // обработчик - вводить только русские буквы в ручном режиме
        private void MainCanvas_PreviewKeyDown(object sender, TextCompositionEventArgs e)
        {
            // Wired to text composition, so e.Text holds the typed character rather than a key
            // code. Progress is refreshed on every input while FlagInput is set, even when the
            // character is rejected.
            if (FlagInput)
            {
                var c = e.Text[0];
                // Codes 1040..1103 are U+0410..U+044F, capital А through small я, which leaves out
                // Ё and ё. A hidden letter frame, as after the last cell, also blocks typing until
                // a cell is clicked.
                if (c >= 1040 && c <= 1103 && RectangleLetter.IsVisible)
                {
                    // буквы КЗ, Лички
                    if ((string)ComboBoxMode.SelectedValue == Const.ModeKz
                        || (string)ComboBoxMode.SelectedValue == Const.ModeLk
                        || (string)ComboBoxMode.SelectedValue == Const.ModeTour)
                    {
                        if ((string)ComboBoxInput.SelectedValue == Const.InputManual)
                        {
                            // The label shows the letter in upper case, Letters keeps it in lower
                            // case, and the label is placed on its cell only now.
                            TextLetters[ActiveLetter].Content = c.ToString().ToUpper();
                            Canvas.SetLeft(TextLetters[ActiveLetter], Const.Cells[ActiveLetter, 0]);
                            Canvas.SetTop(TextLetters[ActiveLetter], Const.Cells[ActiveLetter, 1]);

                            Letters[ActiveLetter] = c.ToString().ToLower();
                            // Filling cell 24 ends letter entry: the frame hides and, outside
                            // Tour, the marker frame appears on slot 0 so that the next clicks
                            // place markers.
                            if (ActiveLetter != 24)
                            {
                                ActiveLetter += 1;
                                Canvas.SetLeft(RectangleLetter, Const.Cells[ActiveLetter, 0]);
                                Canvas.SetTop(RectangleLetter, Const.Cells[ActiveLetter, 1]);
                            }
                            else
                            {   // активное значение 24
                                RectangleLetter.Visibility = Visibility.Hidden;
                                if ((string)ComboBoxMode.SelectedValue != Const.ModeTour)
                                {
                                    Canvas.SetLeft(RectangleCx, Const.Cxs[0, 0]);
                                    Canvas.SetTop(RectangleCx, Const.Cxs[0, 1]);
                                    RectangleCx.Visibility = Visibility.Visible;
                                    ActiveCx = 0;
                                }
                            }
                        }
                    }

                    // буквы ГРААЛь
                    if ((string)ComboBoxMode.SelectedValue == Const.ModeGraal && (string)ComboBoxInput.SelectedValue == Const.InputManual)
                    {
                        // Index is cell + 25 * layer; for example, cell 3 in layer 1 writes label
                        // and LettersGraal entry 28, shown at the screen position of cell 3.
                        TextLetters[ActiveLetter + 25 * ActiveLayer].Content = c.ToString().ToUpper();
                        Canvas.SetLeft(TextLetters[ActiveLetter + 25 * ActiveLayer], Const.Cells[ActiveLetter, 0]);
                        Canvas.SetTop(TextLetters[ActiveLetter + 25 * ActiveLayer], Const.Cells[ActiveLetter, 1]);
                        LettersGraal[ActiveLetter + 25 * ActiveLayer] = c.ToString().ToLower();
                        if (ActiveLetter % 25 != 24)
                        {
                            ActiveLetter += 1;
                            Canvas.SetLeft(RectangleLetter, Const.Cells[ActiveLetter, 0]);
                            Canvas.SetTop(RectangleLetter, Const.Cells[ActiveLetter, 1]);
                        }
                        else
                        {   // активное значение 24
                            // After cell 24 of layers 0..3, entry moves to cell 0 of the next
                            // layer and swaps which 25 labels are visible. After layer 4, the
                            // marker step starts.
                            if (ActiveLayer != 4)
                            {
                                ActiveLetter = 0;
                                Canvas.SetLeft(RectangleLetter, Const.Cells[ActiveLetter, 0]);
                                Canvas.SetTop(RectangleLetter, Const.Cells[ActiveLetter, 1]);

                                for (int i = ActiveLayer * 25; i < ActiveLayer * 25 + 25; i++)
                                {
                                    TextLetters[i].Visibility = Visibility.Hidden;
                                    TextLetters[i + 25].Visibility = Visibility.Visible;
                                }
                                ActiveLayer += 1;
                                Canvas.SetLeft(RectangleLayer, Const.Layers[ActiveLayer, 0]);
                                Canvas.SetTop(RectangleLayer, Const.Layers[ActiveLayer, 1]);
                            }
                            else
                            {   // активный слой 4
                                RectangleLetter.Visibility = Visibility.Hidden;
                                RectangleCx.Visibility = Visibility.Visible;
                                Canvas.SetLeft(RectangleCx, Const.Cxs[0, 0]);
                                Canvas.SetTop(RectangleCx, Const.Cxs[0, 1]);
                                ActiveCx = 0;
                            }
                        }
                    }
                }

                // обновляем прогресс
                RefreshProgress();
            }
        }

        // обработчик - реакция на клик по ручному вводу
        private void MainCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks count only while manual entry is live. The position is mapped to a cell by
            // Support.IndexLetterDefine and, failing that, to a marker slot or, in Graal, a layer
            // icon; -1 means no match.
            if (!FlagInput) return;
            // буквы КЗ, Лички
            if ((string)ComboBoxMode.SelectedValue == Const.ModeKz
                || (string)ComboBoxMode.SelectedValue == Const.ModeLk
                || (string)ComboBoxMode.SelectedValue == Const.ModeTour)
            {
                if ((string)ComboBoxInput.SelectedValue == Const.InputManual)
                {
                    // определяем клик по букве
                    Point p = e.GetPosition(MainCanvas);
                    int i = Support.IndexLetterDefine(p);
                    // Clicking a cell moves the letter frame there and shows it, so the next typed
                    // letter overwrites that cell, even after entry was complete.
                    if (i != -1)
                    {
                        Canvas.SetLeft(RectangleLetter, Const.Cells[i, 0]);
                        Canvas.SetTop(RectangleLetter, Const.Cells[i, 1]);
                        RectangleLetter.Visibility = Visibility.Visible;
                        ActiveLetter = i;

                        // While the marker frame is visible, the same click also assigns the
                        // clicked cell to the active slot: slot 0 places C3Image, 1 C2Image, 2
                        // X3Image and 3 X2Image. The frame then moves to the next slot, or hides
                        // after slot 3.
                        if (RectangleCx.IsVisible)
                        {
                            switch (ActiveCx)
                            {
                                case 0:
                                    Canvas.SetLeft(C3Image, Const.Cells[i, 0]);
                                    // The two C images sit 30 units below the cell's top edge (32
                                    // - 2), while the two X images sit at the top edge.
                                    Canvas.SetTop(C3Image, Const.Cells[i, 1] + 32 - 2);
                                    C3Image.Visibility = Visibility.Visible;
                                    C3 = i;
                                    break;
                                case 1:
                                    Canvas.SetLeft(C2Image, Const.Cells[i, 0]);
                                    Canvas.SetTop(C2Image, Const.Cells[i, 1] + 32 - 2);
                                    C2Image.Visibility = Visibility.Visible;
                                    C2 = i;
                                    break;
                                case 2:
                                    Canvas.SetLeft(X3Image, Const.Cells[i, 0]);
                                    Canvas.SetTop(X3Image, Const.Cells[i, 1]);
                                    X3Image.Visibility = Visibility.Visible;
                                    X3 = i;
                                    break;
                                case 3:
                                    Canvas.SetLeft(X2Image, Const.Cells[i, 0]);
                                    Canvas.SetTop(X2Image, Const.Cells[i, 1]);
                                    X2Image.Visibility = Visibility.Visible;
                                    X2 = i;
                                    break;
                            }
                            if (ActiveCx != 3)
                            {
                                ActiveCx += 1;
                                Canvas.SetLeft(RectangleCx, Const.Cxs[ActiveCx, 0]);
                                Canvas.SetTop(RectangleCx, Const.Cxs[ActiveCx, 1]);
                            }
                            else
                            {   // ActiveCx = 3
                                RectangleCx.Visibility = Visibility.Hidden;
                            }
                        }

                        // обновляем прогресс
                        RefreshProgress();
                    }
                    else
                    {
                        // определяем клик по иконке очка
                        i = Support.IndexCxDefine(p);
                        // Clicking a slot icon selects that slot and shows its frame, so a marker
                        // can be reassigned in any order.
                        if (i != -1)
                        {
                            Canvas.SetLeft(RectangleCx, Const.Cxs[i, 0]);
                            Canvas.SetTop(RectangleCx, Const.Cxs[i, 1]);
                            RectangleCx.Visibility = Visibility.Visible;
                            ActiveCx = i;
                        }
                    }
                }
            }

            // буквы ГРААЛь
            if ((string)ComboBoxMode.SelectedValue == Const.ModeGraal && (string)ComboBoxInput.SelectedValue == Const.InputManual)
            {
                // определяем клик по букве
                Point p = e.GetPosition(MainCanvas);
                // In Graal the clicked cell belongs to the layer in ActiveLayer; only the cell
                // index changes here.
                int i = Support.IndexLetterDefine(p);
                if (i != -1)
                {
                    Canvas.SetLeft(RectangleLetter, Const.Cells[i, 0]);
                    Canvas.SetTop(RectangleLetter, Const.Cells[i, 1]);
                    RectangleLetter.Visibility = Visibility.Visible;
                    ActiveLetter = i;

                    if (RectangleCx.IsVisible)
                    {
                        switch (ActiveCx)
                        {
                            case 0:
                                Canvas.SetLeft(C3Image, Const.Cells[i, 0]);
                                Canvas.SetTop(C3Image, Const.Cells[i, 1] + 32 - 2);
                                C3Image.Visibility = Visibility.Visible;
                                C3 = i;
                                break;
                            case 1:
                                Canvas.SetLeft(C2Image, Const.Cells[i, 0]);
                                Canvas.SetTop(C2Image, Const.Cells[i, 1] + 32 - 2);
                                C2Image.Visibility = Visibility.Visible;
                                C2 = i;
                                break;
                            case 2:
                                Canvas.SetLeft(X3Image, Const.Cells[i, 0]);
                                Canvas.SetTop(X3Image, Const.Cells[i, 1]);
                                X3Image.Visibility = Visibility.Visible;
                                X3 = i;
                                break;
                            case 3:
                                Canvas.SetLeft(X2Image, Const.Cells[i, 0]);
                                Canvas.SetTop(X2Image, Const.Cells[i, 1]);
                                X2Image.Visibility = Visibility.Visible;
                                X2 = i;
                                break;
                        }
                        if (ActiveCx != 3)
                        {
                            ActiveCx += 1;
                            Canvas.SetLeft(RectangleCx, Const.Cxs[ActiveCx, 0]);
                            Canvas.SetTop(RectangleCx, Const.Cxs[ActiveCx, 1]);
                        }
                        else
                        {   // ActiveCx = 3
                            RectangleCx.Visibility = Visibility.Hidden;
                        }
                    }

                    // обновляем прогресс
                    RefreshProgress();
                }
                else
                {
                    i = Support.IndexCxDefine(p);
                    if (i != -1)
                    {   // определяем клик по иконке очка
                        Canvas.SetLeft(RectangleCx, Const.Cxs[i, 0]);
                        Canvas.SetTop(RectangleCx, Const.Cxs[i, 1]);
                        RectangleCx.Visibility = Visibility.Visible;
                        ActiveCx = i;
                    }
                    else
                    {
                        // Clicking a different layer icon hides the current layer's 25 labels and
                        // shows those of layer i. Clicking the active layer does nothing.
                        i = Support.IndexLayerDefine(p);
                        if (i != -1 && ActiveLayer != i)
                        {
                            // определяем клик по иконке слоя
                            for (int j = 0; j < 25; j++)
                            {
                                TextLetters[j + 25 * ActiveLayer].Visibility = Visibility.Hidden;
                                TextLetters[j + 25 * i].Visibility = Visibility.Visible;
                            }
                            ActiveLayer = i;
                            Canvas.SetLeft(RectangleLayer, Const.Layers[ActiveLayer, 0]);
                            Canvas.SetTop(RectangleLayer, Const.Layers[ActiveLayer, 1]);
                        }
                    }
                }
            }
        }

        // обновление прогресса ввода
        private void RefreshProgress()
        {
            // Find becomes available once progress passes 99.9, meaning every counted step is
            // done. It is not disabled again if progress later drops.
            double p = InputProgressDefine();
            ProgressBarInput.Value = p;
            if (p > 99.9)
            {
                ButtonFind.IsEnabled = true;
            }
        }
        // расчет прогресса ввода
        private double InputProgressDefine()
        {
            double p;
            double v = 0;
            // Progress is filled steps over total steps as a percentage: KZ and LK count 25
            // letters plus 4 markers (29), Tour 25, and Graal 125 plus 4 (129). For example, 20
            // letters and 2 markers in KZ give 22 * 100 / 29 ≈ 75.9.
            if ((string)ComboBoxMode.SelectedValue == Const.ModeKz || (string)ComboBoxMode.SelectedValue == Const.ModeLk)
            {
                p = 29.0;
                for (int i = 0; i < 25; i++)
                {
                    if (Letters[i].Length != 0) v++;
                }
            }
            else if ((string)ComboBoxMode.SelectedValue == Const.ModeTour)
            {
                p = 25.0;
                for (int i = 0; i < 25; i++)
                {
                    if (Letters[i].Length != 0) v++;
                }
            }
            else
            {
                p = 129.0;
                for (int i = 0; i < 125; i++)
                {
                    if (LettersGraal[i].Length != 0) v++;
                }
            }
            // Markers are counted in every mode; in Tour they add only if a slot icon was used to
            // set them.
            if (C3 != -1) v++;
            if (C2 != -1) v++;
            if (X3 != -1) v++;
            if (X2 != -1) v++;
            v = v * 100 / p;
            return v;
        }

        #region События фоновой обработки слов


        // основные расчеты в фоновом потоке
        private void bgwFind_DoWork(object sender, DoWorkEventArgs e)
        {
            Support.Log(SessionLog, "Поток поиска слов запущен");

            // Runs off the UI thread. The Field classes receive BgwFind for progress reports and
            // stop early when the search is cancelled.
            var input = (FindInput)e.Argument;

            // Ordinary modes and Грааль use different field types; only the ordinary one is sorted
            // by the settings, which decides the column to show.
            if (input != null && input.Mode != Const.ModeGraal)
            {
                // When ComputeWords returns false, the method returns before e.Result is set, so
                // the completion handler finds null and shows nothing.
                var field = new Field(input);
                field.FormGraph();

                // вычисляем слова
                if (field.ComputeWords(BgwFind) == false)
                {
                    Support.Log(SessionLog, "Поток поиска слов прерван пользователем");
                    return;
                }

                field.FirstSortWords();     // сортировка наборов слов для исключения повторений
                field.DiscardDuplicates();  // отброс повторений
                int column = field.SortWords();  // сортировка выдачи результата
                e.Result = (field.Words, column);
            }
            else
            {   // для Грааля
                // FieldGraal goes through the same steps, except that it groups the words instead
                // of calling SortWords.
                var field = new FieldGraal(input);
                field.FormGraph();

                // вычисляем слова
                if (field.ComputeWords(BgwFind) == false)
                {
                    Support.Log(SessionLog, "Поток поиска слов прерван пользователем");
                    return;
                }

                field.FirstSortWords();     // сортировка наборов слов для исключения повторений
                field.DiscardDuplicates();  // отброс повторений
                field.GroupWords();  // группировка слов
                // Грааль keeps the order of its groups, and the list shows the points column.
                e.Result = (field.Words, Const.ColPoints);
            }
        }
        // прогресс в фоновом потоке
        private void bgwFind_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Percentages reported by the Field classes go straight into ProgressBarFind.
            ProgressBarFind.Value = e.ProgressPercentage;
        }
        // вывод найденных слов после завершения фонового потока
        private void bgwFind_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {   // ошибка в потоке
                MessageBox.Show(e.Error.Message, "Произошла ошибка");
                Support.Log(SessionLog, "Произошла ошибка во время поиска слов", e.Error);
                return;
            }
            // A cancelled search leaves Result null, so nothing is shown.
            if (e.Result == null) return;

            int col;
            (Words, col) = ((List<WordRec>, int))e.Result;
            // Words becomes the list source, so the WordRec objects shown are the same ones whose
            // IsDelete flags DeleteWords later checks.
            ListViewResult.ItemsSource = Words;
            LabelNumberOfWords.Content = "Слов: " + Words.Count;
            // Total points are summed over every found word, not only the visible ones.
            LabelNumberOfPoints.Content = "Очков: " + Words.Sum(word => word.Points);
            // The second column shows what the list is sorted by: lengths, or points otherwise.
            if (col == Const.ColLengths)
            {
                // Column 1 is rebound, together with its header, to Len or to Points.
                GridViewResult.Columns[1].Header = "Длина";
                GridViewResult.Columns[1].DisplayMemberBinding = new Binding("Len");
            }
            else
            {
                GridViewResult.Columns[1].Header = "Очки";
                GridViewResult.Columns[1].DisplayMemberBinding = new Binding("Points");
            }
            Support.Log(SessionLog, "Поток поиска слов завершен");
        }

        #endregion

        // обработчик - выделение найденного слова на канве
        private void ListViewResult_Selected(object sender, SelectionChangedEventArgs e)
        {
            // There is nothing to draw before a search has produced words.
            if (Words == null || Words.Count == 0) return;
            // In the demo version, Graal mode replaces the whole canvas, grid labels included,
            // with a notice and draws no path.
            if (Version == "Демо-версия" && (string)ComboBoxMode.SelectedItem == "Грааль")
            {
                MainCanvas.Children.Clear();
                var label = new Label
                {
                    Content = "В Демо-версии недоступно",
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Width = 300,
                    Height = 40,
                    FontSize = 20,
                    FontWeight = Const.FontWeight,
                    Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#FFFD0202"),
                    Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#550478C9")
                };
                Canvas.SetLeft(label, 20);
                Canvas.SetTop(label, 186);
                MainCanvas.Children.Add(label);
                return;
            }

            // убираем с экрана выделение предыдущего найденного слова
            if (ItemsSelectedLine.Count > 0)
            {
                // Only the elements recorded for the last highlight are removed, which leaves the
                // grid letters in place.
                foreach (var line in ItemsSelectedLine)
                {
                    MainCanvas.Children.Remove(line);
                }
                foreach (var rect in ItemsSelectedRect)
                {
                    MainCanvas.Children.Remove(rect);
                }
                foreach (var letter in ItemsSelectedLetter)
                {
                    MainCanvas.Children.Remove(letter);
                }
                ItemsSelectedLine.Clear();
                ItemsSelectedRect.Clear();
                ItemsSelectedLetter.Clear();
            }

            // выделяем найденное слово
            int index = ListViewResult.SelectedIndex;
            // SelectedIndex is -1 when the selection is cleared, and then only the old highlight
            // is removed.
            if (index != -1)
            {
                // линии, начиная со второго сегмента до последнего
                for (int i = 1; i < Words[index].Path.Count; i++)
                {
                    // Each segment joins cell Path[i] to cell Path[i-1], measured 32 units in from
                    // each cell's top-left corner. A Path of [3, 8, 13] gives the segments 8–3 and
                    // 13–8.
                    var line = new Line
                    {
                        X1 = Const.Cells[Words[index].Path[i], 0] + 32,
                        X2 = Const.Cells[Words[index].Path[i - 1], 0] + 32,
                        Y1 = Const.Cells[Words[index].Path[i], 1] + 32,
                        Y2 = Const.Cells[Words[index].Path[i - 1], 1] + 32,
                        Stroke = Brushes.Blue,
                        StrokeThickness = 10
                    };
                    ItemsSelectedLine.Add(line);
                    MainCanvas.Children.Add(line);
                }
                // рамки для всех букв кроме первой
                for (int i = 1; i < Words[index].Path.Count; i++)
                {
                    // Frames are inset by 8 from the cell corner. Letters are taken from Word by
                    // position, so Word must have at least as many characters as Path has cells.
                    var rect = new Rectangle
                    {
                        Height = Const.LetterSelectedWidth,
                        Width = Const.LetterSelectedWidth,
                        Stroke = Const.SelectColorStroke,
                        Fill = Const.SelectColorFill,
                        StrokeThickness = 2
                    };
                    Canvas.SetLeft(rect, Const.Cells[Words[index].Path[i], 0] + 8);
                    Canvas.SetTop(rect, Const.Cells[Words[index].Path[i], 1] + 8);
                    ItemsSelectedRect.Add(rect);
                    MainCanvas.Children.Add(rect);
                }
                // буквы всех кроме первой
                for (int i = 1; i < Words[index].Path.Count; i++)
                {
                    var l = new Label
                    {
                        Content = Words[index].Word.Substring(i, 1).ToUpper(),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        Width = Const.LetterBorderWidth,
                        Height = Const.LetterBorderWidth,
                        FontSize = Const.FontSize,
                        FontWeight = Const.FontWeight,
                        Foreground = Const.SelectColorLetter
                    };
                    Canvas.SetLeft(l, Const.Cells[Words[index].Path[i], 0]);
                    Canvas.SetTop(l, Const.Cells[Words[index].Path[i], 1]);
                    ItemsSelectedLetter.Add(l);
                    MainCanvas.Children.Add(l);
                }

                // первая рамка с буквой
                {
                    // The first cell is drawn last with its own fill, so it sits on top of the
                    // line that ends there.
                    var rect = new Rectangle
                    {
                        Height = Const.LetterSelectedWidth,
                        Width = Const.LetterSelectedWidth,
                        Stroke = Const.SelectColorStroke,
                        Fill = Const.SelectColorFirst,
                        StrokeThickness = 2
                    };
                    Canvas.SetLeft(rect, Const.Cells[Words[index].Path[0], 0] + 8);
                    Canvas.SetTop(rect, Const.Cells[Words[index].Path[0], 1] + 8);
                    ItemsSelectedRect.Add(rect);
                    MainCanvas.Children.Add(rect);

                    var letter = new Label
                    {
                        Content = Words[index].Word.Substring(0, 1).ToUpper(),
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        Width = Const.LetterBorderWidth,
                        Height = Const.LetterBorderWidth,
                        FontSize = Const.FontSize,
                        FontWeight = Const.FontWeight,
                        Foreground = Const.SelectColorLetter
                    };
                    Canvas.SetLeft(letter, Const.Cells[Words[index].Path[0], 0]);
                    Canvas.SetTop(letter, Const.Cells[Words[index].Path[0], 1]);
                    ItemsSelectedLetter.Add(letter);
                    MainCanvas.Children.Add(letter);
                }
            }
        }

        // удаляет слова в файлы пользовательских словарей
        private void DeleteWords()
        {
            // Each word flagged IsDelete is removed from all four dictionaries and appended to the
            // personal deletion file, one word per line.
            if (Words == null || Words.Count == 0) return;
            string s = "";
            foreach (var word in Words.Where(word => word.IsDelete))
            {
                try
                {
                    // A missing two-letter key, or a word shorter than two characters, throws; the
                    // empty catch then moves on to the next dictionary.
                    DictionaryKz[word.Word[..2]].Remove(word.Word);
                }
                catch { }
                try
                {
                    DictionaryLk[word.Word[..2]].Remove(word.Word);
                }
                catch { }
                try
                {
                    DictionaryTour[word.Word[..2]].Remove(word.Word);
                }
                catch { }
                try
                {
                    // Graal entries are looked up reversed: for кот, the key is то and the entry
                    // removed is ток.
                    string t = new string(word.Word.Reverse().ToArray());
                    DictionaryGraal[t[..2]].Remove(t);
                }
                catch { }

                // Each word is prefixed with a newline, and the first one is cut off below, giving
                // newline-separated text without a leading blank line.
                s += "\n" + word.Word;
            }
            // Without a word marked «Удалить» the text is empty and nothing is written.
            if (s.Length == 0) return;
            s = s[1..];
            try
            {
                // The file is opened for appending with code page 1251, so each call adds its
                // words after earlier ones. The using declaration closes the file at the end of
                // the try block.
                using var sw = new StreamWriter(Const.PersonalDictionaryDel, true,
                    System.Text.Encoding.GetEncoding(1251));
                sw.WriteLine(s);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось записать в файл список удаляемых слов!!!");
                Support.Log(SessionLog, "Не удалось записать в файл список удаляемых слов", ex);
            }
        }

        #region Подключение по FTP

        private void button_StartFtp_Click(object sender, RoutedEventArgs e)
        {
            Support.Log(SessionLog, "Нажата кнопка " + ButtonTestFtp.Content);

            // The button caption doubles as the connection state: Включить means disconnected.
            if ((string)ButtonTestFtp.Content == "Включить")
            {   // коннект с ФТП сервером
                try
                {
                    // Host and port come from the entry selected in ComboBoxFtp. With no
                    // selection, SelectedIndex is -1, indexing throws, and the catch shows Нет
                    // связи.
                    Uri uri = new Uri("ftp://" + Settings.FtpList[ComboBoxFtp.SelectedIndex].FtpIp + ":" + Settings.FtpList[ComboBoxFtp.SelectedIndex].FtpPort);
                    FtpClient = new FtpClient(uri);
                    FtpClient.Connect();

                    Thread.Sleep(100);
                    ButtonTestFtp.Content = "Отключить";
                    ComboBoxFtp.IsEnabled = false;
                    LabelFtpCheck.Content = "Есть связь";
                    LabelFtpCheck.BorderBrush = Brushes.Black;
                    LabelFtpCheck.BorderThickness = new Thickness(1);
                    LabelFtpCheck.Background = Brushes.LimeGreen;
                    // FtpInput takes FlagInput as it is at this moment, the server path of the
                    // selected entry, and the local screenshot folder that files are saved into.
                    var task = new FtpInput(FlagInput, FtpClient, Settings.FtpList[ComboBoxFtp.SelectedIndex].FtpPath,
                        Settings.ScreenshotFolder);

                    try
                    {
                        BgwFtp.RunWorkerAsync(task);
                    }
                    catch (Exception ex)
                    {
                        Support.Log(SessionLog, "Не получилось запустить поток загрузки файлов по FTP", ex);
                        Thread.Sleep(200);
                    }
                }
                catch (Exception exception)
                {
                    LabelFtpCheck.Content = "Нет связи";
                    LabelFtpCheck.BorderBrush = Brushes.Black;
                    LabelFtpCheck.BorderThickness = new Thickness(1);
                    LabelFtpCheck.Background = Brushes.Red;
                    Support.Log(SessionLog, "Связь по FTP прервалась", exception);
                }
            }
            else
            {
                if (BgwFtp.IsBusy) BgwFtp.CancelAsync();
                // This branch runs only after a successful switch-on, so FtpClient has been set.
                if (FtpClient.IsConnected)
                {
                    try
                    {
                        FtpClient.Disconnect();
                    }
                    catch (Exception ex)
                    {
                        Support.Log(SessionLog, "Поток загрузки файлов по FTP не удалось закрыть", ex);
                    }
                }

                // переопределяем бэкграунд, чтобы отменить ожидающий отмены
                BgwFtp = (BackgroundWorker)FindResource("bgwFtp");

                Thread.Sleep(100);
                ButtonTestFtp.Content = "Включить";
                ComboBoxFtp.IsEnabled = true;
                LabelFtpCheck.Content = "";
                LabelFtpCheck.BorderThickness = new Thickness(0);
                LabelFtpCheck.Background = null;
            }
        }

        #region События фоновой обработки ФТП
        // загрузка файлов в фоновом потоке по ФТП
        private void bgwFtp_DoWork(object sender, DoWorkEventArgs e)
        {
            Support.Log(SessionLog, "Поток загрузки файлов по FTP запущен");

            var task = (FtpInput)e.Argument;
            // True means the loop ended through cancellation. The catch sets false, so the
            // completion handler shows the connection as lost.
            e.Result = true;


            try
            {   // определяем список файлов до начала сеанса
                // Names present on the server at connect time are never downloaded; only names
                // that appear afterwards are fetched.
                var oldFiles = new HashSet<string>(task.FtpClient.GetNameListing(task.FtpPath));
                while (true)
                {
                    if (BgwFtp.CancellationPending)
                    {
                        Support.Log(SessionLog, "Поток загрузки файлов по FTP прерван пользователем");
                        return;
                    }

                    // не спешим - файлы создаются при сохранении, нужно чтобы программа-источник успела записать файл
                    Thread.Sleep(task.FlagInput ? 200 : 500); // от 0.2 до 0.5 секунды

                    // Each pass lists the server folder again and keeps the names not yet handled.
                    // Handled names, whether downloaded or skipped, join oldFiles.
                    var newFiles = new HashSet<string>(task.FtpClient.GetNameListing(task.FtpPath));
                    newFiles.ExceptWith(oldFiles);
                    if (newFiles.Count != 0)
                    {
                        // One new file is handled per poll; others wait for the next pass. A
                        // zero-size file is left unmarked and checked again on later polls, until
                        // its writer has put data in it; it holds up none of the others.
                        string fileName = newFiles.FirstOrDefault(f => task.FtpClient.GetFileSize(task.FtpPath + f) != 0);
                        if (fileName == null) continue;
                        string localFile = task.LocalPath + "\\" + fileName;
                        // The name comes from the server, so it is checked to stay inside the
                        // local folder before being used as a path. A rejected name is still
                        // marked as handled, so it is not checked again.
                        if (!IsInsideFolder(task.LocalPath + "\\", localFile))
                        {
                            Support.Log(SessionLog, "Файл по FTP пропущен, имя выходит за пределы папки со скриншотами: " + fileName);
                            oldFiles.Add(fileName);
                            continue;
                        }
                        // A failed download or a lost connection throws out of the loop and ends
                        // the worker through the catch.
                        task.FtpClient.DownloadFile(localFile, task.FtpPath + fileName);
                        oldFiles.Add(fileName);
                    }
                }
            }
            catch (Exception exception)
            {
                Support.Log(SessionLog, "Поток загрузки файлов по FTP прервался", exception);
                e.Result = false;
            }
        }
        // проверка, что путь находится внутри папки
        private static bool IsInsideFolder(string folder, string path)
        {
            // Both paths are made absolute, resolving .. segments, and the base gets a trailing
            // separator so a sibling such as shots2 is not mistaken for shots. For example, base
            // C:\shots\ and name ..\a.png resolve to C:\a.png and fail. The length test rejects
            // the folder itself, and case is ignored.
            string baseFull = System.IO.Path.GetFullPath(folder);
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                baseFull += System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(path);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) && full.Length > baseFull.Length;
        }
        // изменение прогресса файлов в фоновом потоке по ФТП
        private void bgwFtp_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        // изменения после завершения фонового потока по ФТП
        private void bgwFtp_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A false Result (the loop failed) resets the controls to show a lost connection.
            // Cancellation leaves true, and the switch-off handler has already reset them.
            if (e.Result == null || (bool)e.Result == false)
            {
                ButtonTestFtp.Content = "Включить";
                ComboBoxFtp.IsEnabled = true;
                LabelFtpCheck.Content = "Нет связи";
                LabelFtpCheck.BorderBrush = Brushes.Black;
                LabelFtpCheck.BorderThickness = new Thickness(1);
                LabelFtpCheck.Background = Brushes.Red;
                Support.Log(SessionLog, "Поток загрузки файлов по FTP завершен");
            }
        }
        #endregion

        #endregion

        #region Загрузка скриншотов из Народа

        #region События фоновой обработки скриншотов из Народа
        // автоматическое опознавание по скриншоту в фоновом потоке
        private void bgwScreenshots_DoWork(object sender, DoWorkEventArgs e)
        {
            Support.Log(SessionLog, "Поток распознвания изображений запущен");

            // The ordinary branch stops at the first recognized screenshot; the Graal branch needs
            // five, one per layer.
            var input = (ScreenInput)e.Argument;
            if (input != null &&
                (input.Mode == Const.ModeKz || input.Mode == Const.ModeLk || input.Mode == Const.ModeTour))
            {   // для КЗ, Лички, Турнир
                if (!Directory.Exists(input.LocalPath)) Directory.CreateDirectory(input.LocalPath);
                // Files already in the folder when recognition starts are ignored; only files
                // created afterwards are read.
                var oldFiles = new HashSet<string>(Directory.GetFiles(input.LocalPath));
                // Files whose reading threw, the last to throw at the end.
                var failedFiles = new List<string>();
                while (true)
                {
                    if (BgwScreenshots.CancellationPending)
                    {
                        Support.Log(SessionLog, "Поток распознвания изображений прерван пользоватлем");
                        return;
                    }

                    // даем задержку
                    Thread.Sleep(200);

                    var newFiles = new HashSet<string>(Directory.GetFiles(input.LocalPath));
                    newFiles.ExceptWith(oldFiles);
                    // Because && binds tighter than ||, this drops every name not ending in .jpg,
                    // .jpeg or .png, plus names starting with .pending. Dropped names are not
                    // marked as seen, so they are filtered again on each pass.
                    foreach (var fileName in newFiles.Where(fileName =>
                        !fileName.ToLower().EndsWith(".jpg") && !fileName.ToLower().EndsWith(".jpeg") &&
                        !fileName.ToLower().EndsWith(".png") || System.IO.Path.GetFileName(fileName).ToLower().StartsWith(".pending")).ToList())
                    {
                        newFiles.Remove(fileName);
                    }

                    if (newFiles.Count != 0)
                    {
                        // One file is handled per pass; the rest wait for the next poll.
                        // A file that is still empty is neither marked nor read, so it is tried
                        // again on later polls; it and a file whose reading threw do not hold
                        // up the files after them.
                        string fileName = newFiles.Where(f => new FileInfo(f).Length != 0).OrderBy(f => failedFiles.IndexOf(f)).FirstOrDefault();
                        if (fileName != null) // ждем пока в файле что-то будет
                        {
                            try
                            {
                                // GetField gives null when recognition fails or is not clear
                                // enough; that file is marked as seen and not retried. The using
                                // declaration disposes the image at the end of the try block.
                                using var screen = Support.GetField(fileName);
                                if (screen is null)
                                {   // ошибка или недостаточная чистота распознавания
                                    oldFiles.Add(fileName);
                                    continue;
                                }

                                string[] screenLetters = Support.GetLettersFromScreen(screen);
                                int c3 = -1, c2 = -1, x3 = -1, x2 = -1;
                                // Tour keeps all four markers at -1.
                                if (input.Mode != Const.ModeTour) (c3, c2, x3, x2) = Support.GetMultiplicesFromScreen(screen);

                                e.Result = (screenLetters, c3, c2, x3, x2);

                                Support.Log(SessionLog, "Изображение распознано");
                            }
                            catch (Exception exception)
                            {
                                // On an exception the file is not marked as seen, so the same
                                // screenshot is tried again after the delay, after the other new files.
                                Support.Log(SessionLog, "Поток распознвания изображений прервался", exception);
                                failedFiles.Remove(fileName);
                                failedFiles.Add(fileName);
                                Thread.Sleep(200);
                                continue;
                            }

                            // A successful read ends the loop and the worker, and the tuple
                            // travels to the completion handler.
                            break;
                        }
                    }
                }
            }
            else
            {   // для Грааля
                if (input != null && !Directory.Exists(input.LocalPath)) Directory.CreateDirectory(input.LocalPath);
                var oldFiles = new HashSet<string>(Directory.GetFiles(input.LocalPath));
                var failedFiles = new List<string>();
                var screenLetters = new string[125];
                // counter counts the screenshots still needed, starting at 5. Before it is
                // decremented, 5 - counter is the layer that the current file fills.
                int counter = 5;
                while (true)
                {
                    if (BgwScreenshots.CancellationPending)
                    {
                        // Cancellation returns without a log entry, unlike in the ordinary branch.
                        return;
                    }

                    // даем задержку
                    Thread.Sleep(200);

                    var newFiles = new HashSet<string>(Directory.GetFiles(input.LocalPath));
                    newFiles.ExceptWith(oldFiles);
                    foreach (var fileName in newFiles.Where(fileName =>
                        !fileName.ToLower().EndsWith(".jpg") && !fileName.ToLower().EndsWith(".jpeg") &&
                        !fileName.ToLower().EndsWith(".png") || System.IO.Path.GetFileName(fileName).ToLower().StartsWith(".pending")).ToList())
                    {
                        newFiles.Remove(fileName);
                    }

                    if (newFiles.Count != 0)
                    {
                        string fileName = newFiles.Where(f => new FileInfo(f).Length != 0).OrderBy(f => failedFiles.IndexOf(f)).FirstOrDefault();
                        if (fileName != null) // ждем пока в файле что-то будет
                        {
                            try
                            {
                                using var screen = Support.GetField(fileName);
                                if (screen is null)
                                {   // ошибка или недостаточная чистота распознавания
                                    oldFiles.Add(fileName);
                                    continue;
                                }

                                string[] sl = Support.GetLettersFromScreen(screen);
                                for (int i = 0; i < 25; i++)
                                {
                                    // The first file fills slots 0..24 and the fifth fills slots
                                    // 100..124.
                                    screenLetters[(5 - counter) * 25 + i] = sl[i];
                                }
                                counter -= 1;
                                Support.Log(SessionLog, "Изображение " + (5 - counter) + " распознано");

                                oldFiles.Add(fileName);
                                // Progress rises by 20 per screenshot, reaching 100 after the
                                // fifth, and is shown on the input bar.
                                if (BgwScreenshots != null && BgwScreenshots.WorkerReportsProgress)
                                    BgwScreenshots.ReportProgress((5 - counter) * 20);

                                if (counter != 0) continue;

                                // Markers are read only from the fifth screenshot.
                                var (c3, c2, x3, x2) = Support.GetMultiplicesFromScreen(screen);
                                e.Result = (screenLetters, c3, c2, x3, x2);
                            }
                            catch (Exception exception)
                            {
                                Support.Log(SessionLog, "Поток распознвания изображений прервался", exception);
                                failedFiles.Remove(fileName);
                                failedFiles.Add(fileName);
                                Thread.Sleep(200);
                                continue;
                            }

                            break;
                        }
                    }
                }
            }
        }
        // изменение прогресса автоматического опознавания по скриншоту в фоновом потоке
        private void bgwScreenshots_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressBarInput.Value = e.ProgressPercentage;
        }

        // изменения после завершения фонового потока по обработке скриншотов
        private void bgwScreenshots_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A null Result means recognition was cancelled before a grid was read, so nothing
            // changes.
            if (e.Result == null)
            {
                return;
            }
            // The mode is read from the combo box, which Start disabled, so it matches the mode
            // the worker ran with.
            switch (ComboBoxMode.SelectedValue)
            {
                case Const.ModeKz:
                case Const.ModeLk:
                    {   // КЗ и Лички
                        (Letters, C3, C2, X3, X2) = ((string[], int, int, int, int))e.Result;

                        ProgressBarInput.Value = 100;
                        // Markers come back as cell indices, and the images are placed with the
                        // same offsets as in manual entry.
                        Canvas.SetLeft(C3Image, Const.Cells[C3, 0]);
                        Canvas.SetTop(C3Image, Const.Cells[C3, 1] + 32 - 2);
                        Canvas.SetLeft(C2Image, Const.Cells[C2, 0]);
                        Canvas.SetTop(C2Image, Const.Cells[C2, 1] + 32 - 2);
                        Canvas.SetLeft(X3Image, Const.Cells[X3, 0]);
                        Canvas.SetTop(X3Image, Const.Cells[X3, 1]);
                        Canvas.SetLeft(X2Image, Const.Cells[X2, 0]);
                        Canvas.SetTop(X2Image, Const.Cells[X2, 1]);
                        C3Image.Visibility = Visibility.Visible;
                        C2Image.Visibility = Visibility.Visible;
                        X3Image.Visibility = Visibility.Visible;
                        X2Image.Visibility = Visibility.Visible;

                        // Labels are created here already placed on their cells, since screenshot
                        // mode skips the label setup done in Start.
                        TextLetters = new List<Label> { };
                        for (int i = 0; i < 25; i++)
                        {
                            TextLetters.Add(new Label { Content = Letters[i].ToUpper() });
                            TextLetters[i].VerticalContentAlignment = VerticalAlignment.Center;
                            TextLetters[i].HorizontalContentAlignment = HorizontalAlignment.Center;
                            TextLetters[i].Width = Const.LetterBorderWidth;
                            TextLetters[i].Height = Const.LetterBorderWidth;
                            TextLetters[i].FontSize = Const.FontSize;
                            TextLetters[i].FontWeight = Const.FontWeight;
                            Canvas.SetLeft(TextLetters[i], Const.Cells[i, 0]);
                            Canvas.SetTop(TextLetters[i], Const.Cells[i, 1]);
                            MainCanvas.Children.Add(TextLetters[i]);
                        }
                        break;
                    }
                case Const.ModeTour:
                    {   // Турнир
                        (Letters, C3, C2, X3, X2) = ((string[], int, int, int, int))e.Result;

                        ProgressBarInput.Value = 100;

                        TextLetters = new List<Label> { };
                        for (int i = 0; i < 25; i++)
                        {
                            TextLetters.Add(new Label { Content = Letters[i].ToUpper() });
                            TextLetters[i].VerticalContentAlignment = VerticalAlignment.Center;
                            TextLetters[i].HorizontalContentAlignment = HorizontalAlignment.Center;
                            TextLetters[i].Width = Const.LetterBorderWidth;
                            TextLetters[i].Height = Const.LetterBorderWidth;
                            TextLetters[i].FontSize = Const.FontSize;
                            TextLetters[i].FontWeight = Const.FontWeight;
                            Canvas.SetLeft(TextLetters[i], Const.Cells[i, 0]);
                            Canvas.SetTop(TextLetters[i], Const.Cells[i, 1]);
                            MainCanvas.Children.Add(TextLetters[i]);
                        }
                        break;
                    }
                case Const.ModeGraal:
                    {
                        (LettersGraal, C3, C2, X3, X2) = ((string[], int, int, int, int))e.Result;

                        // For Graal only the markers are drawn; the 125 letters go into
                        // LettersGraal without labels.
                        ProgressBarInput.Value = 100;
                        Canvas.SetLeft(C3Image, Const.Cells[C3, 0]);
                        Canvas.SetTop(C3Image, Const.Cells[C3, 1] + 32 - 2);
                        Canvas.SetLeft(C2Image, Const.Cells[C2, 0]);
                        Canvas.SetTop(C2Image, Const.Cells[C2, 1] + 32 - 2);
                        Canvas.SetLeft(X3Image, Const.Cells[X3, 0]);
                        Canvas.SetTop(X3Image, Const.Cells[X3, 1]);
                        Canvas.SetLeft(X2Image, Const.Cells[X2, 0]);
                        Canvas.SetTop(X2Image, Const.Cells[X2, 1]);
                        C3Image.Visibility = Visibility.Visible;
                        C2Image.Visibility = Visibility.Visible;
                        X3Image.Visibility = Visibility.Visible;
                        X2Image.Visibility = Visibility.Visible;
                        break;
                    }
            }

            Support.Log(SessionLog, "Поток распознвания изображений завершен");

            // The search starts straight away. button_Find_Click ignores its arguments and leaves
            // the frames alone because input is not manual.
            button_Find_Click(null, null);
        }
        #endregion

        #endregion

        // открытие вікна Настройки
        private void MenuItem_Click_Settings(object sender, RoutedEventArgs e)
        {
            Support.Log(SessionLog, "Нажат пункт меню Настройки");

            // The settings window receives this window as MainWindow, and ShowDialog blocks until
            // it closes.
            var settings = new SettingsWindow { Owner = this, MainWindow = this };
            settings.ShowDialog();
        }
        // открытие справки
        private void MenuItem_Click_Help(object sender, RoutedEventArgs e)
        {
            // Only logs the click; the numbered items below open the help file.
            Support.Log(SessionLog, "Нажат пункт меню Справка");
        }
        private void MenuItem_Click_Help_000(object sender, RoutedEventArgs e)
        {
            // Opens the compiled help file through Windows Forms; the 600 and 700 items open
            // topics by ID.
            if (File.Exists(Const.HelpFile))
                System.Windows.Forms.Help.ShowHelp(null, Const.HelpFile);
            else
                MessageBox.Show("Файл справки не найден!");
        }
        private void MenuItem_Click_Help_600(object sender, RoutedEventArgs e)
        {
            if (File.Exists(Const.HelpFile))
                System.Windows.Forms.Help.ShowHelp(null, Const.HelpFile, System.Windows.Forms.HelpNavigator.TopicId, "600");
            else
                MessageBox.Show("Файл справки не найден!");
        }
        private void MenuItem_Click_Help_700(object sender, RoutedEventArgs e)
        {
            if (File.Exists(Const.HelpFile))
                System.Windows.Forms.Help.ShowHelp(null, Const.HelpFile, System.Windows.Forms.HelpNavigator.TopicId, "700");
            else
                MessageBox.Show("Файл справки не найден!");
        }
        // открытие Об авторе
        private void MenuItem_About(object sender, RoutedEventArgs e)
        {
            var settings = new AboutWindow { Owner = this };
            settings.ShowDialog();
        }
        // открытие вікна активации
        private void MenuItem_Click_Activation(object sender, RoutedEventArgs e)
        {
            Support.Log(SessionLog, "Нажат пункт меню Активировать");

            // Like the settings window, the activation window receives this window and runs
            // modally.
            var settings = new ActivationWindow { Owner = this, MainWindow = this };
            settings.ShowDialog();
        }


        private void ListViewResult_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key press in the list rebuilds Words as a new list of the items in the view's
            // source collection. The WordRec objects are the same ones, so IsDelete flags set
            // through the list stay visible to DeleteWords.
            Words = new List<WordRec>(ListViewResult.Items.SourceCollection as IEnumerable<WordRec>);
        }
    }
}
