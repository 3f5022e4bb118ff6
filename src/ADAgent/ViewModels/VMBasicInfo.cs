/*
 * Loads account details for display: its load step requests customer info and then the account
 * balance through the shared APIUtil. Only the balance is kept; Balance exposes it read-only and
 * it is null until a load has finished.
 */
using DataEntitiesForWPF.MOD;
using TALRORO.ADAgentLibrary;
using TALRORO.Common.Util;
using TALRORO.WindowsPhoneDataEntities.MOD;
using System;

namespace TALRORO.ADAgent.ViewModels
{
    public class VMBasicInfo : TALRORO.WindowsPhoneDataEntities.MOD.VMBase
    {
        private AccountBalance balance = null;
        public VMBasicInfo() { }
        public VMBasicInfo(EventHandler eventLoaded = null)
            : base(eventLoaded)
        { }

        protected override void DoLoadData()
        {
            Singleton<TALRORO.ADAgentLibrary.APIUtil>.Instance.APIGetCustomerInfoSync();
            balance = Singleton<TALRORO.ADAgentLibrary.APIUtil>.Instance.APIGetAccountBalanceSync(true);
        }

        public AccountBalance Balance
        {
            get
            {
                return this.balance;
            }
        }
    }
}
