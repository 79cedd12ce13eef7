using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Button that starts creating an object; a style key of its own.
    /// </summary>
    public class CreateButton : Button
    {
        static CreateButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CreateButton), new FrameworkPropertyMetadata(typeof(CreateButton)));
        }

        public CreateButton()
        {
        }
    }

    /// <summary>
    /// Button that stops a running operation; a style key of its own.
    /// </summary>
    public class StopButton : Button
    {
        static StopButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StopButton), new FrameworkPropertyMetadata(typeof(StopButton)));
        }

        public StopButton()
        {
        }
    }

    /// <summary>
    /// Flat button drawn as a hyperlink.
    /// </summary>
    public class LinkButton : Button
    {
        static LinkButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinkButton), new FrameworkPropertyMetadata(typeof(LinkButton)));
        }

        public LinkButton()
        {
        }
    }

    /// <summary>
    /// Small menu button of a panel header: a tool button that toggles IsChecked on click, so a
    /// popup can bind its IsOpen to it.
    /// </summary>
    public class UtilityButton : ToolButton
    {
        static UtilityButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UtilityButton), new FrameworkPropertyMetadata(typeof(UtilityButton)));
        }

        public UtilityButton()
        {
            ButtonType = ButtonTypeEnum.Check;
        }
    }

    /// <summary>
    /// Tab control with the product's style.
    /// </summary>
    public class CustomTabControl : TabControl
    {
        static CustomTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTabControl), new FrameworkPropertyMetadata(typeof(CustomTabControl)));
        }

        public CustomTabControl()
        {
        }
    }
}
