using TALRORO.WindowsPhoneDataEntities.MOD;
using TALRORO.Common.Util;

namespace DataEntitiesForWPF.MOD
{
    public class GroupAccount : BindableBase
    {
        private const string strFormatedTotalDownloadBytes = "FormatedTotalDownloadBytes";
        private const string strFormatedUsedDownloadBytes = "FormatedUsedDownloadBytes";
        private const string strFormatedTotalSpace = "FormatedTotalSpace";
        private const string strFormatedUsedSpace = "FormatedUsedSpace";
        private const string strFormatedFileSpace = "FormatedFileSpace";
        private const string strFormatedMessageSpace = "FormatedMessageSpace";

        private long groupOwnerID; //用户组信息
        private long totalDownloadBytes;//下载流量
        private long usedDownloadbtyes;//已用下载流量
        private int totalUserLicense; //用户授权数量
        private int userCount; //已分配子帐户数量

        private long totalspace;//分配的空间
        private long usedspace; //已分配空间
        private long filespace; //图片存储空间
        private long messagespace;//消息存储空间

        public long GroupOwnerID
        {
            get
            {
                return groupOwnerID;
            }
            set
            {
                SetProperty(ref groupOwnerID, value);
            }
        }

        public long TotalDownloadBytes
        {
            get
            {
                return totalDownloadBytes;
            }
            set
            {
                SetProperty(ref totalDownloadBytes, value);
            }
        }

        public string FormatedTotalDownloadBytes
        {
            get
            {
                return StringUtil.FormatSize(totalDownloadBytes);
            }
        }

        public long UsedDownloadBytes
        {
            get
            {
                return usedDownloadbtyes;
            }
            set
            {
                SetProperty(ref usedDownloadbtyes, value);
            }
        }

        public string FormatedUsedDownloadBytes
        {
            get
            {
                return StringUtil.FormatSize(usedDownloadbtyes);
            }
        }

        public int TotalUserLicense
        {
            get
            {
                return totalUserLicense;
            }
            set
            {
                SetProperty(ref totalUserLicense, value);
            }
        }

        public int UserCount
        {
            get
            {
                return userCount;
            }
            set
            {
                SetProperty(ref userCount, value);
            }
        }

        public long TotalSpace
        {
            get
            {
                return totalspace;
            }
            set
            {
                SetProperty(ref totalspace, value);
            }
        }

        public string FormatedTotalSpace
        {
            get
            {
                return StringUtil.FormatSize(totalspace);
            }
        }

        public long UsedSpace
        {
            get
            {
                return usedspace;
            }
            set
            {
                SetProperty(ref usedspace, value);
            }
        }

        public string FormatedUsedSpace
        {
            get
            {
                return StringUtil.FormatSize(usedspace);
            }
        }

        public long FileSpace
        {
            get
            {
                return filespace;
            }
            set
            {
                SetProperty(ref filespace, value);
            }
        }

        public string FormatedFileSpace
        {
            get
            {
                return StringUtil.FormatSize(filespace);
            }
        }

        public long MessageSpace
        {
            get
            {
                return messagespace;
            }
            set
            {
                SetProperty(ref messagespace, value);
            }
        }

        public string FormatedMessageSpace
        {
            get
            {
                return StringUtil.FormatSize(messagespace);
            }
        }
    }
}
