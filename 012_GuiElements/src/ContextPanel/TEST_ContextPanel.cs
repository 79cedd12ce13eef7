/*
 * Fills a DataContext's context panel with fixed test buttons, two at the top and three at the
 * bottom. Each button gets an icon glyph and a WmCommandParams value.
 */
using GuiElements.ApplicationModels;
using GuiElements.Commands;

namespace GuiElements.ContextPanel
{
    internal static class TEST_ContextPanel
    {
        public static void CreateContextPanel(DataContext newDc)
        {
            // Buttons appear in the order they are added, and the command values run from 1 to 5
            // across both lists.
            newDc.ContextPanelModel.TopItems.Add(new ContextPanelButtonModel(null) {IconSymbol = char.ConvertFromUtf32(0xE005), Command = new WmCommandParams(0x00001)});
            // This is the only button that sets IsChecked.
            newDc.ContextPanelModel.TopItems.Add(new ContextPanelButtonModel(null) {IconSymbol = char.ConvertFromUtf32(0xE006), Command = new WmCommandParams(0x00002), IsChecked = true});
            newDc.ContextPanelModel.BottomItems.Add(new ContextPanelButtonModel(null) {IconSymbol = char.ConvertFromUtf32(0xE007), Command = new WmCommandParams(0x00003)});
            newDc.ContextPanelModel.BottomItems.Add(new ContextPanelButtonModel(null) {IconSymbol = char.ConvertFromUtf32(0xE008), Command = new WmCommandParams(0x00004)});
            newDc.ContextPanelModel.BottomItems.Add(new ContextPanelButtonModel(null) {IconSymbol = char.ConvertFromUtf32(0xE009), Command = new WmCommandParams(0x00005)});
        }
    }
}
