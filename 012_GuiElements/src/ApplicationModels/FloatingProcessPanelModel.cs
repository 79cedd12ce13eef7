/*
 * Floating process panel model that fixes its layout object ID and context at construction and
 * keeps its event subscriptions in step with whichever toolbar model is assigned. The toolbar
 * setter detaches its handlers from the outgoing toolbar and its additional-buttons collection
 * before attaching them to the incoming ones, then synchronises the quick panel's additional
 * buttons. The AddAutoIcons override gives letter icons to font buttons inside multi-button
 * parameters that still show the default icon.
 */
using GuiElements.Common.Models;
using GuiElements.Panels.Model;
using System;
using System.Windows;
using System.Windows.Media;

namespace GuiElements.ApplicationModels
{
    public class FloatingProcessPanelModel : GroupsPanelModel
    {
        public FloatingProcessPanelModel(int contextId) : base(false)
        {
            layoutObjectID = "LOBJ_FLOATING_PR_PANEL";
            ContextId = contextId;
        }
        public override string LayoutObjectID
        {
            get { return layoutObjectID; }
            set { layoutObjectID = value; }
        }
        public override PanelToolBarModel PanelToolBarModel
        {
            get { return _panelToolBarModel; }
            set
            {
                // Assigning the same instance again is ignored, which avoids subscribing the
                // handlers twice.
                if (value != _panelToolBarModel)
                {
                    // Unsubscribing first stops the replaced toolbar from still raising events
                    // into this panel.
                    if (_panelToolBarModel != null)
                    {
                        _panelToolBarModel.PropertyChanged -= Toolbar_PropertyChanged;
                        if (_panelToolBarModel.ProcessAdditionalButtons != null)
                            _panelToolBarModel.ProcessAdditionalButtons.PropertyChanged -= ToolbarAdditionalButtons_PropertyChanged;
                    }

                    _panelToolBarModel = value;

                    if (_panelToolBarModel != null)
                    {
                        _panelToolBarModel.PropertyChanged += Toolbar_PropertyChanged;
                        if (_panelToolBarModel.ProcessAdditionalButtons != null)
                            _panelToolBarModel.ProcessAdditionalButtons.PropertyChanged += ToolbarAdditionalButtons_PropertyChanged;
                        NotifyPropertyChanged(nameof(ShowSeparator));
                    }
                    // This also runs for a null toolbar and passes null, so clearing the toolbar
                    // still synchronises the additional buttons.
                    SyncQuickPanelProcessAdditionalButtons(_panelToolBarModel?.ProcessAdditionalButtons);
                    NotifyPropertyChanged(nameof(PanelToolBarModel));
                }
            }
        }
        protected override void AddAutoIcons(ParameterControlModel paramControlModel)
        {
            if (paramControlModel is ParamMultiButtonModel paramMultiButtonModel)
            {
                foreach (BaseButtonModel itemModel in paramMultiButtonModel.Items)
                {
                    // A button qualifies only when its icon, check icon and uncheck icon all equal
                    // the DefaultIcon resource and its header is not empty.
                    if (itemModel is FontButtonModel fontButtonModel && fontButtonModel.IconSymbol.Equals((string)Application.Current.Resources["DefaultIcon"]) && fontButtonModel.CheckIcon.Equals((string)Application.Current.Resources["DefaultIcon"])
                                                                     && fontButtonModel.UncheckIcon.Equals((string)Application.Current.Resources["DefaultIcon"]) && !string.IsNullOrEmpty(fontButtonModel.Header))
                    {
                        string[] splitStr = fontButtonModel.Header.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Empty words are removed, so a header made only of spaces yields no words
                        // and the button is left unchanged.
                        if (splitStr.Length > 0)
                        {

                            if (splitStr.Length == 1)
                                fontButtonModel.IconSymbol = splitStr[0].Substring(0, 1);
                            // With two or more words, the icon is the first letter of the first
                            // word as written plus the first letter of the second word in upper
                            // case, e.g. "save file" becomes "sF", while a single word "Save"
                            // gives "S".
                            if (splitStr.Length > 1)
                            {
                                fontButtonModel.IconSymbol = splitStr[0].Substring(0, 1);
                                fontButtonModel.IconSymbol += splitStr[1].Substring(0, 1).ToUpper();
                            }
                            fontButtonModel.IconFont = (FontFamily)Application.Current.Resources["AutoIconFont"];
                            fontButtonModel.IsAutoIcon = true;
                        }
                    }
                }
            }
        }
    }
}
