using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiUtils.Test
{
    /// <summary>
    /// Step-mode panel of the player: the scenario's steps (the next one in bold), stepping, run
    /// to the next breakpoint, deleting steps and saving the edited scenario.
    /// </summary>
    public partial class SlowMotionDlg : UserControl
    {
        public SlowMotionDlg()
        {
            InitializeComponent();
            Loaded += (s, e) => ActionsList.ItemsSource = Player.Instance.SlowMotionActions;
        }

        /// <summary>
        /// Set while the scenario has unsaved edits.
        /// </summary>
        public bool IsEnableSave
        {
            get => SaveButton.IsEnabled;
            set => SaveButton.IsEnabled = value;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F6)
            {
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                    Player.Instance.RunToBreakpoint();
                else
                    Player.Instance.PlayNext();
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            Player.Instance.PlayNext();
        }

        private void RunButton_Click(object sender, RoutedEventArgs e)
        {
            Player.Instance.RunToBreakpoint();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (ActionsList.SelectedItem is IAction action)
            {
                Player.Instance.SlowMotionActions.Remove(action);
                Player.Instance.IsScenarioEdited = true;
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Player.Instance.RewriteTestActions();
            Player.Instance.IsScenarioEdited = false;
        }
    }
}
