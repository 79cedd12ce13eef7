// Stand-in for the native CAD program: the calls it makes into the bridge (017 dialogs) as that
// program would. Its main frame's window procedure runs the commands that the bridge sends or posts
// (WM_COMMAND); the UI's commands are posted through the bridge's CommandHandler and run when the
// message loop is idle; the application UI service is asked at start; the exit asks through the
// bridge's confirmation message box; the object properties dialog runs through its events handler,
// whose handbook buttons come back as WM_COMMAND. The splash lives in the bridge's splash-screen slot
// until the main window is up; the executable shortcuts map lives in its shortcuts-map slot and
// turns the window's key presses into commands. Each call logs its result.
extern alias dialogs;

using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;
using GuiElements.Commands;
using GuiElements.Common.Shortcuts;
using GuiElements.GuiSettings;
using GuiElements.Dialogs;
using GuiElements.Dialogs.CustomDialogs;
using Bridge = dialogs::Module1;
using NativeHost = dialogs::NativeCAD.NativeHost;

namespace CADHost
{
    public unsafe partial class Host
    {
        // The CAD program's command numbers of the object properties dialog and its two handbooks.
        private const uint ID_OBJECT_PROPERTIES = 0x8101;
        private const uint ID_DENSITY_HANDBOOK = 0x8102;
        private const uint ID_MIS_HANDBOOK = 0x8103;

        private static dialogs::SplashScreenHandle* _splash;
        private dialogs::ShortcutsMapHandle* _shortcutsMap;

        /// <summary>At start, before the UI description is loaded: the splash in the bridge's slot.</summary>
        public static void ShowSplash()
        {
            _splash = Bridge.AllocSplashScreenHandle((dialogs::SplashScreenHandle*)NativeMemory.AllocZeroed((nuint)sizeof(dialogs::SplashScreenHandle)));
            Bridge.SetSplashScreen(_splash, new GuiElements.SplashScreen.SplashScreen(ProductInfo.ProductName, ProductInfo.Version.ToString(), ProductInfo.BuildInfo, !Environment.Is64BitProcess, true));
            Bridge.GetSplashScreen(_splash).Show();
        }

        /// <summary>When the main window is up: the splash closes and its slot is freed.</summary>
        public static void CloseSplash()
        {
            Bridge.GetSplashScreen(_splash).Close();
            Bridge.FreeSplashScreenHandle(_splash);
            NativeMemory.Free(_splash);
        }

        /// <summary>The shortcuts of the main menu, the add-on applications and the user's utilities that are bound to a key.</summary>
        private void FillShortcuts()
        {
            ExecutableShortcutsMap map = Bridge.GetShortcutsMap(_shortcutsMap);
            map.Clear();
            map.AddMenuShortcuts(MainMenuId);
            map.AddAppShortcuts();
            map.AddUtilShortcuts();
        }

        private void StartBridge()
        {
            NativeHost.WindowProc = m =>
            {
                Log("WindowProc", string.Format("0x{0:X4}, 0x{1:X}, {2}", m.Msg, m.WParam, m.LParam));
                if (m.Msg == WM_COMMAND)
                {
                    RunCommand(new CommandParams(WM_COMMAND, (uint)m.WParam, m.LParam, CommandParams.BraverioAppId, MessageTargetEnum.window));
                    // Back in the command it was shown for, the return button goes.
                    if (_layoutManager.ReturnCommand.Command?.WParam == (uint)m.WParam)
                        fixed (char* none = "")
                            Bridge.ShowReturnButtonForCommand((dialogs::App*)Bridge.GuiApp(), 0, (ushort*)none);
                }
                return 0;
            };
            ComponentDispatcher.ThreadIdle += (s, e) => NativeHost.Pump();

            // The executable shortcuts map, in the slot the bridge hands it out from; a key press
            // that matches a shortcut runs its command.
            _shortcutsMap = (dialogs::ShortcutsMapHandle*)NativeMemory.AllocZeroed((nuint)sizeof(dialogs::ShortcutsMapHandle));
            *(long*)_shortcutsMap = GCHandle.ToIntPtr(GCHandle.Alloc(new ExecutableShortcutsMap())).ToInt64();
            FillShortcuts();
            _window.KeyDown += e =>
            {
                var command = Bridge.GetShortcutsMap(_shortcutsMap).GetExecuteCommand(KeyInterop.VirtualKeyFromKey(e.Key == Key.System ? e.SystemKey : e.Key));
                if (command != null)
                {
                    e.Handled = true;
                    PostCommand(command);
                }
            };

            var app = (dialogs::App*)Bridge.GuiApp();
            Log("GuiApp", ((IntPtr)app).ToString("X"));
            Log("IsTestModeEnabled", Bridge.IsTestModeEnabled(app).ToString());
            Log("IsOverlayModeEnabled", Bridge.IsOverlayModeEnabled(app).ToString());
            fixed (char* header = "Свойства объекта")
                Bridge.ShowReturnButtonForCommand(app, ID_OBJECT_PROPERTIES, (ushort*)header);
            Log("ShowReturnButtonForCommand", _layoutManager.ReturnCommand.Header + ", " + _layoutManager.ReturnCommand.Visibility);
        }

        /// <summary>A command of the UI reaches the main frame through the bridge's posted WM_COMMAND.</summary>
        private void PostCommand(CommandParams command)
        {
            if (command == null || command.Message != WM_COMMAND)
                return;
            new dialogs::CommandHandler(command.WParam).Post();
            Log("Post", "WM_COMMAND 0x" + command.WParam.ToString("X"));
        }

        private bool ConfirmExit()
        {
            dialogs::DialogResultButton result;
            fixed (char* caption = "Выход", message = "Завершить работу программы?", yes = "Да", no = "Нет", cancel = "")
            {
                result = Bridge.ShowConfirmationDialog(null, (ushort*)caption, (ushort*)message, (ushort*)yes, (ushort*)no, (ushort*)cancel, 0, (dialogs::HWND__*)new WindowInteropHelper(_window).Handle);
            }
            Log("ShowConfirmationDialog", result.ToString());
            return result == dialogs::DialogResultButton.IDYES;
        }

        /// <summary>As the native dialog wrapper does: the dialog, its events handler connected to the wrapper, a modal run.</summary>
        private void ShowObjectProperties()
        {
            var owner = (dialogs::ObjectPropertiesDlgWPF*)NativeMemory.AllocZeroed((nuint)sizeof(dialogs::ObjectPropertiesDlgWPF));
            owner->frame.Target = new ObjectPropertiesDlg();
            owner->densityHandbookCmd = ID_DENSITY_HANDBOOK;
            owner->misHandbookCmd = ID_MIS_HANDBOOK;
            var handler = new dialogs::dialogs.ObjectPropertiesDialogEventsHandler();
            handler.Connect(owner);

            var builder = new DialogBuilder();
            builder.SetContent(owner->Frame);
            builder.SetCaption("Свойства объекта");
            builder.SetPositiveButton("OK", true);
            builder.SetCancelButton("Отмена", false, true);
            Log("ObjectPropertiesDlg", builder.ShowDialog(new WindowInteropHelper(_window).Handle).ToString());

            handler.Disconnect();
            owner->frame.Target = null;
            NativeMemory.Free(owner);
        }
    }
}
