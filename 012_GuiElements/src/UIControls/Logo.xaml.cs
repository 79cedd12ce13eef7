using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Interaction logic for Logo.xaml
    /// </summary>
    public partial class Logo : UserControl
    {
        /// <summary>
        /// Identifies the <see cref="Logo.IsProtectionMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsProtectionModeProperty = DependencyProperty.Register(nameof(IsProtectionMode), typeof(bool), typeof(Logo), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the protection mode is on.
        /// </summary>
        public bool IsProtectionMode {
            // The property metadata makes the default false.
            get
            {
                // The stored value is a boxed bool, and Convert.ToBoolean unboxes it.
                return Convert.ToBoolean(GetValue(IsProtectionModeProperty));
            }

            set
            {
                SetValue(IsProtectionModeProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Logo" /> class.
        /// </summary>
        public Logo()
        {
            InitializeComponent();
        }
    }
}
