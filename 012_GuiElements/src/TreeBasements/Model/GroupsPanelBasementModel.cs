using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Panels.Model;
using System.Collections.Specialized;

namespace GuiElements.TreeBasements.Model
{
    /// <summary> Модель тела панели параметров </summary>
    public class GroupsPanelBasementModel : BaseModel
    {
        /// <summary> Модель содержимого </summary>
        private GroupsPanelModel _parametersModel;

        /// <summary> Признак наличия в содержимом элементов <see cref="GroupItemsTypeEnum.properties"/> </summary>
        private bool _isPropertiesContent;


        /// <summary> Конструктор </summary>
        public GroupsPanelBasementModel(GroupsPanelModel model)
        {
            // Set before assigning ParametersModel, whose setter calls UpdateContentType and may
            // raise a change notification for this property.
            _isPropertiesContent = false;
            ParametersModel = model;
        }


        /// <summary> Модель содержимого </summary>
        public GroupsPanelModel ParametersModel
        {
            get { return _parametersModel; }
            set
            {
                // Unsubscribe from the previous model's collection so a replaced model no longer
                // drives this flag.
                if (_parametersModel != null)
                {
                    _parametersModel.Items.CollectionChanged -= Items_CollectionChanged;
                }
                _parametersModel = value;
                if (_parametersModel != null)
                {
                    _parametersModel.Items.CollectionChanged += Items_CollectionChanged;
                }
                // Recomputed on every assignment, including null, so the flag never lags behind
                // the current model.
                UpdateContentType();
            }
        }


        /// <summary> Признак наличия в содержимом элементов <see cref="GroupItemsTypeEnum.properties"/> </summary>
        public bool IsPropertiesContent
        {
            get { return _isPropertiesContent; }
            set
            {
                if (_isPropertiesContent != value)
                {
                    _isPropertiesContent = value;
                    NotifyPropertyChanged(nameof(IsPropertiesContent));
                }
            }
        }


        /// <summary> Обновляет информацию о типах содержимого </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateContentType();
        }
        /// <summary> Обновляет информацию о типах содержимого </summary>
        private void UpdateContentType()
        {
            // An absent model or an empty item list counts as properties-only content.
            if (ParametersModel == null || ParametersModel.Items.Count == 0)
            {
                IsPropertiesContent = true;
                return;
            }
            bool isPropertiesContent = true;
            foreach (GroupModel gmodel in ParametersModel.Items)
            {
                // One parameters group is enough to make the flag false; any other group type
                // keeps it true. For example, groups of types properties, parameters, properties
                // give false and stop at the second.
                isPropertiesContent &= gmodel.GroupItemsType != GroupItemsTypeEnum.parameters;
                if (isPropertiesContent == false) break;
            }
            IsPropertiesContent = isPropertiesContent;
        }


        /// <summary> Пиктограмма текущего доумента </summary>
        public string Icon
        {
            get
            {
                // Without a model the icon and header are empty strings rather than null.
                if (_parametersModel == null) return string.Empty;
                return _parametersModel.Icon;
            }
        }

        /// <summary> Заголовок в панели параметров </summary>
        public string Header
        {
            get
            {
                if (_parametersModel == null) return string.Empty;
                return _parametersModel.Header;
            }
        }
    }
}
