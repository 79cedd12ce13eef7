/*
 * Displays tree rows across six resizable columns and keeps a multi-row "accented" selection in
 * the model taken from the DataContext. Column widths are dependency properties. The grid
 * splitters are looked up in OnApplyTemplate, subscribed to the shared drag handler on Loaded and
 * unsubscribed on Unloaded. Selection runs through NodeSelected, which reads the Shift and Ctrl
 * keys, updates each node's IsAccented flag and the model's AccentedNodes list together, keeps an
 * anchor node for range selection, and raises the bubbling SelectionChanged event. Ctrl+A follows
 * the same pattern for every node from the top visible node to the last node.
 */
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace GuiElements.Trees
{
    /// <summary>
    /// A TreeView control for displaying mirror reflections trees.
    /// </summary>
    internal class MirrorReflectionTree : TreeView
    {
        #region Routed Events
        //--------------------------------------------------------------------//
        //             REGION: Routed Events                                  //
        //--------------------------------------------------------------------//

        /// <summary>
        /// Routed event to notify that something changed in the selection of the tree
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MirrorReflectionTree));

        /// <summary>
        /// Routed event for selection changed
        /// </summary>
        public event RoutedEventHandler SelectionChanged
        {
            // The custom accessors route the CLR event through the routed event system, so
            // handlers added here and handlers added with AddHandler on SelectionChangedEvent are
            // the same list.
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }
        #endregion ROUTED EVENTS

        /// <summary>
        /// Width of the 0th column
        /// </summary>
        public static readonly DependencyProperty ColWidth0Property = DependencyProperty.Register("ColWidth0",
                                      typeof(double), typeof(MirrorReflectionTree),
                                      new FrameworkPropertyMetadata(165.0));

        /// <summary>
        /// Width of the 1st column
        /// </summary>
        public static readonly DependencyProperty ColWidth1Property = DependencyProperty.Register("ColWidth1",
                                      typeof(double), typeof(MirrorReflectionTree),
                                      new FrameworkPropertyMetadata(120.0));

        /// <summary>
        /// Width of the 2d column
        /// </summary>
        public static readonly DependencyProperty ColWidth2Property = DependencyProperty.Register("ColWidth2",
                                      typeof(double), typeof(MirrorReflectionTree),
                                      new FrameworkPropertyMetadata(120.0));

        /// <summary>
        /// Width of the 3d column
        /// </summary>
        public static readonly DependencyProperty ColWidth3Property = DependencyProperty.Register("ColWidth3",
                                      typeof(double), typeof(MirrorReflectionTree),
                                      new FrameworkPropertyMetadata(120.0));

        /// <summary>
        /// Width of the 4th column
        /// </summary>
        public static readonly DependencyProperty ColWidth4Property = DependencyProperty.Register("ColWidth4",
                                      typeof(double), typeof(MirrorReflectionTree),
                                      new FrameworkPropertyMetadata(50.0));

        /// <summary>
        /// Width of the 5th column
        /// </summary>
        public static readonly DependencyProperty ColWidth5Property = DependencyProperty.Register("ColWidth5",
                                      typeof(double), typeof(MirrorReflectionTree),
                                      new FrameworkPropertyMetadata(200.0));

        /// <summary>
        /// Width of the 0th column
        /// </summary>
        public double ColWidth0
        {
            get { return Convert.ToDouble(GetValue(ColWidth0Property)); }
            set { SetValue(ColWidth0Property, value); }
        }

        /// <summary>
        /// Width of the 1st column
        /// </summary>
        public double ColWidth1
        {
            get { return Convert.ToDouble(GetValue(ColWidth1Property)); }
            set { SetValue(ColWidth1Property, value); }
        }

        /// <summary>
        /// Width of the 2d column
        /// </summary>
        public double ColWidth2
        {
            get { return Convert.ToDouble(GetValue(ColWidth2Property)); }
            set { SetValue(ColWidth2Property, value); }
        }

        /// <summary>
        /// Width of the 3d column
        /// </summary>
        public double ColWidth3
        {
            get { return Convert.ToDouble(GetValue(ColWidth3Property)); }
            set { SetValue(ColWidth3Property, value); }
        }

        /// <summary>
        /// Width of the 4th column
        /// </summary>
        public double ColWidth4
        {
            get { return Convert.ToDouble(GetValue(ColWidth4Property)); }
            set { SetValue(ColWidth4Property, value); }
        }

        /// <summary>
        /// Width of the 5th column
        /// </summary>
        public double ColWidth5
        {
            get { return Convert.ToDouble(GetValue(ColWidth5Property)); }
            set { SetValue(ColWidth5Property, value); }
        }

        /// <summary>
        /// Starts at 0 and is only advanced by GetNextUid.
        /// </summary>
        private int _nextUid;

        /// <summary>
        /// Each splitter is null when the template has no part with the matching name, and that
        /// column then cannot be resized by dragging.
        /// </summary>
        GridSplitter _colSplitter0;
        GridSplitter _colSplitter1;
        GridSplitter _colSplitter2;
        GridSplitter _colSplitter3;
        GridSplitter _colSplitter4;
        GridSplitter _colSplitter5;
        private Grid _mainGrid;
        /// <summary>
        /// True while NodeSelected is working, so a nested call made during that work does not
        /// change the selection.
        /// </summary>
        private bool _processingSelection;
        /// <summary>
        /// Pivot for Shift range selection. Ctrl-clicks and plain clicks move it; Shift ranges and
        /// Ctrl+A leave it where it is.
        /// </summary>
        private BaseTreeItem _anchorNodeModel;

        // The smallest width, in pixels, that the column can get to.
        double minColWidth = 50.0;

        //Holds the top node in the tree.
        MirrorReflectionTreeModel _model;

        static MirrorReflectionTree()
        {
            // Makes WPF look up the theme style keyed by this type instead of the plain TreeView
            // style. That style must supply the PART_ template children.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MirrorReflectionTree), new FrameworkPropertyMetadata(typeof(MirrorReflectionTree)));
        }

        public MirrorReflectionTree()
        {
            // Splitter hooks are tied to load and unload, so an element that is unloaded and
            // loaded again does not stack duplicate DragDelta handlers.
            Loaded += MirrorReflectionTree_Loaded;
            Unloaded += MirrorReflectionTree_Unloaded;
            
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == FrameworkElement.DataContextProperty)
            {
                // The as-cast leaves _model null when the new DataContext is of any other type.
                _model = this .DataContext as MirrorReflectionTreeModel;
                
                
            }
        }

        //Handling accent selection by pressing the hotkey instead of mouseclick
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only the A key gets extra handling, and base handling runs first in both branches.
            if (e.Key == Key.A)
            {

                base.OnKeyDown(e);
                bool control = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

                // Select-all only applies when multiple selection is allowed and Ctrl is held.
                // Plain A keeps its base behaviour.
                if (_model.SelectionMode != SelectionMode.Single && control)
                {
                    e.Handled = true;
                    // Clears the old flags first, so nodes outside the new range do not stay
                    // highlighted.
                    ClearAccentedNodes();

                    // Accents every node from the first visible one through the last node in the
                    // model.
                    foreach (MirrorReflectionTreeItemModel treeItem in _model.GetItemsRange(_model.GetTopVisibleNode(), _model.GetLastNode(), false))
                    {
                        treeItem.IsAccented = true;
                        _model.AccentedNodes.Add(treeItem);
                    }

                    // Raised every time, even when all nodes were already accented.
                    RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, this));
                }
            }
            else
            {

                base.OnKeyDown(e);
            }
        }
        

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts exist only after the template is applied, so the splitter and grid
            // fields stay null until this runs.
            _colSplitter0 = this.GetTemplateChild("PART_ColSplitter0") as GridSplitter;
            _colSplitter1 = this.GetTemplateChild("PART_ColSplitter1") as GridSplitter;
            _colSplitter2 = this.GetTemplateChild("PART_ColSplitter2") as GridSplitter;
            _colSplitter3 = this.GetTemplateChild("PART_ColSplitter3") as GridSplitter;
            _colSplitter4 = this.GetTemplateChild("PART_ColSplitter4") as GridSplitter;
            _colSplitter5 = this.GetTemplateChild("PART_ColSplitter5") as GridSplitter;
            _mainGrid = GetTemplateChild("PART_MainGrid") as Grid;

        }

        void MirrorReflectionTree_Loaded(object sender, RoutedEventArgs e)
        {
            // Assumes OnApplyTemplate has already run, which is usual by the time Loaded fires.
            // Any splitter still null is skipped.
            if (_colSplitter0 != null)
            {
                _colSplitter0.DragDelta += ColSplitter_DragDelta;
            }

            if (_colSplitter1 != null)
            {
                _colSplitter1.DragDelta += ColSplitter_DragDelta;
            }

            if (_colSplitter2 != null)
            {
                _colSplitter2.DragDelta += ColSplitter_DragDelta;
            }

            if (_colSplitter3 != null)
            {
                _colSplitter3.DragDelta += ColSplitter_DragDelta;
            }

            if (_colSplitter4 != null)
            {
                _colSplitter4.DragDelta += ColSplitter_DragDelta;
            }

            if (_colSplitter5 != null)
            {
                _colSplitter5.DragDelta += ColSplitter_DragDelta;
            }

        }

        void MirrorReflectionTree_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors the subscriptions in Loaded so the splitters do not keep handlers after
            // unload.
            if (_colSplitter0 != null)
            {
                _colSplitter0.DragDelta -= ColSplitter_DragDelta;
            }

            if (_colSplitter1 != null)
            {
                _colSplitter1.DragDelta -= ColSplitter_DragDelta;
            }

            if (_colSplitter2 != null)
            {
                _colSplitter2.DragDelta -= ColSplitter_DragDelta;
            }

            if (_colSplitter3 != null)
            {
                _colSplitter3.DragDelta -= ColSplitter_DragDelta;
            }

            if (_colSplitter4 != null)
            {
                _colSplitter4.DragDelta -= ColSplitter_DragDelta;
            }

            if (_colSplitter5 != null)
            {
                _colSplitter5.DragDelta -= ColSplitter_DragDelta;
            }
        }

        void ColSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // All six splitters share this handler, so the column is picked by the splitter's
            // Name. It must match the PART_ColSplitterN names.
            string colSplitterName = (sender as GridSplitter).Name;

            switch (colSplitterName)
            {
                case "PART_ColSplitter0":
                    // HorizontalChange is positive when dragging right, so the column widens. For
                    // example, 165 dragged by +20 becomes 185.
                    var desiredWidth0 = ColWidth0 + e.HorizontalChange;
                    if (desiredWidth0 >= minColWidth)
                    {
                        ColWidth0 = desiredWidth0;
                    }
                    break;
                case "PART_ColSplitter1":
                    var desiredWidth1 = ColWidth1 + e.HorizontalChange;
                    if (desiredWidth1 >= minColWidth)
                    {
                        ColWidth1 = desiredWidth1;
                    }
                    break;
                case "PART_ColSplitter2":
                    var desiredWidth2 = ColWidth2 + e.HorizontalChange;
                    if (desiredWidth2 >= minColWidth)
                    {
                        ColWidth2 = desiredWidth2;
                    }
                    break;
                case "PART_ColSplitter3":
                    var desiredWidth3 = ColWidth3 + e.HorizontalChange;
                    if (desiredWidth3 >= minColWidth)
                    {
                        ColWidth3 = desiredWidth3;
                    }
                    break;
                case "PART_ColSplitter4":
                    var desiredWidth4 = ColWidth4 + e.HorizontalChange;
                    if (desiredWidth4 >= minColWidth)
                    {
                        ColWidth4 = desiredWidth4;
                    }
                    break;
                case "PART_ColSplitter5":
                    var desiredWidth5 = ColWidth5 + e.HorizontalChange;
                    if (desiredWidth5 >= minColWidth)
                    {
                        ColWidth5 = desiredWidth5;
                    }
                    break;

            }
           
           
        }

        // Checks whether the selection should be handled, and updated the state of the associated node accordingly
        internal void NodeSelected(MirrorReflectionTreeItemModel nodeModel)
        {
            // Re-entry guard: a call that arrives while a selection is being processed does
            // nothing.
            if (!_processingSelection)
            {
                _processingSelection = true;
                bool selectionChanged = false;
                // Modifier state is read from the global keyboard at call time, not from the event
                // that caused the selection.
                bool isShiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
                bool isCtrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                // The node is marked selected on every path, whether or not the accented set
                // changes.
                nodeModel.IsSelected = true;

                if (_model.SelectionMode != SelectionMode.Single && (isShiftPressed || isCtrlPressed))
                {
                    // When both keys are held, Ctrl wins: the node's accent is toggled and the
                    // rest of the set is kept.
                    if (isCtrlPressed)
                    {
                        nodeModel.IsAccented = !nodeModel.IsAccented;
                        if (nodeModel.IsAccented)
                        {
                            _model.AccentedNodes.Add(nodeModel);
                        }
                        else
                        {
                            _model.AccentedNodes.Remove(nodeModel);
                        }
                        // The anchor moves to the toggled node even when the toggle removed its
                        // accent.
                        _anchorNodeModel = nodeModel;
                        selectionChanged = true;
                    }
                    else if (_model.AccentedNodes.Count == 0)
                    {
                        // Shift with nothing accented behaves like starting a range: this node
                        // becomes the only accented node and the anchor.
                        nodeModel.IsAccented = true;
                        _model.AccentedNodes.Add(nodeModel);
                        _anchorNodeModel = nodeModel;
                        selectionChanged = true;
                    }
                    else
                    {
                        // Shift with an existing selection replaces it with the range from the
                        // clicked node to the anchor. The anchor stays put, so repeated
                        // Shift-clicks all pivot on the same node.
                        ClearAccentedNodes();

                        foreach (MirrorReflectionTreeItemModel treeItem in _model.GetItemsRange(nodeModel, _anchorNodeModel, false))
                        {
                            treeItem.IsAccented = true;
                            _model.AccentedNodes.Add(treeItem);
                        }
                        
                        selectionChanged = true;
                    }

                 }
                else
                {

                    // A plain click counts as a change unless the set is exactly this one node.
                    // For example, accents [A, B] and a click on A give a change and leave [A];
                    // accents [A] and a click on A change nothing and raise no event.
                    selectionChanged = _model.AccentedNodes.Count == 0 || _model.AccentedNodes.Count > 1 || _model.AccentedNodes[0] != nodeModel;

                    if (selectionChanged)
                    {
                        ClearAccentedNodes();
                        nodeModel.IsAccented = true;
                        _model.AccentedNodes.Add(nodeModel);
                        _anchorNodeModel = nodeModel;
                    }
                }

                // One event per call, raised after the model and the node flags agree.
                if (selectionChanged)
                {
                    RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, this));
                }

            }
            _processingSelection = false;
        }

        // Clears the accented nodes, both in the model and in the tree
        private void ClearAccentedNodes()
        {
            foreach (MirrorReflectionTreeItemModel oldItem in _model.AccentedNodes)
            {
                // Each flag is reset before the list is emptied; otherwise the nodes would lose
                // their list entry but stay highlighted.
                oldItem.IsAccented = false;
            }
            _model.AccentedNodes.Clear();
        }
        

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Items generated directly by this tree get MirrorReflectionTreeItem containers
            // instead of plain TreeViewItem.
            return new MirrorReflectionTreeItem();
        }

        /// <summary>
        /// Idenfitifer used to track each element in the tree - allows for easier lookup.
        /// </summary>
        /// <returns>A unique identifier</returns>
        public int GetNextUid()
        {
            // Post-increment returns the current value and then advances it, so successive calls
            // give 0, 1, 2 and so on.
            return _nextUid++;
        }
    }
    
    
}
