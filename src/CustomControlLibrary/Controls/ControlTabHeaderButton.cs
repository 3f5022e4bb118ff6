/*
 * The header of one tab: clicking it, or setting IsSelected, selects it, clears the other headers
 * in the same panel and raises Selected.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TALRORO.ControlLibrary.Controls
{
    public class ControlTabHeaderButton : ToggleButton
    {
        public event EventHandler Selected;

        public string Text
        {
            get { return Content as string; }
            set { Content = value; }
        }

        /// <summary>
        /// IsSelected is true only when IsChecked is exactly true, so a null (indeterminate) state
        /// counts as not selected. Setting it to false just unchecks this header and raises
        /// nothing.
        /// </summary>
        public bool IsSelected
        {
            get { return IsChecked == true; }
            set
            {
                IsChecked = value;
                if (value)
                {
                    // A header whose Parent is not a Panel skips the clearing of siblings but
                    // still raises Selected.
                    Panel panel = Parent as Panel;
                    if (panel != null)
                    {
                        foreach (ControlTabHeaderButton other in panel.Children.OfType<ControlTabHeaderButton>().Where(b => b != this))
                        {
                            // Siblings are unchecked through IsChecked rather than IsSelected, so
                            // they raise no Selected of their own.
                            other.IsChecked = false;
                        }
                    }
                    Selected?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The base is not called, so a click never toggles the header off and raises no Click
        /// event. Clicking a header that is already selected raises Selected again.
        /// </summary>
        protected override void OnClick()
        {
            IsSelected = true;
        }
    }
}
