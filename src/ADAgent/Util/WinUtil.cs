/*
 * Window helpers for the agent UI: opening the settings window, storing a window's native handle
 * in application settings, and logging off back to the logon window. Each helper catches any
 * exception and logs it through LogUtil instead of throwing it.
 */
using TALRORO.ADAgent;
using TALRORO.ADAgent.ViewModels;
using TALRORO.ADAgent.Windows;
using TALRORO.Common.Util;
using System;
using System.Windows;
using System.Windows.Interop;

namespace TALRORO.ADAgent.Util
{
    public class WinUtil
    {
        /// <summary>
        /// Passing a parent makes the settings window modal, so the call blocks until it closes.
        /// Without a parent the window is shown modeless and the call returns at once.
        /// </summary>
        public static void ShowSettingsWindow(int tag, Window parentwindow)
        {
            WinSettings winSettings = new WinSettings(tag, parentwindow);
            try
            {
                if (parentwindow != null)
                {
                    winSettings.ShowDialog();
                }
                else
                {
                    winSettings.Show();
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        public static void SaveWinSettings(Window window)
        {
            try
            {
                // The window must already have a presentation source. Otherwise the cast yields
                // null, reading Handle throws, and the error is only logged.
                IntPtr windowHandle = ((HwndSource)PresentationSource.FromVisual(window)).Handle;

                Properties.Settings setting = new Properties.Settings();
                setting.w = (long)windowHandle;
                setting.Save();
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        public static void Logoff(Window currentWindow)
        {
            try
            {
                // View state is cleared before the new logon window is created, and that window is
                // shown before the current one closes, so one window stays open throughout.
                StaticView.ClearView();

                Logon logon = new Logon(true);
                logon.Show();
                currentWindow.Close();
            }
            catch(Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }
    }
}
