/*
 * Holds one FTP entry for data binding: its name, address, port and remote path, each stored as a
 * string. Every setter raises PropertyChanged with its own property name through CallerMemberName,
 * and it does so even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WordSearchAssistant.classes
    {
    public class FtpEl : INotifyPropertyChanged
        {
        private string ftpName;
        public string FtpName
            {
            get => ftpName;
            set
                {
                ftpName = value;
                OnPropertyChanged();
                }
            }
        private string ftpIp;
        public string FtpIp
            {
            get => ftpIp;
            set
                {
                ftpIp = value;
                OnPropertyChanged();
                }
            }

        private string ftpPort;
        public string FtpPort
            {
            get => ftpPort;
            set
                {
                ftpPort = value;
                OnPropertyChanged();
                }
            }

        private string ftpPath;
        public string FtpPath
            {
            get => ftpPath;
            set
                {
                ftpPath = value;
                OnPropertyChanged();
                }
            }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The ?. operator skips the call when nothing is subscribed; the method is virtual, so a
        /// derived class can override how notifications are raised.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
