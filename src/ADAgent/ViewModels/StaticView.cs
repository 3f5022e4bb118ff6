/*
 * Keeps one shared instance each of the domain-server, basic-info, group-account and settings view
 * models in static fields, so every screen works with the same data. Each Initial method creates
 * and loads its view model on the first call, passing the caller's Loaded handler to the
 * constructor. On later calls it adds the handler to Loaded and invokes it at once with the
 * existing instance. ClearView drops all four, so the next Initial calls build new ones.
 */
using System;

namespace TALRORO.ADAgent.ViewModels
{
    public class StaticView
    {
        public static VMBasicInfo VmBasicInfo;
        public static VMDomainServer VmDomainServer;
        public static VMGroupAccount VmGroupAccount;
        public static VMSettings VmDefaultSettings;

        /// <summary>
        /// Runs the four initializers in a fixed order: domain server, basic info, group account,
        /// then settings. Any of the handlers may be null.
        /// </summary>
        public static void InitialAll(EventHandler domainServerLoaded, EventHandler basicInfoLoaded, EventHandler groupAccountLoaded, EventHandler settingsLoaded)
        {
            InitialDomainServer(domainServerLoaded);
            InitialBasicInfo(basicInfoLoaded);
            InitialGroupAccount(groupAccountLoaded);
            InitialVMSettings(settingsLoaded);
        }

        public static void InitialDomainServer(EventHandler eventLoaded)
        {
            // First call: the handler goes to the constructor and the method returns after
            // starting the load, so the handler is not also invoked here.
            if (VmDomainServer == null)
            {
                VmDomainServer = new VMDomainServer(eventLoaded);
                VmDomainServer.LoadData();
                return;
            }
            // Later call: the handler is subscribed for future loads and also invoked now, so a
            // late caller is still notified about data loaded earlier.
            if (eventLoaded != null)
            {
                VmDomainServer.Loaded += eventLoaded;
                eventLoaded(VmDomainServer, new EventArgs());
            }
        }

        public static void InitialBasicInfo(EventHandler eventLoaded)
        {
            if (VmBasicInfo == null)
            {
                VmBasicInfo = new VMBasicInfo(eventLoaded);
                VmBasicInfo.Refresh();
                return;
            }

            if (eventLoaded != null)
            {
                VmBasicInfo.Loaded += eventLoaded;
                eventLoaded(VmBasicInfo, new EventArgs());
            }
        }

        public static void InitialVMSettings(EventHandler eventLoaded)
        {
            if (VmDefaultSettings == null)
            {
                VmDefaultSettings = new VMSettings(eventLoaded);
                VmDefaultSettings.LoadData();
            }
            else
            {
                if (eventLoaded != null)
                {
                    VmDefaultSettings.Loaded += eventLoaded;
                    eventLoaded(VmDefaultSettings, new EventArgs());
                }
            }
            // This is queued on every call, whether or not the settings were just created, so
            // GetLandingPageUrl runs on a thread-pool thread apart from the caller. It works on the
            // instance of this call, which ClearView may drop from the field before it runs.
            VMSettings settings = VmDefaultSettings;
            System.Threading.ThreadPool.QueueUserWorkItem(obj =>
            {
               settings.GetLandingPageUrl();
            });
        }

        public static void InitialGroupAccount(EventHandler eventLoaded)
        {
            if (VmGroupAccount == null)
            {
                VmGroupAccount = new VMGroupAccount(eventLoaded);
                VmGroupAccount.Refresh();
                return;
            }
            if (eventLoaded != null)
            {
                VmGroupAccount.Loaded += eventLoaded;
                eventLoaded(VmGroupAccount, new EventArgs());
            }
        }

        /// <summary>
        /// After this, each Initial method sees null and creates and loads a new instance.
        /// </summary>
        public static void ClearView()
        {
            VmBasicInfo = null;
            VmDefaultSettings = null;
            VmDomainServer = null;
            VmGroupAccount = null;
        }

        /// <summary>
        /// The new() constraint lets this build any VMBase subtype through its parameterless
        /// constructor and subscribe the handler directly.
        /// </summary>
        static T InitialVM<T>(EventHandler eventLoaded) where T : TALRORO.WindowsPhoneDataEntities.MOD.VMBase, new()
        {
            T view = new T();
            view.Loaded += eventLoaded;
            return view;
        }

        public static void InitialVMBase<T>(ref TALRORO.WindowsPhoneDataEntities.MOD.VMBase vmbase, EventHandler eventLoaded) where T : TALRORO.WindowsPhoneDataEntities.MOD.VMBase, new()
        {
            if (vmbase == null)
            {
                vmbase = InitialVM<T>(eventLoaded);
                vmbase.LoadData();
                return;
            }
            if (eventLoaded != null)
            {
                vmbase.Loaded += eventLoaded;
                eventLoaded(vmbase, new EventArgs());
            }
        }
    }
}
