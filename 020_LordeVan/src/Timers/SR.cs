/*
 * Supplies localized text for the timer property grid. The SRCategory, SRDescription and
 * OrderedDisplayName attributes pass resource keys to GetString. Every lookup first calls
 * GetLoader, which builds one shared SR the first time, under a lock on InternalSyncObject. That
 * instance holds the ResourceManager for the SLTimerStrings resources in this assembly. Lookups
 * pass Culture, which is null, so the ResourceManager uses the current UI culture. The params
 * overload also shortens long string arguments and then formats the text with the current culture.
 */
using System.Globalization;
using System.Resources;
using System.Threading;

namespace LordeVan.Timers
{
    /// <summary>
    /// Lazily created single instance that owns the ResourceManager for the
    /// "LordeVan.Timers.SLTimerStrings" resources in this assembly.
    /// </summary>
    internal class SR
    {
        /// <summary>
        /// The single shared instance. It stays null until the first call to GetLoader.
        /// </summary>
        static SR loader = null;
        static object s_InternalSyncObject;

        ResourceManager resources;
        static internal object InternalSyncObject
        {
            get
            {
                // Two threads may each create an object here. CompareExchange stores only the
                // first one, so every caller gets back the same lock object.
                if (s_InternalSyncObject == null)
                {
                    object o = new object();
                    Interlocked.CompareExchange(ref s_InternalSyncObject, o, null);
                }
                return s_InternalSyncObject;
            }
        }
        static internal CultureInfo Culture
        {
            get { return null/*use ResourceManager default, CultureInfo.CurrentUICulture*/; }
        }
        public ResourceManager Resources
        {
            get
            {
                return GetLoader().resources;
            }
        }

        internal SR()
        {
            // The resource base name is fixed, and the assembly is the one that defines SR.
            resources = new System.Resources.ResourceManager("LordeVan.Timers.SLTimerStrings", GetType().Assembly);
        }

        private static SR GetLoader()
        {
            // Double-checked creation: the outer test skips the lock once the loader exists, and
            // the inner test stops a second thread that waited on the lock from building another
            // instance.
            if (loader == null)
            {
                lock (InternalSyncObject)
                {
                    if (loader == null)
                        loader = new SR();
                }
            }
            return loader;
        }

        public static string GetString(string name, params object[] args)
        {
            SR sys = GetLoader();
            if (sys == null)
                return null;
            // ResourceManager.GetString gives null for a key that is not in the resources.
            string res = sys.resources.GetString(name, SR.Culture);

            // Any string argument longer than 1024 characters is replaced, in the args array
            // itself, by its first 1021 characters plus "...". A 2000-character argument therefore
            // becomes exactly 1024 characters.
            if (args != null && args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string value = args[i] as string;
                    if (value != null)
                        if (value.Length>1024)
                            args[i] = value.Substring(0,1021)+"...";
                }
                // If the key was missing, res is null here and string.Format throws
                // ArgumentNullException. Without arguments, null is simply returned.
                return string.Format(CultureInfo.CurrentCulture, res, args);
            }
            else
                return res;
        }

        public static string GetString(string name)
        {
            SR sys = GetLoader();
            if (sys == null)
                return null;
            return sys.resources.GetString(name, SR.Culture);
        }

        public static object GetObject(string name)
        {
            SR sys = GetLoader();
            if (sys == null)
                return null;
            return sys.resources.GetObject(name, SR.Culture);
        }
    }
}
