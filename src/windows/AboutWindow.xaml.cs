/*
 * An informational dialog centred on its owner. Its two links copy fixed contact details to the
 * clipboard and confirm this with a message box.
 */
using System.Windows;
using System.Windows.Navigation;

namespace WordSearchAssistant.windows
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void button_Ok(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_site(object sender, RequestNavigateEventArgs e)
        {
            // The handler copies the text and shows a notice rather than launching the link
            // target.
            Clipboard.SetText("site.example");
            MessageBox.Show("Адрес сайта скопирован в буфер обмена");
        }

        private void Hyperlink_email(object sender, RequestNavigateEventArgs e)
        {
            Clipboard.SetText("support@mail.example");
            MessageBox.Show("E-mail скопирован в буфер обмена");
        }

    }
}
