/*
 * Shows a borderless window that runs a Windows Installer package, either installing or
 * uninstalling it, and reports how it is going. On load, a one-second timer fires once and calls
 * Install with the shared installation object Program.pi. Install checks a few preconditions,
 * removes the previous version and then calls InstallProduct with external UI routed to
 * MessageRecordHandler. That handler updates the label and progress bar through Invoke, shows
 * error boxes and opens the files-in-use dialog. Results go back through Program.ExitCode and
 * Program.filesinuse, and the window can be dragged by its header because it has no title bar.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Welletec.GARVANEX.DiagnosticService.Setup
{
	public class MainForm : Form
	{
		/// <summary>
		/// Cursor and form positions captured on mouse-down; each move offsets the form by how far
		/// the cursor has travelled since then.
		/// </summary>
		private Point dragCursorPoint;

		private Point dragFormPoint;

		/// <summary>
		/// Set when a progress reset record arrives, so step records that come before any reset are
		/// ignored.
		/// </summary>
		private bool progressbarinuse;

		private System.Windows.Forms.Timer timer_load;

		private ImageList imageList_Form;

		private Panel panel_MainForm;

		private TableLayoutPanel tableLayoutPanel;

		private Panel panel_Head;

		private Button btn_Close;

		private Panel panel_Bottom;

		private Label label_Copyright;

		private Button button_cancel;

		private Label label_Head;

		private Panel panel_Delimiter;

		private Panel panel_Main;

		private Label label_Progress;

		private ProgressBar progressBar;

		private bool dragging = false;

		private IContainer components = null;

		public MainForm()
		{
			InitializeComponent();
			label_Progress.Text = "Подготовка...";
		}

		/// <summary>
		/// The delay lets the form appear before Install blocks the message loop inside the tick
		/// handler.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			timer_load.Interval = 1000;
			timer_load.Start();
		}

		private void timer_load_Tick(object sender, EventArgs e)
		{
			// Stopped first so the tick runs only once, even though Install takes longer than the
			// interval.
			timer_load.Stop();
			button_cancel.Enabled = false;
			Install(Program.pi);
		}

		private void SetLabelProgressTextUI(string text)
		{
			label_Progress.Text = text;
		}

		/// <summary>
		/// Both close paths call Delete on the shared installation object before the form closes.
		/// </summary>
		private void button_cancel_Click(object sender, EventArgs e)
		{
			btn_Close.Enabled = false;
			progressBar.Style = ProgressBarStyle.Continuous;
			progressBar.Visible = true;
			Program.pi.Delete();
			Close();
		}

		private void btn_Close_Click(object sender, EventArgs e)
		{
			Program.pi.Delete();
			Close();
		}

		private void panel_Head_MouseDown(object sender, MouseEventArgs e)
		{
			dragging = true;
			dragCursorPoint = Cursor.Position;
			dragFormPoint = base.Location;
		}

		/// <summary>
		/// Example: press with the cursor at (100,100) and the form at (500,300), then move the
		/// cursor to (130,110); the delta is (30,10), so the form moves to (530,310).
		/// </summary>
		private void panel_Head_MouseMove(object sender, MouseEventArgs e)
		{
			if (dragging)
			{
				Point point = Point.Subtract(Cursor.Position, new Size(dragCursorPoint));
				base.Location = Point.Add(dragFormPoint, new Size(point));
			}
		}

		private void panel_Head_MouseUp(object sender, MouseEventArgs e)
		{
			dragging = false;
		}

		/// <summary>
		/// The title label covers much of the header, so its mouse events are forwarded to keep
		/// dragging working over the text.
		/// </summary>
		private void label_Head_MouseDown(object sender, MouseEventArgs e)
		{
			panel_Head_MouseDown(this, e);
		}

		private void label_Head_MouseMove(object sender, MouseEventArgs e)
		{
			panel_Head_MouseMove(this, e);
		}

		private void label_Head_MouseUp(object sender, MouseEventArgs e)
		{
			panel_Head_MouseUp(this, e);
		}

		/// <summary>
		/// Checks run in order: nothing to uninstall, then a pending restart (exit code 3010), then
		/// whether the package applies; only then is the old version removed and the product
		/// installed. Returns true on success or when the same version is already present.
		/// </summary>
		internal bool Install(MsiInstallation Msi)
		{
			if (!Msi.IsInstalled && Program.Uninstall)
			{
				label_Progress.Text = "Программа не установлена. Удаление не требуется.";
				progressBar.Visible = false;
				button_cancel.Text = "Закрыть";
				button_cancel.Enabled = true;
				return false;
			}
			PendingRestartSource restartPending = MsiInstallation.GetRestartPending();
			if (restartPending != 0)
			{
				Program.ExitCode = 3010;
				label_Progress.Text = $"Установка завершена с ошибкой:\n\"Требуется перезагрузка компьютера.\"\n\nПричина:\n\"{EnumExtensions.ToName(restartPending)}\"";
				progressBar.Visible = false;
				button_cancel.Text = "Закрыть";
				button_cancel.Enabled = true;
				return false;
			}
			try
			{
				if (Msi.IsApplicable)
				{
					// A nonzero result from UnistallOldVersion is reported as 3010, not passed on
					// as is.
					Program.ExitCode = Msi.UnistallOldVersion();
					if (Program.ExitCode != 0)
					{
						Program.ExitCode = 3010;
						label_Progress.Text = $"Установка завершена с ошибкой:\n\"Требуется перезагрузка компьютера.\"\n\nПричина:\n\"{"Невозможно обновить предыдущую версию."}\"";
						progressBar.Visible = false;
						button_cancel.Text = "Закрыть";
						button_cancel.Enabled = true;
						return false;
					}
					Installer.SetInternalUI(InstallUIOptions.Silent);
					ExternalUIRecordHandler externalUIRecordHandler = MessageRecordHandler;
					Installer.SetExternalUI(externalUIRecordHandler, InstallLogModes.FatalExit | InstallLogModes.Error | InstallLogModes.Warning | InstallLogModes.User | InstallLogModes.Info | InstallLogModes.ResolveSource | InstallLogModes.OutOfDiskSpace | InstallLogModes.ActionStart | InstallLogModes.ActionData | InstallLogModes.CommonData | InstallLogModes.PropertyDump | InstallLogModes.Verbose | InstallLogModes.ExtraDebug | InstallLogModes.LogOnlyOnError | InstallLogModes.FilesInUse | InstallLogModes.RMFilesInUse);
					// The verbose log is written next to the package file, named with the product
					// version, and overwritten on every run.
					Installer.EnableLog(InstallLogModes.PropertyDump | InstallLogModes.Verbose, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Msi.Database), "Welletec.GARVANEX.DiagnosticService_" + Msi.ProductVersion + "_Install.log"), append: false, flushEveryLine: false);
					Installer.InstallProduct(Msi.Database, Msi.Arguments);
					label_Progress.Text = ((!Program.Uninstall) ? "Установка завершена успешно." : "Удаление завершено успешно.");
				}
				else
				{
					label_Progress.Text = "Установка не требуется, продукт той же версии уже установлен.";
				}
				return true;
			}
			catch (Exception ex)
			{
				InstallerException installerException = ex as InstallerException;
				// Uses the installer error code when one is present and nonzero; otherwise it uses
				// the HRESULT that matches the exception.
				Program.ExitCode = (installerException != null && installerException.ErrorCode != 0) ? installerException.ErrorCode : Marshal.GetHRForException(ex);
				MessageBox.Show(ex.Message, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				label_Progress.Text = "Установка завершена с ошибкой: " + ex.Message;
				return false;
			}
			finally
			{
				// Runs on every path, including the early returns inside the try, to switch
				// logging off, restore the default installer UI and leave the close button
				// enabled.
				Installer.EnableLog(InstallLogModes.None, null);
				Installer.SetInternalUI(InstallUIOptions.Default);
				progressBar.Visible = false;
				button_cancel.Text = "Закрыть";
				button_cancel.Enabled = true;
				if (Installer.RebootRequired)
				{
					MessageBox.Show(this, "Рекомендуется перезагрузка компьютера.", "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// In Windows Installer reset records, direction 1 means backward, so the bar counts down
		/// by using a negative step.
		/// </summary>
		private void ProgressBarResetUI(int total, int direction)
		{
			progressBar.Maximum = total;
			progressBar.Value = 0;
			if (direction == 1)
			{
				progressBar.Step = -1;
			}
			else
			{
				progressBar.Step = 1;
			}
		}

		/// <summary>
		/// Moves the value by ticks in the direction of Step and drops any move that would leave
		/// the range. Example: with Maximum 100, Value 95 and ticks 10, the result 105 is out of
		/// range and the bar stays at 95.
		/// </summary>
		private void ProgressBarPerformStepUI(int ticks)
		{
			int value = ((progressBar.Step <= 0) ? (progressBar.Value - ticks) : (progressBar.Value + ticks));
			if (value >= 0 && value <= progressBar.Maximum)
			{
				progressBar.Value = value;
			}
		}

		private void SetActionTextMessageUI(string message)
		{
			label_Progress.Text = message;
		}

		private Microsoft.Deployment.WindowsInstaller.MessageResult FilesInUseDialog(Microsoft.Deployment.WindowsInstaller.Record MessageRecord)
		{
			try
			{
				Program.filesinuse.Clear();
				// Reads every second field starting at 2. It skips empty entries and the entry
				// equal to this form's own Text, so the installer window itself is not listed.
				for (int i = 2; i <= MessageRecord.FieldCount; i += 2)
				{
					if (MessageRecord[i].ToString().Length > 0 && !MessageRecord[i].ToString().Equals(Text))
					{
						Program.filesinuse.Add(MessageRecord[i].ToString());
					}
				}
				if (Program.filesinuse.Count > 0)
				{
					Form filesInUseForm = new DTFFilesInUse();
					// Retry from the dialog is passed to the installer as Retry, and any other
					// result as Cancel. If no files are listed or an exception occurs, OK is
					// returned.
					if (DialogResult.Retry == filesInUseForm.ShowDialog())
					{
						return Microsoft.Deployment.WindowsInstaller.MessageResult.Retry;
					}
					return Microsoft.Deployment.WindowsInstaller.MessageResult.Cancel;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return Microsoft.Deployment.WindowsInstaller.MessageResult.OK;
		}

		private Microsoft.Deployment.WindowsInstaller.MessageResult MessageRecordHandler(InstallMessage MessageType, Microsoft.Deployment.WindowsInstaller.Record MessageRecord, Microsoft.Deployment.WindowsInstaller.MessageButtons Buttons, Microsoft.Deployment.WindowsInstaller.MessageIcon Icons, Microsoft.Deployment.WindowsInstaller.MessageDefaultButton DefaultButton)
		{
			switch (MessageType)
			{
			case InstallMessage.ActionStart:
			{
				try
				{
					// UI updates go through Invoke, and failures are swallowed so that a UI error
					// does not break message handling during the install.
					Invoke(new SetActionTextMessageUICallback(SetActionTextMessageUI), MessageRecord.GetString(2));
				}
				catch (Exception)
				{
				}
				break;
			}
			case InstallMessage.Error:
				// The casts rely on the installer and WinForms button, default-button and result
				// enums sharing numeric values.
				return (Microsoft.Deployment.WindowsInstaller.MessageResult)MessageBox.Show(MessageRecord.ToString(), "Ошибка!", (MessageBoxButtons)Buttons, MessageBoxIcon.Hand, (MessageBoxDefaultButton)DefaultButton);
			case InstallMessage.FilesInUse:
				return FilesInUseDialog(MessageRecord);
			case InstallMessage.Progress:
			{
				if (MessageRecord == null || MessageRecord.FieldCount <= 0)
				{
					break;
				}
				// Field 1 gives the progress record type: 0 resets the bar with the total and
				// direction in fields 2 and 3. Types 1 and 2 both advance it by field 2, and type
				// 3 is ignored.
				switch (MessageRecord.GetInteger(1))
				{
				case 0:
				{
					progressbarinuse = true;
					try
					{
						Invoke(new ProgressBarReset(ProgressBarResetUI), MessageRecord.GetInteger(2), MessageRecord.GetInteger(3));
					}
					catch (Exception)
					{
					}
					break;
				}
				case 1:
				{
					if (!progressbarinuse)
					{
						break;
					}
					try
					{
						Invoke(new ProgressBarPerformStep(ProgressBarPerformStepUI), MessageRecord.GetInteger(2));
					}
					catch (Exception)
					{
					}
					break;
				}
				case 2:
				{
					if (!progressbarinuse)
					{
						break;
					}
					try
					{
						Invoke(new ProgressBarPerformStep(ProgressBarPerformStepUI), MessageRecord.GetInteger(2));
					}
					catch (Exception)
					{
					}
					break;
				}
				case 3:
					break;
				}
				break;
			}
			}
			return Microsoft.Deployment.WindowsInstaller.MessageResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Welletec.GARVANEX.DiagnosticService.Setup.MainForm));
			this.timer_load = new System.Windows.Forms.Timer(this.components);
			this.imageList_Form = new System.Windows.Forms.ImageList(this.components);
			this.panel_MainForm = new System.Windows.Forms.Panel();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.panel_Head = new System.Windows.Forms.Panel();
			this.label_Head = new System.Windows.Forms.Label();
			this.btn_Close = new System.Windows.Forms.Button();
			this.panel_Bottom = new System.Windows.Forms.Panel();
			this.label_Copyright = new System.Windows.Forms.Label();
			this.button_cancel = new System.Windows.Forms.Button();
			this.panel_Delimiter = new System.Windows.Forms.Panel();
			this.panel_Main = new System.Windows.Forms.Panel();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.label_Progress = new System.Windows.Forms.Label();
			this.panel_MainForm.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
			this.panel_Head.SuspendLayout();
			this.panel_Bottom.SuspendLayout();
			this.panel_Main.SuspendLayout();
			base.SuspendLayout();
			this.timer_load.Tick += new System.EventHandler(timer_load_Tick);
			this.imageList_Form.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList_Form.ImageStream");
			this.imageList_Form.TransparentColor = System.Drawing.Color.White;
			this.imageList_Form.Images.SetKeyName(0, "Close_Dark.bmp");
			this.imageList_Form.Images.SetKeyName(1, "WindowClose.png");
			this.imageList_Form.Images.SetKeyName(2, "Close.png");
			this.panel_MainForm.BackColor = System.Drawing.Color.White;
			this.panel_MainForm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_MainForm.Controls.Add(this.tableLayoutPanel);
			this.panel_MainForm.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_MainForm.Location = new System.Drawing.Point(0, 0);
			this.panel_MainForm.Margin = new System.Windows.Forms.Padding(2);
			this.panel_MainForm.Name = "panel_MainForm";
			this.panel_MainForm.Size = new System.Drawing.Size(498, 306);
			this.panel_MainForm.TabIndex = 0;
			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.Controls.Add(this.panel_Head, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.panel_Bottom, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.panel_Delimiter, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.panel_Main, 0, 2);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 4;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47f));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1f));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 57f));
			this.tableLayoutPanel.Size = new System.Drawing.Size(496, 304);
			this.tableLayoutPanel.TabIndex = 0;
			this.panel_Head.Controls.Add(this.label_Head);
			this.panel_Head.Controls.Add(this.btn_Close);
			this.panel_Head.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Head.Location = new System.Drawing.Point(0, 0);
			this.panel_Head.Margin = new System.Windows.Forms.Padding(0);
			this.panel_Head.Name = "panel_Head";
			this.panel_Head.Size = new System.Drawing.Size(496, 47);
			this.panel_Head.TabIndex = 0;
			this.panel_Head.MouseDown += new System.Windows.Forms.MouseEventHandler(panel_Head_MouseDown);
			this.panel_Head.MouseMove += new System.Windows.Forms.MouseEventHandler(panel_Head_MouseMove);
			this.panel_Head.MouseUp += new System.Windows.Forms.MouseEventHandler(panel_Head_MouseUp);
			this.label_Head.AutoSize = true;
			this.label_Head.BackColor = System.Drawing.Color.Transparent;
			this.label_Head.Font = new System.Drawing.Font("Arial", 19.8f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			this.label_Head.ForeColor = System.Drawing.Color.FromArgb(38, 146, 131);
			this.label_Head.Location = new System.Drawing.Point(3, 6);
			this.label_Head.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label_Head.Name = "label_Head";
			this.label_Head.Size = new System.Drawing.Size(290, 32);
			this.label_Head.TabIndex = 29;
			this.label_Head.Text = "Программа установки";
			this.label_Head.MouseDown += new System.Windows.Forms.MouseEventHandler(label_Head_MouseDown);
			this.label_Head.MouseMove += new System.Windows.Forms.MouseEventHandler(label_Head_MouseMove);
			this.label_Head.MouseUp += new System.Windows.Forms.MouseEventHandler(label_Head_MouseUp);
			this.btn_Close.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btn_Close.BackColor = System.Drawing.Color.Transparent;
			this.btn_Close.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btn_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btn_Close.FlatAppearance.BorderSize = 0;
			this.btn_Close.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DarkGray;
			this.btn_Close.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
			this.btn_Close.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btn_Close.ImageKey = "WindowClose.png";
			this.btn_Close.ImageList = this.imageList_Form;
			this.btn_Close.Location = new System.Drawing.Point(470, 5);
			this.btn_Close.Margin = new System.Windows.Forms.Padding(0);
			this.btn_Close.Name = "btn_Close";
			this.btn_Close.Size = new System.Drawing.Size(16, 16);
			this.btn_Close.TabIndex = 28;
			this.btn_Close.UseVisualStyleBackColor = false;
			this.btn_Close.Click += new System.EventHandler(btn_Close_Click);
			this.panel_Bottom.BackColor = System.Drawing.Color.LightGray;
			this.panel_Bottom.Controls.Add(this.label_Copyright);
			this.panel_Bottom.Controls.Add(this.button_cancel);
			this.panel_Bottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Bottom.Location = new System.Drawing.Point(0, 247);
			this.panel_Bottom.Margin = new System.Windows.Forms.Padding(0);
			this.panel_Bottom.Name = "panel_Bottom";
			this.panel_Bottom.Size = new System.Drawing.Size(496, 57);
			this.panel_Bottom.TabIndex = 25;
			this.label_Copyright.AutoSize = true;
			this.label_Copyright.BackColor = System.Drawing.Color.Transparent;
			this.label_Copyright.Font = new System.Drawing.Font("Segoe UI", 7.2f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			this.label_Copyright.ForeColor = System.Drawing.Color.Black;
			this.label_Copyright.Location = new System.Drawing.Point(158, 4);
			this.label_Copyright.Name = "label_Copyright";
			this.label_Copyright.Size = new System.Drawing.Size(191, 12);
			this.label_Copyright.TabIndex = 23;
			this.label_Copyright.Text = $"© {DateTime.Now.Year} ООО «Пример-Софт»";
			this.button_cancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.button_cancel.BackColor = System.Drawing.Color.White;
			this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_cancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DarkGray;
			this.button_cancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
			this.button_cancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button_cancel.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			this.button_cancel.ForeColor = System.Drawing.Color.Black;
			this.button_cancel.Location = new System.Drawing.Point(391, 16);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.Size = new System.Drawing.Size(89, 24);
			this.button_cancel.TabIndex = 28;
			this.button_cancel.Text = "Отмена";
			this.button_cancel.UseVisualStyleBackColor = false;
			this.button_cancel.Click += new System.EventHandler(button_cancel_Click);
			this.panel_Delimiter.BackColor = System.Drawing.Color.DarkGray;
			this.panel_Delimiter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Delimiter.Location = new System.Drawing.Point(2, 47);
			this.panel_Delimiter.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.panel_Delimiter.Name = "panel_Delimiter";
			this.panel_Delimiter.Size = new System.Drawing.Size(492, 1);
			this.panel_Delimiter.TabIndex = 26;
			this.panel_Main.Controls.Add(this.progressBar);
			this.panel_Main.Controls.Add(this.label_Progress);
			this.panel_Main.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Main.Location = new System.Drawing.Point(2, 50);
			this.panel_Main.Margin = new System.Windows.Forms.Padding(2);
			this.panel_Main.Name = "panel_Main";
			this.panel_Main.Size = new System.Drawing.Size(492, 195);
			this.panel_Main.TabIndex = 27;
			this.progressBar.Location = new System.Drawing.Point(19, 34);
			this.progressBar.Margin = new System.Windows.Forms.Padding(2);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(454, 8);
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.progressBar.TabIndex = 0;
			this.label_Progress.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			this.label_Progress.Location = new System.Drawing.Point(16, 13);
			this.label_Progress.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label_Progress.Name = "label_Progress";
			this.label_Progress.Size = new System.Drawing.Size(462, 127);
			this.label_Progress.TabIndex = 1;
			this.label_Progress.Text = "Progress";
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(498, 306);
			base.Controls.Add(this.panel_MainForm);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			base.Margin = new System.Windows.Forms.Padding(2);
			base.Name = "MainForm";
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Программа установки";
			base.Load += new System.EventHandler(MainForm_Load);
			this.panel_MainForm.ResumeLayout(false);
			this.tableLayoutPanel.ResumeLayout(false);
			this.panel_Head.ResumeLayout(false);
			this.panel_Head.PerformLayout();
			this.panel_Bottom.ResumeLayout(false);
			this.panel_Bottom.PerformLayout();
			this.panel_Main.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Delegate types matching the UI helper methods, so they can be passed to Invoke with
		/// typed arguments.
		/// </summary>
		private delegate void ProgressBarPerformStep(int ticks);

		private delegate void ProgressBarReset(int total, int direction);

		private delegate void SetActionTextMessageUICallback(string message);

		private delegate void SetLabelProgressText(string text);
	}
}
