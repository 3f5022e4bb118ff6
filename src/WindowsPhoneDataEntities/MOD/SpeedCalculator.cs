/*
 * Estimates transfer speed and remaining time from block sizes reported through Increase. Each
 * block adds to Done. A speed sample is taken on the first block, when Done equals TotalSize, or
 * when more than 200 ms have passed since the last sample. Samples go into a bounded queue.
 * GetSpeed, GetSpeedInDouble and GetRemainingTime read the queue through a weighted average that
 * favours recent samples.
 */
using System;
using System.Collections.Concurrent;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class SpeedCalculator
    {
        /// <summary>
        /// Starting 201 ms in the past means the first interval already exceeds the 200 ms
        /// threshold.
        /// </summary>
        DateTime lastRequest = DateTime.Now.AddMilliseconds(-201);
        long lastDone = 0;
        double lastSpeed = 0;
        ConcurrentQueue<double> conSpeed = new ConcurrentQueue<double>();
        public DateTime LastSendTime { get; set; }
        long TotalSize = 0;
        long Done = 0;

        public SpeedCalculator(long _total)
        {
            TotalSize = _total;
        }

        public void UploadFirstBlock()
        {
            lastRequest = DateTime.Now;
        }

        public void Increase(long blockSize)
        {
            TimeSpan ts = DateTime.Now.Subtract(lastRequest);

            bool doCaluate = false;

            // These checks use Done before this block is added, so the end case fires when the
            // previous call reached TotalSize.
            if (Done == 0)//work around unknown bugs, when first block of 512KB, sometime the speed is like 250MB
                doCaluate = true;
            else if (Done == TotalSize)
                doCaluate = true;
            else if (ts.TotalMilliseconds > 200)
                doCaluate = true;

            System.Threading.Interlocked.Add(ref Done, blockSize);
            if (doCaluate)
            {
                // Measured again after the block is counted, so the interval covers all bytes
                // since lastDone.
                ts = DateTime.Now.Subtract(lastRequest);

                long blocksSend = this.Done - this.lastDone;

                double speed = 0;
                if (blocksSend > 0)
                {
                    // Bytes per second, e.g. 512,000 bytes over 0.25 s gives 2,048,000.
                    speed = blocksSend / ts.TotalSeconds;
                }
                else
                {
                    speed = 0;
                }

                // Drops the oldest sample once there are 11, so the queue holds at most 11 after
                // the enqueue.
                if (conSpeed.Count > 10)
                {
                    double discard;
                    conSpeed.TryDequeue(out discard);
                }

                lastSpeed = speed;
                conSpeed.Enqueue(speed);
                this.lastRequest = DateTime.Now;
                this.lastDone = this.Done;
            }
        }

        public void Decrease(long blockSize)
        {
            // Subtracts without touching lastDone, so the next sample can see a zero or negative
            // difference and record speed 0.
            System.Threading.Interlocked.Add(ref Done, (-1) * blockSize);
        }

        public string GetSpeed()
        {
            if (conSpeed.Count == 0)
            {
                return Common.Util.StringUtil.FormatSize(Common.Util.StringUtil.StrToLong(lastSpeed), "B") + "/S";
            }

            return Common.Util.StringUtil.FormatSize(Common.Util.StringUtil.StrToLong(GetAverageSpeedValue()), "B") + "/S";
        }

        private double GetAverageSpeedValue()
        {
            int count = 1;
            float baseF = 1;
            double totalSpeed = 0;

            float weight = 0.4f;

            // newest sample first, so it gets the highest weight
            foreach (var x in System.Linq.Enumerable.Reverse(conSpeed))
            {
                // Weights fall as 0.4, 0.24, 0.144 and so on from the newest sample. They sum to
                // 0.4 for one sample and to about 0.996 for 11.
                var factor = baseF * weight;
                totalSpeed += x * factor;
                count++;
                baseF = baseF * (1 - weight);
            }
            return totalSpeed;
        }

        public double GetSpeedInDouble()
        {
            if (conSpeed.Count == 0)
            {
                return lastSpeed;
            }

            return GetAverageSpeedValue();
        }

        public long GetRemainingTime()
        {
            long res;
            if (this.conSpeed.Count > 0)
            {
                // Seconds left = bytes remaining after the last sample divided by the averaged
                // speed, e.g. 10,000,000 at 2,000,000 B/s gives 5.
                res = (long)((this.TotalSize - this.lastDone) / GetAverageSpeedValue());
            }
            else
            {
                res = (long)((this.TotalSize - this.lastDone) / this.lastSpeed);
            }

            return res;
        }
    }
}
