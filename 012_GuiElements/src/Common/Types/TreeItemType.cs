/*
 * Numbers the kinds of document-tree items as 32-bit unsigned values from 0 to 24 in declaration
 * order. Inserting a member mid-list therefore shifts every later value; for example, layerItem
 * would move up from 8.
 */
using System;

namespace GuiElements.Common.Types
{
   public enum TreeItemType : UInt32
   {
      baseItem,
      featureItem,
      libraryNode,
      cmpGrpNode,
      externFrgItem,
      groupItem,
      importedViewItem,
      importedImageItem,
      layerItem,
      localFrgItem,
      localSectionItem,                 
      macroItem,
      viewItem,
      rootDrawItem,
      sheetItem,
      checkBoxItem,
      verticalItem,
      licenceItem,
      docTemplateItem,
      textDocumentNode,
      mirrorReflectionItem,
      whatswrongItem,
      propertiesTreeNode,
      paramTreeNode,    
      layersTreeItem
   }
}
