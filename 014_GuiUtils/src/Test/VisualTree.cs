/*
 * Writes visual tree snapshots of the UI to files for comparison in tests. TakeSnapshot first
 * looks for an active dialog; if one exists, only the dialog and popup are saved and false is
 * returned. Otherwise it saves the main window parts, the registered partial elements that the
 * options allow, the popup and optionally the work area. Each partial snapshot gives temporary
 * uids to elements without one, walks the tree writing filtered dependency property values as
 * attributes, saves and then clears those uids. The uid counter, property filter and per-type
 * property cache are shared static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using SnapshotComparator;

namespace GuiUtils.Test
{
    /// <summary>
    /// One element to snapshot: the root node name, the file name relative to the snapshot
    /// directory, and a type that IsAllowSnapshotType checks against the options.
    /// </summary>
    public class SnapshotEntity
    {
        public SnapshotEntity(UIElement element, string rootName, string fileName, SnapshotType type)
        {
            Element = element;
            RootName = rootName;
            FileName = fileName;
            Type = type;
        }

        public UIElement Element { get; }
        public string RootName { get; }
        public string FileName { get; }
        public SnapshotType Type { get; }
    }

    public static class VisualTree
    {
        /// <summary>
        /// Replacing the filter does not clear _propertyCache, so types already cached keep the
        /// properties chosen by the earlier filter.
        /// </summary>
        public static PropertyFilter Filter
        {
            get => _filter;
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                }
            }
        }

        static VisualTree()
        {
            _filter = new PropertyFilter();
            _currentUid = 0;
            _propertyCache = new Dictionary<Type, List<DependencyProperty>>();
        }

        /// <summary>
        /// Returns false when an active dialog was snapshotted instead of the main window, true
        /// after the full set.
        /// </summary>
        public static bool TakeSnapshot(UIElement window, string snapshotsDir, TestOptions options, bool ignoreToolTips = true)
        {
            Directory.CreateDirectory(snapshotsDir);

            if (MakeDialogSnapshot(snapshotsDir))
            {
                return false;
            }

            MakeSnapshotsOfMainWindowElements(window, options, snapshotsDir);
            MakePartialSnapshots(options, snapshotsDir, ignoreToolTips);

            if (options.IsNameAllow(NamesOfSnapshots.WorkAreaName))
            {
                Recorder.Instance.WorkAreaSnapshot(snapshotsDir, options.WorkAreaOptions);
            }

            return true;
        }

        private static bool MakeDialogSnapshot(string snapshotsDir)
        {
            var activeDialog = TestUtil.FindActiveDialog();
            if (activeDialog != null)
            {
                var pathToSnapshot = Path.Combine(snapshotsDir, NamesOfSnapshots.ActiveDialogName);
                PartialSnapshot(activeDialog, "ActiveDialog", pathToSnapshot);
                // The popup taken with a dialog always ignores tooltips, whatever the caller
                // passes.
                PartialSnapshot(TestUtil.FindPopup(true), "Popup", Path.Combine(snapshotsDir, NamesOfSnapshots.PopupName));
                return true;
            }

            // Кто-то извне может предоставить иное окно в качестве активного диалога.
            if (TestUtil.ActiveForeignDialogSnapshotCallback(snapshotsDir))
            {
                return true;
            }
            return false;
        }

        private static void MakeSnapshotsOfMainWindowElements(UIElement window, TestOptions options, string snapshotsDir)
        {
            var parts = new PartUIContainer();
            parts.SetAllowedParts(options);
            parts.FillXmlViews(window);
            parts.SaveUIParts(snapshotsDir);
        }

        private static void MakePartialSnapshots(TestOptions options, string snapshotsDir, bool ignoreToolTips = true)
        {
            // The callbacks run before ElementsForSnapshots is read.
            RequestCallBacks();

            foreach (var element in TestUtil.ElementsForSnapshots)
            {
                // Entries with a null value are skipped without error.
                if (element.Value == null)
                {
                    continue;
                }

                if (IsAllowSnapshotType(element.Value.Type, options))
                {
                    PartialSnapshot(
                        element.Value.Element,
                        element.Value.RootName,
                        Path.Combine(snapshotsDir, element.Value.FileName));
                }
            }

            PartialSnapshot(
                TestUtil.FindPopup(ignoreToolTips),
                "Popup",
                Path.Combine(snapshotsDir, NamesOfSnapshots.PopupName));
        }

        private static void RequestCallBacks()
        {
            TestUtil.RoamingWindowsCallBack();
            TestUtil.ContextPanelCallBack();
        }

        /// <summary>
        /// Only these four types can be allowed; any other type returns false and is never
        /// snapshotted.
        /// </summary>
        private static bool IsAllowSnapshotType(SnapshotType type, TestOptions options)
        {
            switch (type)
            {
                // обрабатывается глобальными фильтрами
                case SnapshotType.Default:
                    return true;
                
                // должно быть разрешено, чтобы панель не была выключена в тесте
                case SnapshotType.QuickPanel:
                    return options.IsNameAllow("QuickPanelControl|");
                
                // должно быть разрешено, чтобы панель не была выключена в тесте
                case SnapshotType.TransparentTree:
                    return options.IsNameAllow("Inner_TransparentTree");
                
                case SnapshotType.ModeButtons:
                    return options.IsNameAllow("Inner_ModeButtons");

                default:
                    return false;
            }
        }

        private static void PartialSnapshot(UIElement element, string rootName, string fileName)
        {
            if (element != null)
            {
                // Order matters: temporary uids must exist before EnumVisual writes UIElement_Uid,
                // and FadeAwayUid runs after saving so they do not stay on the live elements.
                IndexVisualTree(element);
                var tree = new SnapshotTree(rootName);
                EnumVisual(element, tree.Root);
                tree.Save(fileName);
                FadeAwayUid(element);
            }
        }

        public static void IndexVisualTree(UIElement currentElement)
        {
            if (!IsValidControl(currentElement))
            {
                return;
            }

            // Example: the first two elements without a uid get UnstableUid0 and UnstableUid1; the
            // counter is never reset, so later snapshots continue from there.
            if (currentElement != null && string.IsNullOrEmpty(currentElement.Uid))
            {
                currentElement.Uid = "UnstableUid" + _currentUid;
                _currentUid++;
            }

            var count = VisualTreeHelper.GetChildrenCount(currentElement);
            for (int i = 0; i < count; i++)
            {
                var ch = VisualTreeHelper.GetChild(currentElement, i) as UIElement;
                if (ch != null)
                {
                    IndexVisualTree(ch);
                }
            }
        }

        public static void FadeAwayUid(UIElement currentElement)
        {
            if (currentElement == null)
            {
                return;
            }

            // Any uid containing the marker is cleared, including one that merely contains it.
            if (currentElement.Uid.Contains("UnstableUid"))
            {
                currentElement.Uid = string.Empty;
            }

            var count = VisualTreeHelper.GetChildrenCount(currentElement);
            for (int i = 0; i < count; i++)
            {
                var ch = VisualTreeHelper.GetChild(currentElement, i) as UIElement;
                if (ch != null)
                {
                    FadeAwayUid(ch);
                }
            }
        }

        internal static void EnumVisual(UIElement control, SnapshotNode node, string attrPostfix = "", bool partial = true)
        {
            if (IsValidControl(control))
            {
                var properties = GetDependencyProperties(control);

                // For a GroupHost the ProcessId becomes a suffix that is passed down to every
                // descendant, so ProcessId 3 turns Visibility into UIElement_Visibility_3; the
                // value -1 gives no suffix.
                if (control.GetType().ToString() == "GuiElements.Panels.GroupHost")
                {
                    var processProperty = properties
                        .FirstOrDefault(p => p.Name == "ProcessId");
                    if (processProperty != null)
                    {
                        attrPostfix = $"_{control.GetValue(processProperty)}";
                        if (attrPostfix == "_-1")
                        {
                            attrPostfix = string.Empty;
                        }
                    }
                }

                foreach (var p in properties)
                {
                    // Names are owner type plus property name, e.g. FrameworkElement_Width;
                    // UIElement_Uid is never suffixed.
                    string attrName = p.OwnerType.Name + "_" + p.Name;
                    if (attrName != "UIElement_Uid")
                    {
                        attrName += attrPostfix;
                    }

                    var attrib = new SnapshotNodeAttribute(attrName);

                    string attrValue = control.GetValue(p)?.ToString();

                    // Only values containing a backslash are treated as paths: each PathRoutine
                    // string becomes AUTOTEST_SHARE and the temp directory, without its trailing
                    // backslash, becomes %temp%.
                    if (attrValue?.Contains("\\") == true)
                    {
                        var ignoredPaths = new List<string>();
                        ignoredPaths.AddRange(SnapshotComparator.PathRoutine.ReplacementStrings);
                        ignoredPaths.AddRange(SnapshotComparator.PathRoutine.StringsToReplace);
                        foreach (string pathPart in ignoredPaths)
                        {
                            attrValue = attrValue.Replace(pathPart, "AUTOTEST_SHARE");
                        }
                        var tempPath = Path.GetTempPath().TrimEnd('\\');
                        if (attrValue.Contains(tempPath))
                        {
                            attrValue = attrValue.Replace(tempPath, "%temp%");
                        }
                    }

                    // Cuts everything up to the first lowercase content followed by a slash:
                    // D:\app\content\img\a.png becomes CONTENT\img\a.png. The length check ensures
                    // a character follows, and any other following character leaves the value
                    // unchanged.
                    var rootIndex = attrValue?.IndexOf("content") ?? -1;
                    if (rootIndex != -1 && rootIndex + "content".Length < attrValue.Length)
                    {
                        var rootLength = "content".Length;
                        var subString = attrValue[rootIndex + rootLength];
                        var validSubStrings = new List<char> {'\\', '/'};
                        if (validSubStrings.Contains(subString))
                        {
                            attrValue = attrValue.Substring(rootIndex + rootLength + 1);
                            attrValue = $"CONTENT{subString}{attrValue}";
                        }
                    }

                    attrib.Value = attrValue;
                    node.AddAttribute(attrib);
                }

                // Tree items always get a VirtualUid attribute; other elements get it only when it
                // is not empty.
                if (control is TreeViewItem treeItem)
                {
                    var uidAttribute = new SnapshotNodeAttribute("UIElement_VirtualUid");
                    uidAttribute.Value = TestUtil.GetTreeItemVirtualUid(treeItem);
                    node.AddAttribute(uidAttribute);
                }
                else
                {
                    var virtualUid = TestUtil.GetVirtualUid(control);
                    if (!string.IsNullOrEmpty(virtualUid))
                    {
                        var uidAttribute = new SnapshotNodeAttribute("UIElement_VirtualUid");
                        uidAttribute.Value = virtualUid;
                        node.AddAttribute(uidAttribute);
                    }
                }
                
                int count = VisualTreeHelper.GetChildrenCount(control);
                for (int i = 0; i < count; i++)
                {
                    var ch = VisualTreeHelper.GetChild(control, i) as UIElement;
                    // When partial is false, children whose uid contains Inner are skipped
                    // together with their whole subtree.
                    bool isPartSnapshot = ch?.Uid.Contains("Inner") == false || partial;
                    if (IsValidControl(ch) && isPartSnapshot)
                    {
                        var newNode = new SnapshotNode(ch.GetType().Name);
                        node.AddChild(newNode);
                        EnumVisual(ch, newNode, attrPostfix, partial);
                    }
                }
            }
        }

        /// <summary>
        /// Excluded elements lose their whole subtree too, because the recursion in IndexVisualTree
        /// and EnumVisual stops at them.
        /// </summary>
        private static bool IsValidControl(UIElement control)
        {
            return control != null
                && control is Popup == false
                && control.GetType().ToString() != "System.Windows.Documents.CaretElement"
                && control is Track == false
                && (control.Uid == null || control.Uid.Contains("Ignore_") == false);
        }

        /// <summary>
        /// Cached by runtime type, so the first element of a type decides its list; the filter sees
        /// the property name, the element's type name and the owner type name.
        /// </summary>
        private static List<DependencyProperty> GetDependencyProperties(DependencyObject obj)
        {
            if (_propertyCache.ContainsKey(obj.GetType()))
            {
                return _propertyCache[obj.GetType()];
            }
            var result = new List<DependencyProperty>();
            var properties = TypeDescriptor.GetProperties(obj, 
                new Attribute[] { new PropertyFilterAttribute( PropertyFilterOptions.All) } );
            foreach (var pd in properties)
            {
                var dpd = DependencyPropertyDescriptor.FromProperty((PropertyDescriptor)pd);
                if (dpd != null && _filter.IsValidProperty(dpd.DependencyProperty.Name, obj.GetType().Name, dpd.DependencyProperty.OwnerType.Name))
                {
                    result.Add(dpd.DependencyProperty);
                }
            }
            _propertyCache.Add(obj.GetType(), result);
            return result;
        }

        /// <summary>
        /// Shared by all snapshots in the process and only ever incremented.
        /// </summary>
        private static int _currentUid;
        private static PropertyFilter _filter;
        [MemoryLeakIgnore]
        private static Dictionary<Type, List<DependencyProperty>> _propertyCache;
    }
}
