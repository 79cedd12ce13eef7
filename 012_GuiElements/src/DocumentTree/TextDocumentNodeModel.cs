using GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Node of the text document tree: colour, list count and count continuity cells.
    /// </summary>
    public class TextDocumentNodeModel : DraftBaseItemModel
    {
        private readonly ColorAttributeModel _colorAttr;
        private readonly CountAttributeModel _countListAttr;
        private readonly CountAttributeModel _countContinuityAttr;

        public TextDocumentNodeModel()
        {
            _colorAttr = new ColorAttributeModel();
            _countListAttr = new CountAttributeModel(DraftAttributesEnum.CountList);
            _countContinuityAttr = new CountAttributeModel(DraftAttributesEnum.CountContinuity);

            // The colour cell follows the current flag and the number, as for layers.
            isCurrentChangedHandler = _colorAttr.IsCurrentChanged;
            numberChangedHandler = _colorAttr.NumberChanged;

            attributes.Add(_countListAttr);
            attributes.Add(_countContinuityAttr);
            attributes.Add(_colorAttr);
        }

        public ColorAttributeModel ColorAttribute
        {
            get { return _colorAttr; }
        }

        public CountAttributeModel CountListAttribute
        {
            get { return _countListAttr; }
        }

        public CountAttributeModel CountContinuityAttribute
        {
            get { return _countContinuityAttr; }
        }

        public override Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.textDocumentNode;
        }
    }

    /// <summary>
    /// Count state of a text document node: the mode (CountListEnum or CountContinuityEnum) and the
    /// number it counts from.
    /// </summary>
    public class CountAttributeData
    {
        public uint Value { get; set; }

        public uint Number { get; set; }
    }

    /// <summary>
    /// List count or count continuity cell of a text document node.
    /// </summary>
    public class CountAttributeModel : BaseModel, IDraftAttribute
    {
        private readonly DraftAttributesEnum _attribute;
        private CountAttributeData _data;

        public CountAttributeModel(DraftAttributesEnum attribute)
        {
            _attribute = attribute;
            _data = new CountAttributeData();
        }

        public CountAttributeData Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    NotifyPropertyChanged(nameof(Data));
                }
            }
        }

        public DraftAttributesEnum Attribute { get { return _attribute; } }

        public object Value { get { return _data; } }
    }
}
