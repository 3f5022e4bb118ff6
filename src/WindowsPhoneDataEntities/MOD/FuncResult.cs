using System;
using System.IO;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class FuncResult<T>
    {
        /// <summary>
        /// 值
        /// </summary>
        public bool Result;
        /// <summary>
        /// 描述
        /// </summary>
        public string Description = String.Empty;
        /// <summary>
        /// 对象
        /// </summary>
        public T ObjValue;
        /// <summary>
        ///文件流
        /// </summary>
        public Stream GotDataToServer;
        /// <summary>
        /// 状态
        /// </summary>
        public int status;
    }
}
