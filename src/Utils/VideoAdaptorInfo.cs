/*
 * Asks WMI for every Win32_VideoController and reports whether any adapter name contains "5700",
 * ignoring case.
 */
using System;
using System.Linq;
using System.Management;

namespace GALVAFEN.Utils
{
    class VideoAdaptorInfo
    {
        
        public static bool Is5700DisplayCard()
        {
            // Both using blocks dispose the WMI searcher and its results, even on the early
            // return.
            using (ManagementObjectSearcher mos = new ManagementObjectSearcher("select * from Win32_VideoController"))
            using (ManagementObjectCollection moc = mos.Get())
            {
                foreach (ManagementObject mo in moc)
                {
                    // An adapter with a null Name throws here, and the exception leaves the method
                    // uncaught.
                    if ((mo["Name"] as string).ToLower().Contains("5700"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
