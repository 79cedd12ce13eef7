/*
 * Picks the value template for each property model from two resource dictionaries, a full one and
 * a simple one, which the static constructor loads once. SelectTemplate tries a copy-mode template
 * when the model is copying, or else a simple template when the model asks for one. In either case
 * it falls back to the full editing template when that lookup returns null. Each lookup maps the
 * model's runtime type to a cached template through an ordered chain of type tests. Items that are
 * not property models, or that match no listed type, go to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Panels.Model
{
    public class PropertyTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These fields hold templates read from the simple dictionary. That dictionary uses the
        /// same keys as the full one, so the field names are what tell the two sets apart.
        /// </summary>
        private static readonly DataTemplate _propertyNumericSimple;
        private static readonly DataTemplate _propertyTextSimple;
        private static readonly DataTemplate _propertyHyperLinkSimple;
        private static readonly DataTemplate _propertyBooleanSimple;
        private static readonly DataTemplate _propertyImageSimple;
        private static readonly DataTemplate _propertyPointSimple;
        /// <summary>
        /// The designation copy template also comes from the simple dictionary, but it is returned
        /// only in copy mode.
        /// </summary>
        private static readonly DataTemplate _propertyDesignationCopy;

        /// <summary>
        /// These fields hold templates read from the full dictionary for normal editing.
        /// </summary>
        private static readonly DataTemplate _propertyNumeric;
        private static readonly DataTemplate _propertyText;
        private static readonly DataTemplate _propertyAngle;
        private static readonly DataTemplate _propertyHyperLink;
        private static readonly DataTemplate _propertyBoolean;
        private static readonly DataTemplate _propertyFont;
        private static readonly DataTemplate _propertyImage;
        private static readonly DataTemplate _propertyDesignation;
        private static readonly DataTemplate _propertyPoint;
        /// <summary>
        /// It is loaded from the full dictionary even though copy mode is its only use, unlike the
        /// designation copy template.
        /// </summary>
        private static readonly DataTemplate _propertyPointCopy;
        private static readonly DataTemplate _propertyStyle;
        private static readonly DataTemplate _propertyColor;
        private static readonly DataTemplate _propertyBraverioText;
        private static readonly DataTemplate _propertyLayer;
        private static readonly ResourceDictionary _resDictionary;
        private static readonly ResourceDictionary _resSimpleDictionary;

        /// <summary>
        /// Runs once before the type is first used, so every selector instance shares these
        /// templates; if loading either dictionary throws, later uses of the type keep throwing
        /// TypeInitializationException. Each `as` cast leaves a field null when its entry is not a
        /// DataTemplate, and a null copy or simple template makes SelectTemplate fall through to
        /// the editing lookup.
        /// </summary>
        static PropertyTemplateSelector()
        {
            _resDictionary = new ResourceDictionary();
            _resSimpleDictionary = new ResourceDictionary();
            _resDictionary.Source = new System.Uri(@"/GuiElements;component/Panels/GroupsPanel/PropertyPanel/PropertyControls/PropertyControlDataTemplate.xaml",
                                                   System.UriKind.RelativeOrAbsolute);
            _propertyNumeric = _resDictionary["PropertyNumeric"] as DataTemplate;
            _propertyText = _resDictionary["PropertyText"] as DataTemplate;
            _propertyAngle = _resDictionary["PropertyAngle"] as DataTemplate;
            _propertyHyperLink = _resDictionary["PropertyHyperLink"] as DataTemplate;
            _propertyBoolean = _resDictionary["PropertyBoolean"] as DataTemplate;
            _propertyFont = _resDictionary["PropertyFont"] as DataTemplate;
            _propertyImage = _resDictionary["PropertyImage"] as DataTemplate;
            _propertyDesignation = _resDictionary["PropertyDesignation"] as DataTemplate;
            _propertyPoint = _resDictionary["PropertyPoint"] as DataTemplate;
            _propertyPointCopy = _resDictionary["PropertyPointCopy"] as DataTemplate;
            _propertyStyle = _resDictionary["PropertyStyle"] as DataTemplate;
            _propertyColor = _resDictionary["PropertyColor"] as DataTemplate;
            _propertyBraverioText = _resDictionary["PropertyBraverioText"] as DataTemplate;
            _propertyLayer = _resDictionary["PropertyLayer"] as DataTemplate;

            _resSimpleDictionary.Source = new System.Uri(@"/GuiElements;component/Panels/GroupsPanel/PropertyPanel/PropertyControls/PropertyControlSimpleDataTemplate.xaml",
                                                         System.UriKind.RelativeOrAbsolute);

            _propertyNumericSimple = _resSimpleDictionary["PropertyNumeric"] as DataTemplate;
            _propertyTextSimple = _resSimpleDictionary["PropertyText"] as DataTemplate;
            _propertyHyperLinkSimple = _resSimpleDictionary["PropertyHyperLink"] as DataTemplate;
            _propertyBooleanSimple = _resSimpleDictionary["PropertyBoolean"] as DataTemplate;
            _propertyImageSimple = _resSimpleDictionary["PropertyImage"] as DataTemplate;
            _propertyPointSimple = _resSimpleDictionary["PropertyPoint"] as DataTemplate;
            _propertyDesignationCopy = _resSimpleDictionary["PropertyDesignationCopy"] as DataTemplate;

        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
                if (item is PropertyControlModel propertyModel)
                {
                    // Copy mode is checked first and wins over IsSimpleTemplate, because the
                    // simple branch is an else-if.
                    if (propertyModel.IsCopyingProperty)
                    {
                        DataTemplate copySelectedTemplate = GetCopyingPropertyTemplate(item);
                        if (!(copySelectedTemplate is null))
                        {
                            return copySelectedTemplate;
                        }
                    }
                    else if (propertyModel.IsSimpleTemplate)
                    {
                        DataTemplate simpleSelectedTemplate = GetPropertySimpleTemplate(item);
                        if (!(simpleSelectedTemplate is null))
                        {
                            return simpleSelectedTemplate;
                        }
                    }

                    // Reached when neither mode applies or when the mode lookup found no match.
                    // For example, a copying PropertyAngleModel gets null from the copy lookup and
                    // then the full angle template.
                    DataTemplate selectedTemplate = GetPropertyEditingTemplate(item);
                    if (!(selectedTemplate is null))
                    {
                        return selectedTemplate;
                    }
                }
            }

            // Non-framework containers, non-property items and unmatched model types end here, and
            // the base selector returns null.
            return base.SelectTemplate(item, container);
        }

        /// <summary>
        /// Returns the template shown while a property is being copied, or null for angle, style,
        /// color, BraverioText, font and layer models so that the caller falls back to editing. It
        /// differs from the simple lookup only for designation and point models, which get
        /// dedicated copy templates. For example, a copying PropertyPointModel gets the point copy
        /// template, not the simple point one.
        /// </summary>
        private DataTemplate GetCopyingPropertyTemplate(object item)
        {
            // Because `is` also matches derived types, the first matching test wins, so reordering
            // the tests changes the result for any model type that derives from another listed
            // type.
            if (item is PropertyNumericModel)
            {
                return _propertyNumericSimple;
            }
            if (item is PropertyTextModel)
            {
                return _propertyTextSimple;
            }
            if (item is PropertyHyperLinkModel)
            {
                return _propertyHyperLinkSimple;
            }
            if (item is PropertyBooleanModel)
            {
                return _propertyBooleanSimple;
            }
            if (item is PropertyImageComboBoxModel)
            {
                return _propertyImageSimple;
            }
            if (item is PropertyDesignationModel)
            {
                return _propertyDesignationCopy;
            }
            if (item is PropertyPointModel)
            {
                return _propertyPointCopy;
            }
            return null;
        }

        /// <summary>
        /// Angle, designation, style, color, font, layer and BraverioText models get no simple
        /// template and fall back to the editing template.
        /// </summary>
        private DataTemplate GetPropertySimpleTemplate(object item)
        {
            // The order is the same as the copy lookup minus designation, and a point model here
            // gets the simple point template.
            if (item is PropertyNumericModel)
            {
                return _propertyNumericSimple;
            }
            if (item is PropertyTextModel)
            {
                return _propertyTextSimple;
            }
            if (item is PropertyHyperLinkModel)
            {
                return _propertyHyperLinkSimple;
            }
            if (item is PropertyBooleanModel)
            {
                return _propertyBooleanSimple;
            }
            if (item is PropertyImageComboBoxModel)
            {
                return _propertyImageSimple;
            }
            if (item is PropertyPointModel)
            {
                return _propertyPointSimple;
            }
            return null;
        }

        /// <summary>
        /// Returns the full editing template for every model type the selector knows, and null for
        /// any other PropertyControlModel, which sends SelectTemplate to the base selector. A new
        /// model type needs a field, a load in the static constructor and a test here to get an
        /// editor.
        /// </summary>
        private DataTemplate GetPropertyEditingTemplate(object item)
        {
            if (item is PropertyNumericModel)
            {
                return _propertyNumeric;
            }
            if (item is PropertyTextModel)
            {
                return _propertyText;
            }
            if (item is PropertyAngleModel)
            {
                return _propertyAngle;
            }
            if (item is PropertyHyperLinkModel)
            {
                return _propertyHyperLink;
            }
            if (item is PropertyBooleanModel)
            {
                return _propertyBoolean;
            }
            if (item is PropertyImageComboBoxModel)
            {
                return _propertyImage;
            }
            if (item is PropertyDesignationModel)
            {
                return _propertyDesignation;
            }
            if (item is PropertyPointModel)
            {
                return _propertyPoint;
            }
            if (item is PropertyStyleComboBoxModel)
            {
                return _propertyStyle;
            }
            if (item is PropertyColorModel)
            {
                return _propertyColor;
            }
            if (item is PropertyBraverioTextModel)
            {
                return _propertyBraverioText;
            }
            if (item is PropertyFontModel)
            {
                return _propertyFont;
            }
            if (item is PropertyLayerModel)
            {
                return _propertyLayer;
            }
            return null;
        }
    }
}
