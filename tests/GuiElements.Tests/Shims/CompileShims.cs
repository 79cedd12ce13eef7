// Compile shims (test-only). The linked GuiElements files name these WPF, WinForms and GuiElements
// types; each shim has the same full name and only the members those files use. They do no work
// of their own beyond what the tests need to reach the linked code; the real types stay in
// 012_GuiElements, 014_GuiUtils and the Windows desktop runtime.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows
{
    public enum MessageBoxResult { None }

    // FilePath.ShowConfigErrorMessage (shown only in prerelease builds).
    public static class MessageBox
    {
        public static MessageBoxResult Show(string text, string caption) => MessageBoxResult.None;
    }
}

namespace System.Windows.Input
{
    // KeyShortcut: the keys it names itself, and a few plain keys (their text is their name).
    public enum Key { None, Back, Capital, Delete, Return, A, O, S, Z, F5, Add, Subtract, Multiply, Divide, Oem1, Oem2, Oem3, Oem4, Oem5, Oem6, Oem7, Oem102, OemComma, OemPeriod, OemPlus, OemMinus }

    [Flags]
    public enum ModifierKeys { None = 0, Alt = 1, Control = 2, Shift = 4 }

    public static class KeyInterop
    {
        public static int VirtualKeyFromKey(Key key) => (int)key;
        public static Key KeyFromVirtualKey(int virtualKey) => (Key)virtualKey;
    }

    public class KeyConverter
    {
        public object ConvertFromString(string text) => Enum.Parse<Key>(text);
    }
}

namespace System.Windows.Forms
{
    public class KeysConverter
    {
        public string ConvertToString(object virtualKey) => ((System.Windows.Input.Key)(int)virtualKey).ToString();
    }
}

namespace GuiUtils
{
    // ResourcesData.Patch (registry).
    public class WinAPI
    {
        public static System.Version GetWorkspacePatchedVersion(string appDataName) => null;
        public static void SetWorkspacePatchedVersion(string appDataName, System.Version version) { }
    }
}

namespace GuiResources
{
    // The resource store and the real-command registry of ResourcesManager (the rest of it is WPF).
    public static class ResourcesManager
    {
        public static ResourcesData ResourcesData { get; } = new ResourcesData();
        public static Dictionary<string, RealCommand> RealCommands { get; } = new Dictionary<string, RealCommand>();
    }
}

namespace GuiElements
{
    public class App
    {
        internal static bool IsTesting => false;
    }
}

namespace GuiElements.ApplicationCommands
{
    // ShortcutsMap.Reset.
    public static class GuiCommands
    {
        public static Command ProcessMainMenuChanged { get; } = new Command();

        public class Command
        {
            public void Execute() { }
        }
    }
}

namespace GuiElements.ToolBarTray.Model
{
    // ToolBarDescription.Update.
    public class ToolBarSegmentModel
    {
        public int ColumnsCount { get; set; }
        public bool IsCompressed { get; set; }
        public bool IsManualResizeAllowed { get; set; }
        public List<ToolBarItemModel> Items { get; } = new List<ToolBarItemModel>();
    }

    public class ToolBarItemModel
    {
        public string ResourceId { get; set; }
    }
}

namespace GuiElements.Common.Models
{
    // PanelSettingsSerializer: a panel model with a settings menu; NumericGroupModel: its change notices.
    public abstract class BaseModel
    {
        protected void NotifyPropertyChanged(string propertyName = "") { }
    }

    public class MenuItem
    {
        public GuiElements.Commands.CommandParams Command { get; set; }
        public bool IsChecked { get; set; }
    }
}

namespace GuiElements.Common
{
    internal interface IMenuProvider
    {
        ReadOnlyObservableCollection<Models.MenuItem> MenuItems { get; }
    }

    public interface ILayoutObject
    {
        string LayoutObjectID { get; set; }
    }

    // NumericGroupModel.
    public interface ISuspendableEvent
    {
        void DisableEvent();
        void EnableEvent();
        bool IsEnableEvent();
        bool EventsAllowed { get; set; }
    }
}
