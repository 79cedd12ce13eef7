using System;
using GuiElements.Common;

namespace GuiElements.LayoutManager
{
    /// <summary>
    /// Saved place of one layout object (panel or ribbon segment) in LayoutData: its id, the
    /// application it belongs to and its default and custom layout parameters.
    /// </summary>
    public class LayoutObjectRepresentative : ILayoutObject
    {
        public LayoutObjectRepresentative(string layoutObjectId, string appId, LayoutParameters defaultLayoutParameters,
            LayoutParameters customLayoutParameters, bool isAvailable = true, object[] extendedData = null)
        {
            LayoutObjectID = layoutObjectId;
            AppId = appId;
            DefaultLayoutParameters = defaultLayoutParameters;
            CustomLayoutParameters = customLayoutParameters;
            IsAvailable = isAvailable;
            ExtendedData = extendedData;
        }

        public event EventHandler AvailableChanged { add { } remove { } }

        public string LayoutObjectID { get; set; }

        public string AppId { get; set; }

        public LayoutParameters CustomLayoutParameters { get; set; }

        public LayoutParameters DefaultLayoutParameters { get; set; }

        public bool IsAvailable { get; set; }

        public bool IsCustomAvailability { get; set; }

        public bool IsSynchronous
        {
            get { return false; }
        }

        public object[] ExtendedData { get; set; }

        /// <summary>
        /// A saved entry has no view of its own.
        /// </summary>
        public System.Windows.FrameworkElement ProvideRoamingControl()
        {
            return null;
        }

        public void SerializeVisibility(string docType)
        {
        }

        public void DeserializeVisibility(string docType)
        {
        }
    }
}
