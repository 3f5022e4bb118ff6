/*
 * Screen height and width as writable static fields, defaulting to 800 and 480.
 */
using Microsoft.Win32;
using System.Windows;

namespace TALRORO.ControlLibrary.Base
{
    public class StaticData
    {
        public StaticData() { }

        public static int ScreenHeight = 800;
        public static int ScreenWidth = 480;
    }
}
