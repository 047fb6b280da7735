/*
 * Two user32 helpers. ShowWnd locates another window by exact title and posts WM_SHOWWND, which
 * that window's WndProc answers by showing itself. EnableBlur copies an AccentPolicy into
 * unmanaged memory, points a WindowCompositionAttributeData at it and passes that to
 * SetWindowCompositionAttribute.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ValrevioWpfCommon
{
    /// <summary>
    /// user32接口：唤起已运行的窗口、窗口背景模糊
    /// </summary>
    public static class NativeInterfaces
    {
        /// <summary>
        /// WM_USER + 1：MainWindow和UserBoot的WndProc收到后显示主界面
        /// </summary>
        public const int WM_SHOWWND = 1025;

        private const int ASFW_ANY = -1;
        private const int WCA_ACCENT_POLICY = 19;
        private const int ACCENT_ENABLE_BLURBEHIND = 3;

        /// <summary>
        /// Sequential layout keeps the fields in declared order, which is the order the native side
        /// reads them; the four ints make 16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct AccentPolicy
        {
            public int AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WindowCompositionAttributeData
        {
            public int Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        /// <summary>
        /// The Unicode CharSet binds to FindWindowW, so titles outside the ANSI code page still
        /// match.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool AllowSetForegroundWindow(int dwProcessId);

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        /// <summary>
        /// 按标题找到已运行的窗口（隐藏到托盘的也能找到），发消息让它显示自己
        /// </summary>
        public static void ShowWnd(string title)
        {
            // A null class name matches windows of any class. If several windows share the title,
            // whichever FindWindow returns gets the message.
            IntPtr hwnd = FindWindow(null, title);
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            // 本进程在前台，允许已运行的程序把窗口切到最前
            AllowSetForegroundWindow(ASFW_ANY);
            // PostMessage queues the message and returns at once, without waiting for the other
            // window to show.
            PostMessage(hwnd, WM_SHOWWND, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// 窗口背景模糊（Windows 10的SetWindowCompositionAttribute）；Windows 7没有该接口，不做处理
        /// </summary>
        public static void EnableBlur(Window window)
        {
            // Handle is IntPtr.Zero until the window's HWND exists, so this must run after the
            // window has been shown or its source initialized.
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            AccentPolicy accent = new AccentPolicy { AccentState = ACCENT_ENABLE_BLURBEHIND };
            int size = Marshal.SizeOf(accent);
            IntPtr accentPtr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(accent, accentPtr, false);
                WindowCompositionAttributeData data = new WindowCompositionAttributeData
                {
                    Attribute = WCA_ACCENT_POLICY,
                    Data = accentPtr,
                    SizeOfData = size
                };
                SetWindowCompositionAttribute(hwnd, ref data);
            }
            catch (EntryPointNotFoundException)
            {
            }
            finally
            {
                // Frees the buffer on every path, including when the entry point is missing.
                Marshal.FreeHGlobal(accentPtr);
            }
        }
    }
}
