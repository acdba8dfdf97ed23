/*
 * Holds one word entry with its length, points, a list of integers called Path, a delete flag and
 * a group index. Every property setter stores the new value and then raises PropertyChanged with
 * that property's name, so anything bound to the entry sees the change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WordSearchAssistant.classes {
    public class WordRec : INotifyPropertyChanged {
        private string word;
        private int len;
        private int points;
        private List<int> path;
        private bool isDelete;
        private int indexOfGroup;

        public string Word {
            get { return word; }
            set {
                word = value;
                OnPropertyChanged("Word");
            }
        }
        public int Len {
            get { return len; }
            set {
                len = value;
                OnPropertyChanged("Len");
            }
        }
        public int Points {
            get { return points; }
            set {
                points = value;
                OnPropertyChanged("Points");
            }
        }
        /// <summary>
        /// The setter stores the list reference it is given, so adding or removing items in that
        /// list later raises no PropertyChanged.
        /// </summary>
        public List<int> Path {
            get { return path; }
            set {
                path = value;
                OnPropertyChanged("Path");
            }
        }
        public bool IsDelete {
            get { return isDelete; }
            set {
                isDelete = value;
                OnPropertyChanged("IsDelete");
            }
        }
        public int IndexOfGroup {
            get { return indexOfGroup; }
            set {
                indexOfGroup = value;
                OnPropertyChanged("IndexOfGroup");
            }
        }

        /// <summary>
        /// Values go through the setters, so each raises PropertyChanged; IsDelete starts false and
        /// IndexOfGroup starts at 0.
        /// </summary>
        public WordRec(string word, int len, int points, List<int> path) {
            Word = word;
            Len = len;
            Points = points;
            Path = path;
            IsDelete = false;
            IndexOfGroup = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters pass names explicitly, so CallerMemberName fills the name only when a caller
        /// omits it; the ?. skips the call when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
