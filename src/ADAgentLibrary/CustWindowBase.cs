/*
 * Gives every window derived from it one shared look and a custom title bar. The constructor
 * applies the application's BaseWindowStyle resource, sets the common title and centers the
 * window. Wiring of the template's buttons waits until Loaded, when the template's named parts can
 * be found; Loaded also records the size that setNormal later restores. Maximize is emulated:
 * setMax fills the work area while WindowState stays Normal, a private enum records which size is
 * showing, and OnRenderSizeChanged turns a real Maximized state into the same path. The close
 * button raises CloseButtonClosing first, so a handler can cancel it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TALRORO.Common.Util;
using System.Windows.Media;
using System.Threading;
using System.ComponentModel;
using System.IO;
using TALRORO.Common;
using Microsoft.Win32;
using System.Data.Odbc;


namespace TALRORO.ADAgentLibrary
{
    /// <summary>
    /// Parameterless delegate that setNormal uses to hand the re-centering back to the UI thread
    /// through Dispatcher.BeginInvoke.
    /// </summary>
    public delegate void DelegateDispatcher();

    /// <summary>
    /// 窗口状态
    /// </summary>
    enum WindowsBaseState
    {
        Normal = 0,
        Max = 1
    }
   
    /// <summary>
    ///  CustWindow（自定义窗体类）
    /// </summary>
    /// <remarks>
    ///  1、所有的窗体采用该模板风格，保证所有窗体风格统一
    /// </remarks>
    /// <date>2014-10-07 17:25</date> 
    public  class CustWindowBase : Window
    {
        /// <summary>
        /// Shared by all instances and copied into Title in the constructor, so changing it affects
        /// only windows created afterwards.
        /// </summary>
        public static new string  title = "Active Directory Authentication Agent Tool";
        /// <summary>
        /// Set only once, in the Loaded handler before any maximize, and written back by setNormal;
        /// a later resize in normal state does not update these values.
        /// </summary>
        private double normalWidth;
        private double normalHeight;
        /// <summary>
        /// Defaults to Normal, so a new window counts as not maximized until setMax runs.
        /// </summary>
        private WindowsBaseState windowsBaseState;   // 是否最大状态
        /// <summary>
        /// Creates a new CustWindowBase instance.
        /// </summary>
        /// <date>2014-10-07 17:25</date> 
        public CustWindowBase()
        {
            InitializeTheme();
            // The style supplies the control template whose named parts InitializeEvent looks up
            // later.
            InitializeStyle();
            // Template parts can only be found once the template is applied, so the lookup and the
            // size capture wait for Loaded.
            this.Loaded += (s, e) =>
            {
                InitializeEvent();
                // ActualWidth and ActualHeight hold the laid-out size at this point, including a
                // size produced by SizeToContent.
                normalWidth = this.ActualWidth;   // 非最大化下的宽度
                normalHeight = this.ActualHeight;   // 非最大化下的高度
            };
            this.Title = CustWindowBase.title;
            // CenterScreen applies only when the window is first shown; after a restore, setNormal
            // centers the window again by hand.
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen; //窗体的启动位置
        }

        /// <summary>
        /// GridContent
        /// </summary>
        /// <remarks>
        ///  1、窗体的实际内容载体，所有窗体修饰皆无效。
        /// </remarks>
        /// <date>2014-10-08 09:47</date> 
        public Canvas GridContent
        {
            get;
            set;
        }

        /// <summary>
        ///  获取或设置 YesButton（YesButton）。
        /// </summary>
        public Button YesButton
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置 NoButton（NoButton）。
        /// </summary>
        public Button NoButton
        {
            get;
            set;
        }

        /// <summary>
        /// Private backing delegate, so only this class can raise the event; it stays null until
        /// someone subscribes.
        /// </summary>
        event CancelEventHandler closeButtonClosingHandler; //定义事件

        /// <summary>
        ///  CloseButtonClosing（ 窗体关闭事件）。 
        /// </summary>
        /// <remarks>
        ///  1、开放窗体右上角关闭按钮事件给外界
        /// </remarks>
        /// <date>2014-10-08 15:29</date> 
        public event CancelEventHandler CloseButtonClosing
        {
            // The explicit accessors forward to the private field, which lets the close-button
            // handler invoke it directly.
            add { closeButtonClosingHandler += value; }
            remove { this.closeButtonClosingHandler -= value; }
        }

        /// <summary>
        /// 初始化窗体事件
        /// </summary>
        /// <date>2014-10-08 15:10</date> 
        private void InitializeEvent()
        {
            // 定义控制模板实例
            ControlTemplate template = (ControlTemplate)Application.Current.Resources["BaseWindowControlTemplate"];
            // 标题
            Border borderTitle = ((Border)template.FindName("borderTitle", this));
            // 关闭按钮
            Button btnClose = ((Button)template.FindName("btnClose", this));
            // 最大化按钮
            Button btnMax = ((Button)template.FindName("btnMax", this));
            // 最小化按钮
            Button btnMin = ((Button)template.FindName("btnMin", this));
            // YesButton
            this.YesButton = ((Button)template.FindName("btnYes", this));
            // NoButton
            this.NoButton = ((Button)template.FindName("btnNo", this));

            // 最小化事件
            btnMin.Click += (e, a) =>
            {
                // MinWin is virtual, so a derived window can change what the minimize button does.
                this.MinWin();
            };

            // 最大化事件
            btnMax.Click += maxBtn_Click;

            // 关闭事件
            btnClose.Click += (e, a) =>
            {
                // Cancel starts as false, so with no subscribers the window closes; any subscriber
                // that sets Cancel keeps it open. Close() still runs OnClosing, so the standard
                // Closing event can also cancel.
                var cea = new CancelEventArgs();
                closeButtonClosingHandler?.Invoke(this, cea);
                if (!cea.Cancel)
                {
                    this.Close();
                }
            };

            // 标题的移动事件
            borderTitle.MouseMove += (sender, e) =>
            {
                // DragMove needs the left mouse button to be down, so movement without a press is
                // ignored.
                if (e.LeftButton == MouseButtonState.Pressed)//如果左键按下
                {
                    this.DragMove();
                }
            };

            // 最大化按钮限制
            if (this.ResizeMode == ResizeMode.CanMinimize)
            {
                // Checked once at Loaded: CanMinimize hides only maximize, NoResize hides both,
                // and the other modes keep both buttons. A later change to ResizeMode does not
                // update the buttons.
                btnMax.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (this.ResizeMode == ResizeMode.NoResize) // 两个按钮隐藏
            {
                btnMax.Visibility = System.Windows.Visibility.Collapsed;
                btnMin.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        ///  最大最小化事件
        /// </summary>
        /// <date>2014-10-08 15:10</date> 
        private void maxBtn_Click(object sender, RoutedEventArgs e)
        {
            // 最大状态换成正常状态
            if (windowsBaseState == WindowsBaseState.Max)
            {
                // The toggle reads the private enum rather than WindowState, because emulated
                // maximize leaves WindowState at Normal.
                setNormal();
            }
            else // 否则变成最大化状态
            {
                setMax();
            }
        }

        /// <summary>
        /// 窗体恢复
        /// </summary>
        /// <remarks>
        ///  1、从最大化恢复原来的正常窗体大小（从内存中读出原始的的宽度和高度，赋值给新的窗体）
        /// </remarks>
        /// <date>2014-10-07 17:25</date> 
        private void setNormal()
        {
            // Restores the size captured at Loaded.
            this.Width = normalWidth; // 之前内存中读出的宽度
            this.Height = normalHeight; // 之前内存中读出的高度

            // 从最大状态换成正常状态
            windowsBaseState = WindowsBaseState.Normal;

            // 启动线程，进行重绘线程
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                // 防止高度还没有刷新
                Thread.Sleep(100);

                // A pool thread waits 100 ms so the new Height is in place, then Top and Left are
                // set on the UI thread. For example, a 1920x1040 work area and an 800x600 window
                // give Top 220 and Left 560.
                this.Dispatcher.BeginInvoke(new DelegateDispatcher(delegate()
                {
                    // 使窗体始终处于屏幕中央
                    this.Top = (SystemParameters.WorkArea.Height - this.Height) / 2;
                    this.Left = (SystemParameters.WorkArea.Width - this.Width) / 2;
                }));
            });
        }

        /// <summary>
        /// 窗体最大化
        /// </summary>
        /// <date>2014-10-08 15:09</date> 
        private void setMax()
        {
            // WindowState is set to Normal first so the window takes the explicit size. The window
            // then covers the work area starting at 0,0.
            this.WindowState = WindowState.Normal;
            this.Width = SystemParameters.WorkArea.Width;
            this.Height = SystemParameters.WorkArea.Height;
            this.Top = 0;
            this.Left = 0;
            this.windowsBaseState = WindowsBaseState.Max;
        }

        #region 重写父方法

        /// <summary>
        /// 当控件大小发生变化时执行
        /// </summary>
        /// <param name="sizeInfo">大小信息</param>
        /// <date>2014-10-04 22:10</date> 
        protected override void OnRenderSizeChanged( SizeChangedInfo sizeInfo )
        {
            base.OnRenderSizeChanged( sizeInfo );
            // When the window is truly maximized, setMax swaps it for the emulated state and marks
            // the enum Max, so the next button click restores it. The resize that setMax causes
            // arrives with WindowState Normal, so it does not loop.
            if ( this.WindowState == System.Windows.WindowState.Maximized )
            {
                this.setMax();
            }
        }

        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <param name="e">关闭事件参数</param>
        /// <date>2014-10-08 15:17</date> 
        protected override void OnClosing( CancelEventArgs e )
        {
            // Only calls the base method, so Closing subscribers, including those reached through
            // Close() from the close button, still run and can cancel.
            base.OnClosing( e );
        }
        #endregion

        #region 样式

        /// <summary>
        /// 初始化样式
        /// </summary>
        /// <date>2014-10-08 09:03</date> 
        private void InitializeStyle()
        {
            // If the style cannot be applied, the error is logged and construction goes on with
            // the default Window look.
            try
            {
                this.Style = (Style)(Application.Current.Resources["BaseWindowStyle"]);
            }
            catch (Exception e)
            {                
                LogUtil.LogError(e);
            }
        }

        /// <summary>
        /// 初始化主题样式
        /// </summary>
        /// <date>2014-10-08 09:03</date> 
        private void InitializeTheme()
        {
            
        }
        #endregion

        #region 控件通用方法
        /// <summary>
        /// Shows the message over the window's content until HideProgress.
        /// </summary>
        public void ShowProgress(string message)
        {
            ((TextBlock)this.Template.FindName("txtProgress", this)).Text = message;
            ((FrameworkElement)this.Template.FindName("borderProgress", this)).Visibility = Visibility.Visible;
            this.Cursor = Cursors.Wait;
        }

        public void HideProgress()
        {
            ((FrameworkElement)this.Template.FindName("borderProgress", this)).Visibility = Visibility.Collapsed;
            this.Cursor = null;
        }


        /// <summary>
        /// 最小化
        /// </summary>
        /// <date>2014-10-08 09:57</date> 
        protected virtual void MinWin()
        {
            // Only the real WindowState changes; windowsBaseState is kept, so an
            // emulated-maximized window remembers its state while minimized.
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Backing value for AllowSizeToContent; the getter returns this flag, not the current
        /// SizeToContent.
        /// </summary>
        private bool _allowSizeToContent;

        /// <summary>
        /// 获取或设置 allowSizeToContent（allowSizeToContent）。
        /// </summary>
        public bool AllowSizeToContent
        {
            get
            {
                return _allowSizeToContent;
            }
            set
            {
                // true maps to WidthAndHeight and false to Manual; the window's SizeToContent is
                // set before the flag is stored.
                this.SizeToContent = value ? SizeToContent.WidthAndHeight : SizeToContent.Manual;
                _allowSizeToContent = value;
            }

        }
        #endregion 控件通用方法

        /// <summary>
        /// This override and most of those below only call the base member, so they behave exactly
        /// like Window.
        /// </summary>
        protected override void OnAccessKey(AccessKeyEventArgs e)
        {
            base.OnAccessKey(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        protected override void AddChild(object value)
        {
            base.AddChild(value);
        }

        protected override void AddText(string text)
        {
            base.AddText(text);
        }

        public override void BeginInit()
        {
            base.BeginInit();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }

        public override void EndInit()
        {
            base.EndInit();
        }

        protected override System.Windows.Media.Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return base.GetLayoutClip(layoutSlotSize);
        }

        protected override System.Windows.DependencyObject GetUIParentCore()
        {
            return base.GetUIParentCore();
        }

        protected override Visual GetVisualChild(int index)
        {
            return base.GetVisualChild(index);
        }

        protected override void OnChildDesiredSizeChanged(UIElement child)
        {
            base.OnChildDesiredSizeChanged(child);
        }

        protected override bool HandlesScrolling
        {
            get
            {
                return base.HandlesScrolling;
            }
        }

        protected override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters)
        {
            return base.HitTestCore(hitTestParameters);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // Adds an info log entry on every point hit test, which runs for mouse input over the
            // window, before it delegates to the base.
            LogUtil.LogInfo("HitTestCore");
            return base.HitTestCore(hitTestParameters);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return base.MeasureOverride(availableSize);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

    }
}
