/*
 * A WPF dialog for editing the settings held by the owning main window. On load it copies each
 * value from MainWindow.Settings into its text boxes and combo boxes. Save passes the whole window
 * to Settings.UpdateSettings twice: first on a throwaway Settings object to validate, then on the
 * live one. A successful save writes the JSON file and reloads the four dictionaries. FTP entries
 * are reordered and deleted directly in MainWindow.Settings.FtpList, and the file is written at
 * once, whether or not Save is pressed later. Typing filters on the text boxes limit which
 * characters can be entered.
 */
using WordSearchAssistant.classes;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WordSearchAssistant.windows
{
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Init-only, so it can only be set in the object initializer that creates the window. The
        /// Loaded handler and every button handler use it, so it must be set before the window is
        /// shown.
        /// </summary>
        public MainWindow MainWindow { get; init; }
        public SettingsWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Filling the controls waits for Loaded because an object initializer runs after the
            // constructor. Inside the constructor, MainWindow would still be null.
            Loaded += SettingsWindow_Loaded;
        }

        private void SettingsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Инициализация режима по умолчанию
            ComboBoxDefaultMode.ItemsSource = Const.ModesList;
            // SelectedItem only takes effect when the stored value equals one of the items in
            // Const.ModesList. The same holds for the input and sort combo boxes below.
            ComboBoxDefaultMode.SelectedItem = MainWindow.Settings.Mode;

            // Инициализация источника ввода по умолчанию
            ComboBoxDefaultInput.ItemsSource = Const.InputList;
            ComboBoxDefaultInput.SelectedItem = MainWindow.Settings.Input;

            // Инициализация папки для скриншотов
            TextBoxScreenshotsFolder.Text = MainWindow.Settings.ScreenshotFolder;

            // Инициализация Количество сохраняемых скриншотов
            TextBoxScreenshotNumber.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand));
            // A stored value of -1 is shown as an empty box: -1 becomes "", while 20 becomes "20".
            TextBoxScreenshotNumber.Text = MainWindow.Settings.ScreenshotNumber == -1 ? "" : MainWindow.Settings.ScreenshotNumber.ToString();

            // Инициализация "Максимальное количество искомых слов"
            TextBoxNumberWords.Text = MainWindow.Settings.NumberWords.ToString();
            TextBoxNumberWords.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand)); // отключаем вставку

            // Инициализация M - мин для смены основы грааля
            TextBoxMMin.Text = MainWindow.Settings.MMin.ToString();
            TextBoxMMin.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand)); // отключаем вставку

            // Инициализация K - мин для смены окончания грааля
            TextBoxKMin.Text = MainWindow.Settings.KMin.ToString();
            TextBoxKMin.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand)); // отключаем вставку

            // Инициализация параметра оценки "Количество слов"
            TextBoxWeightValueNumberWords.Text = MainWindow.Settings.WeightValueNumberWords.ToString();
            TextBoxWeightValueNumberWords.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand)); // отключаем вставку

            // Инициализация параметра оценки "Длина слов"
            TextBoxWeightValueLengthWords.Text = MainWindow.Settings.WeightValueLengthWords.ToString();
            TextBoxWeightValueLengthWords.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand)); // отключаем вставку

            // Инициализация параметра оценки "Очки за слова"
            TextBoxWeightValuePointsWords.Text = MainWindow.Settings.WeightValuePointsWords.ToString();
            TextBoxWeightValuePointsWords.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand)); // отключаем вставку

            // Инициализация параметра оценки "Очки за буквы"
            TextBoxWeightValuePointsLetter.Text = MainWindow.Settings.WeightValuePointsLetter.ToString();
            TextBoxWeightValuePointsLetter.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPasteCommand)); // отключаем вставку

            // Инициализация длин КЗ
            TextBoxLengthKz.Text = MainWindow.Settings.LengthKz;

            // Инициализация длин ЛК
            TextBoxLengthLk.Text = MainWindow.Settings.LengthLk;

            // Инициализация длин Турнир
            TextBoxLengthTour.Text = MainWindow.Settings.LengthTour;

            // Инициализация длин Грааль
            TextBoxLengthGraal.Text = MainWindow.Settings.LengthGraal;

            // Инициализация порядка сортировки КЗ
            ComboBoxSortKz.ItemsSource = Const.SortList;
            ComboBoxSortKz.SelectedItem = MainWindow.Settings.SortKz;

            // Инициализация порядка сортировки ЛК
            ComboBoxSortLk.ItemsSource = Const.SortList;
            ComboBoxSortLk.SelectedItem = MainWindow.Settings.SortLk;

            // Инициализация порядка сортировки Турнир
            ComboBoxSortTour.ItemsSource = Const.SortList;
            ComboBoxSortTour.SelectedItem = MainWindow.Settings.SortTour;

            // Инициализация окончаний на Грааль
            TextBoxEndGraal.Text = MainWindow.Settings.EndsGraal;

            // Инициализация серверов
            ListViewFtp.ItemsSource = MainWindow.Settings.FtpList; // 1 раз для ObservableCollection
            // All four buttons start disabled so they stay off when the list is empty. For a
            // non-empty list, selecting index 0 below raises SelectionChanged, and
            // ListViewFtp_Selected then enables them.
            ButtonEditFtp.IsEnabled = false;
            ButtonUpFtp.IsEnabled = false;
            ButtonDownFtp.IsEnabled = false;
            ButtonDeleteFtp.IsEnabled = false;
            if (MainWindow.Settings.FtpList.Count > 0)
                ListViewFtp.SelectedIndex = 0; // сработает Selected

            Support.Log(MainWindow.SessionLog, "Загружено окно настроек");
        }

        /// <summary>
        /// The empty handler replaces Paste on the numeric boxes. The CommandBinding marks the
        /// command handled, so pasting does nothing and cannot bypass the PreviewTextInput filters.
        /// </summary>
        private void OnPasteCommand(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Enables the buttons only when an item is selected, then turns off Up for the first row
        /// and Down for the last. With three servers, index 0 disables only Up, index 2 disables
        /// only Down, and with a single server both are off. The move handlers depend on this,
        /// because they index i - 1 and i + 1 without their own bounds checks.
        /// </summary>
        private void ListViewFtp_Selected(object sender, SelectionChangedEventArgs e)
        {
            if (ListViewFtp.SelectedIndex == -1)
            {
                ButtonEditFtp.IsEnabled = false;
                ButtonUpFtp.IsEnabled = false;
                ButtonDownFtp.IsEnabled = false;
                ButtonDeleteFtp.IsEnabled = false;
            }
            else
            {
                ButtonEditFtp.IsEnabled = true;
                ButtonUpFtp.IsEnabled = true;
                ButtonDownFtp.IsEnabled = true;
                ButtonDeleteFtp.IsEnabled = true;
            }
            if (ListViewFtp.SelectedIndex == 0)
                ButtonUpFtp.IsEnabled = false;
            if (ListViewFtp.SelectedIndex == MainWindow.Settings.FtpList.Count - 1)
                ButtonDownFtp.IsEnabled = false;
        }

        private void button_Save(object sender, RoutedEventArgs e)
        {
            // A fresh Settings object is used only to validate the form, so bad input never
            // reaches MainWindow.Settings. Its return code chooses the message: 1 to 4 are the
            // length fields of the four modes, 5 is the screenshot count, and 6 is the fine-tuning
            // parameters.
            Settings set = new();
            int s = set.UpdateSettings(this);
            switch (s)
            {
                case 1:
                    MessageBox.Show("Заполните корректно поле \"Длина искомых слов\" для режима КЗ!");
                    Support.Log(MainWindow.SessionLog, "Сохранить настройки не удалось. Некоррктно заполнено поле \"Длина искомых слов\" для режима КЗ");
                    break;
                case 2:
                    MessageBox.Show("Заполните корректно поле \"Длина искомых слов\" для режима Лички!");
                    Support.Log(MainWindow.SessionLog, "Сохранить настройки не удалось. Некоррктно заполнено поле \"Длина искомых слов\" для режима Лички");
                    break;
                case 3:
                    MessageBox.Show("Заполните корректно поле \"Длина искомых слов\" для режима Турнир!");
                    Support.Log(MainWindow.SessionLog, "Сохранить настройки не удалось. Некоррктно заполнено поле \"Длина искомых слов\" для режима Турнир");
                    break;
                case 4:
                    MessageBox.Show("Заполните корректно поле \"Длина искомых слов\" для режима Грааль!");
                    Support.Log(MainWindow.SessionLog, "Сохранить настройки не удалось. Некоррктно заполнено поле \"Длина искомых слов\" для режима Грааль");
                    break;
                case 5:
                    MessageBox.Show("Некорректно введено количество сохраняемых скриншотов!");
                    Support.Log(MainWindow.SessionLog, "Сохранить настройки не удалось. Некоррктно введено количество сохраняемых скриншотов");
                    break;
                case 6:
                    MessageBox.Show("Некорректно введены параметры тонкой настройки!");
                    Support.Log(MainWindow.SessionLog, "Сохранить настройки не удалось. Некорректно введены параметры тонкой настройки");
                    break;
                case 0: // всё ок
                    // Only after validation passes is the same form applied to the live settings
                    // object.
                    MainWindow.Settings.UpdateSettings(this);
                    string result;
                    try
                    {
                        // The whole settings object is serialized, FTP list included. The same
                        // code appears in the move and delete handlers.
                        result = JsonSerializer.Serialize(MainWindow.Settings, new JsonSerializerOptions(JsonSerializerDefaults.General));
                        File.WriteAllText(Const.SettingsFile, result);
                        Support.Log(MainWindow.SessionLog, "Настройки сохранены в файл");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Не удалось записать настройки в файл.\nВероятно, файл открыт.");
                        Support.Log(MainWindow.SessionLog, "Сохранить настройки в файл не удалось", ex);
                        // On a write failure the window stays open and the dictionaries are not
                        // reloaded. MainWindow.Settings, however, already holds the new values in
                        // memory.
                        return;
                    }
                    // перезагрузка словарей
                    (MainWindow.DictionaryKz, MainWindow.DictionaryLk, MainWindow.DictionaryTour, MainWindow.DictionaryGraal) = Support.LoadDictionary(MainWindow.Settings, MainWindow.SessionLog);
                    // The log call after Close still works, because it only uses the MainWindow
                    // reference.
                    Close();
                    Support.Log(MainWindow.SessionLog, "Словари обновлены по новым настройкам. Окно настроек закрыто");
                    break;
                // Covers any return code not listed above.
                default:
                    MessageBox.Show("Заполните корректно все поля!");
                    Support.Log(MainWindow.SessionLog, "Сохранить настройки не удалось. Не все поля корректно заполнены");
                    break;
            }            
        }
        /// <summary>
        /// Resets only the controls; MainWindow.Settings and the file change only if Save is
        /// pressed afterwards. The FTP list is not touched.
        /// </summary>
        private void button_Default(object sender, RoutedEventArgs e)
        {
            // Инициализация режима по умолчанию
            ComboBoxDefaultMode.SelectedItem = Const.DefaultMode;

            // Инициализация источника ввода по умолчанию
            ComboBoxDefaultInput.SelectedItem = Const.DefaultInput;

            // Инициализация Количество сохраняемых скриншотов
            TextBoxScreenshotNumber.Text = Const.DefaultScreenshotNumber.ToString();

            // Инициализация папки для скриншотов 
            TextBoxScreenshotsFolder.Text = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Screenshots";

            // Инициализация "Максимальное количество искомых слов"
            TextBoxNumberWords.Text = Const.DefaultNumberWords.ToString();

            // Инициализация M - мин для смены основы грааля
            TextBoxMMin.Text = Const.DefaultMMin.ToString();

            // Инициализация K - мин для смены окончания грааля
            TextBoxKMin.Text = Const.DefaultKMin.ToString();

            // Инициализация параметра оценки "Количество слов"
            TextBoxWeightValueNumberWords.Text = Const.DefaultWeightValueNumberWords.ToString();

            // Инициализация параметра оценки "Длина слов"
            TextBoxWeightValueLengthWords.Text = Const.DefaultWeightValueLengthWords.ToString();

            // Инициализация параметра оценки "Очки за слова"
            TextBoxWeightValuePointsWords.Text = Const.DefaultWeightValuePointsWords.ToString();

            // Инициализация параметра оценки "Очки за буквы"
            TextBoxWeightValuePointsLetter.Text = Const.DefaultWeightValuePointsLetter.ToString();

            // Инициализация окончаний на Грааль
            TextBoxEndGraal.Text = Support.GetEndsGraal(Const.DefaultEndsGraalList);

            // Инициализация длин КЗ
            TextBoxLengthKz.Text = Const.DefaultLengthKz;

            // Инициализация длин ЛК
            TextBoxLengthLk.Text = Const.DefaultLengthLk;

            // Инициализация длин Турнир
            TextBoxLengthTour.Text = Const.DefaultLengthTour;

            // Инициализация длин Грааль
            TextBoxLengthGraal.Text = Const.DefaultLengthGraal;

            // Инициализация порядка сортировки КЗ
            ComboBoxSortKz.SelectedItem = Const.DefaultSortKz;

            // Инициализация порядка сортировки ЛК
            ComboBoxSortLk.SelectedItem = Const.DefaultSortLk;

            // Инициализация порядка сортировки Турнир
            ComboBoxSortTour.SelectedItem = Const.DefaultSortTour;

            // The screenshot folder default above is built from the executable's directory with
            // "\Screenshots" appended.
            Support.Log(MainWindow.SessionLog, "Настройки в окне сброшены на дефолтные");
        }

        /// <summary>
        /// Discards unsaved edits in the controls. FTP list changes made with Up, Down or Delete
        /// were already written to the file and stay.
        /// </summary>
        private void button_Close(object sender, RoutedEventArgs e)
        {
            Close();
            Support.Log(MainWindow.SessionLog, "Окно настроек закрыто без сохранения изменений");
        }
        /// <summary>
        /// Opens a modal AddFtpWindow with -1 as FtpListIndex, while the edit button passes the
        /// selected row. The child gets this window so it can reach the list.
        /// </summary>
        private void button_Add_Ftp(object sender, RoutedEventArgs e)
        {
            Support.Log(MainWindow.SessionLog, $"Нажата кнопка Добавить");
            new AddFtpWindow
            {
                Owner = this,
                SettingsWindow = this,
                FtpListIndex = -1
            }.ShowDialog();
        }
        /// <summary>
        /// The Edit button is enabled only while a row is selected, so the index passed here is
        /// never -1.
        /// </summary>
        private void button_Edit_Ftp(object sender, RoutedEventArgs e)
        {
            Support.Log(MainWindow.SessionLog, $"Нажата кнопка Изменить");
            new AddFtpWindow
            {
                Owner = this,
                SettingsWindow = this,
                FtpListIndex = ListViewFtp.SelectedIndex
            }.ShowDialog();
        }
        /// <summary>
        /// Swaps the selected server with the one above it. This needs i &gt;= 1, which
        /// ListViewFtp_Selected guarantees by disabling Up on the first row.
        /// </summary>
        private void button_Up_Ftp(object sender, RoutedEventArgs e)
        {
            Support.Log(MainWindow.SessionLog, $"Нажата кнопка Вверх");
            bool comboOnSelected = false;
            bool comboOnNeighbour = false;
            int i = ListViewFtp.SelectedIndex;
            // The main window's server selection is recorded before the swap, so it can follow the
            // same server to its new position.
            if (MainWindow.ComboBoxFtp.SelectedIndex == i)
                comboOnSelected = true;
            if (MainWindow.ComboBoxFtp.SelectedIndex == i - 1)
                comboOnNeighbour = true;
            FtpEl ftpItem = MainWindow.Settings.FtpList[i];
            MainWindow.Settings.FtpList[i] = MainWindow.Settings.FtpList[i - 1];
            MainWindow.Settings.FtpList[i - 1] = ftpItem;
            // Keeps the moved server selected; the selection handler then refreshes which buttons
            // are enabled.
            ListViewFtp.SelectedIndex = i - 1;
            // Example: with ComboBoxFtp on 2 and row 2 moved up, the combo moves to 1. If the
            // combo was on 1, the neighbour that moved down, it goes to 2, so the main window
            // keeps the same server.
            if (comboOnSelected)
                MainWindow.ComboBoxFtp.SelectedIndex = i - 1;
            if (comboOnNeighbour)
                MainWindow.ComboBoxFtp.SelectedIndex = i;

            // Reordering is saved immediately, independent of the Save button.
            string result;
            try
            {
                result = JsonSerializer.Serialize(MainWindow.Settings, new JsonSerializerOptions(JsonSerializerDefaults.General));
                File.WriteAllText(Const.SettingsFile, result);
                Support.Log(MainWindow.SessionLog, "Настройки сохранены в файл");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось записать настройки в файл.\nВероятно, файл открыт.");
                Support.Log(MainWindow.SessionLog, "Сохранить настройки в файл не удалось", ex);
                return;
            }
        }
        /// <summary>
        /// Mirror of the Up handler. It needs i &lt; Count - 1, which is ensured by disabling Down
        /// on the last row.
        /// </summary>
        private void button_Down_Ftp(object sender, RoutedEventArgs e)
        {
            Support.Log(MainWindow.SessionLog, $"Нажата кнопка Вниз");
            bool comboOnSelected = false;
            bool comboOnNeighbour = false;
            int i = ListViewFtp.SelectedIndex;
            if (MainWindow.ComboBoxFtp.SelectedIndex == i)
                comboOnSelected = true;
            // Example: moving row 1 down with ComboBoxFtp on 2 sets the combo to 1, because that
            // server is now at index 1.
            if (MainWindow.ComboBoxFtp.SelectedIndex == i + 1)
                comboOnNeighbour = true;
            FtpEl ftpItem = MainWindow.Settings.FtpList[i];
            MainWindow.Settings.FtpList[i] = MainWindow.Settings.FtpList[i + 1];
            MainWindow.Settings.FtpList[i + 1] = ftpItem;
            ListViewFtp.SelectedIndex = i + 1;
            if (comboOnSelected)
                MainWindow.ComboBoxFtp.SelectedIndex = i + 1;
            if (comboOnNeighbour)
                MainWindow.ComboBoxFtp.SelectedIndex = i;

            string result;
            try
            {
                result = JsonSerializer.Serialize(MainWindow.Settings, new JsonSerializerOptions(JsonSerializerDefaults.General));
                File.WriteAllText(Const.SettingsFile, result);
                Support.Log(MainWindow.SessionLog, "Настройки сохранены в файл");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось записать настройки в файл.\nВероятно, файл открыт.");
                Support.Log(MainWindow.SessionLog, "Сохранить настройки в файл не удалось", ex);
                return;
            }
        }
        private void button_Delete_Ftp(object sender, RoutedEventArgs e)
        {
            Support.Log(MainWindow.SessionLog, $"Нажата кнопка Удалить");
            // Removes the selected entry straight from the live settings and writes the file
            // below, without a confirmation.
            MainWindow.Settings.FtpList.RemoveAt(ListViewFtp.SelectedIndex);

            string result;
            try
            {
                result = JsonSerializer.Serialize(MainWindow.Settings, new JsonSerializerOptions(JsonSerializerDefaults.General));
                File.WriteAllText(Const.SettingsFile, result);
                Support.Log(MainWindow.SessionLog, "Настройки сохранены в файл");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось записать настройки в файл.\nВероятно, файл открыт.");
                Support.Log(MainWindow.SessionLog, "Сохранить настройки в файл не удалось", ex);
                return;
            }
        }
        /// <summary>
        /// Rejects any typed text that does not parse as an integer. Digits pass, but letters and
        /// "-" are blocked, so negative numbers cannot be typed into these boxes.
        /// </summary>
        private void TextBoxNumberImut_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!int.TryParse(e.Text, out _))
                e.Handled = true;
        }
        private void TextBoxEndGraal_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the typed text is checked. The UTF-16 range from 'А' to
            // 'я' is the basic Cyrillic alphabet and does not include Ё or ё.
            char letter = e.Text[0];
            if (letter < 'А' || letter > 'я')
                e.Handled = true;
        }
        private void TextBoxEndGraal_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked here rather than in PreviewTextInput, because WPF text boxes do not
            // raise PreviewTextInput for the space key.
            if (e.Key == Key.Space)
                e.Handled = true;
        }
        private void TextBoxLength_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allows digits, comma and hyphen, so text such as "3-5,7" can be typed. How such text
            // is read is decided by Settings.UpdateSettings.
            char letter = e.Text[0];
            if (letter < '0' || letter > '9')
                if (letter != ',' && letter != '-')
                    e.Handled = true;
        }
        private void button_ChangeDir(object sender, RoutedEventArgs e)
        {
            Support.Log(MainWindow.SessionLog, $"Нажата кнопка Выбрать");
            // A Windows Forms folder dialog, opened at the folder currently in the text box.
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new()
            {
                SelectedPath = TextBoxScreenshotsFolder.Text
            };
            // GetIWin32Window supplies this window as the owner, so the dialog is modal to it.
            folderBrowserDialog.ShowDialog(MyWpfExtensions.GetIWin32Window(this));
            // An empty or blank result leaves the current folder text unchanged.
            if (!string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
                TextBoxScreenshotsFolder.Text = folderBrowserDialog.SelectedPath;
        }
    }
}
