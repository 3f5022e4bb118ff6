/*
 * Provides a view-model base that runs LoadData on a thread-pool thread and exposes a loaded flag,
 * a cancel flag, and Loaded and Saved events. Refresh queues LoadData; LoadData runs the subclass's
 * DoLoadData, then sets the flag and raises Loaded. SaveData raises Saved. Both events are stored in delegate fields
 * that are updated without locks, so handlers can be added or removed from any thread.
 */
using TALRORO.Common.Util;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    internal interface IDataView
    {
        void LoadData();
        void SaveData();
        bool IsCanceled { get; set; }
        bool IsLoaded { get; }
    }
    public class VMBase : BindableBase, IDataView
    {
        /// <summary>
        /// This flag is only stored and returned here; nothing in this class reads it to stop work.
        /// </summary>
        private bool isCanceled = false;
        protected bool isLoaded = false;


        public VMBase()
        {
        }

        /// <summary>
        /// When a handler is passed, it is subscribed before Refresh can be called, so it cannot
        /// miss the first load.
        /// </summary>
        public VMBase(EventHandler eventLoaded = null)
        {
            if (eventLoaded != null)
                this.Loaded += eventLoaded;
        }


        public bool IsCanceled
        {
            get { return isCanceled; }
            set { isCanceled = value; }
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        public void Refresh()
        {
            try
            {
                // The try covers only the queueing call; LoadData runs later on a pool thread,
                // outside this catch, and Loaded handlers run on that thread too.
                ThreadPool.QueueUserWorkItem((obj) => { LoadData(); });
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex);
            }
        }


        /// <summary>  
        /// 后台数据加载完毕事件  
        /// </summary>  
        private EventHandler loaded;

        /// <summary>  
        /// 已加载事件  
        /// </summary>  
        public event EventHandler Loaded
        {
            add
            {
                EventHandler handler;
                EventHandler eventHd = this.loaded;
                // Compare-and-swap retry: if another thread replaced the field after it was read,
                // CompareExchange returns that newer delegate, and the loop combines again from
                // it. For example, with A read and B added elsewhere, the loop retries and stores
                // A+B+value.
                do
                {
                    handler = eventHd;
                    EventHandler temp = (EventHandler)Delegate.Combine(handler, value);
                    eventHd = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.loaded, temp, handler);
                } while (eventHd != handler);
            }
            remove
            {
                EventHandler handler;
                EventHandler eventHd = this.loaded;
                do
                {
                    handler = eventHd;
                    EventHandler temp = (EventHandler)Delegate.Remove(handler, value);
                    eventHd = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.loaded, temp, handler);
                } while (eventHd != handler);
            }
        }

        /// <summary>  
        /// 后台数据加载  
        /// </summary>  
        public virtual void LoadData()
        {
            DoBeforeLoadData();
            DoLoadData();
            DoAfterLoadData();
        }

        protected virtual void DoLoadData()
        {
        }

        protected void DoBeforeLoadData()
        {
            isLoaded = false;
        }

        protected void DoAfterLoadData()
        {
            // The flag is set before Loaded is raised, so handlers already see IsLoaded as true.
            isLoaded = true;
            EventHandler handler = loaded;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private EventHandler saved;
        public event EventHandler Saved
        {
            add
            {
                EventHandler handler;
                EventHandler eventHd = this.saved;
                do
                {
                    handler = eventHd;
                    EventHandler temp = (EventHandler)Delegate.Combine(handler, value);
                    eventHd = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.saved, temp, handler);
                } while (eventHd != handler);
            }
            remove
            {
                EventHandler handler;
                EventHandler eventHd = this.saved;
                do
                {
                    handler = eventHd;
                    EventHandler temp = (EventHandler)Delegate.Remove(handler, value);
                    eventHd = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.saved, temp, handler);
                } while (eventHd != handler);
            }
        }

        /// <summary>
        /// Raises Saved only; IsLoaded and IsCanceled stay unchanged.
        /// </summary>
        public virtual void SaveData()
        {
            EventHandler handler = saved;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
