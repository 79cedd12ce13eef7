using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SnapshotComparator;

namespace GuiUtils.Test
{
    /// <summary>
    /// Splits the main window into the UI parts a test allows: the window itself without its
    /// "Inner" parts (Window.xml) and each allowed part in a file named after its uid.
    /// </summary>
    class PartUIContainer
    {
        private TestOptions _options;
        private readonly Dictionary<string, SnapshotTree> _views = new Dictionary<string, SnapshotTree>();

        public void SetAllowedParts(TestOptions options)
        {
            _options = options;
        }

        public void FillXmlViews(UIElement window)
        {
            _views.Clear();
            VisualTree.IndexVisualTree(window);
            if (_options.IsNameAllow(UidResources.WindowBonesUid))
            {
                var bones = new SnapshotTree(UidResources.WindowBonesUid);
                VisualTree.EnumVisual(window, bones.Root, string.Empty, false);
                _views[NamesOfSnapshots.WindowName.TrimStart('\\')] = bones;
            }
            foreach (var part in FindParts(window))
            {
                var tree = new SnapshotTree(part.GetType().Name);
                VisualTree.EnumVisual(part, tree.Root);
                _views[FileNameOf(part.Uid)] = tree;
            }
            VisualTree.FadeAwayUid(window);
        }

        public void SaveUIParts(string snapshotsDir)
        {
            foreach (var view in _views)
                view.Value.Save(Path.Combine(snapshotsDir, view.Key));
        }

        /// <summary>
        /// Elements whose uid is an allowed part name; a part found once is not searched again
        /// inside.
        /// </summary>
        private IEnumerable<UIElement> FindParts(UIElement element)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                if (!(VisualTreeHelper.GetChild(element, i) is UIElement child))
                    continue;
                if (!string.IsNullOrEmpty(child.Uid) && child.Uid != UidResources.WindowBonesUid && _options.IsNameAllow(child.Uid))
                {
                    yield return child;
                    continue;
                }
                foreach (var part in FindParts(child))
                    yield return part;
            }
        }

        private static string FileNameOf(string uid)
        {
            return new string(uid.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == '|' ? '_' : c).ToArray()) + ".xml";
        }
    }
}
