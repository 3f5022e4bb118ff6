/*
 * Shows a spinning image as a loading indicator, together with a progress message. The constructor
 * builds one endless two-second rotation from 0 to 360 degrees and a rotate transform on the
 * image, and starts the control collapsed. Start and Stop attach or remove that animation on the
 * transform and toggle visibility, and the control also calls them itself whenever its IsVisible
 * changes. The isLoading flag keeps a repeated Start from restarting the spin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TALRORO.ControlLibrary.Base;
using System.Windows.Threading;
using TALRORO.ControlLibrary.Themes;

namespace TALRORO.ControlLibrary.Controls
{
    /// <summary>
    /// 加载动画。
    /// </summary>
    public partial class ControlLoading : MyUserControl
    {
        System.Windows.Threading.DispatcherTimer _timer = new DispatcherTimer();

        private DoubleAnimation animation;
        private RotateTransform rotater;
        /// <summary>
        /// Tracks whether the rotation is running; Start reads it so it does not re-apply the
        /// animation.
        /// </summary>
        private bool isLoading = false;


        public ControlLoading()
        {
            InitializeComponent();
            Initialize();
            // Making the control visible by any means, not only through Start, begins the spin,
            // and hiding it stops it.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ControlLoading_IsVisibleChanged);
        }

        void ControlLoading_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// 加载完成后。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            onloaded();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
        }

        private void Initialize()
        {
            // The style comes from the shared StyleResource cache; a missing key yields null,
            // which leaves the image with its default style.
            image.Style = StyleResource.ImageCenterNoneStyle;
            this.Visibility = Visibility.Collapsed;
            animation = new DoubleAnimation()
            {
                From = 0, //起始值 
                To = 360, //结束值 
                RepeatBehavior = RepeatBehavior.Forever,  //无限重复 
                Duration = TimeSpan.FromMilliseconds(2000) //动画实行时间 
            };
            rotater = new RotateTransform();
            // The pivot uses the image's declared Width and Height, read here before any layout,
            // so the spin centre stays where it was set even if the image is later resized.
            rotater.CenterX = image.Width / 2;
            rotater.CenterY = image.Height / 2;
            image.RenderTransform = rotater;
        }

        private void onloaded()
        {
        }

        /// <summary>
        /// 是否正在加载 。
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
            }
        }

        /// <summary>
        /// 开始加载。
        /// </summary>
        public void Start()
        {
            this.Visibility = Visibility.Visible;
            // Skipping when already loading keeps the angle from jumping back to 0 on a second
            // Start; if IsLoading was set to true from outside, this also skips starting the
            // animation.
            if (!isLoading)
            {
                image.RenderTransform.BeginAnimation(RotateTransform.AngleProperty, animation);
            }
            isLoading = true;
        }

        /// <summary>
        /// 结束加载。
        /// </summary>
        public void Stop()
        {
            this.Visibility = Visibility.Collapsed;
            // Passing null removes the animation, so the angle falls back to the transform's own
            // Angle value.
            image.RenderTransform.BeginAnimation(RotateTransform.AngleProperty, null);
            isLoading = false;
        }

        /// <summary>
        /// Shows how far an operation on several users has come, as "Importing alice (2/5)".
        /// </summary>
        public void SetMessage(string state, string name, int succeedCount, int totalCount)
        {
            // For example, state "Saving", name "report", 3 and 10 give "Saving report (3/10)";
            // the counts are shown as given, without any range check.
            txtMessage.Text = string.Format("{0} {1} ({2}/{3})", state, name, succeedCount, totalCount);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (rotater != null)
            {
                // Advances one degree per tick and then wraps, so 359 becomes 360 and then 0.
                rotater.Angle += 1;
                rotater.Angle = rotater.Angle % 360;
            }
        }
    }
}
