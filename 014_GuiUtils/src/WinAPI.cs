using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

namespace GuiUtils
{
    /// <summary>
    /// P/Invoke layer of the UI: window, cursor, input and drag-and-drop functions of user32,
    /// gdi32 and shell32, with the structures and constants they take. Not static, so that
    /// GuiUtils.Test.WinAPI can inherit it under the name the test framework uses.
    /// </summary>
    public class WinAPI
    {
        protected WinAPI()
        {
        }

        #region Constants
        public const int WM_MOUSEACTIVATE = 0x0021;
        public const int WM_WINDOWPOSCHANGING = 0x0046;
        public const int WM_WINDOWPOSCHANGED = 0x0047;
        public const int WM_HELP = 0x0053;
        public const int WM_NCHITTEST = 0x0084;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_DROPFILES = 0x0233;
        public const int WM_QUERYENDSESSION = 0x0011;
        public const int WM_ENDSESSION = 0x0016;

        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;

        public const uint INPUT_MOUSE = 0;
        public const uint INPUT_KEYBOARD = 1;

        public const uint MOUSEEVENTF_MOVE = 0x0001;
        public const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
        public const uint MOUSEEVENTF_LEFTUP = 0x0004;
        public const uint MOUSEEVENTF_RIGHTDOWN = 0x0008;
        public const uint MOUSEEVENTF_RIGHTUP = 0x0010;

        /// <summary>
        /// Mouse window messages.
        /// </summary>
        public enum UML : uint
        {
            WM_MOUSEMOVE = 0x0200,
            WM_LBUTTONDOWN = 0x0201,
            WM_LBUTTONUP = 0x0202,
            WM_RBUTTONDOWN = 0x0204,
            WM_RBUTTONUP = 0x0205,
        }

        public enum SystemMetric
        {
            SM_CXSCREEN = 0,
            SM_CYSCREEN = 1,
            SM_CXSIZEFRAME = 32,
            CXSIZEFRAME = SM_CXSIZEFRAME,
            SM_CYSIZEFRAME = 33,
            SM_CXPADDEDBORDER = 92,
            CXPADDEDBORDER = SM_CXPADDEDBORDER,
        }

        [Flags]
        public enum SetWindowPosFlags : uint
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002,
            SWP_NOZORDER = 0x0004,
            SWP_NOACTIVATE = 0x0010,
            SWP_SHOWWINDOW = 0x0040,
            SWP_HIDEWINDOW = 0x0080,
            NOSIZE = SWP_NOSIZE,
            NOMOVE = SWP_NOMOVE,
            NOZORDER = SWP_NOZORDER,
            NOACTIVATE = SWP_NOACTIVATE,
            SHOWWINDOW = SWP_SHOWWINDOW,
            HIDEWINDOW = SWP_HIDEWINDOW,
        }

        public static class HwndInsertAfter
        {
            public static readonly IntPtr Top = new IntPtr(0);
            public static readonly IntPtr Bottom = new IntPtr(1);
            public static readonly IntPtr TopMost = new IntPtr(-1);
            public static readonly IntPtr NoTopMost = new IntPtr(-2);
        }

        public enum GetWindow_Cmd : uint
        {
            GW_HWNDFIRST = 0,
            GW_HWNDLAST = 1,
            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
            GW_OWNER = 4,
            GW_CHILD = 5,
        }
        #endregion

        #region Structures
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public static readonly RECT Empty = new RECT();

            public bool IsEmpty => this == Empty;

            public int Width => right - left;
            public int Height => bottom - top;

