/*
 * Carries the details of a lock on a stored object: its name, path, owner and type, who holds the
 * lock, the lock's type, scope and token, and when it was taken and when it expires. It is a plain
 * data holder, not bindable, so changing a property raises no change notification. Every setter
 * stores the value as given, with no validation.
 */
using System;


namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class LockItemInfo
    {
        private string objName;
        /// <summary>
        /// ObjName
        /// </summary>
        public string ObjName
        {
            get { return objName; }
            set { objName = value; }
        }

        private string objPath;
        /// <summary>
        /// ObjPath
        /// </summary>
        public string ObjPath
        {
            get { return objPath; }
            set { objPath = value; }
        }

        private string objOwner;
        /// <summary>
        /// ObjOwner
        /// </summary>
        public string ObjOwner
        {
            get { return objOwner; }
            set { objOwner = value; }
        }

        /// <summary>
        /// Owner, type, lock type and scope are free-form strings; the class applies no set of
        /// allowed values.
        /// </summary>
        private string objType;
        /// <summary>
        /// ObjType
        /// </summary>
        public string ObjType
        {
            get { return objType; }
            set { objType = value; }
        }

        /// <summary>
        /// ObjLockedBy is separate from ObjOwner, so a lock held by someone other than the owner
        /// can be represented.
        /// </summary>
        private string objLockedBy;
        /// <summary>
        /// ObjLockedBy
        /// </summary>
        public string ObjLockedBy
        {
            get { return objLockedBy; }
            set { objLockedBy = value; }
        }

        private string objOwnerName;
        /// <summary>
        /// ObjOwnerName
        /// </summary>
        public string ObjOwnerName
        {
            get { return objOwnerName; }
            set { objOwnerName = value; }
        }

        private string objLockType;
        /// <summary>
        /// ObjLockType
        /// </summary>
        public string ObjLockType 
        {
            get { return objLockType; }
            set { objLockType = value; }
        }

        /// <summary>
        /// LockToken
        /// </summary>
        public string LockToken { set; get; }

        private string objLockScope;
        /// <summary>
        /// ObjLockScope
        /// </summary>
        public string ObjLockScope
        {
            get { return objLockScope; }
            set { objLockScope = value; }
        }

        /// <summary>
        /// Both times stay default(DateTime) until set. Nothing here checks that the expiration
        /// follows the lock time or compares either one with the current time.
        /// </summary>
        private DateTime objLockTime;
        /// <summary>
        /// ObjLockTime
        /// </summary>
        public DateTime ObjLockTime
        {
            get { return objLockTime; }
            set { objLockTime = value; }
        }

        private DateTime objExpirationTime;
        /// <summary>
        /// ObjExpirationTime
        /// </summary>
        public DateTime ObjExpirationTime
        {
            get { return objExpirationTime; }
            set { objExpirationTime = value; }
        }
    }
}
