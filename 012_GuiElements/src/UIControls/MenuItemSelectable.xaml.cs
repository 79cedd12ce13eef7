using System;
using System.Windows;
using System.Windows.Input;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Menü-Item, von dem dem alle Eintrage eines DropDown-Menüs abgeleitet werden.
    /// </summary>
    public partial class MenuItemSelectable
    {
        /// <summary>
        /// DependencyProperty um den Selected-Zustand in die Ui tranportieren zu können. 
        /// Durch den Setter wird auch ein entsprechender Property-Changed aufruf getriggert, der im Selector entsprechend Reagiert.
        /// </summary>
        public static readonly DependencyProperty IsSelectedExProperty;

        static MenuItemSelectable()
        {
            // The default is false, so an item starts out unselected.
            IsSelectedExProperty = DependencyProperty.Register(nameof(IsSelectedEx), typeof(bool), typeof(MenuItemSelectable), new FrameworkPropertyMetadata(false));
        }

        public MenuItemSelectable()
        {
            InitializeComponent();
        }



        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Hovering gives the item keyboard focus, so arrow keys carry on from the item under
            // the mouse.
            Keyboard.Focus(this);
        }

        public bool IsSelectedEx
        {
            get => Convert.ToBoolean(GetValue(IsSelectedExProperty));
            set => SetValue(IsSelectedExProperty, value);
        }
    }
}
