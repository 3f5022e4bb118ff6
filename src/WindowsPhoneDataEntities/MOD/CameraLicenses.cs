/*
 * Holds one camera license record as a bindable object: identifiers, timestamps, status and type
 * codes, separate image and video capture settings, and storage and upload values. Every property
 * follows one pattern: a public accessor over a private backing field, whose setter hands the
 * field, the new value and the property's name as a string literal to the inherited SetProperty.
 * The class has no logic of its own and no constructor. A new instance therefore starts with null
 * strings, zero numbers, false flags and default(DateTime) timestamps until a caller fills it.
 */
using TALRORO.Common;
using System;



namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public  class CameraLicenses : BindableBase
    {

        /// <summary>
        /// Like every setter below, this one passes its name as a literal, so renaming the property
        /// means editing the string too, or the name given to SetProperty will no longer match the
        /// property.
        /// </summary>
        public  string CameraID { set { SetProperty<string>(ref this._CameraID, value, "CameraID"); } get { return _CameraID; } }
        private string _CameraID;


        public  string LicenseKeyID { set { SetProperty<string>(ref this._LicenseKeyID, value, "LicenseKeyID"); } get { return _LicenseKeyID; } }
        private string _LicenseKeyID;


        public  string CameraLicenseKey { set { SetProperty<string>(ref this._CameraLicenseKey, value, "CameraLicenseKey"); } get { return _CameraLicenseKey; } }
        private string _CameraLicenseKey;


        public  string  CameraOrderID { set { SetProperty<string>(ref this._CameraOrderID, value, "CameraOrderID"); } get { return _CameraOrderID; } }
        private string _CameraOrderID;


        public  string CameraName { set { SetProperty<string>(ref this._CameraName, value, "CameraName"); } get { return _CameraName; } }
        private string _CameraName;


        public  string  CameraUser { set { SetProperty<string>(ref this._CameraUser, value, "CameraUser"); } get { return _CameraUser; } }
        private string _CameraUser;


        public  string  CameraPWS { set { SetProperty<string>(ref this._CameraPWS, value, "CameraPWS"); } get { return _CameraPWS; } }
        private string _CameraPWS;


        public  string   HardwareID { set { SetProperty<string>(ref this._HardwareID, value, "HardwareID"); } get { return _HardwareID; } }
        private string _HardwareID;


        /// <summary>
        /// Createtime and Modifytime are never stamped by this class, so reading either before a
        /// caller assigns it gives default(DateTime).
        /// </summary>
        public  DateTime   Createtime { set { SetProperty<DateTime>(ref this._Createtime, value, "Createtime"); } get { return _Createtime; } }
        private DateTime _Createtime;


        public  DateTime   Modifytime { set { SetProperty<DateTime>(ref this._Modifytime, value, "Modifytime"); } get { return _Modifytime; } }
        private DateTime _Modifytime;


        /// <summary>
        /// Status and Type are raw integers with no enumeration or range check here; any int is
        /// stored, and 0 is the starting value.
        /// </summary>
        public  int Status { set { SetProperty<int>(ref this._Status, value, "Status"); } get { return _Status; } }
        private int _Status = 0;


        public  int   Type { set { SetProperty<int>(ref this._Type, value, "Type"); } get { return _Type; } }
        private int _Type = 0;


        public  string  Retention { set { SetProperty<string>(ref this._Retention, value, "Retention"); } get { return _Retention; } }
        private string _Retention;


        public  string ImageResolution { set { SetProperty<string>(ref this._ImageResolution, value, "ImageResolution"); } get { return _ImageResolution; } }
        private string _ImageResolution;


        /// <summary>
        /// The image and video groups mirror each other but use different types. ImageFrequency is
        /// an int while VideoFrequency is a double, and both resolutions and VideoClipduration are
        /// free-form strings, so callers parse or format them themselves.
        /// </summary>
        public  int   ImageFrequency { set { SetProperty<int>(ref this._ImageFrequency, value, "ImageFrequency"); } get { return _ImageFrequency; } }
        private int _ImageFrequency = 0;


        public  Boolean  ImageIsMotiondetection { set { SetProperty<bool>(ref this._ImageIsMotiondetection, value, "ImageIsMotiondetection"); } get { return _ImageIsMotiondetection; } }
        private Boolean _ImageIsMotiondetection = false;


        public  Boolean ImageIsFreePlan { set { SetProperty<bool>(ref this._ImageIsFreePlan, value, "ImageIsFreePlan"); } get { return _ImageIsFreePlan; } }
        private Boolean _ImageIsFreePlan = false;


        public  string VideoResolution { set { SetProperty<string>(ref this._VideoResolution, value, "VideoResolution"); } get { return _VideoResolution; } }
        private string _VideoResolution;


        public  double  VideoFrequency { set { SetProperty<double>(ref this._VideoFrequency, value, "VideoFrequency"); } get { return _VideoFrequency; } }
        private double _VideoFrequency = 0;


        public  string  VideoClipduration { set { SetProperty<string>(ref this._VideoClipduration, value, "VideoClipduration"); } get { return _VideoClipduration; } }
        private string _VideoClipduration;


        public Boolean   VideoIsMotiondetection { set { SetProperty<bool>(ref this._VideoIsMotiondetection, value, "VideoIsMotiondetection"); } get { return _VideoIsMotiondetection; } }
        private Boolean _VideoIsMotiondetection = false;


        public Boolean    VideoIsFreePlan { set { SetProperty<bool>(ref this._VideoIsFreePlan, value, "VideoIsFreePlan"); } get { return _VideoIsFreePlan; } }
        private Boolean _VideoIsFreePlan = false;


        /// <summary>
        /// Storetype and UploadFrequency are likewise unvalidated ints that start at 0.
        /// </summary>
        public  int    Storetype { set { SetProperty<int>(ref this._Storetype, value, "Storetype"); } get { return _Storetype; } }
        private int _Storetype = 0;


         public  int    UploadFrequency { set { SetProperty<int>(ref this._UploadFrequency, value, "UploadFrequency"); } get { return _UploadFrequency; } }
        private int _UploadFrequency = 0;


    }



}
