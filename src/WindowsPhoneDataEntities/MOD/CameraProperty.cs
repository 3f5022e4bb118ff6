/*
 * Holds a camera's current settings and connection details as a bindable object, using the same
 * pattern as the license record: each setter passes its backing field, new value and name literal
 * to the inherited SetProperty. Unlike the license record, resolution, frame rate, retention and
 * motion are all kept as strings, so callers must convert them to numbers or flags themselves.
 */
using TALRORO.Common;
using System;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class CameraProperty : BindableBase
    {
        public string DESCR { set { SetProperty<string>(ref this._DESCR, value, "DESCR"); } get { return _DESCR; } }
        private string _DESCR = null;


        public string CameraID { set { SetProperty<string>(ref this._cameraID, value, "CameraID"); } get { return _cameraID; } }
        private string _cameraID = null;


        public string CameraUser { set { SetProperty<string>(ref this._cameraUser, value, "CameraUser"); } get { return _cameraUser; } }
        private string _cameraUser = null;

        public string CameraPWS { set { SetProperty<string>(ref this._cameraPWS, value, "CameraPWS"); } get { return _cameraPWS; } }
        private string _cameraPWS = null;


        public string Resolution { set { SetProperty<string>(ref this._resolution, value, "Resolution"); } get { return _resolution; } }
        private string _resolution = null;


        public string Framerate { set { SetProperty<string>(ref this._framerate, value, "Framerate"); } get { return _framerate; } }
        private string _framerate = null;


        public string Retention { set { SetProperty<string>(ref this._retention, value, "Retention"); } get { return _retention; } }
        private string _retention = null;


        public string Motion { set { SetProperty<string>(ref this._motion, value, "Motion"); } get { return _motion; } }
        private string _motion = null;


        /// <summary>
        /// LiveHost is stored exactly as given, with no format check.
        /// </summary>
        public string LiveHost { set { SetProperty<string>(ref this._liveHost, value, "LiveHost"); } get { return _liveHost; } }
        private string _liveHost = null;


        /// <summary>
        /// LastUploadTime is a DateTime while ServerTime is kept as an unparsed string, so the two
        /// cannot be compared until the caller converts ServerTime.
        /// </summary>
        public DateTime LastUploadTime { set { SetProperty<DateTime>(ref this._lastUploadTime, value, "LastUploadTime"); } get { return _lastUploadTime; } }
        private DateTime _lastUploadTime;


        public string ServerTime { set { SetProperty<string>(ref this._serverTime, value, "ServerTime"); } get { return _serverTime; } }
        private string _serverTime = null;
    }
}
