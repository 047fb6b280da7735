/*
 * Switches the Windows display topology by calling SetDisplayConfig with no path or mode arrays,
 * so the topology flag alone chooses the layout.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GALVAFEN.Utils
{
    /// <summary>
    /// 显示拓扑切换：Windows 7起的SetDisplayConfig
    /// </summary>
    public static class W7RefreshRateHelper
    {
        private const uint SDC_APPLY = 0x00000080;

        [DllImport("user32.dll")]
        private static extern int SetDisplayConfig(uint numPathArrayElements, IntPtr pathArray, uint numModeInfoArrayElements, IntPtr modeInfoArray, uint flags);

        /// <summary>
        /// 按SDC_TOPOLOGY_*切换显示拓扑：1仅电脑屏幕，2复制，4扩展，8仅第二屏幕。失败时抛出Win32Exception
        /// </summary>
        public static void SetScreen(int type)
        {
            // The type is OR-ed with SDC_APPLY, so for example type 4 gives flags 0x84. A nonzero
            // return is the Win32 error code thrown below.
            int result = SetDisplayConfig(0, IntPtr.Zero, 0, IntPtr.Zero, SDC_APPLY | (uint)type);
            if (result != 0)
            {
                throw new Win32Exception(result);
            }
        }
    }
}
