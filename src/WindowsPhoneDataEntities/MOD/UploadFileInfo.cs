/*
 * Describes one file to upload: name, path, an open content stream, offset, size, timestamps,
 * caption, description, a magic code and compression details. Every property simply stores and
 * returns its value with no checks. CopyTo copies the metadata onto another instance but leaves
 * the target's stream and FileContentCompressed flag as they were, so a copy needs its own stream
 * and flag set separately.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class UploadFileInfo
    {
        string fileName;
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
            }
        }

        string filePath;
        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
            }
        }

        /// <summary>
        /// Only the reference is held; this class neither opens nor disposes the stream.
        /// </summary>
        Stream fileStreamReader;
        public Stream FileStreamReader
        {
            get { return fileStreamReader; }
            set
            {
                fileStreamReader = value;
            }
        }

        public bool FileContentCompressed { get; set; }

        long offset;
        public long Offset
        {
            get { return offset; }
            set
            {
                offset = value;
            }
        }

        long filesize;
        public long Filesize
        {
            get { return filesize; }
            set
            {
                filesize = value;
            }
        }
        DateTime createTime;
        public DateTime CreateTime { get { return createTime; } set { createTime = value; } }

        DateTime modifyTime;
        public DateTime ModifyTime
        {
            get { return modifyTime; }
            set
            {
                modifyTime = value;
            }
        }

        DateTime previousModifyTime;
        public DateTime PreviousModifyTime
        {
            get { return previousModifyTime; }
            set
            {
                previousModifyTime = value;
            }
        }

        string fileCaption;
        public string FileCaption
        {
            get { return fileCaption; }
            set
            {
                fileCaption = value;
            }
        }

        string fileDescription;
        public string FileDescription
        {
            get { return fileDescription; }
            set
            {
                fileDescription = value;
            }
        }

        string magicCode;
        public string MagicCode
        {
            get { return magicCode; }
            set
            {
                magicCode = value;
            }
        }

        public long UncompressedContentLength { get; set; }

        /// <summary>
        /// Overwrites the target's fields; the target must not be null.
        /// </summary>
        public void CopyTo(UploadFileInfo newUploadInfo)
        {
            newUploadInfo.CreateTime = CreateTime;
            newUploadInfo.FileCaption = FileCaption;
            newUploadInfo.FileDescription = FileDescription;
            newUploadInfo.FileName = FileName;
            newUploadInfo.FilePath = FilePath;
            newUploadInfo.Filesize = Filesize;
            newUploadInfo.MagicCode = MagicCode;
            newUploadInfo.Offset = Offset;
            newUploadInfo.PreviousModifyTime = PreviousModifyTime;
            newUploadInfo.ModifyTime = ModifyTime;
            newUploadInfo.MagicCode = magicCode;
            newUploadInfo.UncompressedContentLength = this.UncompressedContentLength;
        }
    }
}
