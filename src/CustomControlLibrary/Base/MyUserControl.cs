/*
 * The bases of the library's controls: a user control that can be disposed, with the image helpers
 * its image buttons share.
 */
using System;
using System.Windows.Controls;
using TALRORO.Common.Util;

namespace TALRORO.ControlLibrary.Base
{
    public class MyUserControl : UserControl, IDisposable
    {
        protected bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }

        /// <summary>
        /// Shows the image at a path relative to the application.
        /// </summary>
        protected void setImage(Image image, string imagepath)
        {
            image.Source = BitmapUtil.NewRelativeImage(imagepath);
        }

        protected void clearImage(Image image)
        {
            image.Source = null;
        }
    }

    /// <summary>
    /// An image button; ControlImageButton overrides setImageSource.
    /// </summary>
    public class MyImageButton : MyUserControl
    {
        protected virtual void setImageSource(string imagepath)
        {
        }
    }

    public class MyButton : MyUserControl
    {
    }
}
