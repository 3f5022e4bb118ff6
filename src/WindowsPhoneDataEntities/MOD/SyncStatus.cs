namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public enum SyncStatus
    {
        /// <summary>
        /// 上传一个文件
        /// </summary>
        PUT = 100,

        /// <summary>
        /// 覆盖上传一个文件
        /// </summary>
        PUT_OVERWRITE = 101,
        /// <summary>
        /// 删除一个文件
        /// </summary>
        DELETED = 200,
        /// <summary>
        /// 复制源
        /// </summary>
        COPY_SRC = 300,

        /// <summary>
        /// 复制目标
        /// </summary>
        COPY_DST = 301,

        MOVE_SRC = 400,
        MOVE_DST = 401,

        /// <summary>
        /// 创建一个文件夹
        /// </summary>
        MKCOL = 500,

        /// <summary>
        /// 解除锁定
        /// </summary>
        UNLOCK = 600,

        UPDATE = 700,
    }
}
