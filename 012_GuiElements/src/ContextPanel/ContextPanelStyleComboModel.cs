/*
 * A context panel combo for choosing a parameter style. The constructor copies the description's
 * Id and AppId, sets the tooltip and, when the command is available, sets the command parameters.
 * Items are ParameterStyleComboItemModel entries, and CurrentItem is the first entry whose StyleId
 * equals CurrentStyleId. The dialog and item-creation delegates are only stored here, with a
 * notification when either is set. Setting OpeObjectType also rewrites the shared
 * ContextPanelStyleComboWidth application resource, which affects everything that uses that
 * resource key.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Panels.Model;
using GuiResources;

namespace GuiElements.ContextPanel
{
    public class ContextPanelStyleComboModel : ContextPanelItemModel
    {
        private readonly ObservableCollection<ParameterStyleComboItemModel> _items = new ObservableCollection<ParameterStyleComboItemModel>();
        private ShowStyleDialogDelegate _showStyleDialogProvider;
        private CreateStyleItemDelegate _createStyleItemProvider;
        private int _currentStyleId;
        private int _opeObjectType;
        private int _lineFilterType;

        /// <summary>
        /// Stays empty rather than null when no description is given.
        /// </summary>
        public string Id { get; set; } = string.Empty;

        public string AppId { get; set; } = string.Empty;

        public ContextPanelStyleComboModel(ContextPanelItemDescription itemDescription)
        {
            if (null != itemDescription)
            {
                Id = itemDescription.Id;
                AppId = itemDescription.AppId;

                ItemDescription = itemDescription;
                ToolTipDefinition = new Common.ToolTipDefinition(Localization.Provider.Utils.LocText(itemDescription.Header, "Braverio"));
                var command = ResourcesManager.ResourcesData.GetCommand(itemDescription.Id);
                if (command != null && command.IsAvailable)
                {
                    if (command.AppId == "Braverio")
                    {
                        Command = new WmCommandParams(command.RealCommandId);
                    }
                    else
                    {
                        Command = new AppCommandParams(command.RealCommandId, command.AppId);
                    }
                }
            }
        }

        public ObservableCollection<ParameterStyleComboItemModel> Items
        {
            get { return _items; }
        }

        public ParameterStyleComboItemModel CurrentItem
        {
            get
            {
                // Null when no item has the current style id, including before any items are
                // added.
                return _items.FirstOrDefault(item => item.StyleId == _currentStyleId);
            }
        }
        public int CurrentStyleId
        {
            get { return _currentStyleId; }
            set
            {
                // Raises a notification on every set, even when the value is unchanged.
                // CurrentItem raises no notification of its own.
                _currentStyleId = value;
                NotifyPropertyChanged("CurrentStyleId");
            }
        }
        public ShowStyleDialogDelegate ShowStyleDialogProvider
        {
            get { return _showStyleDialogProvider; }
            set
            {
                _showStyleDialogProvider = value;
                NotifyPropertyChanged("ShowStyleDialogProvider");
            }
        }
        public CreateStyleItemDelegate CreateStyleItemProvider
        {
            get { return _createStyleItemProvider; }
            set
            {
                _createStyleItemProvider = value;
                NotifyPropertyChanged("CreateStyleItemProvider");
            }
        }
        public int OpeObjectType
        {
            get { return _opeObjectType; }
            set
            {
                _opeObjectType = value;
                // A value of 2 selects the PointStyleWidth resource, and any other value selects
                // LineStyleWidth; no change notification is raised.
                SetStyleComboWidth(_opeObjectType);
            }
        }
        public int LineFilterType
        {
            get { return _lineFilterType; }
            set
            {
                _lineFilterType = value;
            }
        }

        public void Add(ParameterStyleComboItemModel item)
        {
            _items.Add(item);
        }

        private void SetStyleComboWidth(int styleType)
        {
            Application.Current.Resources["ContextPanelStyleComboWidth"] = styleType == 2
                ? Application.Current.Resources["PointStyleWidth"]
                : Application.Current.Resources["LineStyleWidth"];
        }
    }
}
