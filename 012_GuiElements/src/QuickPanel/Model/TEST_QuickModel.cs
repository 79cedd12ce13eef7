using GuiElements.ApplicationModels;

namespace GuiElements.QuickPanel.Model
{
    /// <summary>
    /// Класс-заглушка для обеспечения тестового режима модели для быстрых команд;
    /// </summary>
    internal static class TEST_QuickModel
    {
        /// <summary>
        /// Создать модель
        /// </summary>
        /// <param name="dc">Ссылка на текущий контекст;</param>
        public static void CreateQuickModel(DataContext dc)
        {
            // The panel must be loaded before the model is added to QuickPanelModel.
            dc.InflateQuickPanel("quickPanel_3d");

            QuiPCoordSysModel quiModel = new QuiPCoordSysModel();

            quiModel.Add(new GuiElements.Common.Models.MenuItem(1) { Header = "CK 1" });
            quiModel.Add(new GuiElements.Common.Models.MenuItem(2) { Header = "CK 2" });
            quiModel.Add(new GuiElements.Common.Models.MenuItem(3) { Header = "CK 3" });
            quiModel.Add(new GuiElements.Common.Models.MenuItem(4) { Header = "CK 4" });

            // Selects the entry with id 3, "CK 3"; the value must match one of the ids added
            // above.
            quiModel.CurrrentCoordinateSystem = 3;

            dc.QuickPanelModel.Add(quiModel);
        }
    }
}
