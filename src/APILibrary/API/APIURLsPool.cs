/*
 * Central table of server endpoint paths, each starting with '/', that request classes hand to
 * GetBaseUrl or GetBaseUrlWithSessionID. The values are plain strings with no logic, so changing
 * one redirects every request that names it.
 */
namespace TALRORO.APILibrary.API
{
    /// <summary>
    /// Holds constants of three kinds: const, static readonly, and one plain static field,
    /// API_FogotPassword, which code can reassign at runtime.
    /// </summary>
    public class APIURLsPool
    {
        /// <summary>
        /// const values are copied into every assembly that uses them at compile time, so editing
        /// one of these requires rebuilding its callers; the static readonly entries below are read
        /// at runtime.
        /// </summary>
        public const string API_ComparePassword = "/api/secure/comparepassword.aspx"; //验证密码是否正确 
        public const string API_EncryptionWeb = "/file/EncryptionForClient.aspx"; //获取上传下载用的的key
        public const string API_GetCameras = "/api/camera/getcameras.aspx";   //得到相机列表
        /// <summary>
        /// Same path, apart from letter case, as API_GetPrivateKey below. The two are separate
        /// fields, so editing one leaves the other unchanged.
        /// </summary>
        public const string API_GetPrivatekey = "/api/camera/GetEncryptionKey.aspx";  //获取上传下载用的的key pairid
        /// <summary>
        /// Read by APIGetSettings through the session URL variant.
        /// </summary>
        public const string API_GetSettings = "/API/Camera/Settings.aspx"; //获取api接口的偏好设置
        public const string API_GetZipPackageUrl = "/API/camera/GetSetTime.aspx";  //获取SetTime地址
        public const string API_MessageCenter = "/Secure/Camera/MsgListFormobile.aspx"; //获取相机摄像头信息列表
        public const string API_Purchase4Metro = "/api/secure/purchaseonwin8.aspx"; //给app产品付款
        public const string API_ReadMessage = "/api/camera/ReadMessage.aspx"; //信息中心阅读信息
        public const string API_RegisterDevice = "/api/secure/registerdevice.aspx"; //绑定设备(盒子)
        public const string API_SecurePassword = "/secure/UpdateSecurePassword.aspx"; //修改secure password
        /// <summary>
        /// Same path, differing only in letter case, as API_FeedBack.
        /// </summary>
        public const string API_SendEmail = "/api/msg/sendemail.aspx"; //向admin发送信息
        public const string API_ViewCamera = "/api/camera/visitonlineplayer.aspx"; //在线观看相机录像

        /// <summary>
        /// Points to an .ashx handler, while API_GetCameraThumbnail further down uses an .aspx page
        /// with a similar name.
        /// </summary>
        public const string GetCameraThumbnailUrl = "/API/Camera/GetCameraThumbnail.ashx"; //获取相机的缩略图


        /// <summary>
        /// 密码找回
        /// </summary>
        public static string API_FogotPassword = "/secure/forgotpassword.aspx";

