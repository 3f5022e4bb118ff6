/*
 * Helpers of the desktop app and the service for what Windows provides: the network state, the
 * browser, the single-instance mutex and window activation, processes, log files, images and
 * input boxes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TALRORO.Common.Util
{
    public static class InternetUtil
    {
        public static bool IsConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public static bool IsWanAlive()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }

    public static class BrowserUtil
    {
        public static void Navigate(string url)
        {
            Process.Start(url);
        }
    }

    public static class Win32APIUtil
    {
        private const int SW_RESTORE = 9;
        private static Mutex programMutex;

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool NativeShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// True when another process already holds the named mutex; otherwise this process takes it.
        /// </summary>
        public static bool IsProgramRuning(string mutexName)
        {
            bool createdNew;
            Mutex mutex = new Mutex(true, mutexName, out createdNew);
            if (createdNew)
            {
                programMutex = mutex;
            }
            return !createdNew;
        }

        public static void ShowWindow(IntPtr hWnd)
        {
            NativeShowWindow(hWnd, SW_RESTORE);
            SetForegroundWindow(hWnd);
        }
    }

    public static class FileSystemUtil
    {
        /// <summary>
        /// The whole text of a file that another process may still be writing.
        /// </summary>
        public static string ReadText(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }

    public static class BitmapUtil
    {
        /// <summary>
        /// An image from a path relative to the application, as the XAML names its images.
        /// </summary>
        public static ImageSource NewRelativeImage(string path)
        {
            return new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
        }
    }

    public static class ControlUtil
    {
        /// <summary>
        /// Applies the whole number typed in the box, or puts the last good value back when the text
        /// is not one or the change is refused.
        /// </summary>
        public static void UintInvalidateInput(TextBox textBox, uint lastValue, Func<uint, bool> apply)
        {
            uint value;
            if (!uint.TryParse(textBox.Text.Trim(), out value) || !apply(value))
            {
                textBox.Text = lastValue.ToString();
                textBox.SelectionStart = textBox.Text.Length;
            }
        }
    }
}
