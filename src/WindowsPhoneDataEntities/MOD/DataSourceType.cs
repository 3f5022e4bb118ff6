namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public enum DataSourceType
    {
        /// <summary>
        /// 云端
        /// </summary>
        Cloud,

        /// <summary>
        /// 本地
        /// </summary>
        Local
    }
}
