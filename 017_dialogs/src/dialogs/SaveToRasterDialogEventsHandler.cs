/*
 * Keeps a pointer to a SaveToRasterDlgWPF owner, stored by Connect only when non-null, and
 * declares handlers for chromaticity, color type, resolution and thin-line changes.
 */
using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class SaveToRasterDialogEventsHandler
	{
		unsafe SaveToRasterDlgWPF* owner_;


		private void ChromaticityChanged(int newIndex, string unis)
		{
		}
		private void ColorTypeChanged(int newIndex, string type)
		{
		}
		private void ResolutionChanged(double newValue)
		{
		}
		private void OnlyThinLinesChanged(bool newValue)
		{
		}

		public SaveToRasterDialogEventsHandler()
		{
		}

		public unsafe void Connect(SaveToRasterDlgWPF* owner)
		{
			if (owner != null)
				owner_ = owner;
		}
	};

}
