/*
 * A WPF user control for a reference dialog that holds its settings in dependency properties and
 * re-raises their changes as plain .NET events, but only while the control is loaded. On each
 * Loaded it builds an optional preview host from callbacks that must be set beforehand. It enables
 * the source type and reference-to combo boxes only when their collections contain items, and it
 * watches those collections for changes only between Loaded and Unloaded. The IBaseDialogControl
 * members are virtual defaults that accept every button and return no data, so subclasses can
 * override them.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.ControlHost;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Interaction logic for ReferenceDlg.xaml
    /// </summary>
    public partial class ReferenceDlg : UserControl, IBaseDialogControl
    {
        // Dependency properties.
        public static readonly DependencyProperty SourceTypeProperty = DependencyProperty.Register("SourceType", typeof(string), typeof(ReferenceDlg), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReferenceToProperty = DependencyProperty.Register("ReferenceTo", typeof(string), typeof(ReferenceDlg), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty InBracketsProperty = DependencyProperty.Register("InBrackets", typeof(bool), typeof(ReferenceDlg), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty RefSourceProperty = DependencyProperty.Register("RefSource", typeof(string), typeof(ReferenceDlg), new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// The default is 0, and no coercion or validation callback is registered, so any int
        /// value, including a negative one, is accepted.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(ReferenceDlg), new FrameworkPropertyMetadata(0));
        /// <summary>
        /// The Enabled and Visible flags default to true and are not handled in OnPropertyChanged,
        /// so changing them raises none of the events declared below.
        /// </summary>
        public static readonly DependencyProperty ReferenceToEnabledProperty = DependencyProperty.Register("ReferenceToEnabled", typeof(bool), typeof(ReferenceDlg), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty InBracketsEnabledProperty = DependencyProperty.Register("InBracketsEnabled", typeof(bool), typeof(ReferenceDlg), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty DecimalPlacesEnabledProperty = DependencyProperty.Register("DecimalPlacesEnabled", typeof(bool), typeof(ReferenceDlg), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty InBracketsVisibleProperty = DependencyProperty.Register("InBracketsVisible", typeof(bool), typeof(ReferenceDlg), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty DecimalPlacesVisibleProperty = DependencyProperty.Register("DecimalPlacesVisible", typeof(bool), typeof(ReferenceDlg), new FrameworkPropertyMetadata(true));

        // Preview control callbacks.
        private CreateControlDelegate _ccFunc;
        /// <summary>
        /// The destroy callback shares the create callback's delegate type. It reaches the preview
        /// host only when a create callback has also been set.
        /// </summary>
        private CreateControlDelegate _dcFunc;

        // Events.
        public event Action<string> SourceTypeChanged;
        /// <summary>
        /// These events are raised only from OnPropertyChanged and only while IsLoaded is true.
        /// </summary>
        public event Action<string> ReferenceToChanged;
        public event Action<bool> InBracketsChanged;
        /// <summary>
        /// This event reports changes to the RefSource property, even though its name differs from
        /// that property.
        /// </summary>
        public event Action<string> ReferenceSourceChanged;
        public event Action<int> DecimalPlacesChanged;

        // Dependency properties.
        public string SourceType
        {
            // Each getter casts the stored value, and every registration supplies a non-null
            // default of the matching type, so the casts hold even before any value is set.
            get => (string)GetValue(SourceTypeProperty);
            set => SetValue(SourceTypeProperty, value);
        }
        public string ReferenceTo
        {
            get => (string)GetValue(ReferenceToProperty);
            set => SetValue(ReferenceToProperty, value);
        }
        public bool InBrackets
        {
            get => (bool)GetValue(InBracketsProperty);
            set => SetValue(InBracketsProperty, value);
        }
        public string RefSource
        {
            get => (string)GetValue(RefSourceProperty);
            set => SetValue(RefSourceProperty, value);
        }
        public int DecimalPlaces
        {
            get => (int)GetValue(DecimalPlacesProperty);
            set => SetValue(DecimalPlacesProperty, value);
        }
        public bool ReferenceToEnabled
        {
            get => (bool)GetValue(ReferenceToEnabledProperty);
            set => SetValue(ReferenceToEnabledProperty, value);
        }
        public bool InBracketsEnabled
        {
            get => (bool)GetValue(InBracketsEnabledProperty);
            set => SetValue(InBracketsEnabledProperty, value);
        }
        public bool DecimalPlacesEnabled
        {
            get => (bool)GetValue(DecimalPlacesEnabledProperty);
            set => SetValue(DecimalPlacesEnabledProperty, value);
        }
        public bool InBracketsVisible
        {
            get => (bool)GetValue(InBracketsVisibleProperty);
            set => SetValue(InBracketsVisibleProperty, value);
        }
        public bool DecimalPlacesVisible
        {
            get => (bool)GetValue(DecimalPlacesVisibleProperty);
            set => SetValue(DecimalPlacesVisibleProperty, value);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReferenceDlg()
        {
            ////////////////////////////
            // Initialize components. //
            ////////////////////////////
            this.InitializeComponent();
            ////////////////////////////
            this.Loaded += this.ReferenceDlg_Loaded;
            // Loaded and Unloaded can fire more than once as the control enters and leaves the
            // visual tree. The handlers pair each subscription with an unsubscription so that
            // collection handlers never stack up.
            this.Unloaded += this.ReferenceDlg_Unloaded;
            ///////////////////////////////
            // Initialize the properties //
            ///////////////////////////////
            this.SourceTypeCollection = new ObservableCollection<string>();
            // The collections are created once here and have private setters, so callers change
            // their contents rather than replacing them. The handlers attached in Loaded therefore
            // always watch these same instances.
            this.ReferenceToCollection = new ObservableCollection<string>();
            this.SourceCollection = new ObservableCollection<string>();
            // SourceCollection and DecimalPlacesCollection get no change handlers, so no combo
            // state in this class depends on them.
            this.DecimalPlacesCollection = new ObservableCollection<int>();
            ///////////////////////////////
        }

        /// <summary>
        /// OnPropertyChanged method. 
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base implementation runs first so that WPF's own property change handling
            // happens before any event is raised.
            base.OnPropertyChanged(e);

            // Values set before the control loads, such as initial settings, raise no events.
            // Listeners only see changes made while the control is loaded.
            if (this.IsLoaded)
            {
                // SourceType.
                if (e.Property == SourceTypeProperty)
                {
                    this.SourceTypeChanged?.Invoke(this.SourceType);
                    // Each change notification concerns a single property, so the method returns
                    // as soon as one property matches.
                    return;
                }

                // ReferenceTo.
                if (e.Property == ReferenceToProperty)
                {
                    this.ReferenceToChanged?.Invoke(this.ReferenceTo);
                    return;
                }

                // InBrackets.
                if (e.Property == InBracketsProperty)
                {
                    this.InBracketsChanged?.Invoke(this.InBrackets);
                    return;
                }

                // RefSource.
                if (e.Property == RefSourceProperty)
                {
                    this.ReferenceSourceChanged?.Invoke(this.RefSource);
                    return;
                }

                // DecimalPlaces.
                if (e.Property == DecimalPlacesProperty)
                {
                    this.DecimalPlacesChanged?.Invoke(this.DecimalPlaces);
                }
            }
        }

        /// <summary>
        /// The Loaded event handler.
        /// </summary>
        private void ReferenceDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The preview is built only if a create callback was supplied before Loaded. Setting
            // one later has no effect until the next Loaded, which creates a new host and replaces
            // the preview content.
            if (this._ccFunc != null)
            {
                this.PreviewHWNDHost = new ComponentPreviewControlHost();
                this.PreviewHWNDHost.SetCreateChildCallback(this._ccFunc);
                this.PreviewHWNDHost.SetDestroyChildCallback(this._dcFunc);
                this._previewControl.Content = this.PreviewHWNDHost;
            }
            
            // Items added to the collections before loading raised no handler, because none was
            // attached yet. Syncing the combo state here, before subscribing, brings the combos up
            // to date.
            this.UpdateSourceTypeCombo();
            this.UpdateReferenceToCombo();

            this.SourceTypeCollection.CollectionChanged += this.SourceTypeCollection_CollectionChanged;
            this.ReferenceToCollection.CollectionChanged += this.ReferenceToCollection_CollectionChanged;
        }

        /// <summary>
        /// The Unloaded event handler.
        /// </summary>
        private void ReferenceDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here keeps collection changes made while unloaded from touching the
            // combos. It also means the next Loaded subscribes exactly once again.
            this.SourceTypeCollection.CollectionChanged -= this.SourceTypeCollection_CollectionChanged;
            this.ReferenceToCollection.CollectionChanged -= this.ReferenceToCollection_CollectionChanged;
        }

        /// <summary>
        /// The SourceTypeCollection CollectionChanged handler.
        /// </summary>
        private void SourceTypeCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.UpdateSourceTypeCombo();
        }

        /// <summary>
        /// The ReferenceToCollection CollectionChanged handler.
        /// </summary>
        private void ReferenceToCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.UpdateReferenceToCombo();
        }

        /// <summary>
        /// Method to set the Create Preview control callback.
        /// </summary>
        public void SetCreatePreviewCallback(CreateControlDelegate funcPtr)
        {
            // This must be called before the control's Loaded event for the preview host to be
            // created.
            this._ccFunc = funcPtr;
        }

        /// <summary>
        /// Method to set the Destroy Preview control callback.
        /// </summary>
        public void SetDestroyPreviewCallback(CreateControlDelegate funcPtr)
        {
            this._dcFunc = funcPtr;
        }

        /// <summary>
        /// Method to update the Source Type combo box state (enabled/disabled).
        /// </summary>
        private void UpdateSourceTypeCombo()
        {
            // An empty collection disables the combo. For example, a count of 0 gives false, and
            // adding the first item fires the change handler, which makes the count 1 and enables
            // the combo.
            this._sourceTypeCombo.IsEnabled = this.SourceTypeCollection.Count > 0;
        }

        /// <summary>
        /// Method to update the Reference To combo box state (enabled/disabled).
        /// </summary>
        private void UpdateReferenceToCombo()
        {
            // This follows the same rule as the source type combo: the reference-to combo is
            // enabled only while ReferenceToCollection has at least one item.
            this._referenceToCombo.IsEnabled = this.ReferenceToCollection.Count > 0;
        }

        #region IBaseDialogControl Members.

        /// <summary>
        /// IBaseDialogControl PositiveButtonClick virtual method.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            // The default returns true for this and the other button methods. Subclasses can
            // override them to change how each button is handled.
            return true;
        }

        /// <summary>
        /// IBaseDialogControl NegativeButtonClick virtual method.
        /// </summary>
        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        /// <summary>
        /// IBaseDialogControl CancelButtonClick virtual method.
        /// </summary>
        public virtual bool CancelButtonClick()
        {
            return true;
        }

        /// <summary>
        /// IBaseDialogControl AdditionalButtonClick virtual method.
        /// </summary>
        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        /// <summary>
        /// IBaseDialogControl HelpButtonClick virtual method.
        /// </summary>
        public virtual void HelpButtonClick()
        {
            
        }

        /// <summary>
        /// IBaseDialogControl GetData virtual method.
        /// </summary>
        public virtual object GetData()
        {
            // No result data is produced by default, so a subclass must override this to return
            // the dialog's values.
            return null;
        }

        /// <summary>
        /// IBaseDialogControl GetElementToFocus virtual method.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            // Null means this control nominates no element to receive focus.
            return null;
        }

        /// <summary>
        /// IBaseDialogControl OnParentNotify method.
        /// </summary>
        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
            
        }

        #endregion
        #region Properties.

        /// <summary>
        /// Property with the source type collection.
        /// </summary>
        public ObservableCollection<string> SourceTypeCollection { get; private set; }

        /// <summary>
        /// Property with the reference to collection.
        /// </summary>
        public ObservableCollection<string> ReferenceToCollection { get; private set; }

        /// <summary>
        /// Property with the source collection.
        /// </summary>
        public ObservableCollection<string> SourceCollection { get; private set; }

        /// <summary>
        /// Property with the decimal places collection.
        /// </summary>
        public ObservableCollection<int> DecimalPlacesCollection { get; private set; }

        /// <summary>
        /// Property with the ComponentPreviewControlHost object.
        /// </summary>
        public ComponentPreviewControlHost PreviewHWNDHost { get; private set; }

        #endregion
    }
}
