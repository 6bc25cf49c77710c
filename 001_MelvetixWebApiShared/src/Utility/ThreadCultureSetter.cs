/*
 * Sets the current thread's culture and UI culture from a culture name, each switchable by a flag.
 * A null or empty name uses en-US. An unrecognized name logs a warning and applies en-US instead.
 */
using System;
using System.Globalization;
using System.Threading;
using Melvetix.WebApi.Shared.Logging;

namespace Melvetix.WebApi.Shared.Utility
{
    public static class ThreadCultureSetter
    {
        public const string DefaultCulture = "en-US";


        public static void SetCurrentThreadCulture(string cultureName, bool setUICulture = true, bool setCulture = true)
        {
            if (string.IsNullOrEmpty(cultureName))
                cultureName = DefaultCulture;

            CultureInfo cultureInfo = null;

            try
            {
                // new CultureInfo throws CultureNotFoundException for unknown names. The catch
                // handles that case, and also any failure while setting the thread properties, by
                // applying the default.
                cultureInfo = new CultureInfo(cultureName);


                if (setUICulture)
                    Thread.CurrentThread.CurrentUICulture = cultureInfo;

                if (setCulture)
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
            }
            catch
            {
                Logger.Warn(String.Format("Encountered invalid culture '{0}' when setting thread culture'.  Using default culture '{1}'.", cultureName, DefaultCulture));
                cultureInfo = new CultureInfo(DefaultCulture);


                if (setUICulture)
                    Thread.CurrentThread.CurrentUICulture = cultureInfo;

                if (setCulture)
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
            }
        }
    }
}
