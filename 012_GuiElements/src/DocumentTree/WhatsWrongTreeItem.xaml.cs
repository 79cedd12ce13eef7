/*
 * Tree item model that reports the whatswrongItem type and carries an integer DataBaseId, which
 * starts at 0 and raises a change notification only when it is set to a different value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GuiUtils;
using GuiElements.Commands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Types;
using GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
    public class WhatsWrongTreeItem : TreeItem
    {
        public WhatsWrongTreeItem():base()
        {
            _dataBaseId = 0;
        }
        public override TreeItemType Type()
        {
            return TreeItemType.whatswrongItem;
        }

        int _dataBaseId;
        public int DataBaseId
        {
            get { return _dataBaseId; }
            set
            {
                if (_dataBaseId != value)
                {
                    _dataBaseId = value;
                    NotifyPropertyChanged("DataBaseId");
                }
            }
        }
    }
}
