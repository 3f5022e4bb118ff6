/*
 * Decides from a file's extension whether compressing it is worthwhile. The check runs against a
 * fixed set of image, audio, video and archive extensions built once in the static constructor.
 */
namespace TALRORO.APILibrary.API
{
    using TALRORO.Common.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class APIFileHelper
    {
        private static HashSet<string> CompressFilter;

        static APIFileHelper()
        {

            CompressFilter = new HashSet<string>();
            // Entries are lower-case and keep their leading dot. A lookup therefore matches only
            // when FileSystemUtil.GetFileExtension returns the dotted form.
            foreach (string strArray in StringUtil.StrToStrArray(".jpg,.png,.gif,.jfif,.jpeg,.mp3,.mp4,.wmv,.rm,.rmvb,.wma,.mpg,.mid,.zip,.rar,.gzip,.bz2,.cab,.iso", ','))
            {
                CompressFilter.Add(strArray);
            }
        }

        /// <summary>
        /// Returns true for a null or empty name, for a name with no extension, and for any
        /// unlisted extension. The extension is lower-cased first, so "Photo.JPG" becomes ".jpg",
        /// is found in the set, and gives false.
        /// </summary>
        public static bool IsCompressable(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }
            string strA = FileSystemUtil.GetFileExtension(name);
            if (string.IsNullOrEmpty(strA))
            {
                return true;
            }
            strA = strA.ToLower();
            if (CompressFilter.Contains(strA))
            {
                return false;
            }
            return true;
        }
    }
}
