/*
 * Attached properties and routed events that WPF markup uses to decorate elements. They cover
 * adorners for borders, selection, keyboard focus, mouse-over and current state; blocking of
 * double-clicks; tooltips that show only when text is cut off; and a timed tooltip whose extended
 * text is read from a SQLite database. Every adorner passes through one static cache keyed by
 * element, and ChooseAdorner puts only the lowest-ordered kind into the element's adorner layer.
 * The timed tooltip keeps its target, ToolTip, timer and lookup task in static fields, so it
 * serves one element at a time. Commands go through one shared RoutedUICommand bound on each
 * element, and its handlers re-raise the work as bubbling routed events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.DocumentTree.PropertiesTree.Models;
using GuiElements.GuiSettings;
using GuiElements.Properties;
using GuiElements.UIControls;
using MenuItem = System.Windows.Controls.MenuItem;
using GuiElements.Utils;
using GuiThemes;
using GuiUtils;
using GuiUtils.Debug;
using GuiUtils.Test;

namespace GuiElements
{
    /// <summary>
    /// Every member is static, and the class acts as the owner type of the attached properties and
    /// routed events registered below.
    /// </summary>
    public class Property : DependencyObject
    {
        #region AdornColoredBorder

        public static readonly DependencyProperty AdornColoredBorderProperty = DependencyProperty.RegisterAttached("AdornColoredBorder", typeof(SolidColorBrush), typeof(Property), new UIPropertyMetadata(AdornColoredBorderChanged));

        public static void SetAdornColoredBorder(DependencyObject obj, SolidColorBrush value)
        {
            obj.SetValue(AdornColoredBorderProperty, value);
        }

        public static SolidColorBrush GetAdornColoredBorder(DependencyObject obj)
        {
            return (SolidColorBrush)obj.GetValue(AdornColoredBorderProperty);
        }

        /// <summary>
        /// Setting Transparent removes the colored border. Any other brush replaces it.
        /// </summary>
        private static void AdornColoredBorderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var adornedElement = sender as UIElement;
            if (adornedElement != null)
            {
                var newBrush = (SolidColorBrush)args.NewValue;
                // The test compares references, so only the shared Brushes.Transparent instance
                // clears the border; a separately created transparent brush is still drawn as a
                // border.
                if (newBrush == Brushes.Transparent)
                {
                    RemoveAdorner(adornedElement, AdornerKind.ColoredBorder);
                }
                else
                {
                    // AddAdorner ignores a second adorner of a kind already cached, so the old
                    // border must be removed first or the new brush would never appear.
                    RemoveAdorner(adornedElement, AdornerKind.ColoredBorder);
                    AddColoredBorderAdorner(adornedElement, newBrush);
                }
            }
        }

        #endregion AdornColoredBorder

        #region AdornRedBorder

        public static readonly DependencyProperty AdornRedBorderProperty = DependencyProperty.RegisterAttached("AdornRedBorder", typeof(bool), typeof(Property), new UIPropertyMetadata(AdornRedBorderChanged));

        public static void SetAdornRedBorder(DependencyObject obj, bool value)
        {
            obj.SetValue(AdornRedBorderProperty, value);
        }

        public static bool GetAdornRedBorder(DependencyObject obj)
        {
            return Convert.ToBoolean(obj.GetValue(AdornRedBorderProperty));
        }

        private static void AdornRedBorderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var adornedElement = sender as UIElement;
            if (adornedElement != null)
            {
                // Setting true again while a red border exists adds nothing new, because
                // AddAdorner keeps only one adorner per kind.
                if (!(bool)args.NewValue)
                {
                    RemoveAdorner(adornedElement, AdornerKind.RedBorder);
                }
                else
                {
                    AddRedBorderAdorner(adornedElement);
                }
            }
        }

        #endregion AdornRedBorder

        #region AdornSelection

        public static readonly DependencyProperty AdornSelectionProperty = DependencyProperty.RegisterAttached("AdornSelection", typeof(bool), typeof(Property), new UIPropertyMetadata(AdornSelectionChanged));

        public static void SetAdornSelection(DependencyObject obj, bool value)
        {
            obj.SetValue(AdornSelectionProperty, value);
        }

        public static bool GetAdornSelection(DependencyObject obj)
        {
            return Convert.ToBoolean(obj.GetValue(AdornSelectionProperty));
        }

        private static void AdornSelectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Only TreeViewItem elements react to this property; on any other element the value is
            // stored but has no effect.
            var adornedElement = sender as TreeViewItem;
            if (adornedElement != null)
            {
                if (Convert.ToBoolean(args.NewValue))
                {
                    // Each handler is removed before it is added so that setting true twice leaves
                    // exactly one subscription per event.
                    adornedElement.Selected -= AdornedElement_SelectionChanged;
                    adornedElement.Selected += AdornedElement_SelectionChanged;
                    adornedElement.Unselected -= AdornedElement_SelectionChanged;
                    adornedElement.Unselected += AdornedElement_SelectionChanged;
                    adornedElement.Loaded -= AdornedElement_Loaded;
                    adornedElement.Loaded += AdornedElement_Loaded;
                    adornedElement.Unloaded -= AdornedElement_Unloaded;
                    adornedElement.Unloaded += AdornedElement_Unloaded;
                    adornedElement.SizeChanged -= AdornedElement_SizeChanged;
                    adornedElement.SizeChanged += AdornedElement_SizeChanged;

                    // The item may already be selected when the property is turned on, so its
                    // state is evaluated once right away instead of waiting for the next selection
                    // event.
                    DetermineSelectionAdorn(sender);
                }
                else
                {
                    adornedElement.Selected -= AdornedElement_SelectionChanged;
                    adornedElement.Unselected -= AdornedElement_SelectionChanged;
                    adornedElement.Loaded -= AdornedElement_Loaded;
                    adornedElement.Unloaded -= AdornedElement_Unloaded;
                    adornedElement.SizeChanged -= AdornedElement_SizeChanged;

                    // Turning the property off detaches all five handlers and drops a cached
                    // selection adorner, so the item goes back to plain rendering.
                    RemoveAdorner(adornedElement, AdornerKind.SelectionPropertiesTree);
                }
            }
        }


        private static void AdornedElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only height changes matter here. The cached adorner is removed first so that
            // DetermineSelectionAdorn can add a newly created one; AddAdorner would otherwise keep
            // the old instance.
            if (e.HeightChanged)
            {
                RemoveAdorner(sender as UIElement, AdornerKind.SelectionPropertiesTree);
                DetermineSelectionAdorn(sender);
            }
        }

        private static void AdornedElement_Unloaded(object sender, RoutedEventArgs e)
        {
            // An unloaded item loses its selection adorner. The Loaded handler below rebuilds it
            // if the item comes back still selected.
            RemoveAdorner(sender as UIElement, AdornerKind.SelectionPropertiesTree);
        }

        private static void AdornedElement_Loaded(object sender, RoutedEventArgs e)
        {
            // The stale adorner is discarded and a fresh one is requested, because AddAdorner
            // keeps an existing adorner of the same kind.
            RemoveAdorner(sender as UIElement, AdornerKind.SelectionPropertiesTree);
            DetermineSelectionAdorn(sender);
        }

        private static void AdornedElement_SelectionChanged(object sender, RoutedEventArgs e)
        {
            DetermineSelectionAdorn(sender);
        }

        private static void DetermineSelectionAdorn(object sender)
        {
            var adornedElement = sender as TreeViewItem;
            if (adornedElement != null)
            {
                // The check is queued at Render priority, so IsSelected is read when the queued
                // work runs, not at the moment the event fired. Several quick events therefore
                // each queue a check that sees the latest state.
                adornedElement.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    if (adornedElement.IsSelected)
                    {
                        // The item must implement IPropertiesTreeNode, which supplies the adorner.
                        // A null adorner means the node wants no selection marking, and nothing is
                        // added.
                        var adorner = (adornedElement as IPropertiesTreeNode).CreateSelectionAdroner();
                        if (adorner != null)
                        {
                            AddSelectionAdorner(adornedElement, adorner);
                        }
                    }
                    else
                    {
                        RemoveAdorner(adornedElement, AdornerKind.SelectionPropertiesTree);
                    }
                }));
            }
        }

        #endregion AdornSelection

        #region DisableMouseDoubleClick

        /// <summary>
        /// When true, double-clicks on a Control are swallowed at the preview stage.
        /// </summary>
        public static readonly DependencyProperty DisableMouseDoubleClickProperty = DependencyProperty.RegisterAttached("DisableMouseDoubleClick", typeof(bool), typeof(Property), new UIPropertyMetadata(DisableMouseDoubleClickChanged));

        public static void SetDisableMouseDoubleClick(DependencyObject obj, bool value)
        {
            obj.SetValue(DisableMouseDoubleClickProperty, value);
        }

        public static bool GetDisableMouseDoubleClick(DependencyObject obj)
        {
            return Convert.ToBoolean(obj.GetValue(DisableMouseDoubleClickProperty));
        }

        private static void DisableMouseDoubleClickChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var adornedElement = sender as Control;
            if (adornedElement != null)
            {
                // The handler is removed before it is added, so repeated true values never stack
                // handlers.
                if (Convert.ToBoolean(args.NewValue))
                {
                    adornedElement.PreviewMouseDoubleClick -= Control_PreviewMouseDoubleClick;
                    adornedElement.PreviewMouseDoubleClick += Control_PreviewMouseDoubleClick;
                }
                else
                {
                    adornedElement.PreviewMouseDoubleClick -= Control_PreviewMouseDoubleClick;
                }
            }
        }

        private static void Control_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunneling preview event handled stops the double-click from reaching
            // ordinary handlers later on the route.
            e.Handled = true;
        }

        #endregion DisableMouseDoubleClick

        #region ToolTip

        #region ToolTipEllipsis

        /// <summary>
        /// The value is the full text to show as the tooltip. It is shown only when the element's
        /// matching TextBlock is drawn with a trailing ellipsis.
        /// </summary>
        public static readonly DependencyProperty ToolTipEllipsisProperty = DependencyProperty.RegisterAttached("ToolTipEllipsis", typeof(string), typeof(Property), new UIPropertyMetadata(ToolTipEllipsisChanged));

        public static void SetToolTipEllipsis(DependencyObject obj, string value)
        {
            obj.SetValue(ToolTipEllipsisProperty, value);
        }

        public static string GetToolTipEllipsis(DependencyObject obj)
        {
            return (string)obj.GetValue(ToolTipEllipsisProperty);
        }

        private static void ToolTipEllipsisChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var target = sender as FrameworkElement;
            if (target != null)
            {
                // Every change puts the text into the tooltip and makes sure one ToolTipOpening
                // handler is attached, which decides on each opening whether to show it.
                target.ToolTipOpening -= ToolTipEllipsisOpening;
                target.ToolTipOpening += ToolTipEllipsisOpening;
                ToolTipService.SetToolTip(target, GetToolTipEllipsis(target));
            }
        }

        private static void ToolTipEllipsisOpening(object sender, ToolTipEventArgs e)
        {
            var target = sender as FrameworkElement;
            if (target != null)
            {
                var toolTipText = GetToolTipEllipsis(target);
                // Setting Handled cancels the opening, so the tooltip appears only when the
                // displayed text was cut off.
                e.Handled = !IsNeedToolTipEllipsis(target, toolTipText);
            }
        }

        /// <summary>
        /// Checks whether it is necessary to use ToolTip with an ellipsis
        /// </summary>
        /// <param name="target">UIElement</param>
        /// <param name="toolTipText">ToolTip text</param>
        public static bool IsNeedToolTipEllipsis(FrameworkElement target, string toolTipText)
        {
            var result = false;

            // The TextBlock is found by matching its Text to the tooltip text exactly. If no
            // descendant matches, the result stays false and the tooltip is suppressed.
            var textBlock = target.FindWithCondition(true, e => e is TextBlock && ((TextBlock)e).Text == toolTipText) as TextBlock;
            if (textBlock != null)
            {
                // The rendered drawing holds the glyphs actually laid out. For a TextBlock that
                // shows "Report 2024 final" as "Report 20…", the collected characters contain the
                // ellipsis.
                var drawing = System.Windows.Media.VisualTreeHelper.GetDrawing(textBlock);

                var strBuilder = new StringBuilder();
                // Get string that is actually displayed in TextBlock element (excluding or including an ellipsis depending on its width)
                GetDrawingText(strBuilder, drawing);
                // Only the single ellipsis character U+2026 counts, not three dots. A full text
                // that itself contains this character is treated as trimmed.
                if (strBuilder.ToString().Contains('…'))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Retrieves a string displayed by GlyphRun element
        /// </summary>
        /// <param name="strBuilder">String builder (contain string which is displayed)</param>
        /// <param name="drawing">Drawing based element</param>
        private static void GetDrawingText(StringBuilder strBuilder, Drawing drawing)
        {
            // Glyph runs are leaves and append their characters. Groups are walked depth-first in
            // child order. Any other drawing type, or a null drawing, adds nothing.
            var glyphDrawing = drawing as GlyphRunDrawing;
            if (glyphDrawing != null)
            {
                strBuilder.Append(glyphDrawing.GlyphRun.Characters.ToArray());
                return;
            }

            var group = drawing as DrawingGroup;
            if (group != null)
            {
                foreach (var child in group.Children)
                {
                    GetDrawingText(strBuilder, child);
                }
            }
        }

        #endregion ToolTipEllipsis

        #region ToolTipTrimmed

        /// <summary>
        /// The registered name ToolTipTrimmedBehavior is what the Set and Get accessors expose to
        /// XAML, even though the field has a different name.
        /// </summary>
        public static readonly DependencyProperty ToolTipForTrimmedProperty = DependencyProperty.RegisterAttached("ToolTipTrimmedBehavior", typeof(string), typeof(Property), new UIPropertyMetadata(ToolTipTrimmedBehaviorChanged));

        public static void SetToolTipTrimmedBehavior(DependencyObject obj, string value)
        {
            obj.SetValue(ToolTipForTrimmedProperty, value);
        }

        public static string GetToolTipTrimmedBehavior(DependencyObject obj)
        {
            return (string)obj.GetValue(ToolTipForTrimmedProperty);
        }

        /// <summary>
        /// This detaches the opening handler and clears the value. The change callback then sees a
        /// null new value and does nothing, so no handler is attached again.
        /// </summary>
        public static void RemoveToolTipTrimmedBehavior(DependencyObject obj) {
            var target = obj as FrameworkElement;
            if (target != null) {
                target.ToolTipOpening -= ToolTipTrimmedOpening;
                target.ClearValue(ToolTipForTrimmedProperty);
            }
        }

        /// <summary>
        /// When true, an element whose own text fits is also checked against its ancestors' bounds,
        /// so a tooltip can appear when a container clips the element. It is read at each opening
        /// and has no change callback.
        /// </summary>
        public static readonly DependencyProperty ToolTipForTrimmedDeepCheckProperty = DependencyProperty.RegisterAttached("ToolTipTrimmedBehaviorDeepCheck", typeof(bool), typeof(Property), new FrameworkPropertyMetadata(false));

        public static void SetToolTipTrimmedBehaviorDeepCheck(DependencyObject obj, bool value)
        {
            obj.SetValue(ToolTipForTrimmedDeepCheckProperty, value);
        }

        public static bool GetToolTipTrimmedBehaviorDeepCheck(DependencyObject obj)
        {
            return (bool)obj.GetValue(ToolTipForTrimmedDeepCheckProperty);
        }

        private static void ToolTipTrimmedBehaviorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var target = sender as FrameworkElement;
            // A null value, for example after ClearValue, leaves any existing handler and tooltip
            // in place.
            if ((target != null) && (args.NewValue != null))
            {
                target.ToolTipOpening -= ToolTipTrimmedOpening;
                target.ToolTipOpening += ToolTipTrimmedOpening;
                // The tooltip shows the property's text, while ToolTipTrimmedOpening decides at
                // each opening whether it may appear.
                target.SetValue(FrameworkElement.ToolTipProperty, GetToolTipTrimmedBehavior(target));
            }
        }

        private static void ToolTipTrimmedOpening(object sender, ToolTipEventArgs e)
        {
            var target = sender as FrameworkElement;
            if (target != null)
            {
                // A TextBox with a visible scrollbar lets the user scroll to the hidden text, so
                // no tooltip is offered for it.
                if (IsTextBoxWithScroll(target))
                {
                    e.Handled = true;
                    return;
                }
                e.Handled = !IsNeedToolTip(target);
            }
        }

        /// <summary>
        /// Checks whether it is necessary to use ToolTip with the remainder text
        /// </summary>
        /// <param name="sender">Object of the UIElement type</param>
        public static bool IsNeedToolTip(object sender)
        {
            var result = false;
            var target = sender as FrameworkElement;
            if (target != null)
            {
                var needTooltipWidth = true;
                var needTooltipHeight = true;

                // The limits are saved because the checks below lift them to infinity to measure
                // the element's unconstrained size. They are restored afterwards so that only
                // these measurements see the lifted limits.
                var tmpWidth = target.MaxWidth;
                var tmpHeight = target.MaxHeight;

                target.MaxWidth = Double.PositiveInfinity;
                target.MaxHeight = Double.PositiveInfinity;

                // Set of virtual actual size of TextBox text
                var desireWidth = GetDesireTextWidth(target);
                // Actual space at least as large as the needed width means the text fits. For
                // example, 100 available against 140 needed gives needTooltipWidth false, so the
                // tooltip is shown.
                if (GetActualTextWidth(target) >= desireWidth)
                {
                    needTooltipWidth = true;
                }
                else
                {
                    needTooltipWidth = false;
                }

                // Height is checked only when the element had a finite MaxHeight, which is the
                // only case where height can cut the text off. The element is measured at its
                // current width with unlimited height.
                if (tmpHeight != Double.PositiveInfinity)
                {
                    target.Measure(new Size(target.ActualWidth, Double.PositiveInfinity));
                    var desireHeight = target.DesiredSize.Height;
                    if (target.ActualHeight >= desireHeight)
                    {
                        needTooltipHeight = true;
                    }
                    else
                    {
                        needTooltipHeight = false;
                    }
                }

                // Either dimension falling short is enough to show the tooltip.
                if ((!needTooltipWidth) || (!needTooltipHeight))
                {
                    result = true;
                }

                target.MaxWidth = tmpWidth;
                target.MaxHeight = tmpHeight;

                // The deep check runs only when the text fits the element itself.
                if (!result && GetToolTipTrimmedBehaviorDeepCheck(target)) {
                    result = CheckContainer(target, null);
                }
            }

            return result;
        }

        /// <summary>
        /// The method climbs one ancestor per call, starting from the element's parent, and returns
        /// true as soon as the element's outer rectangle falls outside one of them. The climb ends
        /// with false after a Window has been examined, or when no further ancestor is found.
        /// </summary>
        private static bool CheckContainer(FrameworkElement ctrl, FrameworkElement container) {
            var result = false;
            if ((ctrl != null) && (!(container is Window))) {
                if (container == null) {
                    container = ctrl.GetParent<FrameworkElement>();
                }
                else if (BindingOperations.DisconnectedSource == container.DataContext) {
                    container = null;
                }
                else {
                    container = container.GetParent<FrameworkElement>();
                }
                if (container != null) {
                    // Transforming the point at minus the margins gives the top-left corner of the
                    // element's margin box in container coordinates. That matches DesiredSize,
                    // which includes margins and was left by the measuring in IsNeedToolTip.
                    var pos = ctrl.TransformToAncestor(container).Transform(new Point(-ctrl.Margin.Left, -ctrl.Margin.Top));
                    var containerRect = new Rect(0, 0, container.ActualWidth, container.ActualHeight);
                    // Example: an element at X = 180 with desired width 50 inside a container 200
                    // wide ends at 230, beyond the right edge of 200, so it counts as clipped.
                    if ((pos.Y < 0) || (pos.Y + ctrl.DesiredSize.Height > containerRect.Bottom) ||
                        (pos.X < 0) || (pos.X + ctrl.DesiredSize.Width > containerRect.Right)) {
                        result = true;
                    }
                    else {
                        result = CheckContainer(ctrl, container);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The popup button of a ProcParamLabel takes part of the width and is not available to the
        /// text.
        /// </summary>
        private static double GetActualTextWidth(FrameworkElement ctrl) {
            var result = ctrl.ActualWidth;

            var procParamLabel = ctrl as ProcParamLabel;
            if (procParamLabel != null) {
                result -= procParamLabel.PopupButtonWidth;
            }

            return result;
        }

        private static double GetDesireTextWidth(FrameworkElement ctrl) {
            // Measuring with infinite space yields the width the whole text wants on one line.
            ctrl.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            // DesiredSize includes margins while ActualWidth excludes them, so the margins are
            // taken off to compare like with like.
            var result = ctrl.DesiredSize.Width - ctrl.Margin.Left - ctrl.Margin.Right;

            var procParamLabel = ctrl as ProcParamLabel;
            if (procParamLabel != null) {
                result -= procParamLabel.PopupButtonWidth;
            }

            // Text allowed to wrap onto two lines needs about half its one-line width. A one-line
            // width of 180 becomes 90, which fits in 100.
            if (IsTwoLine(ctrl)) {
                result = result / 2;
            }

            return result;
        }

        private static bool IsTwoLine(FrameworkElement ctrl) {
            var result = false;

            var twoLineTextBlock = ctrl as TwoLineTextBlock;
            // Two-line handling applies only when a control is both multiline and allowed to be
            // multiline.
            if ((twoLineTextBlock != null) && twoLineTextBlock.IsMultiline && twoLineTextBlock.IsMultilineAllowed) {
                result = true;
            }
            else
            {
                var procParamLabel = ctrl as ProcParamLabel;
                if ((procParamLabel != null) && procParamLabel.IsMultiline && procParamLabel.IsMultilineAllowed) {
                    result = true;
                }
            }

            return result;
        }

        private static bool IsTextBoxWithScroll(FrameworkElement ctrl) {
            var result = false;

            var textBox = ctrl as TextBox;
            if (textBox != null) {
                // The template part PART_ContentHost is cast to ScrollViewer, so a template that
                // names a different element type there makes this cast throw.
                var scrollViewer = (ScrollViewer)textBox.Template.FindName("PART_ContentHost", textBox);
                if (scrollViewer != null) {
                    var hscrollbarVisibility = scrollViewer.ComputedHorizontalScrollBarVisibility;
                    var vscrollbarVisibility = scrollViewer.ComputedVerticalScrollBarVisibility;

                    // Only the computed visibility matters. Auto bars that are currently hidden do
                    // not count as scrolling.
                    if ((hscrollbarVisibility == Visibility.Visible) || (vscrollbarVisibility == Visibility.Visible)) {
                        result = true;
                    }
                }
            }
            return result;
        }

        #endregion ToolTipTrimmed

        #region ToolTipMaterial

        /// <summary>
        /// ToolTipMaterial for show a materials
        /// </summary>
        public static readonly DependencyProperty ToolTipMaterialProperty = DependencyProperty.RegisterAttached("ToolTipMaterial", typeof(PropertyCellMaterialModel), typeof(Property), new UIPropertyMetadata(ToolTipMaterialChanged));

        /// <summary>
        /// A method that installs a property
        /// </summary>
        /// <param name="obj">Object of the DependencyObject type</param>
        /// <param name="value">Value of the PropertyCellMaterialModel type</param>
        public static void SetToolTipMaterial(DependencyObject obj, PropertyCellMaterialModel value)
        {
            obj.SetValue(ToolTipMaterialProperty, value);
        }

        /// <summary>
        /// A method that receives a property
        /// </summary>
        /// <param name="obj">Object of the DependencyObject type</param>
        public static PropertyCellMaterialModel GetToolTipMaterial(DependencyObject obj)
        {
            return (PropertyCellMaterialModel)obj.GetValue(ToolTipMaterialProperty);
        }

        /// <summary>
        /// event handler for ToolTipMaterial
        /// </summary>
        /// <param name="sender">Object of the DependencyObject type</param>
        /// <param name="args">event handler arguments</param>
        private static void ToolTipMaterialChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Each change attaches one opening handler and builds a new ToolTipMaterial control
            // bound to the current model, replacing any earlier tooltip.
            var target = sender as FrameworkElement;
            if (target != null)
            {
                target.ToolTipOpening -= ToolTipMaterialOpening;
                target.ToolTipOpening += ToolTipMaterialOpening;

                PropertyCellMaterialModel templates = GetToolTipMaterial(target);
                ToolTipService.SetToolTip(target, new ToolTipMaterial
                {
                    DataContext = templates,
                });
            }
        }

        /// <summary>
        /// event handler for ToolTipMaterial
        /// </summary>
        /// <param name="sender">Object of the DependencyObject type</param>
        /// <param name="e">event handler</param>
        private static void ToolTipMaterialOpening(object sender, ToolTipEventArgs e)
        {
            var templates = GetToolTipMaterial(sender as FrameworkElement);
            // Without a ToolTipMaterial value there is nothing to show.
            e.Handled = (templates == null) || !templates.IsNeedToolTip;

        }

        #endregion ToolTipMaterial

        #endregion ToolTip

        #region AdornCurState

        /// <summary>
        /// Turning this on adds the current-state adorner at once, and turning it off removes it.
        /// There are no event handlers involved.
        /// </summary>
        public static readonly DependencyProperty AdornCurStateProperty = DependencyProperty.RegisterAttached("AdornCurState", typeof(bool), typeof(Property), new UIPropertyMetadata(AdornCurStateChanged));

        public static void SetAdornCurState(DependencyObject obj, bool value)
        {
            obj.SetValue(AdornCurStateProperty, value);
        }

        public static bool GetAdornCurState(DependencyObject obj)
        {
            return Convert.ToBoolean(obj.GetValue(AdornCurStateProperty));
        }

        private static void AdornCurStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var adornedElement = sender as UIElement;
            if (adornedElement != null)
            {
                if (Convert.ToBoolean(args.NewValue))
                {
                    AddCurStateAdorner(adornedElement);
                }
                else
                {
                    RemoveAdorner(adornedElement, AdornerKind.CurState);
                }
            }
        }

        #endregion AdornCurState

        #region AdornKbdFocus

        public static readonly DependencyProperty AdornKbdFocusProperty = DependencyProperty.RegisterAttached("AdornKbdFocus", typeof(bool), typeof(Property), new UIPropertyMetadata(AdornKbdFocusChanged));

        public static void SetAdornKbdFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(AdornKbdFocusProperty, value);
        }

        public static bool GetAdornKbdFocus(DependencyObject obj)
        {
            return Convert.ToBoolean(obj.GetValue(AdornKbdFocusProperty));
        }

        private static void AdornKbdFocusChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var adornedElement = sender as UIElement;
            if (adornedElement != null)
            {
                // Handlers are re-attached without duplication, and the current focus state is
                // evaluated at once.
                if (Convert.ToBoolean(args.NewValue))
                {
                    adornedElement.IsKeyboardFocusedChanged -= AdornedElement_IsKeyboardFocusedChanged;
                    adornedElement.IsKeyboardFocusedChanged += AdornedElement_IsKeyboardFocusedChanged;
                    adornedElement.IsKeyboardFocusWithinChanged -= AdornedElement_IsKeyboardFocusWithinChanged;
                    adornedElement.IsKeyboardFocusWithinChanged += AdornedElement_IsKeyboardFocusWithinChanged;

                    DetermineKbdFocusAdorn(sender);
                }
                else
                {
                    adornedElement.IsKeyboardFocusedChanged -= AdornedElement_IsKeyboardFocusedChanged;
                    adornedElement.IsKeyboardFocusWithinChanged -= AdornedElement_IsKeyboardFocusWithinChanged;

                    RemoveAdorner(adornedElement, AdornerKind.KbdFocus);
                }
            }
        }

        /// <summary>
        /// Both focus events lead to the same check, because focus can move between the element and
        /// its children without the element's own flag alone showing it.
        /// </summary>
        private static void AdornedElement_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DetermineKbdFocusAdorn(sender);
        }

        private static void AdornedElement_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DetermineKbdFocusAdorn(sender);
        }



        private static void DetermineKbdFocusAdorn(object sender)
        {
            var adornedElement = sender as UIElement;
            if (adornedElement != null)
            {
                // The adorner appears while focus is on the element itself or anywhere inside it.
                // Repeated adds while it is already present are ignored by AddAdorner.
                if (adornedElement.IsKeyboardFocused || adornedElement.IsKeyboardFocusWithin)
                {
                    AddKbdFocusAdorner(adornedElement);
                }
                else
                {
                    RemoveAdorner(adornedElement, AdornerKind.KbdFocus);
                }
            }
        }

        #endregion AdornKbdFocus

        #region AdornMouseOver

        public static readonly DependencyProperty AdornMouseOverProperty = DependencyProperty.RegisterAttached("AdornMouseOver", typeof(bool), typeof(Property), new UIPropertyMetadata(AdornMouseOverChanged));

        public static void SetAdornMouseOver(DependencyObject obj, bool value)
        {
            obj.SetValue(AdornMouseOverProperty, value);
        }

        public static bool GetAdornMouseOver(DependencyObject obj)
        {
            return Convert.ToBoolean(obj.GetValue(AdornMouseOverProperty));
        }

        private static void AdornMouseOverChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var adornedElement = sender as UIElement;
            if (adornedElement != null)
            {
                // Turning this on only attaches handlers, so an element already under the pointer
                // gets its adorner at the next MouseEnter.
                if (Convert.ToBoolean(args.NewValue))
                {
                    adornedElement.MouseEnter -= AdornedElement_MouseEnter;
                    adornedElement.MouseEnter += AdornedElement_MouseEnter;
                    adornedElement.MouseLeave -= AdornedElement_MouseLeave;
                    adornedElement.MouseLeave += AdornedElement_MouseLeave;
                }
                else
                {
                    adornedElement.MouseEnter -= AdornedElement_MouseEnter;
                    adornedElement.MouseLeave -= AdornedElement_MouseLeave;

                    RemoveAdorner(adornedElement, AdornerKind.MouseOver);
                }
            }
        }

        private static void AdornedElement_MouseEnter(object sender, MouseEventArgs e)
        {
            AddMouseOverAdorner(sender as UIElement);
        }

        private static void AdornedElement_MouseLeave(object sender, MouseEventArgs e)
        {
            RemoveAdorner(sender as UIElement, AdornerKind.MouseOver);
        }



        #endregion AdornMouseOver

        /// <summary>
        /// The validator supplies both the element and the error type shown by the error adorner.
        /// </summary>
        public static void AddErrorAdorner(Validator validator)
        {
            AddAdorner(validator.UIElement, new AdornerError(validator.UIElement, validator.ErrorType));
        }

        public static void AddSeveralDifferentAdorner(UIElement adornedElement)
        {
            AddAdorner(adornedElement, new AdornerSeveralDifferent(adornedElement));
        }

        private static void AddKbdFocusAdorner(UIElement adornedElement)
        {
            AddAdorner(adornedElement, new AdornerKbdFocus(adornedElement));
        }

        private static void AddMouseOverAdorner(UIElement adornedElement)
        {
            AddAdorner(adornedElement, new AdornerMouseOver(adornedElement));
        }

        private static void AddCurStateAdorner(UIElement adornedElement)
        {
            AddAdorner(adornedElement, new AdornerCurState(adornedElement));
        }

        /// <summary>
        /// This public entry adds the border directly, without the AdornColoredBorder property.
        /// Because AddAdorner keeps an existing colored border, a different brush needs
        /// RemoveAdorner first.
        /// </summary>
        public static void AddColoredBorderAdorner(UIElement adornedElement, SolidColorBrush borderBrush)
        {
            AddAdorner(adornedElement, new AdornerColoredBorder(adornedElement, borderBrush));
        }

        private static void AddRedBorderAdorner(UIElement adornedElement)
        {
            AddAdorner(adornedElement, new AdornerRedBorder(adornedElement));
        }

        private static void AddSelectionAdorner(UIElement adornedElement, AdornerSelection adorner)
        {
            AddAdorner(adornedElement, adorner);
        }



        /// <summary>
        /// The cache maps each adorned element to its adorners, with at most one per AdornerKind.
        /// Elements whose list becomes empty are removed from the map.
        /// </summary>
        [MemoryLeakIgnore]
        private static readonly Dictionary<UIElement, List<AdornerBase>> _adornersCache
            = new Dictionary<UIElement, List<AdornerBase>>();

        /// <summary>
        /// While this is false, Unloaded events leave cache entries in place. A theme change sets
        /// it to false, and the timer sets it back to true.
        /// </summary>
        private static bool _isClearingUnloadedAllowed;
        /// <summary>
        /// The timer fires two seconds after the last Unloaded that arrived while clearing was held
        /// off. It is restarted by each such event.
        /// </summary>
        private static DispatcherTimer _adornersCacheTimer;

        private static void InitAdornersCacheTracker() {
            _isClearingUnloadedAllowed = true;
            _adornersCacheTimer = new DispatcherTimer();
            // Each held-off Unloaded restarts this two-second interval, so clearing resumes only
            // after two quiet seconds. If no Unloaded arrives, the flag stays false, because the
            // timer is started only from the Unloaded handler.
            _adornersCacheTimer.Interval = new TimeSpan(0, 0, 2);
            _adornersCacheTimer.Tick += (s, e) => {
                _isClearingUnloadedAllowed = true;
                _adornersCacheTimer.Stop();
            };

            ThemesHelper.SubscribeOnThemeChanging((s, e) => {
                _isClearingUnloadedAllowed = false;
            });
        }

        /// <summary>
        /// The element must not be null, because Dictionary rejects null keys. SingleOrDefault
        /// relies on the one-per-kind rule kept by AddAdorner.
        /// </summary>
        public static void RemoveAdorner(UIElement adornedElement, AdornerKind kind)
        {
            if (_adornersCache.ContainsKey(adornedElement))
            {
                var adorner = _adornersCache[adornedElement]
                    .SingleOrDefault(n => n.Kind == kind);
                if (adorner != null)
                {
                    _adornersCache[adornedElement].Remove(adorner);

                    // An empty list is dropped so the cache holds only elements that still have
                    // adorners.
                    if (_adornersCache[adornedElement].Count <= 0)
                    {
                        _adornersCache.Remove(adornedElement);
                    }
                }
            }
            // The layer is refreshed even when nothing was removed, so the next adorner in order
            // appears once the shown one goes away.
            ChooseAdorner(adornedElement);
        }

        public static void AddAdorner(UIElement adornedElement, AdornerBase adorner)
        {
            if (_adornersCache.ContainsKey(adornedElement))
            {
                // A second adorner of an existing kind is dropped and the earlier instance stays.
                // Callers that want to replace one remove it first.
                if (!_adornersCache[adornedElement].Any(n => n.Kind == adorner.Kind))
                {
                    _adornersCache[adornedElement].Add(adorner);
                }
            }
            else
            {
                _adornersCache.Add(adornedElement, new List<AdornerBase>() { adorner });
                // Only the first adorner for an element starts unload tracking. The element must
                // be a FrameworkElement, since TrackCache subscribes to Unloaded on the cast
                // result.
                TrackCache(adornedElement as FrameworkElement);
            }
            ChooseAdorner(adornedElement);
        }

        private static void ChooseAdorner(UIElement adornedElement)
        {
            // Without an adorner layer, for example before the element is in a visual tree with an
            // AdornerDecorator, nothing is drawn, but the cache is still updated.
            var adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            if (adornerLayer != null)
            {
                // All adorners on the element in this layer are removed, including any not held in
                // the cache, so exactly one adorner at most remains visible.
                RemoveAllAdorners(adornerLayer, adornedElement);
                if (_adornersCache.ContainsKey(adornedElement))
                {
                    // Enum ordering picks the kind with the smallest underlying value. If an
                    // element has both a mouse-over and a keyboard-focus adorner, only the
                    // lower-valued kind is drawn, and the other appears when that one is removed.
                    var adorner = _adornersCache[adornedElement]
                            .OrderBy(n => n.Kind)
                            .FirstOrDefault();
                    if (adorner != null)
                    {
                        adornerLayer.Add(adorner);
                    }
                }
            }
        }

        private static void RemoveAllAdorners(AdornerLayer adornerLayer, UIElement adornedElement)
        {
            var adorners = adornerLayer.GetAdorners(adornedElement);
            if (adorners != null)
            {
                foreach (var adorner in adorners)
                {
                    adornerLayer.Remove(adorner);
                }
            }
        }

        /// <summary>
        /// The handler refers to itself through the captured variable so it can unsubscribe once it
        /// has cleared the entry. It touches only the cache, not the adorner layer.
        /// </summary>
        private static void TrackCache(FrameworkElement element)
        {
            RoutedEventHandler unloaded = null;
            unloaded = (object s, RoutedEventArgs e) => {
                // During a theme change the entry survives and the handler stays subscribed, so a
                // later Unloaded of the same element can still clear it.
                if (!_isClearingUnloadedAllowed) {
                    _adornersCacheTimer.Stop();
                    _adornersCacheTimer.Start();
                    return;
                }
                _adornersCache.Remove(element);
                element.Unloaded -= unloaded;
            };
            element.Unloaded += unloaded;
        }

        #region ToolTipRefactoring

        /// <summary>
        /// The value describes a timed tooltip. The element's DataContext must be an
        /// IToolTipProvider whose own definition is defined for any handlers to be attached.
        /// </summary>
        public static readonly DependencyProperty ToolTipBehaviorProperty =
            DependencyProperty.RegisterAttached("ToolTipBehavior", typeof(ToolTipDefinition), typeof(Property), new UIPropertyMetadata(ToolTipBehaviorChanged));

        public static void SetToolTipBehavior(DependencyObject obj, ToolTipDefinition value)
        {
            obj.SetValue(ToolTipBehaviorProperty, value);
        }

        public static ToolTipDefinition GetToolTipBehavior(DependencyObject obj)
        {
            return (ToolTipDefinition)obj.GetValue(ToolTipBehaviorProperty);
        }

        private static void ToolTipBehaviorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Targets and timers are static, so setting this on any element makes that element the
            // current target and leaves a tooltip of an earlier element to be closed by Terminate.
            _targetWeak = new WeakReference<FrameworkElement>(sender as FrameworkElement);
            if (_target != null)
            {
                // Handlers are removed first so that a change never leaves duplicates, and a
                // change to an undefined value leaves none.
                _target.MouseEnter -= ToolTippedTargetMouseEnter;
                _target.PreviewMouseDown -= ToolTippedTarget_PreviewMouseDown;
                _target.MouseLeave -= ToolTippedTargetMouseLeave;

                if (((ToolTipDefinition)args.NewValue).IsDefined)
                {
                    // The DataContext is read only now. If it is set later, the element gets no
                    // handlers until this property changes again.
                    _toolTipProvider = _target.DataContext as IToolTipProvider;
                    if (_toolTipProvider != null)
                    {
                        if (_toolTipProvider.ToolTipDefinition.IsDefined)
                        {
                            _target.MouseEnter += ToolTippedTargetMouseEnter;
                            _target.PreviewMouseDown += ToolTippedTarget_PreviewMouseDown;
                            _target.MouseLeave += ToolTippedTargetMouseLeave;

                            return;
                        }
                    }
                    // With no usable provider, any running timer and open tooltip are stopped.
                    Terminate();
                }
                else
                {
                    Terminate();
                }
            }
        }

        /// <summary>
        /// The target is held weakly so the static fields do not keep an element alive. The
        /// property returns null once the element has been collected.
        /// </summary>
        private static FrameworkElement _target
        {
            get
            {
                FrameworkElement result = null;
                _targetWeak.TryGetTarget(out result);
                return result;
            }
        }

        /// <summary>
        /// The fields below hold the state of the one tooltip sequence in progress, shared by the
        /// mouse handlers, the timer tick and the database continuation.
        /// </summary>
        private static WeakReference<FrameworkElement> _targetWeak;
        private static IToolTipProvider _toolTipProvider;
        private static ToolTip _toolTip;
        private static DispatcherTimer _timer;
        private static ToolTipDefinitionEx _dbTipDefinitionEx;
        private static Task<ToolTipDefinitionEx> _dbAccessorTask;
        private static CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Entering an element makes it the current target and restarts the countdown with the
        /// provider's ShowDelay.
        /// </summary>
        private static void ToolTippedTargetMouseEnter(object sender, MouseEventArgs e)
        {
            _targetWeak = new WeakReference<FrameworkElement>(sender as FrameworkElement);
            // Any earlier lookup is cancelled, so its result is discarded by
            // AfterDbToolTipAcquired even if it finishes.
            if (_dbAccessorTask != null) {
                _cancellationTokenSource.Cancel();
            }
            _toolTipProvider = _target.DataContext as IToolTipProvider;
            if (_toolTipProvider != null)
            {
                // The timer is created once, on the target's dispatcher at Input priority. Later
                // entries only change its interval, and Start restarts it.
                if (_timer == null)
                {
                    _timer = new DispatcherTimer(_toolTipProvider.ToolTipDefinition.ShowDelay, DispatcherPriority.Input, Timer_Tick, _target.Dispatcher);
                }
                else
                {
                    _timer.Interval = _toolTipProvider.ToolTipDefinition.ShowDelay;
                }
                _timer.Start();
            }
        }

        private static void ToolTippedTargetMouseLeave(object sender, MouseEventArgs e)
        {
            Terminate();
        }

        /// <summary>
        /// Any mouse press on the target closes the tooltip and stops the countdown.
        /// </summary>
        private static void ToolTippedTarget_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Terminate();
        }

        /// <summary>
        /// Timer tick event handler
        /// Check restart or stop timer to show tooltip
        /// 
        /// When tooltip are visible, change timer interval to show tooltip extended 
        /// </summary>
        private static void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // A held mouse button on any tick closes everything, even if the press happened
                // outside the target.
                if ((Mouse.LeftButton == MouseButtonState.Pressed) || 
                    (Mouse.RightButton == MouseButtonState.Pressed) || 
                    (Mouse.MiddleButton == MouseButtonState.Pressed))
                {
                    Terminate();
                }
                else if ((_toolTip == null) || (!_toolTip.IsOpen))
                {
                    // Targets without a StateAwareModel are shown as enabled. The interval is then
                    // switched to ShowExtendedDelay, which marks that the simple tooltip is up.
                    var targetWithState = _target.DataContext as StateAwareModel;
                    CreateSimpleToolTip((targetWithState == null) || targetWithState.IsEnabled);
                    _timer.Interval = _toolTipProvider.ToolTipDefinition.ShowExtendedDelay;

                }
                else
                {
                    // The interval itself records the phase. Equal to ShowExtendedDelay means the
                    // simple tooltip has had its time and the extended one may follow; otherwise
                    // the display time has ended.
                    if (_toolTipProvider.ToolTipDefinition.ToolTipEx.IsDefined &&
                        (_timer.Interval == _toolTipProvider.ToolTipDefinition.ShowExtendedDelay))
                    {
                        CreateExtendedToolTip();
                        // After ExtendedDisplayInterval the next tick reaches this branch with a
                        // different interval and closes the tooltip.
                        _timer.Interval = _toolTipProvider.ToolTipDefinition.ExtendedDisplayInterval;
                        return;
                    }
                    
                    // Example: with SimpleDisplayInterval set by the lookup, the next tick finds
                    // the tooltip open and the interval not equal to ShowExtendedDelay, so it
                    // closes.
                    Terminate();
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the tick ends, while the timer keeps running with
                // its current interval.
                Logger.Instance.Log(TraceEventType.Error, String.Format("ToolTipDefinitionProperty error: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The ToolTip instance is kept for reuse and only closed. A running database lookup is not
        /// cancelled here.
        /// </summary>
        private static void Terminate()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }

            if (_toolTip != null)
            {
                _toolTip.IsOpen = false;
            }
        }

        private static void CreateSimpleToolTip(bool isTargetEnabled)
        {
            // The tooltip opens only if the pointer is still over the target when the delay
            // expires. Otherwise the sequence ends.
            if (_target.IsMouseOverThis(-1, -1))
            {
                if (_toolTip == null)
                {
                    // StaysOpen is true because closing is driven by the timer and the mouse
                    // handlers, not by the ToolTip itself.
                    _toolTip = new ToolTip { StaysOpen = true, Placement = PlacementMode.Mouse };
                }
                var toolTipContent = new ToolTipControl
                {
                    DataContext = _toolTipProvider.ToolTipDefinition,
                    IsEnabled = isTargetEnabled,
                };
                // New content bound to the current definition replaces whatever the reused ToolTip
                // showed before.
                _toolTip.Content = toolTipContent;
                _toolTip.IsOpen = true;
                // The database lookup starts only once the simple tooltip is showing, and its
                // result can enrich the definition before the extended phase.
                AcquireToolTipExFromDB();
            }
            else
            {
                Terminate();
            }
        }

        private static void CreateExtendedToolTip()
        {
            if (_toolTip == null)
            {
                _toolTip = new ToolTip { StaysOpen = true, Placement = PlacementMode.Mouse };
            }

            // An open tooltip that already shows the extended content is closed instead of
            // rebuilt.
            if (_toolTip.IsOpen && (_toolTip.Content.GetType() == typeof(ToolTipExControl)))
            {
                Terminate();
                return;
            }
            
            _toolTip.Content = new ToolTipExControl
            {
                DataContext = _toolTipProvider.ToolTipDefinition,
            };
        }

        private static void AcquireToolTipExFromDB() {
            // A task that is still running is cancelled before a new one is started. The token
            // only stops a task that has not begun; a lookup already running still completes, and
            // AfterDbToolTipAcquired drops its result.
            if ((_dbAccessorTask != null) && (_dbAccessorTask.Status != TaskStatus.Faulted) 
                && (_dbAccessorTask.Status != TaskStatus.Canceled) && (_dbAccessorTask.Status != TaskStatus.RanToCompletion) 
                && (!_cancellationTokenSource.IsCancellationRequested)) {
                _cancellationTokenSource.Cancel();
            }
             
            var targetWithState = _target.DataContext as StateAwareModel;
            // Without a command there is no key to look up, so no task starts and the interval is
            // set to SimpleDisplayInterval.
            if ((targetWithState == null) || (targetWithState.Command == null)) {
                _timer.Interval = _toolTipProvider.ToolTipDefinition.SimpleDisplayInterval;
                return;
            }

            var command = targetWithState.Command;
            // WParam is the numeric command ID used in the query and SParam names the application
            // whose database is opened.
            var commandID = command.WParam;
            var appID = command.SParam;

            // A fresh empty definition and token source are created for each lookup, so
            // cancellation of the previous lookup does not affect this one.
            _dbTipDefinitionEx = new ToolTipDefinitionEx();
            _cancellationTokenSource = new CancellationTokenSource();
            // The query runs on the thread pool and returns its result through the task.
            _dbAccessorTask = new Task<ToolTipDefinitionEx>(() => GetToolTipExByCommandID(appID, commandID), _cancellationTokenSource.Token);

            _dbAccessorTask.Start();
            // The continuation runs on the UI thread (this runs from the timer's tick), where the
            // provider and the timer are used.
            _dbAccessorTask.ContinueWith(AfterDbToolTipAcquired, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Zero matching rows or any exception, including a missing database, yield an empty
        /// ToolTipDefinitionEx.
        /// </summary>
        private static ToolTipDefinitionEx GetToolTipExByCommandID(string appID, uint commandID) {
            try {
                var dataTable = new DataTable();

                // Each application ID has its own database path from the settings.
                var dbPath = GuiSettings.GuiSettings.Instance.GetToolTipDbConnection(appID);

                // The connection is opened read-only, and the command ID is passed as a parameter
                // rather than built into the SQL text.
                using (var dbConnection = new SQLiteConnection(String.Format("Data Source={0};Version=3;Read Only=True;", dbPath), true)) {
                    // Help rows are matched to Ids by name, and the WHERE on Ids.Id keeps only
                    // rows with a matching Ids entry for this command.
                    using (var dataSetAdapter = new SQLiteDataAdapter("SELECT Ids.Id, Name, D1, D2, D3, Image FROM Help LEFT OUTER JOIN Ids ON Help.Id = Ids.Name WHERE Ids.Id = @commandID", dbConnection)) {
                        dataSetAdapter.SelectCommand.Parameters.AddWithValue("@commandID", commandID);
                        dataSetAdapter.Fill(dataTable);
                        dbConnection.Close();
                    }
                }

                // Only the first row is used, and DBNull fields become null.
                if (dataTable.Rows.Count > 0) {
                    return new ToolTipDefinitionEx(dataTable.Rows[0]["D1"] == DBNull.Value ? null : (string)dataTable.Rows[0]["D1"],
                        dataTable.Rows[0]["D2"] == DBNull.Value ? null : (string)dataTable.Rows[0]["D2"],
                        dataTable.Rows[0]["D3"] == DBNull.Value ? null : (string)dataTable.Rows[0]["D3"],
                        dataTable.Rows[0]["Image"] == DBNull.Value ? null : (string)dataTable.Rows[0]["Image"],
                        (String.CompareOrdinal("Braverio", appID) == 0) ? String.Empty : Path.GetDirectoryName(dbPath));
                }
            }
            catch (Exception ex) {
                Logger.Instance.Log(TraceEventType.Error, String.Format(Internal.Error_ToolTip_DB_Read, ex.Message));
            }

            return new ToolTipDefinitionEx();
        }

        private static void AfterDbToolTipAcquired(Task<ToolTipDefinitionEx> dbAccessorTask) {
            // A lookup that was cancelled or replaced by a newer one leaves the provider unchanged.
            // The latest lookup merges the database fields into a new definition.
            if ((dbAccessorTask == _dbAccessorTask) && !_cancellationTokenSource.IsCancellationRequested) {
                _dbTipDefinitionEx = dbAccessorTask.Result;
                // The provider's definition is replaced by a new one that merges the old
                // definition with the database fields. Later hovers on the same provider start
                // from the merged definition.
                _toolTipProvider.ToolTipDefinition = new ToolTipDefinition(_toolTipProvider.ToolTipDefinition, _dbTipDefinitionEx);
                // With no extended part, the shorter SimpleDisplayInterval is set, so the next
                // tick closes the tooltip instead of switching to extended content.
                if (!_toolTipProvider.ToolTipDefinition.ToolTipEx.IsDefined)
                {
                    _timer.Interval = _toolTipProvider.ToolTipDefinition.SimpleDisplayInterval;
                }
            }
        }

        #endregion ToolTipRefactoring

        #region Accent

        /// <summary>
        /// The brush inherits down the element tree and forces a re-render when it changes. The
        /// default is a black brush created once and shared.
        /// </summary>
        public static readonly DependencyProperty AccentBrushProperty = DependencyProperty.RegisterAttached("AccentBrush", typeof(Brush), typeof(Property), new FrameworkPropertyMetadata(new SolidColorBrush(System.Windows.Media.Colors.Black), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        public static Brush GetAccentBrush(DependencyObject element)
        {
            return element.GetValue(AccentBrushProperty) as Brush;
        }

        public static void SetAccentBrush(DependencyObject element, Brush value)
        {
            element.SetValue(AccentBrushProperty, value);
        }

        #endregion Accent

        #region Command

        /// <summary>
        /// Raised from a control when the shared command executes, and it bubbles up so an ancestor
        /// can carry out the actual work.
        /// </summary>
        public static RoutedEvent CommandExecutedEvent =
                EventManager.RegisterRoutedEvent(
                    "CommandExecuted", // Имя свойства
                    RoutingStrategy.Bubble, // Направление (Bubble, Direct)
                    typeof(RoutedEventHandler), // Делегат события
                    typeof(Property)); // Тип-владелец

        /// <summary>
        /// Raised during CanExecute queries for controls that are visible or allowed to run while
        /// invisible.
        /// </summary>
        public static RoutedEvent CommandCanExecuteEvent =
                EventManager.RegisterRoutedEvent(
                    "CommandCanExecute", // Имя свойства
                    RoutingStrategy.Bubble, // Направление (Bubble, Direct)
                    typeof(RoutedEventHandler), // Делегат события
                    typeof(Property)); // Тип-владелец

        /// <summary>
        /// Setting a CommandParams value wires the element to the shared command, and each element
        /// reads its own parameters back in the handlers.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(CommandParams), typeof(Property), new UIPropertyMetadata(CommandChanged));

        public static void SetCommand(DependencyObject obj, CommandParams value)
        {
            obj.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Погулярно вызывается для отладки.
        /// </summary>
        internal static int Count = 0;

        /// <summary>
        /// One RoutedUICommand is shared by all elements, while each element gets its own
        /// CommandBinding, so its own handlers and CommandParams apply.
        /// </summary>
        private static readonly RoutedUICommand _executeCommand = new RoutedUICommand("Execute_Command", "Execute_Command", typeof(Property));

        private static RoutedUICommand ExecuteCommand
        {
            get { return _executeCommand; }
        }


        public static CommandParams GetCommand(DependencyObject obj)
        {
            return (CommandParams)obj.GetValue(CommandProperty);
        }
        
        private static void CommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                var adornedElement = sender as UIElement;
                if ((adornedElement != null) && (sender is ICommandSource) && (args.NewValue != null))
                {
                    // The element must be a UIElement that is also an ICommandSource, and the
                    // value must not be null.
                    var commandBinding = new CommandBinding(ExecuteCommand, СommandExecuted, СanExecute);

                    // All existing CommandBindings on the element are cleared, not only an earlier
                    // one from this property, so that exactly one binding remains.
                    adornedElement.CommandBindings.Clear();
                    adornedElement.CommandBindings.Add(commandBinding);

                    if (sender is MenuItem)
                    {
                        ((MenuItem)sender).Command = ExecuteCommand;

                        // обработка подменю не нуждается в специальной обработке, так как
                        // em:Property.Command - это DependencyProperty, который не наследуется
                    }
                    else if (sender is ButtonBase)
                    {
                        ((ButtonBase)sender).Command = ExecuteCommand;
                    }
                    else if (sender is ComboBoxFontImage)
                    {
                        ((ComboBoxFontImage)sender).Command = ExecuteCommand;
                    }
                    else if (sender is ComboBoxStyleControl)
                    {
                        ((ComboBoxStyleControl)sender).Command = ExecuteCommand;
                    }
                    else
                    {
                        // For an unsupported type the binding is still added, but no Command is
                        // assigned, so nothing invokes it from the element.
                        Logger.Instance.Log(TraceEventType.Warning, String.Format(Internal.Error_CommandID_BindingNotSupported, sender.GetType()));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(TraceEventType.Error, String.Format(Internal.Error_CommandID_FailedBindCommand, ex.Message));
            }
        }        
        
        /// <summary>
        /// Static field initializers, including the adorner cache, run before this body, so the
        /// tracker sees an initialized cache.
        /// </summary>
        static Property() {
            InitAdornersCacheTracker();
        }

        private static void СanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The counter is incremented on every query, including queries from non-Control
                // senders.
                Count++;

                var control = sender as Control;
                if (control != null)
                {
                    var commandParams = (CommandParams)control.GetValue(CommandProperty);
                    if (commandParams != null)
                    {
                        // Invisible controls skip the CanExecute event unless their parameters
                        // allow it.
                        if (control.IsVisible || commandParams.InvisibleCanExecute)
                        {
                            // Commands aimed at the process or at openapi_manager do not raise the
                            // event.
                            if (commandParams.MessageTargetType != MessageTargetEnum.process && commandParams.MessageTargetType != MessageTargetEnum.openapi_manager)
                            {
                                control.RaiseEvent(new RoutedEventArgs(Property.CommandCanExecuteEvent));
                            }
                        }
                    }

                    // Every Control with this binding is reported as executable, whatever the
                    // parameters say. A non-Control sender keeps the default of false.
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(TraceEventType.Error, String.Format(Internal.Error_CommandID_FailedCanExecute, ex.Message));
            }
        }

        private static void СommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var ctrl = sender as Control;
                if (ctrl != null)
                {
                    // The control raises the bubbling event itself, so the work is done by
                    // handlers on its ancestors.
                    ctrl.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent));
                }

                // Marking the command handled stops WPF from routing it to other bindings.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(TraceEventType.Error, String.Format(Internal.Error_CommandID_FailedExecute, ex.Message));
            }
        }

        #endregion Command
    }
}
