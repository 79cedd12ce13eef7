/*
 * Enum mixing layout configuration kinds with menu command and separator codes, all explicitly
 * numbered.
 */
namespace GuiElements.LayoutManager
{
  public enum LayoutConfigEnum
  {
    RibbonStyleDefault = 1,
    Predefined = 3,
    UnsavedConfig = 4,
    UserConfig = 5,
    MenuCommandSave = 1010,
    MenuCommandRename = 1020,
    MenuCommandDelete = 1030,
    Separator = 100010
  }
}
