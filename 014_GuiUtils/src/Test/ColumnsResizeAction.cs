using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// Recorded step that sets the column widths of a table located by Uid, through the table's
    /// ITestResizeProvider.
    /// </summary>
    class ColumnsResizeAction : IAction
    {
        private readonly string _uid;
        private readonly List<double> _widths;

        public ColumnsResizeAction(string uid, List<double> widths)
        {
            _uid = uid;
            _widths = widths;
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            var node = doc.CreateElement(GetType().Name);
            node.SetAttribute("Uid", _uid);
            node.SetAttribute("Widths", string.Join(";", _widths.Select(w => w.ToString(CultureInfo.InvariantCulture))));
            doc.DocumentElement.AppendChild(node);
        }

        internal static List<double> ParseWidths(string widths)
        {
            return widths.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToList();
        }

        public bool Play()
        {
            var casePath = Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName);
            try
            {
                var element = TestUtil.FindElementEverywhere(_uid);
                var resizeActor = element as ITestResizeProvider
                    ?? VisualTreeHelper.FindWithCondition(element, true, el => el is ITestResizeProvider) as ITestResizeProvider;
                if (resizeActor == null)
                    return false;
                resizeActor.Resize(new ResizeInfo(_widths));
                return true;
            }
            catch (ArgumentException ex)
            {
                TestUtil.Screenshot(casePath, "uid_not_found.png");
                TestUtil.WriteUidNotFoundInfo(new UidNotFound { Uid = _uid, Action = GetType().Name }, Path.Combine(casePath, "uid_not_found"));
                TestUtil.LogErrors("Ошибки сценария", new ErrorMessage
                {
                    LogicalElement = "TestCase",
                    ErrorType = "[NO_ELEMENT]",
                    ErrorSource = "TestCase",
                    ExpectedValue = ex.Message,
                    ActualValue = "Empty"
                });
                Player.Instance.Stop(false);
                if (!Player.Instance.IsSlowMotion)
                    Player.Instance.Terminate();
                return false;
            }
        }

        public override string ToString()
        {
            return $"ColumnsResizeAction, Uid={_uid}";
        }
    }

    /// <summary>
    /// Recorded drag of an element onto a point of the main window (docking, toolbar and panel
    /// customising), replayed through the ITestDragDropProvider that owns the element and the
    /// host's drag callbacks.
    /// </summary>
    class FeedbackDragAction : IAction
    {
        private readonly string _uid;
        private readonly Point _dropPoint;

        /// <summary>
        /// dropPoint is relative to the main window.
        /// </summary>
        public FeedbackDragAction(string uid, Point dropPoint)
        {
            _uid = uid;
            _dropPoint = dropPoint;
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            var node = doc.CreateElement(GetType().Name);
            node.SetAttribute("Uid", _uid);
            node.SetAttribute("X", _dropPoint.X.ToString(CultureInfo.InvariantCulture));
            node.SetAttribute("Y", _dropPoint.Y.ToString(CultureInfo.InvariantCulture));
            doc.DocumentElement.AppendChild(node);
        }

        public bool Play()
        {
            var element = TestUtil.FindElementEverywhere(_uid);
            var center = element.GetCenter();
            WinAPI.SetCursorPos(center.X, center.Y);
            var provider = element as ITestDragDropProvider
                ?? VisualTreeHelper.FindWithCondition(element, true, el => el is ITestDragDropProvider) as ITestDragDropProvider;
            provider?.PrepareTestDragDropData();
            Player.Instance.PlayingDrag?.Invoke();

            var screenPoint = Player.Instance.MainWindow.PointToScreen(_dropPoint);
            WinAPI.SetCursorPos((int)screenPoint.X, (int)screenPoint.Y);
            provider?.DragMoving(screenPoint);
            Player.Instance.PlayingDragMove?.Invoke(screenPoint);
            provider?.PreDrop(screenPoint);
            Player.Instance.PlayingDrop?.Invoke(screenPoint);
            return true;
        }

        public override string ToString()
        {
            return $"FeedbackDragAction, Uid={_uid}, point={_dropPoint}";
        }
    }
}
