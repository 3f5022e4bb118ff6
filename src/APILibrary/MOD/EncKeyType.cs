/*
 * Tells the main encryption key apart from historical keys.
 */
namespace TALRORO.APILibrary.MOD
{
    public enum EncKeyType
    {
        MainEncKey = 0,

        /// <summary>
        /// 历史密钥，用于解密之前加密过文件
        /// </summary>
        History = 1,
    }
}
