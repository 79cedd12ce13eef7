/*
 * Specializes the master-detail tandem for a properties tree (master) and its basement grid
 * (detail). When DataContext or the model's MasterModel or DetailModel changes, it rebinds to the
 * new models. It keeps the tandem orientation in step with the master's extended mode and hides
 * the detail toolbar in that mode. The splitter is shown only while a detail exists and the master
 * reports its basement visible. Routed events from a PropertiesTree become toggles on the master
 * model, and the hosting tab's close button is forwarded to the sub-model.
 */
using System;
using System.Windows;
using GuiElements.ApplicationModels;
using GuiElements.DocumentTree.PropertiesTree;
using GuiUtils;
using System.Windows.Controls;
using System.ComponentModel;

namespace GuiElements.Docking
{
    /// <summary>
    /// Тандем Мастер-Деталь для свойств. 
    /// </summary>
    class PropertiesMasterDetailTandem : MasterDetailTandem
    {
        /// <summary>
        /// разделитель между свойствами и деталью для контроля присутствия детали.
        /// </summary>
        private GridSplitter _splitter;
        /// <summary>
        /// Delegates are kept so that Unloaded removes exactly the instances Loaded added; each
        /// Loaded creates fresh ones.
        /// </summary>
        private RoutedEventHandler _isExpandedChanged;
        private RoutedEventHandler _treeBasementVisibilityChanged;

        /// <summary>
        /// Typed views of _model.MasterModel and _model.DetailModel, null when the model is absent
        /// or of another type; only the master is subscribed to.
        /// </summary>
        private PropertiesTreeModel _masterModel;
        private PropertiesTreeBasementModel _slaveModel;

        static PropertiesMasterDetailTandem()
        {
            // Makes WPF look up the default style keyed by this type, which supplies the template
            // holding PART_Splitter.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertiesMasterDetailTandem), new FrameworkPropertyMetadata(typeof(PropertiesMasterDetailTandem)));
        }
        public PropertiesMasterDetailTandem()
        {
            Loaded += PropertiesMasterDetailTandem_Loaded;
            Unloaded += PropertiesMasterDetailTandem_Unloaded;
            MinHeight = 0;
        }
        protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
        {
            if ( e.Property == FrameworkElement.DataContextProperty )
            {
                // Отцепляем обработчик ... - на случай, если dataContext на ходу меняется.
                if ( _model != null )
                {
                    _model.PropertyChanged -= Model_PropertyChanged;
                }
                if ( _masterModel != null)
                {
                    _masterModel.PropertyChanged -= MasterModel_PropertyChanged;
                }
                // _model is read again after this call, so the handlers end up attached to
                // whatever model it holds afterwards.
                base.OnPropertyChanged( e );

                if ( _model != null )
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                    _masterModel = _model.MasterModel as PropertiesTreeModel;
                    _slaveModel = _model.DetailModel as PropertiesTreeBasementModel;

                    if (_masterModel != null)
                    {
                        _masterModel.PropertyChanged += MasterModel_PropertyChanged;
                        // Extended mode maps to Horizontal and normal mode to Vertical;
                        // MasterModel_PropertyChanged applies the same mapping.
                        _model.Orientation = _masterModel.IsExtendedMode ? Orientation.Horizontal : Orientation.Vertical;
                    }

                }
                else
                {
                    // Without a model the cached typed views are cleared so later handlers see no
                    // stale master or detail.
                    _masterModel = null;
                    _slaveModel = null;
                }
            }
            else
            {
                base.OnPropertyChanged( e );
            }
        }

        /// <summary>
        /// Образование сплиттера в зависимости от наличия детали.
        /// </summary>
        protected override void CollapseBasementIfNotNeeded()
        {
            // _container comes from the base class; until it is set there is nothing to lay out.
            if ( _container == null )
            {
                return;
            }

            // A null master counts as basement hidden: for example, a DetailModel with a master of
            // another type gives Collapsed.
            if ( _model.DetailModel != null && ( _masterModel?.IsTreeBasementVisible ?? false ) )
            {
                _splitter.Visibility = Visibility.Visible;
            }
            else
            {
                _splitter.Visibility = Visibility.Collapsed;
            }


            // Recalculated after every visibility decision so the detail area follows the splitter
            // state.
            CalculateDetailSector();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _splitter = GetTemplateChild( "PART_Splitter" ) as GridSplitter;
        }

