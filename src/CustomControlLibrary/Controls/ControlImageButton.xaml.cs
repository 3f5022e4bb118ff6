/*
 * Gives an image button press feedback by changing its image: mouse entry dims it to 0.8 opacity,
 * a left press shrinks it to 90% about its centre when scaling is enabled, and release, leaving or
 * a touch lift restores full size and opacity. Every event path ends in one of three private
 * helpers that write to the shared scaler and image, so what is shown depends only on the last
 * event handled. Image loading and cleanup go through the base class helpers setImage and
 * clearImage, applied to this control's image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TALRORO.ControlLibrary.Base;

namespace TALRORO.ControlLibrary.Controls
{
    public partial class ControlImageButton : MyImageButton
    {

        /// <summary>
        /// 是否具有缩放能力。
        /// </summary>
        bool isScalerAble = true;

        public ControlImageButton()
        {
            InitializeComponent();
            // Lifting a finger runs the same restore as a mouse release, putting scale and opacity
            // back to 1.
            this.TouchUp += new EventHandler<TouchEventArgs>(UserControl_Tap);
        }

        /// <summary>
        /// 恢复缩放参数等同于单击。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Tap(object sender, TouchEventArgs e)
        {
            Recover();
        }

        /// <summary>
        /// 按住时改变透明度。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Hold(object sender, TouchEventArgs e)
        {
            image.Opacity = 0.8;
        }

        /// <summary>
        /// 鼠标按下，缩放0.9。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            onmousedown();
        }

        /// <summary>
        /// 鼠标弹起，恢复参数。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            onmouseUpLeave();
        }

        /// <summary>
        /// 鼠标离开，恢复参数。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            onmouseUpLeave();
        }

        /// <summary>
        /// 鼠标进入，改变透明度。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            onmouseEnter();
        }

        #region Defind

        /// <summary>
        /// Returns at once when the base already reports the control as disposed, so a repeated
        /// call does nothing; the image is cleared only on an explicit dispose (disposing true),
        /// and base.Dispose runs last so the base is still intact while the image is cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }
            if (disposing)
            {
                clearImage(image);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设置是否具有缩放能力。
        /// </summary>
        public bool IsScalerAble
        {
            get { return isScalerAble; }
            // Changing this affects only later presses; a button already shrunk stays at 0.9 until
            // a release or leave restores it, because Recover ignores the flag.
            set { isScalerAble = value; }
        }

        /// <summary>
        /// Routes the base class's image path setter to this control's own image element.
        /// </summary>
        protected override void setImageSource(string imagepath)
        {
            setImage(image, imagepath);
        }
        #endregion

        #region private

        /// <summary>
        /// 鼠标在按钮消失，按钮恢复原状态。
        /// </summary>
        private void onmouseUpLeave()
        {
            Recover();
        }

        /// <summary>
        /// 恢复状态。
        /// </summary>
        private void Recover()
        {
            //按钮被单击后，恢复为原版
            //设置缩放的中心点为按钮中心
            scaler.CenterX = image.ActualWidth / 2;
            // The centre is recomputed from the current ActualWidth and ActualHeight instead of
            // being kept from the press, so the restore pivots on the image's present laid-out
            // size.
            scaler.CenterY = image.ActualHeight / 2;
            //设置横向及竖向缩放系数为1，即恢复原有大小
            scaler.ScaleX = 1;
            scaler.ScaleY = 1;
            // Opacity is reset here too, so a release or leave also undoes the 0.8 dimming set on
            // entry.
            image.Opacity = 1;
        }

        /// <summary>
        /// 设置其背景大小缩放。
        /// </summary>
        private void onmousedown()
        {
            // Only the shrink is guarded by the flag; with scaling off a press changes nothing,
            // while entry still dims the image.
            if (isScalerAble)
            {
                // The pivot is the image's laid-out centre at press time, e.g. a 200 by 100 image
                // scales about (100, 50), so a factor of 0.9 maps its corners inward to a 180 by
                // 90 box centred on the same point.
                scaler.CenterX = image.ActualWidth / 2;
                scaler.CenterY = image.ActualHeight / 2;
                scaler.ScaleX = 0.9;
                scaler.ScaleY = 0.9;
            }
        }

        /// <summary>
        /// 设置其图片背景透明度参数。
        /// </summary>
        private void onmouseEnter()
        {
            // Entry only dims; the scale is left alone, so the shrink still needs a separate
            // press.
            image.Opacity = 0.8;
        }
        #endregion
    }
}
