/*
 * Builds a FlowDocument from XAML markup and holds it as a text entry in an explanation list,
 * together with a symbol string and a background brush. The document is restyled with the
 * application's general font size and principal font, plus compact paragraph and list spacing. If
 * any step of that setup fails, the document is null.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using GuiElements.Common.Models;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class ExplanationTextItem : BaseModel, IExplanationItem
    {
        private FlowDocument _document;
        private string _symbol;
        private Brush _itemBackground;


        /// <summary>
        /// Requires Application.Current to be available. FindResource throws when either named
        /// resource is missing, and the catch then leaves the document null.
        /// </summary>
        public ExplanationTextItem(string text, string symbol)
        {
            _symbol = symbol;
            // The background starts transparent and can be changed later through ItemBackground.
            _itemBackground = Brushes.Transparent;

            try
            {
                // Null or empty text, or markup whose root is not a FlowDocument, makes the
                // document null. The next statement then throws into the catch, so the item still
                // ends up with a null document.
                _document = string.IsNullOrEmpty(text) ? null : XamlReader.Parse(text) as FlowDocument;
                _document.PagePadding = new Thickness(0);
                _document.FontSize = (double)Application.Current.FindResource("GeneralFontSize");
                _document.FontFamily = Application.Current.FindResource("PrincipalFont") as FontFamily;
                // These implicit styles are keyed by element type and apply only inside this
                // document. Paragraphs get a 10-unit bottom margin, and lists get no margin and a
                // 20-unit left indent.
                var pStyle = new Style(typeof(Paragraph));
                pStyle.Setters.Add(new Setter(Paragraph.MarginProperty, new Thickness(0, 0, 0, 10)));
                _document.Resources.Add(typeof(Paragraph), pStyle);
                var lStyle = new Style(typeof(List));
                lStyle.Setters.Add(new Setter(List.MarginProperty, new Thickness(0)));
                lStyle.Setters.Add(new Setter(List.PaddingProperty, new Thickness(20, 0, 0, 0)));
                _document.Resources.Add(typeof(List), lStyle);
            }
            catch (Exception)
            {
                _document = null;
            }
        }


        public virtual ExplanationItemType GetItemType()
        {
            return ExplanationItemType.Text;
        }


        public FlowDocument Document
        {
            get => _document;
            set
            {
                if (value != _document)
                {
                    _document = value;
                    NotifyPropertyChanged("Document");
                }
            }
        }

        public string Symbol
        {
            get => _symbol;
            set
            {
                if (value != _symbol)
                {
                    _symbol = value;
                    NotifyPropertyChanged("Symbol");
                }
            }
        }

        public Brush ItemBackground
        {
            get => _itemBackground;
            set
            {
                if (value != _itemBackground)
                {
                    _itemBackground = value;
                    NotifyPropertyChanged("ItemBackground");
                }
            }
        }
    }
}
