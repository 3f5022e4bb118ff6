namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    /// <summary>
    /// E000 无权限（仅用于群服务器）
    /// E010 仅能看小图
    /// E020 仅能看中图
    /// E030 仅能看大图
    /// E040 浏览图片，发表评论打分等
    /// E050 拥有操作成员E510的权限，且能看见大部分文件（仅用于群服务器）
    /// E060 拥有 E 510 的权限，并有上传及新建的权限
    /// E065 拥有 E510 的权限，并有覆盖上传及重命名的权限
    /// E070 具有完整的操作权限
    /// </summary>
    public enum PermissionLevel
    {
        /// <summary>
        /// E000 无权限（仅用于群服务器）) 搜索隐藏文件夹
        /// </summary>
        NoPermission = 0,
        /// <summary>
        /// E010 仅能看小图。
        /// </summary>
        ThumbnailView = 10,
        /// <summary>
        /// E020 仅能看中图。
        /// </summary>
        LargeViewOnly = 20,
        /// <summary>
        /// E030 仅能看大图。
        /// </summary>
        OriginalViewOnly = 30,
        /// <summary>
        /// E040 浏览图片，发表评论打分等。
        /// </summary>
        ViewCommentAndRate = 40,
        /// <summary>
        /// E050 拥有 E510 的权限，且能看见大部分文件（仅用于群服务器）。
        /// </summary>
        CommentAndRate = 50,
        /// <summary>
        /// E060 拥有 E 510 的权限，并有上传及新建的权限。 
        /// </summary>
        UploadAndAdd = 60,
        /// <summary>
        /// E065 拥有 E510的权限，并有覆盖上传及重命名的权限 
        /// </summary>
        UploadAndEdit = 65,
        /// <summary>
        ///  E070 具有完整的操作权限。 删除 剪切 复制 粘贴
        /// </summary>
        FullAccess = 70,
    }
}
