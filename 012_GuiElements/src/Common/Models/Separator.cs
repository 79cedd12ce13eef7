/*
 * Memberless MenuItem subtype that MenuModel.SpotRedundantSeparators detects by type.
 */
namespace GuiElements.Common.Models
{
    public class Separator : MenuItem
    {
        public Separator() 
        {
        }
    }
}
