/*
 * Records a resize as an XML element of a test script and replays it by asking the element with a
 * given Uid, or its window, to resize itself. AddToXml writes the Uid, size and top-left corner as
 * attributes. Play looks the element up, finds an ITestResizeProvider and passes those values to
 * it in a ResizeInfo. A missing element leads to a screenshot, a Uid-not-found record, a logged
 * error and a stop of the shared Player.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;

namespace GuiUtils.Test
{
    class ResizeAction : IAction
    {
        private string _resizeUid;
        private double _newWidth;
        private double _newHeight;
        private Point _newLeftTop;
        public ResizeAction(string resizeUid, double newWidth, double newHeight, Point newLeftTop)
        {
            _resizeUid = resizeUid;
            _newWidth = newWidth;
            _newHeight = newHeight;
            _newLeftTop = newLeftTop;
        }

        public ActionInfo Info { get; set; }
        /// <summary>
        /// Appends one element named after the runtime class to the document root, so
        /// DocumentElement must already exist.
        /// </summary>
        public void AddToXml(XmlDocument doc)
        {
            var node = doc.CreateNode(XmlNodeType.Element, GetType().Name, String.Empty);

            var resizeUidAttr = doc.CreateAttribute("ResizeUid");
            resizeUidAttr.Value = _resizeUid;
            node.Attributes.Append(resizeUidAttr);

            var newWidthAttr = doc.CreateAttribute("NewWidth");
            // ToString uses the current culture, so the decimal separator follows the machine's
            // locale.
            newWidthAttr.Value = _newWidth.ToString();
            node.Attributes.Append(newWidthAttr);

            var newHeightAttr = doc.CreateAttribute("NewHeight");
            newHeightAttr.Value = _newHeight.ToString();
            node.Attributes.Append(newHeightAttr);

            var newLeftTopXAttr = doc.CreateAttribute("NewLeftTopX");
            newLeftTopXAttr.Value = _newLeftTop.X.ToString();
            node.Attributes.Append(newLeftTopXAttr);

            var newLeftTopYAttr = doc.CreateAttribute("NewLeftTopY");
            newLeftTopYAttr.Value = _newLeftTop.Y.ToString();
            node.Attributes.Append(newLeftTopYAttr);

            doc.DocumentElement.AppendChild(node);
        }

        public bool Play()
        {
            var screenshotPathCommon = Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName);
            ErrorMessage error;
            // ErrorMessage is filled field by field without construction, which only compiles for
            // a struct; the catch block assigns the remaining fields before it is logged.
            error.LogicalElement = "TestCase";
            error.ErrorType = "[NO_ELEMENT]";

            try
            {
                var element = TestUtil.FindElementEverywhere(_resizeUid);
                if (element != null)
                {
                    // The search starts at the found element and looks for a provider through
                    // VisualTreeHelper.FindWithCondition; if none is found, the element's
                    // containing window is tried.
                    var resizeActor = VisualTreeHelper.FindWithCondition(element, true, el => el is ITestResizeProvider) as ITestResizeProvider;
                    if (resizeActor == null) resizeActor = Window.GetWindow(element) as ITestResizeProvider;
                    if (resizeActor != null)
                    {
                        var resizeParam = new ResizeInfo(_newWidth, _newHeight, _newLeftTop);
                        resizeActor.Resize(resizeParam);
                        return true;
                    }
                    // An element without any resize provider fails quietly, with no screenshot or
                    // log.
                    return false;
                }
                // Thrown so that the catch below handles a missing element; an ArgumentException
                // raised by the lookup or by Resize also lands there.
                throw new ArgumentException($"UIElement не найден: Uid={_resizeUid}");
            }
            catch (ArgumentException ex)
            {
                TestUtil.Screenshot(screenshotPathCommon, "uid_not_found.png");
                TestUtil.WriteUidNotFoundInfo(new UidNotFound() { Uid = this._resizeUid, Action = GetType().Name }, Path.Combine(screenshotPathCommon, "uid_not_found"));

                error.ErrorSource = "TestCase";
                error.ExpectedValue = ex.Message;
                error.ActualValue = "Empty";

                TestUtil.LogErrors("Ошибки сценария", error);
                Player.Instance.Stop(false);
                // In slow motion the player is only stopped, not terminated.
                if (!Player.Instance.IsSlowMotion)
                {
                    Player.Instance.Terminate();
                }
                return false;
            }
        }
    }
}