            public static bool operator ==(RECT a, RECT b) => a.left == b.left && a.top == b.top && a.right == b.right && a.bottom == b.bottom;
            public static bool operator !=(RECT a, RECT b) => !(a == b);
            public override bool Equals(object obj) => obj is RECT r && r == this;
            public override int GetHashCode() => (left, top, right, bottom).GetHashCode();
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public uint flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEINPUT
        {
            public int X;
            public int Y;
            public uint MouseData;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBDINPUT
        {
            public ushort Vk;
            public ushort Scan;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;

            public KEYBDINPUT(uint flags, ushort vk)
            {
                Vk = vk;
                Scan = 0;
                Flags = flags;
                Time = 0;
                ExtraInfo = IntPtr.Zero;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct HARDWAREINPUT
        {
            public uint Msg;
            public ushort ParamL;
            public ushort ParamH;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct INPUTDATA
        {
            [FieldOffset(0)]
            public MOUSEINPUT Mouse;
            [FieldOffset(0)]
            public KEYBDINPUT Keyboard;
            [FieldOffset(0)]
            public HARDWAREINPUT Hardware;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct INPUT
        {
            public uint Type;
            public INPUTDATA Data;
        }
        #endregion

        #region user32
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool GetPhysicalCursorPos(ref POINT lpPoint);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric smIndex);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(POINT point);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetWindow(IntPtr hWnd, GetWindow_Cmd uCmd);

        [DllImport("user32.dll")]
        public static extern bool IsChild(IntPtr hWndParent, IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetCapture();

        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// SetWindowLong on 32-bit processes, SetWindowLongPtr on 64-bit ones.
        /// </summary>
        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            if (IntPtr.Size == 8)
                return SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            return new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool BlockInput(bool fBlockIt);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("user32.dll")]
        private static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState,
            [Out, MarshalAs(UnmanagedType.LPWStr, SizeParamIndex = 4)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

        public static IntPtr MakeLParam(int low, int high)
        {
            return (IntPtr)((high << 16) | (low & 0xFFFF));
        }

        /// <summary>
        /// The character the key gives with the current keyboard layout and state; ' ' when it
        /// gives none.
        /// </summary>
        public static char GetCharFromKey(Key key)
        {
            var virtualKey = (uint)KeyInterop.VirtualKeyFromKey(key);
            var keyboardState = new byte[256];
            GetKeyboardState(keyboardState);
            var scanCode = MapVirtualKey(virtualKey, 0);
            var sb = new StringBuilder(2);
            var result = ToUnicode(virtualKey, scanCode, keyboardState, sb, sb.Capacity, 0);
            return result > 0 ? sb[0] : ' ';
        }
        #endregion

        #region shell32 / gdi32
        [DllImport("shell32.dll")]
        public static extern void DragAcceptFiles(IntPtr hWnd, bool fAccept);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern uint DragQueryFile(IntPtr hDrop, uint iFile, StringBuilder lpszFile, int cch);

        [DllImport("shell32.dll")]
        public static extern void DragFinish(IntPtr hDrop);

        [DllImport("shell32.dll")]
        public static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr pszPath);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        [DllImport("user32.dll")]
        public static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);
        #endregion

        #region System information
        public static bool IsWindows10orNewer()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 10;
        }

        /// <summary>
        /// Font families installed in the system, ordered by name.
        /// </summary>
        public static List<FontFamily> GetSystemFontFamilies()
        {
            return Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
        }
        #endregion

        #region Per-user values in the registry
        private const string SettingsKey = @"Software\GuiUtils";
        private const string WorkspacePatchedVersionValue = "WorkspacePatchedVersion";
        private const string LastUIChangesVersionValue = "LastUIChangesVersion";

        /// <summary>
        /// The product version the user's workspace was last patched to; null when it never was.
        /// </summary>
        public static Version GetWorkspacePatchedVersion(string appDataName)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(SettingsKey + @"\" + appDataName))
            {
                return Version.TryParse(key?.GetValue(WorkspacePatchedVersionValue) as string, out var version) ? version : null;
            }
        }

        public static void SetWorkspacePatchedVersion(string appDataName, Version version)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey + @"\" + appDataName))
            {
                key.SetValue(WorkspacePatchedVersionValue, version.ToString());
            }
        }

        /// <summary>
        /// The last "what's new" bundle version the user chose to hide; int.MinValue when none.
        /// </summary>
        public static int GetLastHiddenUIChangesVersion()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(SettingsKey))
            {
                return key?.GetValue(LastUIChangesVersionValue) is int version ? version : int.MinValue;
            }
        }

        public static void SetLastUIChangesVersion(int version)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                key.SetValue(LastUIChangesVersionValue, version, RegistryValueKind.DWord);
            }
        }
        #endregion
    }
}

namespace GuiUtils.Test
{
    /// <summary>
    /// The P/Invoke layer under the name the test framework uses.
    /// </summary>
    internal sealed class WinAPI : GuiUtils.WinAPI
    {
    }
}
