/*
 * Edits one FTP entry in the settings held by the main window, either appending a new entry or
 * changing an existing one in place. FtpListIndex chooses the mode: -1 means add, and any other
 * value is the list index to prefill on load and then edit. Save requires all four fields, updates
 * the list, selects a newly added row in the parent settings list, and writes the whole settings
 * object to the settings file. The window closes only if that write succeeds. Per-field preview
 * handlers filter typed characters before they reach the text boxes.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using WordSearchAssistant.classes;

namespace WordSearchAssistant.windows
{
    public partial class AddFtpWindow : Window
    {
        public AddFtpWindow()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Loaded += AddFtpWindow_Loaded;
        }

        private void AddFtpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // In add mode the fields stay empty and no load entry is logged.
            if (FtpListIndex == -1)
            {
                return;
            }

            TextBoxNameFtp.Text = SettingsWindow.MainWindow.Settings.FtpList[FtpListIndex].FtpName;
            TextBoxIpFtp.Text = SettingsWindow.MainWindow.Settings.FtpList[FtpListIndex].FtpIp;
            TextBoxPortFtp.Text = SettingsWindow.MainWindow.Settings.FtpList[FtpListIndex].FtpPort;
            TextBoxPathFtp.Text = SettingsWindow.MainWindow.Settings.FtpList[FtpListIndex].FtpPath;

            Support.Log(this.SettingsWindow.MainWindow.SessionLog, "Загружено окно Добавления FTP", null);
        }

        public SettingsWindow SettingsWindow { get; set; }
        /// <summary>
        /// Defaults to 0, so a caller adding an entry must set it to -1 explicitly; otherwise the
        /// first entry is edited.
        /// </summary>
        public int FtpListIndex { get; set; } 

        /// <summary>
        /// Кнопка сохранения настроек
        /// </summary>
        private void button_Save(object sender, RoutedEventArgs e)
        {
            Support.Log(this.SettingsWindow.MainWindow.SessionLog, "Нажата кнопка сохранить", null);

            // Only emptiness is checked here; character content was already filtered as it was
            // typed.
            if (TextBoxNameFtp.Text.Length == 0 || TextBoxIpFtp.Text.Length == 0 || TextBoxPortFtp.Text.Length == 0 || TextBoxPathFtp.Text.Length == 0)
            {
                MessageBox.Show("Заполните все поля");
                return;
            }

            if (FtpListIndex == -1)
            {
                this.SettingsWindow.MainWindow.Settings.FtpList.Add(new FtpEl()
                {
                    FtpName = TextBoxNameFtp.Text,
                    FtpIp = TextBoxIpFtp.Text,
                    FtpPort = TextBoxPortFtp.Text,
                    FtpPath = TextBoxPathFtp.Text
                });

                // The new entry is last in the list, so selecting Count - 1 highlights it in the
                // parent window.
                SettingsWindow.ListViewFtp.SelectedIndex = SettingsWindow.MainWindow.Settings.FtpList.Count - 1;
            }
            else
            {
                this.SettingsWindow.MainWindow.Settings.FtpList[FtpListIndex].FtpName = TextBoxNameFtp.Text;
                this.SettingsWindow.MainWindow.Settings.FtpList[FtpListIndex].FtpIp = TextBoxIpFtp.Text;
                this.SettingsWindow.MainWindow.Settings.FtpList[FtpListIndex].FtpPort = TextBoxPortFtp.Text;
                this.SettingsWindow.MainWindow.Settings.FtpList[FtpListIndex].FtpPath = TextBoxPathFtp.Text;
            }

            #region Сериализация массива и запись в файл "settings.json"
            // The list has already been changed in memory, so if the write fails the edit stays in
            // the settings while this window remains open.
            try
            {
                string jsonString = JsonSerializer.Serialize(this.SettingsWindow.MainWindow.Settings);
                File.WriteAllText(Const.SettingsFile, jsonString);
                Support.Log(this.SettingsWindow.MainWindow.SessionLog, "Настройки сохранены в файл", null);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось записать настройки в файл.\nВероятно, файл открыт.");
                Support.Log(this.SettingsWindow.MainWindow.SessionLog, "Сохранить настройки в файл не удалось", ex);
                return;             //если не удалось записать, выходим за процедуру
            }
            #endregion

            this.Close();
        }

        /// <summary>
        /// Кнопка Закрыть (отмена настроек)
        /// </summary>       
        private void button_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Проверка Название FTP
        private void TextBoxNameFtp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the input is checked, which covers normal typing of one
            // character at a time.
            char ch = e.Text[0];
            //a-z и A-Z
            if ((ch < 65 || ch > 122) && (ch < 1040 || ch > 1103) && (ch < 48 || ch > 57))
            {
                e.Handled = true;
            }
        }

        private void TextBoxNameFtp_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space does not raise PreviewTextInput in a WPF TextBox, so it is blocked here; Enter
            // is suppressed as well.
            if (e.Key == Key.Space || e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Проверка IP
        private void TextBoxIpFtp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char ch = e.Text[0];
            if ((ch < 48 || ch > 57) && ch != 46)       //0-9 и .
            {
                e.Handled = true;
            }
        }

        private void TextBoxIpFtp_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Проверка PORT
        private void TextBoxPortFtp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A single typed character parses as an integer only if it is a digit, so signs and
            // letters are rejected.
            if (!int.TryParse(e.Text, out _))
            {
                e.Handled = true;
            }
        }

        #endregion

        #region Проверка Path
        private void TextBoxPathFtp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allows the same first code range as the name field, plus '/' and digits, but not the
            // name field's second range.
            char ch = e.Text[0];
            //a-z и / и цифры
            if ((ch < 65 || ch > 122) && ch != 47 && (ch < 48 || ch > 57))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Blocks Space and Enter in the same way as for the name and IP fields.
        /// </summary>
        private void TextBoxPathFtp_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }
        #endregion
    }
}
