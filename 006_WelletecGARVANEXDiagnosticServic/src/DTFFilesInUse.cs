using System.Drawing;
using System.Windows.Forms;

namespace Welletec.GARVANEX.DiagnosticService.Setup
{
	// Lists the applications that hold files the installer must replace (Program.filesinuse).
	public class DTFFilesInUse : Form
	{
		public DTFFilesInUse()
		{
			Text = "Файлы используются";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(420, 240);
			var label = new Label
			{
				Text = "Следующие приложения используют файлы, которые нужно обновить. Закройте их и нажмите «Повторить».",
				Location = new Point(12, 9),
				Size = new Size(396, 34)
			};
			var list = new ListBox { Location = new Point(12, 48), Size = new Size(396, 140) };
			list.Items.AddRange(Program.filesinuse.ToArray());
			var retry = new Button { Text = "Повторить", DialogResult = DialogResult.Retry, Location = new Point(232, 200), Size = new Size(85, 26) };
			var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(323, 200), Size = new Size(85, 26) };
			Controls.AddRange(new Control[] { label, list, retry, cancel });
			AcceptButton = retry;
			CancelButton = cancel;
		}
	}
}
