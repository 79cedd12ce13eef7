/*
 * Resizes the hosting window's content when the user switches tabs: the panels tab gets a wide
 * size range and the commands tab a narrow one. The width each tab last had is remembered, so
 * switching back restores it.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Common;

namespace GuiElements.ToolBarTray;

/// <summary>
/// Interaction logic for CustomizingModeDlgContent.xaml
/// </summary>
public partial class CustomizingModeDlgContent : UserControl
{
    private double                  _panelsTabWidth    = 1100;
    private double                  _commandsTabWidth  = 500;
    public CustomizingModeDlgContent()
    {
        InitializeComponent();
    }

    private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // SelectionChanged also bubbles up from selectors nested inside the tabs, and only the tab
        // control's own change should resize.
        if (e.Source is not TabControl)
            return;
        RoamingContentControl content = Window.GetWindow(this).Content as RoamingContentControl;
        if (_panelsTab.IsSelected)
        {
            // NaN means the width is automatic, so there is no width to keep. For example, leaving
            // the commands tab at width 450 stores 450 and applies 1100, limited to 900–1700.
            if (!double.IsNaN(content.Width))
                _commandsTabWidth = content.Width;
            content.MinWidth = 900;
            content.Width = _panelsTabWidth;
            content.MaxWidth = 1700;
        }
        else if(_commandsTab.IsSelected)
        {
            if (!double.IsNaN(content.Width))
                _panelsTabWidth = content.Width;
            content.MinWidth = 300;
            content.Width = _commandsTabWidth;
            content.MaxWidth = 600;
        }
    }
}
