/*
 * Describes column configuration changes for a properties tree. Each
 * PropertiesTreeColumnConfigInfo records one column's target index, property ID, column name and
 * new on/off state. The event arguments hold a list of these records. The list starts empty, so
 * whoever raises the event must fill ColumnsInfo after construction and before raising it.
 */
using GuiElements.ApplicationModels;
using System;
using System.Collections.Generic;
using System.Windows;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertiesTreeColumnConfigInfo
    {
        bool _newState;
        int _newIndex;
        string _propID;
        string _columnName;

        /// <summary>
        /// The parameter order (index, property ID, name, state) differs from the field declaration
        /// order, so callers must match the constructor, not the fields.
        /// </summary>
        public PropertiesTreeColumnConfigInfo(int newIndex, string propID, string columnName, bool newState)
        {
            _newIndex = newIndex;
            _propID = propID;
            _columnName = columnName;
            _newState = newState;
        }

        public bool NewState
        {
            get { return _newState; }
        }

        public int NewIndex
        {
            get { return _newIndex; }
        }

        public string PropertyID
        {
            get { return _propID; }
        }

        public string ColumnName
        {
            get { return _columnName; }
        }
    }

    public class PropertiesTreeColumnsConfigEventArgs: PropertiesTreeMainEventArgs
    {
        List<PropertiesTreeColumnConfigInfo> _columnsInfo;

        public PropertiesTreeColumnsConfigEventArgs(RoutedEvent routedEvent, TreeID treeID, IntPtr treePtr)
            : base(routedEvent, treeID, treePtr)
        {
            // The list is created here, so ColumnsInfo is never null; an event raised without
            // additions gives handlers an empty list.
            _columnsInfo = new List<PropertiesTreeColumnConfigInfo>();
        }

        /// <summary>
        /// The live list is returned, not a copy, so anything added or removed by the raiser or a
        /// handler is visible to every later reader.
        /// </summary>
        public List<PropertiesTreeColumnConfigInfo> ColumnsInfo
        {
            get { return _columnsInfo; }
        }
    }

}
