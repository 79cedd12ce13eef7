using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using GuiElements.ToolBarTray.Model;
using GuiElements.UICustomization;

namespace GuiElements.ToolBarTray {
    /// <summary>
    /// Interaction logic for ShrinkableSegmentButton.xaml
    /// </summary>
    public class ShrinkableSegmentButton : Button, IComponentConnector {
        private bool _contentLoaded;
        private string _glyphArrowUp = char.ConvertFromUtf32(0xF6DC);
        private string _glyphArrowDown = char.ConvertFromUtf32(0xF6DD);

        public ShrinkableSegmentButton() {
            InitializeComponent();
        }

        public void ApplyBasementState() {
            var basementUpDirectionGlyph = GetTemplateChild("Glyph") as TextBlock;
            if (basementUpDirectionGlyph != null) {
                var segment = (ToolBarSegmentModel) DataContext;
                if (segment.BasementItemsCount == 0 || (UICustomization.UICustomization.IsCustomizeMode && UICustomization.UICustomization.IsRibbonBasementExpanded)) {
                    // при редактировании раскладки запрещается взаимодействие с кнопкой Shrinkable-погреба 
                    // - без отображения погреба в панелях инструментов 
                    IsEnabled                        = false;
                    basementUpDirectionGlyph.Visibility = Visibility.Hidden;
                    return;
                }

                if (segment.IsBasementExpanded) {
                    // погреб отображается, указатель смотрит вверх - для закрытия погреба
                    IsEnabled                        = true;
                    basementUpDirectionGlyph.Visibility = Visibility.Visible;
                    basementUpDirectionGlyph.Text       = _glyphArrowUp;
                    return;
                }

                if (segment.IsBasementExpanded == false) {
                    // погреб закрыт, указатель смотрит вниз - для открытия погреба
                    IsEnabled                        = true;
                    basementUpDirectionGlyph.Visibility = Visibility.Visible;
                    basementUpDirectionGlyph.Text       = _glyphArrowDown;
                }
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }

            _contentLoaded = true;
            Application.LoadComponent(this, new System.Uri("/GuiElements;component/toolbartray/shrinkablesegmentbutton.xaml", System.UriKind.Relative));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target) {
            _contentLoaded = true;
        }
    }
}
