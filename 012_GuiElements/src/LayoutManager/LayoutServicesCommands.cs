using GuiElements.UICustomization;

namespace GuiElements.LayoutManager
{
    /// <summary>
    /// WParam of the UI configuration menu commands. UICustomization reads the WParam of these
    /// commands as UICustomizeEnum, so the values are the matching UICustomizeEnum actions.
    /// </summary>
    public enum LayoutServicesCommands
    {
        SaveLayoutConfigurationToFile = (int)UICustomizeEnum.Save,
        LoadLayoutConfigurationFromFile = (int)UICustomizeEnum.Load,
        RevertLayoutToDefault = (int)UICustomizeEnum.Reset
    }
}
