/*
 * Describes one camera licence: its identifiers and order, the camera's name, user, credential and
 * hardware ID, timestamps, status and type, plus retention and two separate groups of capture
 * settings, one for images (IMG_) and one for video (VIDEO_). Every property notifies under its
 * literal name through SetProperty. There are no derived properties or cross-notifications, so
 * each value changes independently. The backing fields are declared at the end.
 */
using System;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class CameraLicense : BindableBase
    {
        public string CameraID
        {
            get
            {
                return _cameraID;
            }
            set
            {
                SetProperty(ref _cameraID, value, "CameraID");
            }
        }


        public string LicenseKeyID
        {
            get
            {
                return _licenseKeyID;
            }
            set
            {
                SetProperty(ref _licenseKeyID, value, "LicenseKeyID");
            }
        }


        /// <summary>
        /// Separate from LicenseKeyID. Both are kept as plain strings with no format check.
        /// </summary>
        public string CameraLicenseKey
        {
            get
            {
                return _cameraLicenseKey;
            }
            set
            {
                SetProperty(ref _cameraLicenseKey, value, "CameraLicenseKey");
            }
        }


        public string CameraOrderID
        {
            get
            {
                return _cameraOrderID;
            }
            set
            {
                SetProperty(ref _cameraOrderID, value, "CameraOrderID");
            }
        }

        public string CameraName
        {
            get
            {
                return _cameraName;
            }
            set
            {
                SetProperty(ref _cameraName, value, "CameraName");
            }
        }

        public string CameraUser
        {
            get
            {
                return _cameraUser;
            }
            set
            {
                SetProperty(ref _cameraUser, value, "CameraUser");
            }
        }

        /// <summary>
        /// Held and raised like any other string property.
        /// </summary>
        public string CameraPWS
        {
            get
            {
                return _cameraPWS;
            }
            set
            {
                SetProperty(ref _cameraPWS, value, "CameraPWS");
            }
        }

        public string HardWareID
        {
            get
            {
                return _hardWareID;
            }
            set
            {
                SetProperty(ref _hardWareID, value, "HardWareID");
            }
        }

        /// <summary>
        /// Stays DateTime.MinValue until assigned, so an unset time is not null.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return _createTime;
            }
            set
            {
                SetProperty(ref _createTime, value, "CreateTime");
            }
        }

        public DateTime ModifyTime
        {
            get
            {
                return _modifyTime;
            }
            set
            {
                SetProperty(ref _modifyTime, value, "ModifyTime");
            }
        }

        /// <summary>
        /// The meaning of the values is not defined in this class; it stores whatever int it is
        /// given.
        /// </summary>
        public int Status
        {
            get
            {
                return _status;
            }
            set
            {
                SetProperty(ref _status, value, "Status");
            }
        }

        /// <summary>
        /// Defaults to 0, which matches neither value listed on the backing field's comment.
        /// </summary>
        public int Type
        {
            get
            {
                return _type;
            }
            set
            {
                SetProperty(ref _type, value, "Type");
            }
        }



        /// <summary>
        /// Shared by image and video capture, unlike the IMG_ and VIDEO_ settings.
        /// </summary>
        public string Retention
        {
            get
            {
                return _retention;
            }
            set
            {
                SetProperty(ref _retention, value, "Retention");
            }
        }

        /// <summary>
        /// Image settings use the IMG_ prefix and video settings use VIDEO_. The two groups are not
        /// kept in sync.
        /// </summary>
        public string IMG_Resolution
        {
            get
            {
                return _img_Resolution;
            }
            set
            {
                SetProperty(ref _img_Resolution, value, "IMG_Resolution");
            }
        }

        public string IMG_Frequency
        {
            get
            {
                return _img_Frequency;
            }
            set
            {
                SetProperty(ref _img_Frequency, value, "IMG_Frequency");
            }
        }

        /// <summary>
        /// Defaults to false until set, as do the other bool fields here.
        /// </summary>
        public bool IMG_IsMotionDetection
        {
            get
            {
                return _img_IsMotionDetection;
            }
            set
            {
                SetProperty(ref _img_IsMotionDetection, value, "IMG_IsMotionDetection");
            }
        }

        public bool IMG_IsFreePlan
        {
            get
            {
                return _img_IsFreePlan;
            }
            set
            {
                SetProperty(ref _img_IsFreePlan, value, "IMG_IsFreePlan");
            }
        }

        public string VIDEO_Resolution
        {
            get
            {
                return _video_Resolution;
            }
            set
            {
                SetProperty(ref _video_Resolution, value, "VIDEO_Resolution");
            }
        }

        public string VIDEO_Frequency
        {
            get
            {
                return _video_Frequency;
            }
            set
            {
                SetProperty(ref _video_Frequency, value, "VIDEO_Frequency");
            }
        }

        /// <summary>
        /// Only video has a clip duration; the image group has no counterpart.
        /// </summary>
        public string VIDEO_ClipDuration
        {
            get
            {
                return _video_ClipDuration;
            }
            set
            {
                SetProperty(ref _video_ClipDuration, value, "VIDEO_ClipDuration");
            }
        }

        public bool VIDEO_IsMotionDetection
        {
            get
            {
                return _video_IsMotionDetection;
            }
            set
            {
                SetProperty(ref _video_IsMotionDetection, value, "VIDEO_IsMotionDetection");
            }
        }

        /// <summary>
        /// Kept separately from IMG_IsFreePlan, so a licence can carry different values for image
        /// and video.
        /// </summary>
        public bool VIDEO_IsFreePlan
        {
            get
            {
                return _video_IsFreePlan;
            }
            set
            {
                SetProperty(ref _video_IsFreePlan, value, "VIDEO_IsFreePlan");
            }
        }

        #region private for getsetter

        /// <summary>
        /// Every backing field starts at its type's default: null for strings, 0 for ints, false
        /// for bools and DateTime.MinValue for times.
        /// </summary>
        private string _cameraID;
        private string _licenseKeyID;
        private string _cameraLicenseKey;
        private string _cameraOrderID;
        private string _cameraName;
        private string _cameraUser;
        private string _cameraPWS;
        private string _hardWareID;
        private DateTime _createTime;
        private DateTime _modifyTime;
        private int _status;
        private int _type; //1=common, 2=trial 

        private string _retention;
        private string _img_Resolution;    //分辨率
        private string _img_Frequency;    //拍照间隔
        private bool _img_IsMotionDetection;    //是否开启拍照移动侦测
        private bool _img_IsFreePlan;    //是否已经申请License
        private string _video_Resolution;
        private string _video_Frequency;
        private string _video_ClipDuration;    //录制时长
        private bool _video_IsMotionDetection;    //开启/关闭移动侦测
        private bool _video_IsFreePlan;    //是否已经申请License

        #endregion
    }
}
