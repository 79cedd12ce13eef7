using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Welletec.GARVANEX.DiagnosticService.Setup;

// Plays the user for the tests: starts the setup program's own Main, prints what its windows show,
// answers any dialog with the answer given as the first argument (retry, cancel or ok) and presses
// "Закрыть" once the main window has finished. The remaining arguments go to the setup program.
static class TestDriver
{
	[STAThread]
	static int Main(string[] args)
	{
		DialogResult answer = (DialogResult)Enum.Parse(typeof(DialogResult), args[0], true);
		var timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) =>
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				if (form is MainForm)
				{
					var close = (Button)form.Controls.Find("button_cancel", true)[0];
					if (close.Enabled && close.Text == "Закрыть" && Application.OpenForms.Count == 1)
					{
						Console.WriteLine("label: " + form.Controls.Find("label_Progress", true)[0].Text);
						close.PerformClick();
					}
				}
				else
				{
					Console.WriteLine("dialog: " + form.Text + ": " + string.Join(" | ", Texts(form)));
					form.DialogResult = answer;
				}
			}
		};
		timer.Start();
		int exitCode = Program.Main(args.Skip(1).ToArray());
		Console.WriteLine("exit: " + exitCode);
		return exitCode;
	}

	static IEnumerable<string> Texts(Control control)
	{
		foreach (Control child in control.Controls)
		{
			if (child is ListBox list)
			{
				foreach (object item in list.Items)
				{
					yield return item.ToString();
				}
			}
			else if (child.Text.Length > 0)
			{
				yield return child.Text;
			}
			foreach (string text in Texts(child))
			{
				yield return text;
			}
		}
	}
}
