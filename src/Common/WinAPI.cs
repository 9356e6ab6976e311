/*
 * Declares the shell32 SHChangeNotify import, with enums that hold only the association-changed
 * event and the ID-list flag, so callers can tell the shell that file associations changed.
 */
using System;
using System.Runtime.InteropServices;

namespace ZBTools.Common
{
    /// <summary>
    /// Windows API 声明
    /// </summary>
    public class WinAPI
    {
        /// <summary>
        /// 通知系统文件关联已改变
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);

        public enum HChangeNotifyEventID : int
        {
            SHCNE_ASSOCCHANGED = 0x08000000,
        }

        public enum HChangeNotifyFlags : uint
        {
            SHCNF_IDLIST = 0x0000,
        }
    }
}
