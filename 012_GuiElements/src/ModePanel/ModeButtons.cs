/*
 * Declares an ItemsControl whose static constructor overrides the default style key, so WPF looks
 * up a theme style keyed to ModeButtons.
 */
using GuiElements.Common.Models;
using GuiElements.Commands;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.ModePanel
{
    public class ModeButtons : ItemsControl
    {
        static ModeButtons()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ModeButtons),
                new FrameworkPropertyMetadata(typeof(ModeButtons)));
        }
    }
}
