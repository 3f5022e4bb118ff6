/*
 * Holds a customer's storage, download and cash figures for binding. Each raw value has a
 * formatted string computed on read. Storage and download sizes go through StringUtil.FormatSize,
 * and cash is shown as a dollar amount with two decimals. Setters raise the matching formatted
 * name only when SetProperty reports a change. Both UsedMaxdownloadBytes and UsedDownloadBytes
 * raise FormatedUsedDownloadBytes, which reads only UsedDownloadBytes.
 */
using TALRORO.Common.Util;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class AccountBalance : BindableBase
    {
        /// <summary>
        /// Names of the computed properties below. They must match those property names exactly for
        /// bound text to refresh.
        /// </summary>
        private const string StrFormatedMaxspace = "FormatedMaxspace";
        private const string StrFormatedFileSpaceUsed = "FormatedFileSpaceUsed";
        private const string StrFormatedMaxdownloadBytes = "FormatedMaxdownloadBytes";
        private const string StrFormatedUsedDownloadBytes = "FormatedUsedDownloadBytes";
        private const string StrFormatedCashBalance = "FormatedCashBalance";

        private long customerID;
        private long maxspace;
        private long maxdownloadBytes;
        private long usedMaxdownloadBytes;

        private double cashBalance;
        /// <summary>
        /// Backs FileSpaceUsed; the field's spelling differs from the property's.
        /// </summary>
        private long frileSpaceUsed;
        private long usedDownloadBytes;

        public long CustomerID
        {
            get { return customerID; }
            set { SetProperty(ref customerID, value); }
        }

        public long Maxspace
        {
            get { return maxspace; }
            set 
            {
                if (SetProperty(ref maxspace, value))
                {
                    NotifyPropertyChange(StrFormatedMaxspace);
                    
                }
              
            }
         
        }

        public long MaxdownloadBytes
        {
            get { return maxdownloadBytes; }
            set 
            {
                if (SetProperty(ref maxdownloadBytes, value))
                {
                    NotifyPropertyChange(StrFormatedMaxdownloadBytes);
                    
                }
              
            }
         
        }

        /// <summary>
        /// Its change raises the same formatted name as UsedDownloadBytes. That text is computed
        /// from UsedDownloadBytes, so a change here alone leaves the text's value the same.
        /// </summary>
        public long UsedMaxdownloadBytes
        {
            get { return usedMaxdownloadBytes; }
            set 
            {
                if (SetProperty(ref usedMaxdownloadBytes, value))
                {
                    NotifyPropertyChange(StrFormatedUsedDownloadBytes);
                    
                }
              
            }
         
        }

        /// <summary>
        /// A double, unlike the other figures. Only this value feeds the dollar-formatted text.
        /// </summary>
        public double CashBalance
        {
            get { return cashBalance; }
            set 
            {
                if (SetProperty(ref cashBalance, value))
                {
                    NotifyPropertyChange(StrFormatedCashBalance);
                }
                
            }
         
        }

        public long FileSpaceUsed
        {
            get { return frileSpaceUsed; }
            set 
            {
                if (SetProperty(ref frileSpaceUsed, value))
                {
                    NotifyPropertyChange(StrFormatedFileSpaceUsed);
                    
                }

            }
         
        }

        public long UsedDownloadBytes
        {
            get { return usedDownloadBytes; }
            set 
            {
                if (SetProperty(ref usedDownloadBytes, value))
                {
                    NotifyPropertyChange(StrFormatedUsedDownloadBytes);
                    
                }
              
            }
         
        }

        /// <summary>
        /// Formatted getters read through the properties, not the fields, so any logic later added
        /// to a getter also applies to the text.
        /// </summary>
        public string FormatedMaxspace
        {
            get 
            {
                return StringUtil.FormatSize(this.Maxspace);
            }
        }

        public string FormatedFileSpaceUsed
        {
            get
            {
                return StringUtil.FormatSize(this.FileSpaceUsed);
            }
        }

        public string FormatedMaxdownloadBytes
        {
            get 
            {
                return StringUtil.FormatSize(this.MaxdownloadBytes);
            }
        }

        public string FormatedUsedDownloadBytes
        {
            get
            {
                return StringUtil.FormatSize(this.UsedDownloadBytes);
            }
        }

        /// <summary>
        /// "F2" rounds to two decimals using the current culture's separator. For example, 12.5
        /// gives "$12.50" and 3.456 gives "$3.46".
        /// </summary>
        public string FormatedCashBalance
        {
            get
            {
                return "$" + this.CashBalance.ToString("F2");
            }
        }




    }
}
