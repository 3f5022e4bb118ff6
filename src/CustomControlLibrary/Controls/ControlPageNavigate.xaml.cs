using TALRORO.Common.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TALRORO.ControlLibrary.Controls
{
    /// <summary>
    ///     分页控件
    /// </summary>
    public partial class ControlPageNavigate
    {
        /// <summary>
        ///     每页显示数量依赖属性
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register(
            "PageSize", 
            typeof(uint), 
            typeof(ControlPageNavigate), 
            new PropertyMetadata((uint)1, PageSizeChanged));

        /// <summary>
        ///     总数量依赖属性
        /// </summary>
        public static readonly DependencyProperty TotalCountProperty = DependencyProperty.Register(
            "TotalCount", 
            typeof(uint), 
            typeof(ControlPageNavigate), 
            new PropertyMetadata((uint)0, TotalCountChanged));

        /// <summary>
        ///     当前页依赖属性
        /// </summary>
        public static readonly DependencyProperty CurrentIndexProperty = DependencyProperty.Register(
            "CurrentIndex", 
            typeof(uint), 
            typeof(ControlPageNavigate), 
            new PropertyMetadata((uint)1, CurrentIndexChanged));

        /// <summary>
        ///     每页显示数量字段
        /// </summary>
        private uint _pagesize = 1;

        /// <summary>
        ///     当前页字段
        /// </summary>
        private uint _currentindex;

        /// <summary>
        ///     总数量字段
        /// </summary>
        private uint _totalcount;

        /// <summary>
        ///     页数量字段
        /// </summary>
        private uint _pagecount;

        /// <summary>
        ///     初始化ControlPageNavigate
        /// </summary>
        public ControlPageNavigate()
        {
            this.InitializeComponent();
        }

        /// <summary>
        ///     获取或设置每页显示数量的值
        /// </summary>
        public uint PageSize
        {
            get
            {
                return (uint)this.GetValue(PageSizeProperty);
            }

            set
            {
                this.SetValue(PageSizeProperty, value);
            }
        }

        /// <summary>
        ///     每页显示数量改变方法
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private static void PageSizeChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            var contr = d as ControlPageNavigate;
            if (contr != null)
            {
                contr.ChangePageSize((uint)e.NewValue);
            }
        }

        /// <summary>
        ///     获取或设置总数量的值
        /// </summary>
        public uint TotalCount
        {
            get
            {
                return (uint)this.GetValue(TotalCountProperty);
            }

            set
            {
                this.SetValue(TotalCountProperty, value);
            }
        }

        /// <summary>
        /// The total count changed.
        /// </summary>
        /// <param name="d">
        /// The d.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void TotalCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var contr = d as ControlPageNavigate;
            if (contr != null)
            {
                contr._totalcount = (uint)e.NewValue;
                contr.calculate();
            }
        }

        /// <summary>
        /// The current index.
        /// </summary>
        public uint CurrentIndex
        {
            get
            {
                return (uint)this.GetValue(CurrentIndexProperty);
            }

            set
            {
                this.SetValue(CurrentIndexProperty, value);
            }
        }

        /// <summary>
        /// The current index changed.
        /// </summary>
        /// <param name="d">
        /// The d.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void CurrentIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var contr = d as ControlPageNavigate;
            if (contr != null)
            {
                contr.ChangeCurrentIndex((uint)e.NewValue);
            }
        }

        /// <summary>
        /// The calculate.
        /// </summary>
        private void calculate()
        {
            // 每页显示数量至少为1
            if (this._pagesize <= 0)
            {
                this._pagesize = 1;
            }

            uint tmpMod = this._totalcount % this._pagesize == 0 ? 0u : 1u;

            this._pagecount = (this._totalcount / this._pagesize) + tmpMod;

            // 如果当前页等于0或者当前页大于总页数
            if (this._currentindex == 0 || (this._currentindex > this._pagecount))
            {
                // 设置当前 = 1
                this.ChangeCurrentIndex(1);
            }
            else
            {
                // 设置当前 = 当前数字
                this.ChangeCurrentIndex(this._currentindex);
            }

            this.txtPageSize.Text = this._pagesize.ToString();
            this.txtPageCount.Text = this._pagecount.ToString();
        }

        /// <summary>
        /// 当前页值改变消息
        /// </summary>
        public event DependencyPropertyChangedEventHandler CurrentIndexPropertyChanged;

        /// <summary>
        /// 改变当前页
        /// </summary>
        /// <param name="index">当前页</param>
        /// <returns>是否成功</returns>
        private bool ChangeCurrentIndex(uint index)
        {
            bool ischanged = false;

            // 如果总页数等于0
            if (this._pagecount == 0)
            {
                // 设置当前页等于0
                index = 0;
            }
            else if (index > this._pagecount) // 如果当前页大于总页数
            {
                // 设置当前页等于总页数
                index = this._pagecount;
            }
            else if (index < 1)
            {
                // 设置当前页等于1
                index = 1;
            }

            if (this._currentindex != index)
            {
                // 记录旧索引
                uint oldindex = this._currentindex;

                // 设置当前页
                this._currentindex = index;

                this.CurrentIndex = index;

                if (this.CurrentIndexPropertyChanged != null)
                {
                    this.CurrentIndexPropertyChanged(
                        this,
                        new DependencyPropertyChangedEventArgs(CurrentIndexProperty, oldindex, index));
                }

                ischanged = true;
            }

            btnNext.IsEnabled = true;
            btnLast.IsEnabled = true;
            btnPrevious.IsEnabled = true;
            btnFirst.IsEnabled = true;

            // 如果当前页小于等于1
            if (this._currentindex <= 1)
            {
                // 第一按钮不可用
                this.btnFirst.IsEnabled = false;

                // 上一按钮不可用
                this.btnPrevious.IsEnabled = false;
            }

            // 如果当前页等于总页数
            if (this._currentindex == this._pagecount)
            {
                // 最后按钮 不可用
                this.btnLast.IsEnabled = false;

                // 下一按钮不可用
                this.btnNext.IsEnabled = false;
            }

            // 分页文本框的值设置为当前页
            this.txtCurrentIndex.Text = this._currentindex.ToString();

            return ischanged;
        }

        /// <summary>
        /// 页大小改变事件
        /// </summary>
        public event DependencyPropertyChangedEventHandler PageSizePropertyChanged;

        /// <summary>
        /// 页大小改变
        /// </summary>
        /// <param name="sizevalue"> 页大小 </param>
        /// <returns> 是否成功 </returns>
        private bool ChangePageSize(uint sizevalue)
        {
            // 如果 page 大小值与传进来值不相等
            if (this._pagesize != sizevalue)
            {
                // 记录旧页大小
                uint oldSize = this._pagesize;

                // 页大小至少为1
                if (sizevalue == 0)
                {
                    sizevalue = 1;
                }

                // 将页大小设置为传进来的值
                this._pagesize = sizevalue;

                this.PageSize = sizevalue;

                this.calculate();

                if (this.PageSizePropertyChanged != null)
                {
                    this.PageSizePropertyChanged(
                        this, 
                        new DependencyPropertyChangedEventArgs(PageSizeProperty, oldSize, sizevalue));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// txtPageSize键Up事件
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The KeyEventArgs.
        /// </param>
        private void txtPageSize_KeyUp(object sender, KeyEventArgs e)
        {
            // 如果TextBox文本去掉开始与结束的空格等于空白
            if (this.txtPageSize.Text.Trim() == string.Empty)
            {
                // 跳出方法
                return;
            }

            ControlUtil.UintInvalidateInput(this.txtPageSize, this._pagesize, this.ChangePageSize);
        }

        /// <summary>
        /// txtCurrentIndex键Up事件
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The KeyEventArgs.
        /// </param>
        private void txtCurrentIndex_KeyUp(object sender, KeyEventArgs e)
        {
            // 如果TextBox文本去掉开始与结束的空格等于空白
            if (this.txtCurrentIndex.Text.Trim() == string.Empty)
            {
                // 跳出方法
                return;
            }

            ControlUtil.UintInvalidateInput(this.txtCurrentIndex, this._currentindex, this.ChangeCurrentIndex);
        }

        /// <summary>
        ///     首页点击事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">路由事件数据</param>
        private void btnFirst_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeCurrentIndex(1);
        }

        /// <summary>
        /// 前页点击事件
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeCurrentIndex(this._currentindex - 1);
        }

        /// <summary>
        /// 后页点击事件
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeCurrentIndex(this._currentindex + 1);
        }

        /// <summary>
        /// 尾页点击事件
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnLast_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeCurrentIndex(this._pagecount);
        }
    }
}
