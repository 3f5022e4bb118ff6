/*
 * Holds one file-system or cloud entry as a bindable model for UI lists and detail views. Plain
 * properties store raw values through SetProperty, which raises change notifications. Computed
 * display properties such as sizes, counts, short names, visibility and cache paths are derived
 * from those values on each read. Some setters also raise notifications for dependent names so
 * bindings on derived values refresh. CopyTo clones the stored values into a new item, and the two
 * comparers below let collections match items by name or by ID.
 */
using TALRORO.Common.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class ObjItemBase : BindableBase
    {
        /// <summary>
        /// Starts as empty rather than null, so IsEncrypted, FormatedSize and IsChildof can call
        /// string methods on a new item before any path or name is assigned.
        /// </summary>
        string objName = string.Empty;
        string objPath = string.Empty;
        DateTime refTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// Created per instance, so every item starts with its own empty child collection that
        /// ChildrenObjItemsList can enumerate.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<ObjItemBase> childrenItems = new System.Collections.ObjectModel.ObservableCollection<ObjItemBase>();
        /// <summary>
        /// Must match the EmptyVisibility property name exactly, because FolderFileVisibility
        /// raises its change notification by this string.
        /// </summary>
        private const string strEmptyVisibility = "EmptyVisibility";
        #region bindable
        /// <summary>
        /// Returns early once isDisposed is set, so the base disposal runs only while the item is
        /// not yet marked disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
                return;
            base.Dispose(disposing);
        }

        bool isSelected = false;
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                // The extra notification is sent only when SetProperty reports a real change, so
                // assigning the same value does not refresh the colour binding.
                if (this.SetProperty(ref this.isSelected, value, "IsSelected"))
                    this.NotifyPropertyChange("RefreshCamNameColor");
            }
        }

        bool ispast = false;
        public bool Ispast
        {
            get { return this.ispast; }
            set
            {
                // As with IsSelected, a binding keyed on this name is re-evaluated only when the
                // flag actually changes.
                if (this.SetProperty(ref this.ispast, value, "Ispast"))
                    this.NotifyPropertyChange("RefreshCashColor");
            }
        }

        string objCaption;
        public string ObjCaption
        {
            get { return this.objCaption; }
            set { this.SetProperty(ref this.objCaption, value); }
        }

        string objDescr;
        public string ObjDescr
        {
            get { return this.objDescr; }
            set { this.SetProperty(ref this.objDescr, value); }
        }

        long objID;
        public long ObjID
        {
            get { return this.objID; }
            set { this.SetProperty(ref this.objID, value); }
        }

        public string ObjName
        {
            get { return this.objName; }
            set
            {
                // Both short-name properties are computed from objName on read, so they must be
                // re-announced here or bound text would keep the old name.
                if (
                    this.SetProperty(ref this.objName, value))
                {
                    this.NotifyPropertyChange("FormatedShortNameForList");
                    this.NotifyPropertyChange("FormatedShortNameForDetail");
                }
            }
        }

        /// <summary>
        /// If the file is encrypted by true drive
        /// </summary>
        public bool IsEncrypted
        {
            get
            {
                // The match is ordinal and case-insensitive, so a path with that prefix in any
                // letter case counts.
                return this.objPath.StartsWith(@"\My Documents\My Encrypted Data\", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// If the file is encrypted by true drive, this is the orignial file size of the encrypted file.
        /// If the file is NOT encrypted, this value is the same as the actual file size
        /// </summary>
        public long ObjDecryptedSize
        {
            get
            {
                // Subtracts a fixed 128-byte overhead from the stored size; for example, an
                // encrypted item with ObjSize 1152 reports 1024.
                if (this.IsEncrypted)
                    return this.objSize - 128;
                else
                    return this.objSize;
            }
        }

        public string ObjPath
        {
            get { return this.objPath; }
            set { this.SetProperty(ref this.objPath, value); }
        }

        /// <summary>
        /// Builds the cache path from the ID rather than the name: Large uses the bare ID, Middle
        /// prefixes "pv_" and any other size prefixes "th_". Each form then appends whatever
        /// extension FileSystemUtil derives from the name. For ObjID 42 at Middle size the result
        /// is CacheDirectory, then "\pv_42", then the extension.
        /// </summary>
        public string GetLocalCacheFilePath(Common.Util.ImageSize imageSize)
        {
            // Type 0 is the kind the count properties treat as a container, and such items get an
            // empty string instead of a cache path.
            if (this.objType == 0) return "";

            string fname;
            if (imageSize == Common.Util.ImageSize.Large)
                fname = Common.Util.ImageUtil.CacheDirectory + "\\" + this.ObjID + Common.Util.FileSystemUtil.GetFileExtension(this.objName);
            else if (imageSize == Common.Util.ImageSize.Middle)
                fname = Common.Util.ImageUtil.CacheDirectory + "\\pv_" + this.ObjID + Common.Util.FileSystemUtil.GetFileExtension(this.objName);
            else
                fname = Common.Util.ImageUtil.CacheDirectory + "\\th_" + this.ObjID + Common.Util.FileSystemUtil.GetFileExtension(this.objName);

            return fname;
        }

        int objType;
        public int ObjType
        {
            get { return this.objType; }
            set { this.SetProperty(ref this.objType, value); }
        }
        string hourtime;
        public string Hourtime
        {
            get { return this.hourtime; }
            set { this.SetProperty(ref this.hourtime, value); }
        }
        long objSize;
        public long ObjSize
        {
            get { return this.objSize; }
            set { this.SetProperty(ref this.objSize, value); }
        }

        int subFilesCount;
        public int SubFilesCount
        {
            get { return this.subFilesCount; }
            set { this.SetProperty(ref this.subFilesCount, value); }
        }

        int subFolderCount;
        public int SubFolderCount
        {
            get { return this.subFolderCount; }
            set { this.SetProperty(ref this.subFolderCount, value); }
        }


        DateTime modifyTime;
        public DateTime ModifyTime
        {
            get { return this.modifyTime; }
            set { this.SetProperty(ref this.modifyTime, value); }
        }

        DateTime createTime;
        public DateTime CreateTime
        {
            get { return this.createTime; }
            set { this.SetProperty(ref this.createTime, value); }
        }

        long customerID;
        public long CustomerID
        {
            get { return this.customerID; }
            set { this.SetProperty(ref this.customerID, value); }
        }

        double permission;
        public double Permission
        {
            get { return this.permission; }
            set { this.SetProperty(ref this.permission, value); }
        }

        /// <summary>
        /// Maps the fractional permission onto the enum by scaling by ten and truncating. For
        /// example, 0.3 becomes level 3, and level 3 is stored back as 0.3. The setter writes the
        /// field directly, so no change notification is raised.
        /// </summary>
        public PermissionLevel PermLevel { get { return (PermissionLevel)(int)(this.permission * 10); } set { this.permission = (int)value / 10.0; } }

        long parentID;
        public long ParentID
        {
            get { return this.parentID; }
            set { this.SetProperty(ref this.parentID, value); }
        }

        long photoWidth;
        public long PhotoWidth
        {
            get { return this.photoWidth; }
            set { this.SetProperty(ref this.photoWidth, value); }
        }

        long photoHeight;
        public long PhotoHeight
        {
            get { return this.photoHeight; }
            set { this.SetProperty(ref this.photoHeight, value); }
        }

        string md5Code;
        public string Md5Code
        {
            get { return this.md5Code; }
            set { this.SetProperty(ref this.md5Code, value); }
        }

        long shareID;
        public long ShareID
        {
            get { return this.shareID; }
            set { this.SetProperty(ref this.shareID, value); }
        }

        long creatorID;
        public long CreatorID
        {
            get { return this.creatorID; }
            set { this.SetProperty(ref this.creatorID, value); }
        }

        public DateTime RefTime
        {
            get { return this.refTime; }
            set { this.SetProperty(ref this.refTime, value); }
        }

        string fileFormat;
        public string FileFormat
        {
            get { return this.fileFormat; }
            set { this.SetProperty(ref this.fileFormat, value); }
        }

        string liveViewURL;
        public string LiveViewURL
        {
            get { return this.liveViewURL; }
            set { this.SetProperty(ref this.liveViewURL, value); }
        }

        public string FormatedSize
        {
            get
            {
                //a UNC network path
                if (objPath.StartsWith(@"\\") && !objPath.Substring(2).Contains(@"\"))
                    return " ";

                // A single space rather than an empty string is returned in all blank cases here.
                if (this.ObjSize < 0) return " ";
                // A zero size is blanked only for local sources; other sources still format 0
                // through FormatSize.
                if (this.SourceType == DataSourceType.Local && this.ObjSize == 0)
                    return " ";
                return StringUtil.FormatSize(this.ObjSize, "B");
            }
        }

        public string Win8FolderAndFilesCount
        {
            get
            {
                // Here folders are listed first with labels, while FolderAndFilesCount below puts
                // files first: 5 files and 2 folders give "Folders:2, Files:5" here and "5/2"
                // there.
                if (this.ObjType == 0)
                    return string.Format("Folders:{0}, Files:{1}", this.SubFolderCount, this.SubFilesCount);
                else
                    return " ";
            }
        }

        public string FolderAndFilesCount
        {
            get
            {
                if (this.ObjType == 0)
                    return string.Format("{0}/{1}", this.SubFilesCount, this.SubFolderCount);
                else
                    return " ";
            }
        }

        public string FormatedCreatedTime
        {
            get
            {
                return this.CreateTime.ToString();
            }
        }

        public string FormatedModifyTime
        {
            get
            {
                return this.ModifyTime.ToString();
            }
        }

        /// <summary>
        /// Used for items on lists
        /// </summary>
        public string FormatedShortNameForList
        {
            get
            {
                // For a path such as "\\server\share" the displayed name comes from the path
                // instead of objName. The bare "\\" root keeps objName.
                string fileName = this.objName;

                if (this.objPath.StartsWith(@"\\") && this.objPath.CompareTo(@"\\") != 0)
                    fileName = FileSystemUtil.GetFileNameFromPath(this.objPath);

                // The name is truncated for lists at 18, compared with 26 for the detail view.
                return StringUtil.GetShortString(fileName, 18);
            }
        }

        /// <summary>
        /// Used for item detail info
        /// </summary>
        public string FormatedShortNameForDetail
        {
            get
            {
                return StringUtil.GetShortString(this.objName, 26);
            }
        }

        DataSourceType sourcetype;
        public DataSourceType SourceType
        {
            get { return this.sourcetype; }
            set { this.SetProperty(ref this.sourcetype, value); }
        }

        string url;
        public string Url
        {
            get { return this.url; }
            set { this.SetProperty(ref this.url, value); }
        }

        /// <summary>
        /// Plain auto-properties, so changes to the lock fields raise no notification and CopyTo
        /// does not carry them over.
        /// </summary>
        public string LockToken { get; set; }

        public string LockOwner { get; set; }

        long uid;
        public long Uid
        {
            get { return this.uid; }
            set { this.SetProperty(ref this.uid, value); }
        }

        ObjItemBase parentItem;
        public ObjItemBase ParentItem
        {
            get { return this.parentItem; }
            set { this.SetProperty(ref this.parentItem, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<ObjItemBase> ChildrenItems
        {
            get { return this.childrenItems; }
            // Replacing the collection raises no notification, so bindings stay on the previous
            // collection instance until they re-read the property.
            set { this.childrenItems = value; }
        }

        public System.Collections.ObjectModel.ObservableCollection<ObjItem> ChildrenObjItemsList
        {
            // Builds a new collection of ObjItem copies on every read. Edits to the returned list
            // or its items do not reach childrenItems. Because CopyTo copies no children, each
            // copy comes back with an empty child list of its own.
            get
            {
                System.Collections.ObjectModel.ObservableCollection<ObjItem> outList = new System.Collections.ObjectModel.ObservableCollection<ObjItem>();
                ObjItem outItem;
                foreach (var x in childrenItems)
                {
                    x.CopyTo(out outItem);

                    outList.Add(outItem);
                }
                return outList;
            }
        }

        System.Windows.Visibility folderFileVisibility;
        public System.Windows.Visibility FolderFileVisibility
        {
            get { return this.folderFileVisibility; }
            set
            {
                // The constant ties this setter to EmptyVisibility, which is computed from this
                // value and would otherwise stay stale.
                if (this.SetProperty(ref this.folderFileVisibility, value))
                    this.NotifyPropertyChange(strEmptyVisibility);
            }
        }

        public System.Windows.Visibility EmptyVisibility
        {
            get
            {
                // Shows the empty-state element only when the folder/file view is Collapsed;
                // Hidden or Visible both collapse it.
                if (this.FolderFileVisibility == System.Windows.Visibility.Collapsed)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        bool isContainPicture;
        public bool IsContainPicture
        {
            get { return this.isContainPicture; }
            set
            {
                this.SetProperty(ref this.isContainPicture, value);
            }
        }

        #endregion

        /// <summary>
        /// Copies scalar fields into a fresh ObjItemBase; children, parent, lock data, URLs and
        /// selection flags are left at their defaults. The ObjItem overload below also copies
        /// SourceType and SyncStatus.
        /// </summary>
        public void CopyTo(out ObjItemBase outItem)
        {
            outItem = null;
            if (this == null) return;
            outItem = new ObjItemBase();
            outItem.ObjCaption = this.ObjCaption;
            outItem.ObjDescr = this.ObjDescr;
            outItem.ObjID = this.ObjID;
            outItem.ObjName = this.ObjName;
            outItem.ObjPath = this.ObjPath;
            outItem.ObjType = this.ObjType;
            outItem.ObjSize = this.ObjSize;
            outItem.SubFilesCount = this.SubFilesCount;
            outItem.SubFolderCount = this.SubFolderCount;
            outItem.ModifyTime = this.ModifyTime;
            outItem.CreateTime = this.CreateTime;
            outItem.CustomerID = this.CustomerID;
            // Assigns the field directly, bypassing SetProperty, which is allowed because the
            // target is the same class.
            outItem.parentID = this.ParentID;
            outItem.Permission = this.Permission;
            outItem.PhotoHeight = this.PhotoHeight;
            outItem.PhotoWidth = this.PhotoWidth;
            outItem.ShareID = this.ShareID;
            outItem.Md5Code = this.Md5Code;
            outItem.RefTime = this.RefTime;
            outItem.CreatorID = this.CreatorID;
            outItem.FileFormat = this.FileFormat;
            outItem.Uid = this.Uid;
        }

        /// <summary>
        /// Produces an ObjItem for ChildrenObjItemsList, carrying the same fields as the overload
        /// above plus SourceType and SyncStatus.
        /// </summary>
        public void CopyTo(out ObjItem outItem)
        {
            outItem = null;
            if (this == null) return;
            outItem = new ObjItem();
            outItem.ObjCaption = this.ObjCaption;
            outItem.ObjDescr = this.ObjDescr;
            outItem.ObjID = this.ObjID;
            outItem.ObjName = this.ObjName;
            outItem.ObjPath = this.ObjPath;
            outItem.ObjType = this.ObjType;
            outItem.ObjSize = this.ObjSize;
            outItem.SubFilesCount = this.SubFilesCount;
            outItem.SubFolderCount = this.SubFolderCount;
            outItem.ModifyTime = this.ModifyTime;
            outItem.CreateTime = this.CreateTime;
            outItem.CustomerID = this.CustomerID;
            outItem.parentID = this.ParentID;
            outItem.Permission = this.Permission;
            outItem.PhotoHeight = this.PhotoHeight;
            outItem.PhotoWidth = this.PhotoWidth;
            outItem.ShareID = this.ShareID;
            outItem.Md5Code = this.Md5Code;
            outItem.RefTime = this.RefTime;
            outItem.CreatorID = this.CreatorID;
            outItem.SourceType = this.SourceType;
            outItem.FileFormat = this.FileFormat;
            outItem.Uid = this.Uid;
            outItem.SyncStatus = this.SyncStatus;
        }

        /// <summary>
        /// Tests by prefix, with culture-aware comparison that ignores case. With bcontainSelf true
        /// a trailing backslash is appended first. An item at "\A\B" then matches parent "\A\B\" as
        /// itself, and "\A\B\c" matches it as a child. With bcontainSelf false, "\A\B" does not
        /// match "\A\B\".
        /// </summary>
        public bool IsChildof(String parentpath, bool bcontainSelf = true)
        {
            string myPath = this.objPath;
            if (bcontainSelf) myPath += @"\";
            return myPath.StartsWith(parentpath, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// New items start as NotSynced until a caller assigns a status.
        /// </summary>
        SyncStatus syncStatus = SyncStatus.NotSynced;
        public SyncStatus SyncStatus
        {
            get { return this.syncStatus; }
            set { this.SetProperty(ref this.syncStatus, value); }
        }

    }

    /// <summary>
    /// Treats two items as equal when their names match ignoring case under the current culture.
    /// Hashing uses the same comparer, so Distinct and dictionaries group equal names together.
    /// </summary>
    public class ObjItemNameCompare : IEqualityComparer<ObjItemBase>
    {
        #region IEqualityComparer<ObjItem> 成员

        public bool Equals(ObjItemBase x, ObjItemBase y)
        {
            // Reads ObjName from both arguments, so both items passed in must be non-null.
            return x.ObjName.Equals(y.ObjName, StringComparison.CurrentCultureIgnoreCase);
        }

        public int GetHashCode(ObjItemBase obj)
        {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(obj.ObjName);
        }

        #endregion
    }

    /// <summary>
    /// Treats items as equal solely by ObjID, ignoring name and path. Two entries with the same ID
    /// under different paths collapse into one.
    /// </summary>
    public class ObjItemIDCompare : IEqualityComparer<ObjItemBase>
    {
        #region IEqualityComparer<ObjItem> 成员

        public bool Equals(ObjItemBase x, ObjItemBase y)
        {
            return x.ObjID == y.ObjID;
        }

        public int GetHashCode(ObjItemBase obj)
        {
            return obj.ObjID.GetHashCode();
        }

        #endregion
    }

}
