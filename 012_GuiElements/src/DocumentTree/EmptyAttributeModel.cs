/*
 * Attribute model that adds no members of its own, so it carries only what BaseModel provides.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using System.Windows;

namespace GuiElements.DocumentTree
{
    internal class EmptyAttributeModel : BaseModel
    {
    }
}
