/*
 * Wraps the native window handle behind a WPF visual in a Windows Forms IWin32Window. This lets
 * WinForms APIs that expect an owner window be given a WPF window instead.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace WordSearchAssistant.windows
    {
    public static class MyWpfExtensions
        {
        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Visual visual)
            {
            // The visual must be displayed in an HwndSource-backed window; otherwise source is
            // null and reading Handle throws a NullReferenceException.
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            return new OldWindow(source.Handle);
            }

        private class OldWindow : System.Windows.Forms.IWin32Window
            {
            private readonly System.IntPtr _handle;

            public OldWindow(System.IntPtr handle)
                {
                _handle = handle;
                }

            #region IWin32Window Members

            System.IntPtr System.Windows.Forms.IWin32Window.Handle
                {
                get { return _handle; }
                }

            #endregion
            }
        }
    }
