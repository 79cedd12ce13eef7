/*
 * Tree node model for attribute dialogs that keeps its Icon string matched to its attribute type:
 * setting ItemType, including once through the constructor, picks a one-character icon for that
 * type.
 */
using GuiElements.Trees;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class AttributeTreeItemModel : SimpleTreeItemModel
    {
        private AttributeTypeEnum _itemType;
 
        public AttributeTreeItemModel(AttributeTypeEnum itemType)
        {
            ItemType = itemType;
        }

        public AttributeTypeEnum ItemType
        {
            get { return _itemType; }
            set
            {
                _itemType = value;
                // The switch has no default, so a type not listed here leaves Icon as it was.
                // FixTable and VarTable get the same character, so the icon alone does not tell
                // them apart.
                switch (_itemType)
                {
                    case AttributeTypeEnum.Root:
                        Icon = char.ConvertFromUtf32(0xE0A8);
                        break;
                    case AttributeTypeEnum.String:
                        Icon = char.ConvertFromUtf32(0xE320);
                        break;
                    case AttributeTypeEnum.Numerical:
                        Icon = char.ConvertFromUtf32(0xE73C);
                        break;
                    case AttributeTypeEnum.FixTable:
                        Icon = char.ConvertFromUtf32(0xE321);
                        break;
                    case AttributeTypeEnum.VarTable:
                        Icon = char.ConvertFromUtf32(0xE321);
                        break;
                }
            }
        }
    }
}
