/*
 * Lists the directory users in a chosen domain, unit or group and skips those without an email. It
 * matches each user by email against the group account's existing sub-users to fill in account ID,
 * sub-group and single sign-on state. The bulk methods then walk a list of selected users one by
 * one, creating accounts, assigning storage, switching single sign-on or deleting accounts through
 * the shared APIUtil. Each method sends an optional ResultInfo per user and a summary at the end,
 * and logs errors so that one failing user does not stop the batch.
 */
using DataEntitiesForWPF.MOD;
using TALRORO.Common.ActiveDirectory;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.DirectoryServices;

namespace TALRORO.ADAgent.ViewModels
{
    /// <summary>
    /// Report passed to the bulk callbacks. TotalCount is the list size, SucceedCount is the number
    /// of users counted so far, and Name is set only in per-user reports.
    /// </summary>
    public class ResultInfo
    {
        public int TotalCount;
        public int SucceedCount;
        public string Description;
        public string Name;
        public Common.Enums.ADActionType Action;
        public bool Result;
    }

    public class UserView : TALRORO.WindowsPhoneDataEntities.MOD.VMBase
    {
        /// <summary>
        /// Defaults for the maxspace and maxdownloadBytes parameters of ImportUsers and
        /// AllocateStorage when callers omit them.
        /// </summary>
        private const long MAXSPACE = 2147483648;
        private const long MAXDOWNLOADBYTES = 8589934592;
        private ActiveDirectoryAPI adAPI;
        /// <summary>
        /// Number of directory records the last lookup returned. It is counted before users without
        /// an email are dropped, so it can be larger than the size of ListUsers.
        /// </summary>
        private int userCount;
        private ObservableCollection<ADUser> collectionAllUsers = null;
        /// <summary>
        /// Sub-users from the last fetch that returned a list. If the latest fetch returns no list,
        /// the value from an earlier lookup is kept.
        /// </summary>
        private List<Customers> listAllUsers = null;
        /// <summary>
        /// Outcome of the latest API call in a bulk method; it becomes the Result of the per-user
        /// report.
        /// </summary>
        private bool issuccess = false;
        /// <summary>
        /// Static, so lookups from every UserView instance run one at a time.
        /// </summary>
        private static object lockobj = new object();
        public UserView(ActiveDirectoryAPI api)
        {
            this.adAPI = api;
        }

        public int UserCount
        {
            get
            {
                return this.userCount;
            }
        }

        public ObservableCollection<ADUser> ListUsers
        {
            get
            {
                return collectionAllUsers;
            }
        }


        public List<Customers> ListAllUsers
        {
            get
            {
                return this.listAllUsers;
            }
        }

