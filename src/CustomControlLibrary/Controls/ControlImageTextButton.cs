/*
 * A button that shows a text.
 */
using System.Windows.Controls;

namespace TALRORO.ControlLibrary.Controls
{
    public class ControlImageTextButton : Button
    {
        public string Text
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }
}
