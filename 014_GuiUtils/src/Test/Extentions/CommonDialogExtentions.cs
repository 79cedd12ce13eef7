/*
 * Wraps the save and open file dialogs for record and playback tests. During playback no dialog is
 * shown: if the next queued action has the matching type, it is consumed, its first path becomes
 * FileName and OK is returned; otherwise Cancel is returned and nothing is consumed. Outside
 * playback the real dialog runs, and in test mode the resulting FileName is recorded whatever the
 * dialog returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GuiUtils.TestModels;

namespace GuiUtils.Test.Extentions
{
    public static class CommonDialogExtentions
    {
        public static DialogResult TestableShowDialog(this SaveFileDialog dialog, IWin32Window owner = null)
        {
            if (Player.Instance.Playing)
            {
                if (Player.Instance.Test.CheckNextType(typeof(SaveFilesAction)))
                {
                    var saveAction = Player.Instance.Test.GetNext() as SaveFilesAction;
                    // FirstOrDefault gives null when the recorded list is empty, which then
                    // becomes FileName.
                    dialog.FileName = saveAction.PathListForPlay.FirstOrDefault();
                    return DialogResult.OK;
                }
                return DialogResult.Cancel;
            }
            var result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
            if (TestModel.IsTestMode)
            {
                // Recorded even when the user cancelled, using whatever FileName holds at that
                // point.
                Recorder.Instance.AddFilesSavedAction(
                    new List<string> { dialog.FileName }, 0, 0);
            }
            return result;
        }

        public static DialogResult TestableShowDialog(this OpenFileDialog dialog, IWin32Window owner = null)
        {
            if (Player.Instance.Playing)
            {
                if (Player.Instance.Test.CheckNextType(typeof(OpenFilesAction)))
                {
                    var openAction = Player.Instance.Test.GetNext() as OpenFilesAction;
                    dialog.FileName = openAction.PathListForPlay.FirstOrDefault();
                    return DialogResult.OK;
                }
                return DialogResult.Cancel;
            }

            var result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
            if (TestModel.IsTestMode)
            {                
                // Same recording rule as for saving: it does not depend on the dialog result.
                Recorder.Instance.AddFilesOpenedAction(new List<string> { dialog.FileName }, 0, string.Empty);
            }
            return result;
        }
    }
}