        /// <summary>
        /// Returns an empty string when the lookup ends normally, null when it is cancelled, and
        /// the exception message when an error escapes the per-record handling. Sub-users are
        /// fetched first so that each directory user can be matched against them.
        /// </summary>
        public string GetUserByItem(DomainItem item)
        {
            try
            {
                lock (lockobj)
                {
                    DoBeforeLoadData();
                    collectionAllUsers = new ObservableCollection<ADUser>();
                    List<Customers> subUsers = new List<Customers>();
                    // If the fetch yields no list, subUsers stays empty and no directory user is
                    // marked as an existing account.
                    FuncResult<List<Customers>> result = Singleton<TALRORO.ADAgentLibrary.APIUtil>.Instance.GetSubUsersSync();
                    if (result.ObjValue != null)
                    {
                        listAllUsers = result.ObjValue;
                        subUsers = result.ObjValue;
                    }
					// Cancellation is checked before the directory query and again before each
					// record. Returning here leaves the lock and skips DoAfterLoadData.
					if (this.IsCanceled)
                    {
                        return null;
                    }					
                    SearchResultCollection results = null;
                    // The scope follows the item's TypeId as built by VMDomain. Null or 0 means
                    // the whole domain, 1 or 2 a unit path, and anything else a group, which is
                    // searched under its parent unit's path.
                    if (item == null || item.TypeId == 0) //domain
                    {
                        results = adAPI.ListAllADDomainUsersResultCollection();
                    }
                    else if (item.TypeId == 1 || item.TypeId == 2) //OU
                    {
                        results = adAPI.ListAllUsersResultCollectionByOUPath(item.OuPath);
                    }
                    else //group
                    {
                        results = adAPI.ListAllUsersResultCollectionByGroupname(item.Parent.OuPath,item.Name);
                    }
                    // No result set ends the lookup with an empty string, before userCount changes
                    // and without calling DoAfterLoadData.
                    if (results == null)
                    {
                        return "";
                    }
                    userCount = results.Count;
                    LogUtil.LogInfo("result count:" + userCount.ToString());
                    using (results)
                    foreach (SearchResult searchResult in results)
                    {
						if (this.IsCanceled)
                        {
                            return null;
                        }						
                        try
                        {
                            ADUser user = ADUser.GetADUserByRecord(searchResult.GetDirectoryEntry());
                            // Users with a blank email are skipped because matching is done by
                            // email. A null Email throws here, and that record is logged and
                            // skipped in the catch below.
                            if (user.Email.Trim() == "")
                            {
                                continue;
                            }
                            collectionAllUsers.Add(user);
                            // Matches email without regard to case. The first matching sub-user
                            // supplies the account ID, sub-group ID and name. The single sign-on
                            // flag and icon are set only when that account has IsAuthByAD true.
                            for(int i =0 ;i< subUsers.Count;i++)
                            {
                                Customers customer = subUsers[i];
                                if (string.Compare(customer.EmailAddress, user.Email,true) == 0)
                                {
                                    user.IsTALROROUser = true;
                                    user.IconPath = TALRORO.ADAgent.Resource.AppRes.DHQpng;
                                    user.CustomerID = customer.CustomerID;
                                    user.SubGroupID = customer.SubGroupID;
                                    user.UserName = customer.Username;
                                    if (customer.IsAuthByAD)
                                    {
                                        user.IsAuthByAD = true;
                                        user.AuthIconPath = TALRORO.ADAgent.Resource.AppRes.SSOPng;
                                    }
                                    break;
                                }
                            }

                            // Resolves the sub-group name for matched users only (CustomerID not
                            // 0). It looks for the sub-user whose CustomerID, as text, equals
                            // SubGroupID; for example, SubGroupID "1024" takes the Username of the
                            // customer with ID 1024.
                            for (int i = 0; i < subUsers.Count; i++)
                            {
                                Customers customer = subUsers[i];
                                if (user.CustomerID != 0)
                                {
                                    if (string.Compare(customer.CustomerID.ToString(), user.SubGroupID, true) == 0)
                                    {
                                        user.SubGroupName = customer.Username;
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error in one record is logged and the loop goes on. A user
                            // already added stays in ListUsers with whatever had been filled in.
                            LogUtil.LogError(ex);
                        }
                    }
                    LogUtil.LogInfo("filter result count:" + collectionAllUsers.Count.ToString());
                    DoAfterLoadData();
                }
                return "";
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Creates one account per directory user. When a password is given, it also calls
        /// enableSSO for the new account. Per-user reports go to apiComplete and the batch summary
        /// to complete.
        /// </summary>
        public void ImportUsers(List<ADUser> lstusers, string usernamehead, string username, string userType = null, string subGroupID = "0", Action<ResultInfo> complete = null,
            long maxspace = MAXSPACE, long maxdownloadBytes = MAXDOWNLOADBYTES, string password = "", Action<ResultInfo> apiComplete = null)
        {
            try
            {
                int totalCount = lstusers.Count;
                int succeedCount = 0;
                string strDescription = string.Empty;
                // A non-empty head gets a '-' separator once, before the loop, so head "corp"
                // becomes "corp-".
                if (!string.IsNullOrEmpty(usernamehead))
                {
                    usernamehead += "-";
                }
                foreach (var user in lstusers)
                {
                    try
                    {
                        // A one-user list takes its name from the username argument, giving for
                        // example "corp-alice". Longer lists put the head in front of each user's
                        // own UserName, which overwrites the name on the ADUser object.
                        if (lstusers.Count == 1)
                        {
                            user.UserName = usernamehead + username;
                        }
                        else
                        {
                            user.UserName = usernamehead + user.UserName;
                        }
                        issuccess = false;
                        FuncResult<long> createResult = Singleton<TALRORO.ADAgentLibrary.APIUtil>.Instance.CreateSubUsersSync(user, userType, subGroupID, maxspace, maxdownloadBytes);
                        issuccess = createResult.Result && createResult.status == 0;
                        // Creation counts only when Result is true and status is 0. ObjValue then
                        // holds the new customer ID, which is passed to enableSSO.
                        if (createResult.Result && createResult.status == 0)
                        {
                            if (!string.IsNullOrEmpty(password))
                            {
                                // With a password, the user is counted only if enableSSO also
                                // returns Result and ObjValue true; otherwise its description is
                                // kept as the latest failure text.
                                FuncResult<bool> ssoResult = enableSSO(false, createResult.ObjValue, password);
                                issuccess = ssoResult.Result && ssoResult.ObjValue;
                                if (ssoResult.Result && ssoResult.ObjValue)
                                {
                                    succeedCount++;
                                }
                                else
                                {
                                    strDescription = ssoResult.Description;
                                }
                            }
                            else
                            {
                                succeedCount++;
                            }
                        }
                        else
                        {
                            // Keeps the latest failure text and falls back to the generic error
                            // resource when the API gave none.
                            if (!string.IsNullOrEmpty(createResult.Description))
                            {
                                strDescription = createResult.Description;
                            }
                            else
                            {
                                strDescription = TALRORO.ADAgent.Resource.AppRes.Error;
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        LogUtil.LogError(ex);
                    }
                    finally
                    {
                        // Runs in finally, so a report is sent for every user even after an
                        // exception. The counts are the running totals at that point.
                        if (apiComplete != null)
                        {
                            TALRORO.Common.Enums.ADActionType action = password == "" ? Common.Enums.ADActionType.Import : Common.Enums.ADActionType.ImportWithNoSSO;
                            ResultInfo resultInfo = new ResultInfo();
                            resultInfo.TotalCount = totalCount;
                            resultInfo.SucceedCount = succeedCount;
                            resultInfo.Description = strDescription;
                            resultInfo.Action = action;
                            // Display name: both parts joined with a space, or just the one
                            // present, such as "Ann" when LastName is empty. With neither part,
                            // the email is used.
                            if (string.IsNullOrEmpty(user.FirstName) || string.IsNullOrEmpty(user.LastName))
                            {
                                resultInfo.Name = user.FirstName + user.LastName;
                            }
                            else
                            {
                                resultInfo.Name = user.FirstName + " " + user.LastName;
                            }
                            if (string.IsNullOrEmpty(resultInfo.Name))
                            {
                                resultInfo.Name = user.Email;
                            }
                            // The per-user Result is issuccess: whether this user was counted as
                            // succeeded.
                            resultInfo.Result = issuccess;
                            apiComplete(resultInfo);
                        }
                    }
                }

                if (complete != null)
                {
                    TALRORO.Common.Enums.ADActionType action = password == "" ? Common.Enums.ADActionType.Import : Common.Enums.ADActionType.ImportWithNoSSO;
                    ResultInfo resultInfo = new ResultInfo();
                    resultInfo.TotalCount = totalCount;
                    resultInfo.SucceedCount = succeedCount;
                    resultInfo.Description = strDescription;
                    resultInfo.Action = action;
                    // The batch succeeds only when every user was counted. An empty list gives 0
                    // == 0 and therefore Result true.
                    resultInfo.Result = totalCount == succeedCount;
                    complete(resultInfo);
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-user loop, such as a null list, are logged and no summary
                // is sent.
                LogUtil.LogError(ex);
            }
        }

        /// <summary>
        /// Applies the given user type, sub-group and limits to each existing account. It makes an
        /// edit call first and then a storage allocation by CustomerID, and counts a user only when
        /// both return Result true.
        /// </summary>
        public void AllocateStorage(List<ADUser> lstusers, string username,string userType=null, string subGroupID = "0", Action<ResultInfo> complete = null,
            long maxspace = MAXSPACE, long maxdownloadBytes = MAXDOWNLOADBYTES, Action<ResultInfo> apiComplete = null)
        {
            try
            {
                int totalCount = lstusers.Count;
                int succeedCount = 0;
                string strDescription = string.Empty;
                foreach (var user in lstusers)
                {
                    try
                    {
                        // These values are written on the passed ADUser objects before the edit
                        // call, and IsSelected is cleared, whatever the outcome.
                        user.UserType = userType;
                        user.SubGroupID = subGroupID;
                        user.IsSelected = false;
                        issuccess = false;
                        FuncResult<long> editResult = Singleton<TALRORO.ADAgentLibrary.APIUtil>.Instance.EditSubUsersSync(user, maxspace, maxdownloadBytes);
                        issuccess = editResult.Result;
                        // The allocation runs only after a successful edit. Either step's
                        // description, or the generic error text, becomes the latest failure
                        // message.
                        if (editResult.Result)
                        {
                            FuncResult<bool> allocateResult = Singleton<TALRORO.ADAgentLibrary.APIUtil>.Instance.APIAllocateStorageSync(user.CustomerID, maxspace, maxdownloadBytes);
                            issuccess = allocateResult.Result;
                            if (allocateResult.Result)
                            {
                                succeedCount++;
                            }
                            else if (!string.IsNullOrEmpty(allocateResult.Description))
                            {
                                strDescription = allocateResult.Description;
                            }
                            else
                            {
                                strDescription = TALRORO.ADAgent.Resource.AppRes.Error;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(editResult.Description))
                            {
                                strDescription = editResult.Description;
                            }
                            else
                            {
                                strDescription = TALRORO.ADAgent.Resource.AppRes.Error;
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        LogUtil.LogError(ex);
                    }
                    finally
                    {
                        if (apiComplete != null)
                        {
                            ResultInfo resultInfo = new ResultInfo();
                            resultInfo.TotalCount = totalCount;
                            resultInfo.SucceedCount = succeedCount;
                            resultInfo.Description = strDescription;
                            resultInfo.Action = TALRORO.Common.Enums.ADActionType.Edit;
                            // The per-user Result is issuccess, taken from the edit and allocation calls.
                            resultInfo.Result = issuccess;
                            if (string.IsNullOrEmpty(user.FirstName) || string.IsNullOrEmpty(user.LastName))
                            {
                                resultInfo.Name = user.FirstName + user.LastName;
                            }
                            else
                            {
                                resultInfo.Name = user.FirstName + " " + user.LastName;
                            }
                            if (string.IsNullOrEmpty(resultInfo.Name))
                            {
                                resultInfo.Name = user.Email;
                            }
                            apiComplete(resultInfo);
                        }
                    }
                }

                if (complete != null)
                {
                    ResultInfo resultInfo = new ResultInfo();
                    resultInfo.TotalCount = totalCount;
                    resultInfo.SucceedCount = succeedCount;
                    resultInfo.Description = strDescription;
                    resultInfo.Action = TALRORO.Common.Enums.ADActionType.Edit;
                    resultInfo.Result = totalCount == succeedCount;
                    complete(resultInfo);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }

        /// <summary>
        /// Turns single sign-on on or off for each listed account by CustomerID, using the same
        /// password for all. A user is counted when the call returns Result and ObjValue true. The
        /// complete parameter is required by the signature but is still null-checked.
        /// </summary>
        public void EnableSSO(List<ADUser> lstusers, bool isEnable, string password, Action<ResultInfo> complete,Action<ResultInfo> apiComplete=null)
        {
            try
            {
                int totalCount = lstusers.Count;
                int succeedCount = 0;
                string strDescription = string.Empty;

                foreach (var user in lstusers)
                {
                    try
                    {
                        issuccess = false;
                        FuncResult<bool> ssoResult = enableSSO(isEnable,user.CustomerID,password);
                        issuccess = ssoResult.Result && ssoResult.ObjValue;
                        if (ssoResult.Result && ssoResult.ObjValue)
                        {
                            succeedCount++;
                        }
                        else if (!string.IsNullOrEmpty(ssoResult.Description))
                        {
                            strDescription = ssoResult.Description;
                        }
                        else
                        {
                            strDescription = TALRORO.ADAgent.Resource.AppRes.Error;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError(ex);
                    }
                    finally
                    {
                        if (apiComplete != null)
                        {
                            // In both reports the action follows isEnable: EnableSSO or
                            // DisableSSO.
                            TALRORO.Common.Enums.ADActionType action =isEnable ? Common.Enums.ADActionType.EnableSSO : Common.Enums.ADActionType.DisableSSO;
                            ResultInfo resultInfo = new ResultInfo();
                            resultInfo.TotalCount = totalCount;
                            resultInfo.SucceedCount = succeedCount;
                            resultInfo.Description = strDescription;
                            resultInfo.Action = action;
                            if (string.IsNullOrEmpty(user.FirstName) || string.IsNullOrEmpty(user.LastName))
                            {
                                resultInfo.Name = user.FirstName + user.LastName;
                            }
                            else
                            {
                                resultInfo.Name = user.FirstName + " " + user.LastName;
                            }
                            if (string.IsNullOrEmpty(resultInfo.Name))
                            {
                                resultInfo.Name = user.Email;
                            }
                            resultInfo.Result = issuccess;
                            apiComplete(resultInfo);
                        }
                    }
                }
                if (complete != null)
                {
                    TALRORO.Common.Enums.ADActionType action = isEnable ? Common.Enums.ADActionType.EnableSSO : Common.Enums.ADActionType.DisableSSO;
                    ResultInfo resultInfo = new ResultInfo();
                    resultInfo.TotalCount = totalCount;
                    resultInfo.SucceedCount = succeedCount;
                    resultInfo.Description = strDescription;
                    resultInfo.Action = action;
                    resultInfo.Result = totalCount == succeedCount;
                    complete(resultInfo);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }

        }

        /// <summary>
        /// Used by ImportUsers and EnableSSO. Success needs both Result and ObjValue true. Any
        /// failure without a description gets the generic error text, so callers always have a
        /// message.
        /// </summary>
        private FuncResult<bool> enableSSO(bool isenable, long custid,string password)
        {
            FuncResult<bool> result = Singleton<TALRORO.ADAgentLibrary.APIUtil>.Instance.APIGroupEnableSSOSync(isenable, custid, password);
            if (!result.Result || !result.ObjValue)
            {
                if (string.IsNullOrEmpty(result.Description))
                {
                    result.Description = TALRORO.ADAgent.Resource.AppRes.Error;
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes each listed account by its email and counts users whose call returns Result
        /// true. A failure without a description records the DeleteFailed resource text.
        /// </summary>
        public void DeleteUsers(List<ADUser> lstusers, Action<ResultInfo> complete = null, Action<ResultInfo> apiComplete = null)
        {
            try
            {
                int totalCount = lstusers.Count;
                int succeedCount = 0;
                string strDescription = string.Empty;
                foreach (var user in lstusers)
                {
                    try
                    {
                        issuccess = false;
                        FuncResult<bool> deleteResult = Singleton<TALRORO.ADAgentLibrary.APIUtil>.Instance.APIDeleteUserSync(user.Email);
                        issuccess = deleteResult.Result;
                        if (deleteResult.Result)
                        {
                            succeedCount++;
                        }
                        else if (!string.IsNullOrEmpty(deleteResult.Description))
                        {
                            strDescription = deleteResult.Description;
                        }
                        else
                        {
                            strDescription = TALRORO.ADAgent.Resource.AppRes.DeleteFailed;
                        }
                    }
                    catch(Exception ex)
                    {
                        LogUtil.LogError(ex);
                    }
                    finally
                    {
                        // This is the same per-user report as in the other bulk methods, sent from
                        // finally.
                        if (apiComplete != null)
                        {
                            TALRORO.Common.Enums.ADActionType action = Common.Enums.ADActionType.Delete;
                            ResultInfo resultInfo = new ResultInfo();
                            resultInfo.TotalCount = totalCount;
                            resultInfo.SucceedCount = succeedCount;
                            resultInfo.Description = strDescription;
                            resultInfo.Action = action;
                            if (string.IsNullOrEmpty(user.FirstName) || string.IsNullOrEmpty(user.LastName))
                            {
                                resultInfo.Name = user.FirstName + user.LastName;
                            }
                            else
                            {
                                resultInfo.Name = user.FirstName + " " + user.LastName;
                            }
                            if (string.IsNullOrEmpty(resultInfo.Name))
                            {
                                resultInfo.Name = user.Email;
                            }
                            resultInfo.Result = issuccess;
                            apiComplete(resultInfo);
                        }
                    }
                }

                // The summary Result is true only when every deletion succeeded or the list was
                // empty.
                if (complete != null)
                {
                    TALRORO.Common.Enums.ADActionType action = Common.Enums.ADActionType.Delete;
                    ResultInfo resultInfo = new ResultInfo();
                    resultInfo.TotalCount = totalCount;
                    resultInfo.SucceedCount = succeedCount;
                    resultInfo.Description = strDescription;
                    resultInfo.Action = action;
                    resultInfo.Result = totalCount == succeedCount;
                    complete(resultInfo);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }
    }
}
