/*
 * Holds a group's quotas and usage for data binding: download traffic, user licences and storage,
 * split into total, used, file and message space. Each byte-count property has a read-only
 * Formated companion that StringUtil.FormatSize computes from the raw field on every read. The
 * companion stores nothing, so the byte-count setter raises its name by hand, and only when
 * SetProperty reports a change. GroupOwnerID, TotalUserLicense and UserCount have no formatted
 * companion.
 */
using TALRORO.WindowsPhoneDataEntities.MOD;
using TALRORO.Common.Util;

namespace DataEntitiesForWPF.MOD
{
    public class GroupAccount : BindableBase
    {
        /// <summary>
        /// These are the names of the computed Formated properties. Each must match its property
        /// name exactly, or bound text will not refresh when the raw value changes.
        /// </summary>
        private const string strFormatedTotalDownloadBytes = "FormatedTotalDownloadBytes";
        private const string strFormatedUsedDownloadBytes = "FormatedUsedDownloadBytes";
        private const string strFormatedTotalSpace = "FormatedTotalSpace";
        private const string strFormatedUsedSpace = "FormatedUsedSpace";
        private const string strFormatedFileSpace = "FormatedFileSpace";
        private const string strFormatedMessageSpace = "FormatedMessageSpace";

        private long groupOwnerID; //用户组信息
        private long totalDownloadBytes;//下载流量
        private long usedDownloadBytes;//已用下载流量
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
                // The formatted name is raised only when SetProperty returns true. Assigning the
                // value the field already holds therefore raises no extra notification.
                if (SetProperty(ref totalDownloadBytes, value))
                {
                    NotifyPropertyChange(strFormatedTotalDownloadBytes);
                }
            }
        }

        /// <summary>
        /// Has no setter or backing field. It is recomputed from totalDownloadBytes on each read,
        /// so its refresh depends on TotalDownloadBytes raising its name.
        /// </summary>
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
                return usedDownloadBytes;
            }
            set
            {
                if (SetProperty(ref usedDownloadBytes, value))
                {
                    NotifyPropertyChange(strFormatedUsedDownloadBytes);
                }
            }
        }

        public string FormatedUsedDownloadBytes
        {
            get
            {
                return StringUtil.FormatSize(usedDownloadBytes);
            }
        }

        /// <summary>
        /// A plain count with no formatted form, so only the property's own change is raised.
        /// </summary>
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

        /// <summary>
        /// Follows the same pattern as TotalDownloadBytes. A change raises both TotalSpace and
        /// FormatedTotalSpace.
        /// </summary>
        public long TotalSpace
        {
            get
            {
                return totalspace;
            }
            set
            {
                if (SetProperty(ref totalspace, value))
                {
                    NotifyPropertyChange(strFormatedTotalSpace);
                }
            }
        }

        /// <summary>
        /// Computed from the field, not the property. Any future logic added to the TotalSpace
        /// getter would not reach this text.
        /// </summary>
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
                if (SetProperty(ref usedspace, value))
                {
                    NotifyPropertyChange(strFormatedUsedSpace);
                }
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
                if (SetProperty(ref filespace, value))
                {
                    NotifyPropertyChange(strFormatedFileSpace);
                }
            }
        }

        public string FormatedFileSpace
        {
            get
            {
                return StringUtil.FormatSize(filespace);
            }
        }

        /// <summary>
        /// Message storage is kept separately from file storage, and each has its own formatted
        /// text.
        /// </summary>
        public long MessageSpace
        {
            get
            {
                return messagespace;
            }
            set
            {
                if (SetProperty(ref messagespace, value))
                {
                    NotifyPropertyChange(strFormatedMessageSpace);
                }
            }
        }

        /// <summary>
        /// The last formatted companion. It reads messagespace directly and is refreshed only
        /// through the MessageSpace setter.
        /// </summary>
        public string FormatedMessageSpace
        {
            get
            {
                return StringUtil.FormatSize(messagespace);
            }
        }
    }
}
