/*
 * Plain data record for a sync task: IDs, name, creation and modification times, a remote and
 * local path pair, last sync time, and int fields for direction, type, status and enabled.
 */
using System;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class SyncTask
    {
        public long TaskID;
        public long CreatorID;
        public string TaskName;
        public DateTime CreateTime;
        public DateTime ModifyTime;
        public string RemotePath;
        public string LocalPath;

        public int SyncDir;
        public int SyncType;
        public DateTime LastSyncTime;
        public int Status;
        public int Enabled;

    }
}
