using System.Windows;
using System.Windows.Controls.Primitives;
using GuiElements.Commands;

namespace GuiElements.UIControls
{
    /// <summary>
    /// The view directions of the orientation drop-down: nine tool buttons (top, left, front,
    /// right, rear, bottom, isometry, dimetry, unfold) in a 3x3 grid. Each SetCmd* gives a
    /// button its command, which the button sends through Property.Command when clicked.
    /// </summary>
    public class ViewOrientation : UniformGrid
    {
        private static readonly string[] _headers =
        {
            "Сверху", "Слева", "Спереди", "Справа", "Сзади", "Снизу", "Изометрия", "Диметрия", "Развёртка"
        };

        private readonly ToolButton[] _buttons = new ToolButton[_headers.Length];

        public ViewOrientation()
        {
            Columns = 3;
            for (int i = 0; i < _headers.Length; i++)
            {
                _buttons[i] = new ToolButton { Header = _headers[i], Content = _headers[i], ToolTip = _headers[i], Margin = new Thickness(1) };
                Children.Add(_buttons[i]);
            }
        }

        public void SetCmdTop(CommandParams command) { SetCmd(0, command); }

        public void SetCmdLeft(CommandParams command) { SetCmd(1, command); }

        public void SetCmdFront(CommandParams command) { SetCmd(2, command); }

        public void SetCmdRight(CommandParams command) { SetCmd(3, command); }

        public void SetCmdRear(CommandParams command) { SetCmd(4, command); }

        public void SetCmdBottom(CommandParams command) { SetCmd(5, command); }

        public void SetCmdIsometry(CommandParams command) { SetCmd(6, command); }

        public void SetCmdDimetry(CommandParams command) { SetCmd(7, command); }

        public void SetCmdUnfold(CommandParams command) { SetCmd(8, command); }

        private void SetCmd(int index, CommandParams command)
        {
            Property.SetCommand(_buttons[index], command);
        }
    }
}
