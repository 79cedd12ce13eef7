/*
 * Picks the data template for a table cell from its cell type. All six templates are loaded once,
 * in the constructor, from the RCTCellDataTemplates.xaml resource dictionary in the GuiElements
 * assembly. SelectTemplate maps each RCTableCellType to its template. Items that are not cell
 * models, or whose type has no case, fall back to the base selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTDataTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _comboCellTemplate;
        private DataTemplate _checkCellTemplate;
        private DataTemplate _buttonCellTemplate;
        private DataTemplate _textCellTemplate;
        private DataTemplate _intCellTemplate;
        private DataTemplate _doubleCellTemplate;

        public RCTDataTemplateSelector()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // Setting Source loads the dictionary at once. A key that is missing leaves that
            // template field null, and cells of the matching type then get a null template.
            resourceDictionary.Source = new Uri("/GuiElements;component/UIControls/ReportConfigTable/RCTCellDataTemplates.xaml", UriKind.RelativeOrAbsolute);

            _comboCellTemplate = resourceDictionary["ComboCellTemplate"] as DataTemplate;
            _checkCellTemplate = resourceDictionary["CheckCellTemplate"] as DataTemplate;
            _buttonCellTemplate = resourceDictionary["ButtonCellTemplate"] as DataTemplate;
            _textCellTemplate = resourceDictionary["TextCellTemplate"] as DataTemplate;
            _intCellTemplate = resourceDictionary["IntCellTemplate"] as DataTemplate;
            _doubleCellTemplate = resourceDictionary["DoubleCellTemplate"] as DataTemplate;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            RCTCellModel cellModel = item as RCTCellModel;
            if (cellModel != null)
            {
                // The type comes from the cell's row, so a text cell model placed in a row whose
                // CellsType is Check gets the check template.
                switch (cellModel.CellType)
                {
                    case RCTableCellType.Combo:
                        return _comboCellTemplate;
                    case RCTableCellType.Check:
                        return _checkCellTemplate;
                    case RCTableCellType.Button:
                        return _buttonCellTemplate;
                    case RCTableCellType.Text:
                        return _textCellTemplate;
                    case RCTableCellType.Int:
                        return _intCellTemplate;
                    case RCTableCellType.Double:
                        return _doubleCellTemplate;
                }
            }
            // The base DataTemplateSelector returns null, which leaves the container to its
            // default presentation.
            return base.SelectTemplate(item, container);
        }
    }
}
