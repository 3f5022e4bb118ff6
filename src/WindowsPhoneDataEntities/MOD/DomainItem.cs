/*
 * Models one node in a tree of domain items for data binding: an id, name, path, parent link and
 * child collection, plus an icon chosen by a type number. Setting TypeId stores the number and
 * then announces ImageIcon, whose getter builds a new image from that number on each read. Parent,
 * ParentID and SubItems are set independently; nothing here links a child's Parent to the
 * collection it is placed in.
 */
using System;
using System.Collections.ObjectModel;
using TALRORO.Common;
using System.Windows.Media.Imaging;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class DomainItem : BindableBase
    {
        const string strName = "Name";
        const string strParentID = "ParentID";
        const string strParent = "Parent";
        const string strDeepIndex = "DeepIndex";
        const string strImageIcon = "ImageIcon";
        public int ForeColor
        {
            get
            {
				
					return forecolor;
				
            }
            set
            {
				
					SetProperty<int>(ref this.forecolor, value);
				
            }
        }

        int forecolor = 0x0C0B0B;

        public string ID
        {
            set
            {
                SetProperty<string>(ref this.id, value);
            }
            get { return this.id; }
        }
        private string id;


        public string Name
        {
            set
            {
                SetProperty<string>(ref this.name, value, strName);
            }
            get { return this.name; }
        }
        private string name;

        /// <summary>
        /// OuPath 路径
        /// </summary>
        public string OuPath
        {
            set
            {
                SetProperty<string>(ref this.ouPath, value);
            }
            get { return this.ouPath; }
        }
        string ouPath = string.Empty;  

        public int TypeId
        {
            set
            {
                SetProperty<int>(ref this.deepIndex, value);
                // This runs whether or not SetProperty returned true, because ImageIcon has no
                // setter and is computed from this same field.
                NotifyPropertyChange( strImageIcon );
            }
            get { return this.deepIndex; }
        }
        private int deepIndex;

        public BitmapImage ImageIcon
        {
            get
            {
                try
                {
                    // The path is built from the stored type number, e.g. TypeId 3 gives
                    // /Assets/Icons/DomainItemIcon3.png. Any exception here yields an empty
                    // BitmapImage instead of propagating to the binding.
                    return new BitmapImage(new Uri("/Assets/Icons/DomainItemIcon"+ this.deepIndex.ToString() + ".png", UriKind.Relative));
                }
                catch
                {
                    return new BitmapImage();
                }
            }
            
        }





        public string ParentID
        {
            set
            {
                SetProperty<string>(ref this.parentID, value, strParentID);
            }
            get { return this.parentID; }
        }
        string parentID;


        public DomainItem Parent 
        {
            set
            {
                SetProperty<DomainItem>(ref this.parent, value, strParent);
            }
            get { return this.parent; }
        }
        private DomainItem parent;      

        public ObservableCollection<DomainItem> SubItems
        {
            get { return subItems; }
        }
        /// <summary>
        /// The collection is created once per instance and exposed read-only, so SubItems is never
        /// null through this property and callers add or remove children in place.
        /// </summary>
        ObservableCollection<DomainItem> subItems = new ObservableCollection<DomainItem>();
   }
}
