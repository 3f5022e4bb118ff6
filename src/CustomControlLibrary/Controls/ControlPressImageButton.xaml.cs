using TALRORO.Common.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TALRORO.ControlLibrary.Controls
{
    /// <summary>
    ///     基础图片按钮
    /// </summary>
    public partial class ControlPressImageButton
    {
        /// <summary>
        ///     按下图片字段
        /// </summary>
        private string pressedImage;

        /// <summary>
        ///     正常图片字段
        /// </summary>
        private string normalImage;

        /// <summary>
        ///     移上图片字段
        /// </summary>
        private string overImage;

        /// <summary>
        ///     禁用图片字段
        /// </summary>
        private string disableImage;

        /// <summary>
        ///     是否选中
        /// </summary>
        private bool isSelected;

        /// <summary>
        ///     是否单选字段
        /// </summary>
        private bool isRadioButton;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ControlPressImageButton"/> class.
        /// </summary>
        public ControlPressImageButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 鼠标下按
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.onmouseDown();
        }

        /// <summary>
        /// 鼠标上弹
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.onmouseUpLeave();
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void image_MouseEnter(object sender, MouseEventArgs e)
        {
            this.onmouseEnter();
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void image_MouseLeave(object sender, MouseEventArgs e)
        {
            this.onmouseUpLeave();
        }

        /// <summary>
        /// 释放方法
        /// </summary>
        /// <param name="disposing"> The disposing. </param>
        protected override void Dispose(bool disposing)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                this.clearImage(image);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// 按下图片
        /// </summary>
        public string PressedImage
        {
            get
            {
                return this.pressedImage;
            }

            set
            {
                this.pressedImage = value;
            }
        }

        /// <summary>
        /// 正常图片
        /// </summary>
        public string NormalImage
        {
            get
            {
                return this.normalImage;
            }

            set
            {
                this.normalImage = value;

                // 设置为正常状态
                this.SetNormalImage();
            }
        }

        /// <summary>
        /// 移上图片
        /// </summary>
        public string OverImage
        {
            get
            {
                return this.overImage;
            }

            set
            {
                this.overImage = value;
            }
        }

        /// <summary>
        /// 禁用图片
        /// </summary>
        public string DisableImage
        {
            get
            {
                return this.disableImage;
            }

            set
            {
                this.disableImage = value;
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.setSelectedImage(value);
            }
        }

        /// <summary>
        /// 是否单选
        /// </summary>
        public bool IsRadioButton
        {
            get
            {
                return this.isRadioButton;
            }

            set
            {
                this.isRadioButton = value;
            }
        }

        /// <summary>
        /// 设置为正常状态
        /// </summary>
        public void SetNormalImage()
        {
            this.setImage(this.normalImage);
        }

        /// <summary>
        /// 设置选中按钮的图片
        /// </summary>
        /// <param name="selected"> The selected. </param>
        private void setSelectedImage(bool selected)
        {
            // 设置选中
            this.isSelected = selected;
            if (this.isSelected)
            {
                if (this.pressedImage != null)
                {
                    this.setImage(this.pressedImage);
                }
                else
                {
                    this.SetNormalImage();
                }
            }
            else
            {
                this.SetNormalImage();
            }
        }

        /// <summary>
        /// 设置图片
        /// </summary>
        /// <param name="imagepath">
        /// The imagepath.
        /// </param>
        private void setImage(string imagepath)
        {
            try
            {
                // 如果未启用
                if (!this.IsEnabled)
                {
                    // 如果禁用图片为空，用正常图片
                    string disable = this.disableImage;
                    if (string.IsNullOrEmpty(disable))
                    {
                        disable = this.normalImage;
                    }

                    // 图片设置为禁用图片
                    this.image.Source = BitmapUtil.NewRelativeImage(disable);

                    return;
                }

                // 图片设置为图片
                this.image.Source = BitmapUtil.NewRelativeImage(imagepath);

                if (this.IsRadioButton && imagepath == this.pressedImage)
                {
                    var panel = this.Parent as Panel;
                    if (panel != null)
                    {
                        foreach (UIElement widget in panel.Children)
                        {
                            var c = widget as ControlPressImageButton;
                            if (c != null && c != this)
                            {
                                c.IsChecked = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        private void onmouseDown()
        {
            this.IsChecked = true;
        }

        /// <summary>
        /// 鼠标上弹离开
        /// </summary>
        private void onmouseUpLeave()
        {
            if (!this.isRadioButton)
            {
                this.SetNormalImage();
            }
        }

        private void onmouseEnter()
        {
            if (!this.isRadioButton && !string.IsNullOrEmpty(this.overImage))
            {
                this.setImage(this.overImage);
            }
        }
    }
}