        private void PropertiesMasterDetailTandem_Loaded(object sender, RoutedEventArgs e)
        {
            _isExpandedChanged = new RoutedEventHandler(PropTree_IsExtendedChanged);
            // Registered on this element, so these handlers receive the routed events as they pass
            // through it from a PropertiesTree inside.
            AddHandler(PropertiesTree.IsExpandedChangedEvent, _isExpandedChanged);

            _treeBasementVisibilityChanged = new RoutedEventHandler(PropTree_TreBasementVisibilityChanged);
            AddHandler(PropertiesTree.TreeBasementVisibilityChangedEvent, _treeBasementVisibilityChanged);
            // Brings the splitter in line with the current models once the control is in the tree.
            CollapseBasementIfNotNeeded();

            //вешаем обработчик на закрытие окна. Обработчик в форме достать нельзя - он изменяется. Наверное.
            var dockingTabHorizontalControl = VisualTreeHelper.GetParent<DockingTabHorizontalControl>(this, null);
            if (dockingTabHorizontalControl != null)
            {
                // Assignment replaces any earlier CloseButtonClick handler rather than adding to
                // it.
                dockingTabHorizontalControl.CloseButtonClick = CloseHandler;
            }
        }

        private void PropertiesMasterDetailTandem_Unloaded(object sender, RoutedEventArgs e)
        {
            // Null checks cover an Unloaded that arrives without a preceding Loaded.
            if (_isExpandedChanged != null)
            {
                RemoveHandler(PropertiesTree.IsExpandedChangedEvent, _isExpandedChanged);
            }
            if (_treeBasementVisibilityChanged != null)
            {
                RemoveHandler(PropertiesTree.TreeBasementVisibilityChangedEvent, _treeBasementVisibilityChanged);
            }
        }

        void Model_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            //на смену мастера/детали переподписываемся.
            if ( e.PropertyName == "MasterModel" )
            {
                // The old master is detached first so its changes no longer drive this tandem.
                if (_masterModel != null)
                {
                    _masterModel.PropertyChanged -= MasterModel_PropertyChanged;
                }
                _masterModel = _model.MasterModel as PropertiesTreeModel;
                if ( _masterModel != null )
                {
                    _masterModel.PropertyChanged += MasterModel_PropertyChanged;
                    if ( _slaveModel != null )
                    {
                        // The detail toolbar shows only outside extended mode; it is synced on
                        // both master and detail replacement, so whichever arrives second sets it.
                        _slaveModel.GridModel.IsToolBarVisible = !_masterModel.IsExtendedMode;
                    }
                }
                CollapseBasementIfNotNeeded();

            }
            else if ( e.PropertyName == "DetailModel" )
            {
                // The detail is not subscribed to; only its reference and toolbar flag are
                // updated.
                _slaveModel = _model.DetailModel as PropertiesTreeBasementModel;
                if ( _masterModel != null && _slaveModel != null )
                {
                    _slaveModel.GridModel.IsToolBarVisible = !_masterModel.IsExtendedMode;
                }
                CollapseBasementIfNotNeeded();
            }
        }

        void MasterModel_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == "IsExtendedMode" )
            {
                _model.Orientation = _masterModel.IsExtendedMode ? Orientation.Horizontal : Orientation.Vertical;
            }
            if ( e.PropertyName == "IsTreeBasementVisible" )
            {
                // Queued on the dispatcher at Normal priority instead of running inline, so the
                // splitter update happens after the current change notification has been handled.
                System.Windows.Application.Current.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal,
                    new Action( ( ) => CollapseBasementIfNotNeeded( ) ) );
            }
        }

        /// <summary>
        /// Each routed notification flips the master's state; if the model raises the resulting
        /// property change, it comes back through MasterModel_PropertyChanged.
        /// </summary>
        private void PropTree_IsExtendedChanged(object sender, RoutedEventArgs e)
        {
            NotifyIsExtendedChanged();
        }
        private void PropTree_TreBasementVisibilityChanged(object sender, RoutedEventArgs e)
        {
            NotifyTreeBasementVisibilityChanged();
        }

        /// <summary>
        /// Обработчик закрытия окна. Сообщает в модель, что свойства закрылись.
        /// </summary>
        private void CloseHandler()
        {
            // Only an ExtendedPropertiesMasterDetailSubModel is told about closing; any other
            // DataContext is ignored.
            var model = DataContext as ExtendedPropertiesMasterDetailSubModel;
            if (model != null)
                model.NotifyWindowClosed();
        }

        /// <summary>
        /// Expects MasterModel to be a PropertiesTreeModel; the state is inverted rather than set,
        /// so each call toggles it.
        /// </summary>
        internal void NotifyIsExtendedChanged()
        {
            (_model.MasterModel as PropertiesTreeModel).InvertExtendedState();
        }
        /// <summary>
        /// The same toggle for basement visibility; the splitter follows once the master reports
        /// IsTreeBasementVisible.
        /// </summary>
        internal void NotifyTreeBasementVisibilityChanged()
        {
            (_model.MasterModel as PropertiesTreeModel).InvertTreeBasementVisibilityState();
        }
    }
}
