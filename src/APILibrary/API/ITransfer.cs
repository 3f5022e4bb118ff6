namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// 此接口定义了上传文件和下载文件的3个操作
    /// </summary>
    public interface ITransfer
    {
        /// <summary>
        /// 主动断开当前连接，此命令会使任务变成终止状态
        /// </summary>
        bool Stop();

        /// <summary>
        /// 如果目前处于 已连接 状态 则不会执行任何动作，否则执行循环开始连接
        /// 此命令可以使一个已暂停重连的任务立即重连
        /// </summary>
        bool Start();

        /// <summary>
        /// 重新开始任务
        /// </summary>
        bool Restart();
    }
}