        public static readonly string API_Copy = "/API/file/Copy.aspx"; //文件拷贝                             
        /// <summary>
        /// APISignup posts the user name, password, email, SecurityKey and DeviceID here through
        /// GetBaseUrl rather than the session variant.
        /// </summary>
        public static readonly string API_CreatNewUser = "/API/secure/createuser.aspx";  //创建新账户
        public static readonly string API_Delete = "/API/file/deletepaths.aspx";  //删除文件                          
        /// <summary>
        /// This path already carries a query string, so parameters joined onto it need '&amp;'
        /// rather than '?'.
        /// </summary>
        public static readonly string API_DownLoadFile = "/file/df.aspx?outputErrorInHeader=true";  //文件下载                   
        public static readonly string API_FeedBack = "/API/msg/sendemail.aspx";//意见反馈接口   
        public static readonly string API_GetAccountBalance = "/API/secure/AccountBalance.aspx";   //获取账户信息                
        public static readonly string API_GetAccountBalance4Camera = "/API/Camera/GetCameraAccountBalanceForMobile.aspx";  //获取相机购买和余额相关信息
        public static readonly string API_GetCustomerInfo = "/API/secure/CustomerInfo.aspx";    //个人资料 
        public static readonly string API_GetFileDetail = "/API/file/getfiledetail.aspx";   //获取文件详情
        public static readonly string API_GetFileFolderList = "/API/file/GetFolderFileList.aspx";
        public static readonly string API_GetFolderDetail = "/API/file/getfolderdetail.aspx";
        /// <summary>
        /// Requested by API_Group_GetLandingPage, which returns RETURN_LANDINGPAGE as a string.
        /// </summary>
        public static readonly string API_GetLandingPageUrl = "/API/Group/GetLandingPage.aspx"; //用于管理群组用户登陆后的页面转向
        /// <summary>
        /// API_Publish holds the same path apart from letter case.
        /// </summary>
        public static readonly string API_GetPublishUrl = "/API/share/GetPublishURL.aspx";   //获取文件发布时的链接地址                 
        public static readonly string API_GetPrivateKey = "/API/Camera/GetEncryptionKey.aspx";  //获取上传下载用的的key pairid
        public static readonly string API_GetShareList = "/API/Share/getsharelistdetail.aspx";  //获取分享列表
        public static readonly string API_Group_Account = "/API/group/GroupAccount.aspx";      //群组账户信息信息
        /// <summary>
        /// APIGroupAllocateStorage calls AllocateSpace first, and calls this download endpoint only
        /// after that first call returns status 0.
        /// </summary>
        public static readonly string API_Group_AllocateDownloadbytes = "/API/group/AssignDownload.aspx";  //分配下载空间
        public static readonly string API_Group_AllocateStorage = "/API/group/AllocateSpace.aspx";    //分配存储空间
        /// <summary>
        /// Read by APIGroupAuthenticationSettings with no parameters.
        /// </summary>
        public static readonly string API_Group_AuthenticationSettings = "/api/group/AuthenticationSettings.aspx"; //获取群组验证设置
        public static readonly string API_Group_CreateUser = "/API/group/CreateSubUser.aspx"; //创建子用户
        /// <summary>
        /// APIGroupDeleteUser posts to this path with reallydelete=true and the member's email.
        /// </summary>
        public static readonly string API_Group_DeleteUsers = "/API/group/DeleteFromGroup.aspx";  //删除群组用户
        /// <summary>
        /// APIGroupEnableSSO sends action, custID and the escaped password here.
        /// </summary>
        public static readonly string API_Group_EnableSSO = "/API/Group/EnableSSO.aspx"; //服务器端授权进行SSO登录
        /// <summary>
        /// APIGetGroupUsers reads numbered member records from this page's reply.
        /// </summary>
        public static readonly string API_Group_GetUsers = "/API/group/GroupMemberList.aspx";      //查询群组用户
        public static readonly string API_Group_UpdateAuthenticationSettings = "/api/group/UpdateAuthenticationSettings.aspx"; //更新群组验证设置
        /// <summary>
        /// Also used for logging off: APILogOff calls this path with Logoff=true rather than using
        /// a separate endpoint.
        /// </summary>
        public static readonly string API_Logon = "/API/Secure/APILogon.aspx";  //用戶登录  
        public static readonly string API_NewEditFile = "/API/file/EditFile.aspx"; //创建新文件                                
        public static readonly string API_NewEditFolder = "/API/file/neweditfolder.aspx"; //创建新文件夹     
        public static readonly string API_Publish = "/Api/share/GetPublishUrl.aspx";  //获取发布URL                              
        public static readonly string API_Purchase = "/API/Secure/PurchaseOnWPStore.aspx";  //用PayPal账户付款购买服务                
        /// <summary>
        /// APIRedirect reads RETURN_WEBAPPURL from this page and stores its host globally.
        /// </summary>
        public static readonly string API_Redirect = "/API/redirect.aspx";  //检测webapp地址
        public static readonly string API_Search = "/API/file/Search.aspx";  //搜索文件
        /// <summary>
        /// API_GetEditShare holds the same path with different letter case.
        /// </summary>
        public static readonly string API_Share = "/API/share/EditShare.aspx"; //分享文件
        public static readonly string API_UpdateCustInfo = "/API/Secure/APIUpdateCustInfo.aspx"; //更新个人资料
        public static readonly string API_Upload = "/API/file/Upload.aspx"; //上传文件                                
        public static readonly string API_Uploadtodropbox = "/API/file/Upload_dropbox.aspx"; //上传文件到dropbox  
        public static readonly string API_CheckVersion = "/API/CheckVersion.aspx";  //检测是否有升级包
        public static readonly string API_GetCameraLicenses = "/api/camera/GetCameraLicenses.aspx"; //获取相机Licenses情况
        public static readonly string API_AddLicense = "/api/camera/AddLicense.aspx"; //相机下单购买相机Licence
        public static readonly string API_AllocateLicense = "/api/camera/AllocateLicense.aspx"; //相机license分配
        public static readonly string API_DeallocateLicense = "/api/camera/DeallocateLicense.aspx"; //相机license回收

