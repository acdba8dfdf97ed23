/*
 * Validates a pair of activation keys and applies the resulting licence state to the owning main
 * window. On load, key 1 is derived from the disk serial and key 2 is prefilled from the main
 * window; copying and pasting go through the clipboard. Saving checks key 2 against a hash built
 * from both keys and writes it to ActivationKey.json. It then reads an expiry day from key 2,
 * compares it with network time, and updates the main window's version text, colours and stored
 * keys. MainWindow must be set when the window is created, because every handler dereferences it.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using WordSearchAssistant.classes;

namespace WordSearchAssistant.windows
{
    public partial class ActivationWindow : Window
    {
        public ActivationWindow()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Loaded += ActivationWindow_Loaded;
        }
        /// <summary>
        /// Set through an object initializer before the window loads. The window reads and writes
        /// its Key1, Key2, Version, SessionLog and labels.
        /// </summary>
        public MainWindow MainWindow { get; init; }

        private void ActivationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Key 1 is recomputed on every load from this machine's disk serial rather than read
            // from storage.
            string hddSerial = Support.sha256_hash(Support.GetHddSerial());
            TextBoxKey1.Text = hddSerial;
            if (this.MainWindow.Key2 != null)
            {
                TextBoxKey2.Text = this.MainWindow.Key2;
            }

            Support.Log(this.MainWindow.SessionLog, "Получили значение Ключа 1", null);
        }

        private void button_Key1Copy(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(TextBoxKey1.Text);
            MessageBox.Show("Ключ 1 скопирован в буфер обмена");
            Support.Log(this.MainWindow.SessionLog, "Скопировано значение Ключа 1 в буфер обмена", null);
        }

        private void button_Key2Paste(object sender, RoutedEventArgs e)
        {
            TextBoxKey2.Text = Clipboard.GetText();
            Support.Log(this.MainWindow.SessionLog, "Вставлено значение Ключа 2 из буфера обмена", null);
        }

        private void button_Save(object sender, RoutedEventArgs e)
        {
            // Both keys must be exactly 64 characters, which also keeps every Substring call below
            // within range.
            if (TextBoxKey1.Text.Length != 64)
            {
                MessageBox.Show("Ключ 1 указан некорректно!");
                Support.Log(this.MainWindow.SessionLog, "Ключ 1 указан некорректно", null);
                return;
            }
            if (TextBoxKey2.Text.Length != 64)
            {
                MessageBox.Show("Ключ 2 указан некорректно!");
                Support.Log(this.MainWindow.SessionLog, "Ключ 2 указан некорректно", null);
                return;
            }

            string isFull;
            // The first character of key 2 is a flag: "1" becomes "True" and "0" becomes "False"
            // in the hashed text, and anything else is rejected.
            switch (TextBoxKey2.Text.Substring(0, 1))
            {
                case "1":
                    isFull = "True";
                    break;
                case "0":
                    isFull = "False";
                    break;
                default:
                    MessageBox.Show("Ключ 2 указан некорректно!");
                    Support.Log(this.MainWindow.SessionLog, "Ключ 2 указан некорректно", null);
                    return;
            }

            // The hash input is the flag word, then the first 32 characters of key 1, then
            // characters 1–8 of key 2, then the last 32 characters of key 1. With flag "0" that is
            // 5 + 32 + 8 + 32 = 77 characters.
            string st = isFull + TextBoxKey1.Text.Substring(0, 32) + TextBoxKey2.Text.Substring(1, 8) + TextBoxKey1.Text.Substring(32, TextBoxKey1.Text.Length - 32);
            string hash = Support.sha256_hash(st);
            // Characters 0–8 of key 2 are taken as entered, and only the rest must equal the hash
            // from position 9 on. The flag and date part are protected because they are mixed into
            // the hash input.
            string key2 = TextBoxKey2.Text.Substring(0, 9) + hash.Substring(9, hash.Length - 9);
            #region Новый алгоритм
            if (key2 != TextBoxKey2.Text)
            {
                MessageBox.Show("Ключ 2 не подходит!");
                Support.Log(this.MainWindow.SessionLog, "Ключ 2 указан не подходит", null);
                return;
            }
            #endregion

            //записываем ключ 2 в файл
            #region Сериализация массива
            try
            {
                // The key is written before the expiry check. A failed write only logs and carries
                // on, so activation still proceeds without the file.
                string jsonString = JsonSerializer.Serialize(TextBoxKey2.Text);
                File.WriteAllText("ActivationKey.json", jsonString);
                Support.Log(this.MainWindow.SessionLog, "Ключ сохранен в файл", null);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось сохранить ключ в файл.\nВероятно, файл открыт.");
                Support.Log(this.MainWindow.SessionLog, "Не удалось сохранить ключ в файл", ex);
            }
            #endregion

            #region Читаем информацию о сроке окончания действия ключа
            int year, month, day;
            // Within key 2, characters 1–2 hold the day, 3–4 the month and 5–8 the year, each
            // parsed as a decimal number.
            string keyPeriod = key2.Substring(5, 4);
            string keyMonth = key2.Substring(3, 2);
            string keyDay = key2.Substring(1, 2);
            try
            {
                year = int.Parse(keyPeriod);
                month = int.Parse(keyMonth);
                day = int.Parse(keyDay);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Проблема с определением даты");
                Support.Log(this.MainWindow.SessionLog, "Проблема с определением даты", ex);
                return;
            }

            // The key counts as valid through the last second of its expiry day.
            DateTime date1 = new DateTime(year, month, day, 23, 59, 59);
            // Expiry is decided by network time, not by the local clock.
            DateTime date2 = Support.GetNetworkTime();

            #region Настройки, если ключ просрочен
            // Only a time strictly after the expiry moment counts as expired. The keys are still
            // copied to the main window below.
            if (DateTime.Compare(date2, date1) > 0)           //значит, срок действия ключа просрочен относительно сетевого времени
            {
                this.MainWindow.Version = "Демо-версия";
                this.MainWindow.LabelVersion.Content = "Демо-версия";
                this.MainWindow.LabelVersion.Foreground = Brushes.Red;

                this.MainWindow.MenuActivation.Foreground = Brushes.Red;

                MessageBox.Show("Ключ 2 верный, но срок его активности истек!");
                Support.Log(this.MainWindow.SessionLog, "Ключ 2 верный, но срок его активности истек", null);
            }
            else
            {
                // Flag "1" gives the trial label. The only other flag that gets this far is "0",
                // which gives the full version and resets the activation menu colour.
                if (key2.Substring(0, 1) == "1")
                {
                    this.MainWindow.Version = "Trial-версия";
                    this.MainWindow.LabelVersion.Content = "Trial-версия (до " + date1.ToString("D") + ")";
                    this.MainWindow.LabelVersion.Foreground = Brushes.OrangeRed;
                    Support.Log(this.MainWindow.SessionLog, "Ключ активации верный, trial-версия", null);
                }
                else
                {
                    this.MainWindow.Version = "Полная версия";
                    this.MainWindow.LabelVersion.Content = "Полная версия (до " + date1.ToString("D") + ")";
                    this.MainWindow.LabelVersion.Foreground = Brushes.Black;

                    this.MainWindow.MenuActivation.Foreground = Brushes.Black;

                    Support.Log(this.MainWindow.SessionLog, "Ключ активации верный, полная версия", null);
                }
            }
            #endregion
            #endregion

            // Reached for both expired and current keys. A date parse failure above returns before
            // this point, leaving the main window's keys unchanged.
            this.MainWindow.Key1 = TextBoxKey1.Text;
            this.MainWindow.Key2 = TextBoxKey2.Text;

            this.Close();
        }

        private void button_Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Clipboard.SetText("support@mail.example");
            MessageBox.Show("E-mail скопирован в буфер обмена");
        }
    }
}
