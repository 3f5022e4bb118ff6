/*
 * Extends the shared object item with a bindable icon and a CopyTo method that builds a new item
 * by assigning each listed property from this one. CopyTo carries only the properties it names, so
 * a property added to the base class is missing from copies until a line is added here.
 */
using TALRORO.Common;
using TALRORO.Common.Util;
using System.Windows.Media.Imaging;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class ObjItem : ObjItemBase
    {

        public BitmapImage ObjIcon
        {
            set { SetProperty<BitmapImage>(ref this.objIcon, value); }
            get {
                // A null field is replaced with a new empty BitmapImage on each read, so callers
                // never get null.
                if (this.objIcon == null)
                {
                    return new BitmapImage();
                }
                else
                {
                    return this.objIcon;
                } 
            }
        }
        private BitmapImage objIcon;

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
            outItem.Permission = this.Permission;
            outItem.PhotoHeight = this.PhotoHeight;
            outItem.PhotoWidth = this.PhotoWidth;
            outItem.ShareID = this.ShareID;
            outItem.Md5Code = this.Md5Code;
            outItem.RefTime = this.RefTime;
            outItem.CreatorID = this.CreatorID;
            outItem.SourceType = this.SourceType;
            try
            {
                // Because the getter never returns null, a source without an icon gives the copy a
                // new empty image rather than null. Any exception here is logged, and copying
                // continues with Uid.
                outItem.ObjIcon = this.ObjIcon;
            }
            catch (System.Exception ex)
            {
                LogUtil.Trace(ex);
            }

            outItem.Uid = this.Uid;

        }

    }
}
