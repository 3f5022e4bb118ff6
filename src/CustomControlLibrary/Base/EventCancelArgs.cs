/*
 * Declares an event handler delegate whose argument has a Cancel flag, false until a handler sets
 * it.
 */
using System;

namespace TALRORO.ControlLibrary.Base
{
    public delegate void EventCancelHandler(object sender, EventCancelArgs e);
    public class EventCancelArgs:EventArgs
    {
        private bool cancel = false;

        public bool Cancel
        {
            get
            {
                return cancel;
            }

            set
            {
                cancel = value;
            }
        }
    }
}
