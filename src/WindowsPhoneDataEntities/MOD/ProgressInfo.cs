/*
 * Tracks a transfer's byte counts, cancel flag and current object name. When it is built with a
 * total size, it also owns a SpeedCalculator that supplies speed and remaining time.
 * IncreaseDoneSize feeds both the done counter and the calculator, while setting DoneSize directly
 * bypasses the calculator. ProgressInfoWithCount adds item counts and a state text.
 */
using System.Threading;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class ProgressInfo
    {
        SpeedCalculator speedCalculator = null;

        /// <summary>
        /// Leaves speedCalculator null, so Speed reads "N/A" and RemainingTime reads 0.
        /// </summary>
        public ProgressInfo()
        {
        }

        public ProgressInfo(long _totalSize)
        {
            this.totalSize = _totalSize;
            this.speedCalculator = new SpeedCalculator(_totalSize);
        }

        bool bIscancel = false;
        public bool bIsCancel { get { return bIscancel; } set { bIscancel = value; } }

        long totalSize = 0;
        public long TotalSize { get { return totalSize; } set { totalSize = value; } }

        long doneSize = 0;
        public long DoneSize { get { return doneSize; } set { doneSize = value; } }

        public void IncreaseDoneSize(long done)
        {
            // Interlocked.Add lets concurrent workers report blocks without losing updates.
            Interlocked.Add(ref this.doneSize, done);
            if (speedCalculator != null)
            {
                speedCalculator.Increase(done);
            }
        }

        public long DoneThisTime { get; set; }

        public float Precent
        {
            get
            {
                // Returns 0 for a zero total instead of dividing by it. The result is a fraction,
                // e.g. 250 done of 1000 gives 0.25.
                if (this.TotalSize == 0) return 0;
                return (float)(this.DoneSize * 1.0f / this.TotalSize * 1.0);
            }
        }

        public string Speed
        {
            get
            {
                if (this.speedCalculator == null)
                    return "N/A";
                else
                    return (this.speedCalculator.GetSpeed());
            }
        }

        public long RemainingTime
        {
            get
            {
                if (this.speedCalculator == null)
                    return 0;
                else
                    return this.speedCalculator.GetRemainingTime();
            }
        }

        string currObjName;
        public string CurrObjName
        { get { return currObjName; } set { currObjName = value; } }

        /// <summary>
        /// Raw byte counts with no unit formatting.
        /// </summary>
        public string DoneSizeToString { get { return this.DoneSize.ToString(); } }

        public string TotalSizeToString { get { return this.TotalSize.ToString(); } }
    }

    public class ProgressInfoWithCount : ProgressInfo
    {
        long totalCount;
        long doneCount;

        public long TotalCount { get { return totalCount; } set { totalCount = value; } }

        public long DoneCount { get { return doneCount; } set { doneCount = value; } }

        string state = string.Empty;
        public string State
        { get { return state; } set { state = value; } }
    }
}
