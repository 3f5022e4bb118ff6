/*
 * Loads the group account for the signed-in customer. Each load copies the customer's username
 * from WellaNoSystem into CustomerName and fetches the group account through the shared APIUtil
 * into the read-only GroupAccountInfo.
 */
using DataEntitiesForWPF.MOD;
using System;
using TALRORO.Common.Util;
using TALRORO.ADAgentLibrary;
using TALRORO.WindowsPhoneDataEntities.MOD;
using TALRORO.Common.Enums;

namespace TALRORO.ADAgent.ViewModels
{
    public class VMGroupAccount : TALRORO.WindowsPhoneDataEntities.MOD.VMBase
    {
        #region variable
        private string customerName;
        private GroupAccount groupAcct;
        #endregion

        #region construction

        public VMGroupAccount()
        {
        }

        public VMGroupAccount(EventHandler eventLoaded = null)
            : base(eventLoaded)
        { }

        #endregion
        #region Get And Set

        public string CustomerName
        {
            get { return this.customerName; }
            set
            {
                this.SetProperty(ref this.customerName, value);

            }
        }

        public GroupAccount GroupAccountInfo
        {
            get { return this.groupAcct; }
        }
        #endregion

        #region Method
        /// <summary>
        /// The name goes to the backing field, not through the CustomerName setter, so SetProperty
        /// is not invoked for it.
        /// </summary>
        protected override void DoLoadData()
        {
            this.customerName = TALRORO.Common.WellaNoSystem.Instance.Customer.Username;
            this.groupAcct = Singleton<TALRORO.ADAgentLibrary.APIUtil>.Instance.APIGetGroupAccountSync();
        }

        #endregion
    }
}