        /// <summary>
        /// Used by APIGetCameraProperty with a Camerapath query parameter.
        /// </summary>
        public static readonly string API_GetCameraProperty = "/api/camera/GetCameraProperty.aspx"; //获取相机capture属性

        /// <summary>
        /// 获取相机CFTP批量采购信息
        /// </summary>
        public static readonly string API_CFTP_BundledService = "/Camera/BundledSolution.aspx";

        /// <summary>
        /// 预订相机CFTP批量采购信息
        /// </summary>
        public static readonly string API_OrderbyPreDefined = "/api/camera/OrderbyPreDefined.aspx";
        /// <summary>
        /// 验证设备设备注册是否为BOSS用户
        /// </summary> 
        public static readonly string API_VerifyDevice = "/api/secure/VerifyDevice.aspx";
        /// <summary>
        /// 保存用户安装包
        /// </summary>
        public static readonly string API_UpdateSoftWare = "/api/file/setting.aspx";

        public static readonly string API_RecordEventToWellaNo = "/api/secure/LogClientAction.aspx"; //发送数据到Driver用于记录流量包信息

        /// <summary>
        /// 获取用户相片图库
        /// </summary>
        public static readonly string API_GetCategoryID = "/api/share/getgallerycatalog.aspx";

        /// <summary>
        /// 获取指定目录授权详情
        /// </summary>
        public static readonly string API_Getsharedetails = "/api/share/getsharedetails.aspx";
        /// <summary>
        /// 编辑授权
        /// </summary>
        public static readonly string API_GetEditShare = "/api/Share/EditShare.aspx";
        /// <summary>
        /// 授权列表
        /// </summary>
        public static readonly string API_GetShareListDetail = "/api/Share/GetShareListDetail.aspx";
        /// <summary>
        /// 发布URL
        /// </summary>
        public static readonly string API_GetPublicURL = "/cameraftp/publish/camera.aspx/";
        /// <summary>
        /// 获取直播iframe
        /// </summary>
        public static readonly string API_GetEmbeddedHtml = "/Camera/Cameraplayer.aspx?";
        public static readonly string API_GetDeleteShare = "/api/Share/DeleteShare.aspx";
        /// <summary>
        /// Ends with '/', as API_GetPublicURL does, so callers append the next path segment
        /// directly.
        /// </summary>
        public static readonly string API_GetShareURL = "/Camera/CameraPlayer.aspx/";
        public static readonly string API_LockUnlockFile = "/api/file/LockUnlockFile.aspx";
        public static readonly string API_GetLockPathList = "/api/file/LockList.aspx";
        public static readonly string API_GetTimeLine = "/api/camera/GetTimeLine.aspx";
        public static readonly string API_GetCameraThumbnail = "/api/Camera/GetCameraThumbnail.aspx";
        public static readonly string APIGetAvailableSpace = "/api/secure/GetAvailableSpace.aspx";
        public static readonly string APIEditCamera = "/api/camera/editcamera.aspx";
        /// <summary>
        /// Ends with '?', as API_GetEmbeddedHtml does, so query parameters follow without a
        /// separator.
        /// </summary>
        public static readonly string API_CloudLog = "/api/secure/cloudlog.aspx?";
        /// <summary>
        /// 修改子账户
        /// </summary>
        public static readonly string API_EditSubUser = "/api/group/EditSubUser.aspx";
    }
}
