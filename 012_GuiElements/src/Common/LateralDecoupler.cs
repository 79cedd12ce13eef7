/*
 * Extension method that pulls a docked element out of its DockingAdapter and shows it in a new
 * roaming window at the cursor, then stores that window in FeedbackDrag.RoamingWindow and marks it
 * captured. FeedbackDrag.Lock guards the whole operation: a call made while it is set returns
 * false at once. An element with no DockingAdapter ancestor is treated as already roaming, and its
 * own window is captured instead. Every failure clears the FeedbackDrag state, logs an error and
 * returns false.
 */
using System;
using System.Windows;
using GuiElements.Docking;
using GuiElements.Properties;
using GuiUtils;
using GuiUtils.Debug;

namespace GuiElements.Common
{
    // Эта функция перемещает в слой Roaming View элемент имеющий ILayoutObjectLateral в параметре DataContext
    // редактируемый элемент ДОЛЖЕН быть внутри DockingAdapterа иначе GuiUtils.VisualTreeHelper.GetParent не найдет DockingAdapterа.
    internal static class LateralDecoupler
    {
        public static bool Decouple(this FrameworkElement undockable, string errorMessage = null)
        {
            // On success Lock is left set; this method clears it only on failure.
            if (!FeedbackDrag.Lock)
            {
                try
                {
                    FeedbackDrag.Lock = true;

                    RoamingWindow window = null;

                    // Searches up the visual tree; null means the element is not docked.
                    DockingAdapter dockingAdapter = VisualTreeHelper.GetParent<DockingAdapter>(undockable);

                    if (dockingAdapter == null)
                    {
                        // If the hosting window is not a RoamingWindow, window is null; the
                        // IsCaptured assignment below then throws, and the catch turns that into a
                        // logged false.
                        window = Window.GetWindow(undockable) as RoamingWindow;
                    }
                    else
                    {
                        // This check runs before the adapter is removed, so a rejected element
                        // stays docked.
                        ILayoutObjectLateral lateralObject = undockable.DataContext as ILayoutObjectLateral;
                        if (lateralObject == null)
                        {
                            FeedbackDrag.RoamingWindow = null;
                            FeedbackDrag.Lock = false;
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, string.Format(Internal.Error_Decoupler_ILayoutObjectRequired, undockable.DataContext));
                            return false;
                        }

                        // The hosting window must implement IWindow. The layout manager is read
                        // before RemoveSelf, while the element is still in that window.
                        LayoutManager.LayoutManager layoutManager = (Window.GetWindow(undockable) as IWindow).WindowLayoutManager;

                        dockingAdapter.RemoveSelf();

                        FrameworkElement roamingControl = lateralObject.ProvideRoamingControl();
                        roamingControl.DataContext = lateralObject;

                        window = RoamingWindow.CreateExactlyAtCursor(layoutManager, roamingControl, false);

                        // NaN means the width is automatic; the control then gets the full width
                        // of the layout manager's ClearWorkareaRect, for example 1200 when that
                        // rectangle is 1200 wide.
                        if (Double.IsNaN(roamingControl.Width))
                        {
                            roamingControl.Width = layoutManager.ClearWorkareaRect.Width;
                        }

                        window.Show();

                        lateralObject.IsBackgroundTab = false;
                    }

                    FeedbackDrag.RoamingWindow = window;
                    window.IsCaptured = true;

                    return true;
                }
                catch (Exception ex)
                {
                    FeedbackDrag.RoamingWindow = null;
                    FeedbackDrag.Lock = false;

                    // errorMessage is a format string whose {0} receives the exception message;
                    // the built-in message is used when none is given.
                    if (String.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = Internal.Error_Decoupler_UndockFailed;
                    }

                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, String.Format(errorMessage, ex.Message));
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
