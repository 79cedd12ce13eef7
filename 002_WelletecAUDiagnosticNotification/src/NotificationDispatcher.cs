/*
 * Shows service notifications in the plugin UI. Each ShowBalloonMessage is logged and then handled
 * on the WPF dispatcher thread, where it becomes a toast on the static ParentControl, updates the
 * shared view model's header and text, and may change its in-progress flag. ParentControl must be
 * assigned before a message arrives, or the toast step fails and is only logged. Terminated
 * messages are just logged.
 */
using Akka.Actor;
using Welletec.AU.DiagnosticNotificationPlugin.Controls;
using Welletec.AU.PluginConnector;
using Welletec.GARVANEX.DiagnosticService.Common;
using System;
using System.Windows;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    /// <summary>
    /// Диспетчер ToastNotification
    /// </summary>
    public class NotificationDispatcher : ReceiveActor
    {
        public static DiagnosticNotificationControl ParentControl;

        /// <summary>
        /// Конструктор
        /// </summary>
        public NotificationDispatcher()
        {
            Receive<ShowBalloonMessage>(sbm =>
            {
                NLog.LogManager.GetCurrentClassLogger().Info($"Получено сообщение от службы:\r\n{sbm.Header}\r\n{sbm.Icon}\r\n{sbm.Message}\r\n\r\n");

                // WPF objects belong to the dispatcher thread; BeginInvoke queues this work and
                // returns at once, so the actor does not wait for the UI before taking its next
                // message.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // Icon 1 is always shown as Information; other values are parsed into the enum, and
                    // any value that fails to parse falls back to Information.
                    ToastNotificationType tnt;
                    try
                    {
                        // For any other number, Enum.Parse on its decimal string matches the enum
                        // member with that underlying value; for example, Icon 3 gives the member
                        // whose value is 3.
                        if (sbm.Icon == 1)
                        {
                            tnt = ToastNotificationType.Information;
                        }
                        else
                            tnt = (ToastNotificationType)Enum.Parse(typeof(ToastNotificationType), sbm.Icon.ToString());
                    }
                    catch
                    {
                        tnt = ToastNotificationType.Information;
                    }

                    // Each UI step has its own try block, so a failure while showing the toast
                    // still lets the view-model text and the progress flag be updated.
                    try
                    {
                        ParentControl.ShowMessage(sbm.Header, sbm.Message, TimeSpan.FromSeconds(10), tnt);
                    }
                    catch (Exception ex)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error($"{ex.Message}{ex.StackTrace}");
                    }

                    try
                    {
                        // Line breaks become spaces. A null Header throws before MessageText is
                        // set, and the exception is logged.
                        DiagnosticNotificationControl.ViewModel.MessageHeader = sbm.Header.Replace("\r\n", " ");
                        DiagnosticNotificationControl.ViewModel.MessageText = sbm.Message.Replace("\r\n", " ");
                    }
                    catch (Exception ex)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error($"{ex.Message}{ex.StackTrace}");
                    }

                    // IsServiceDone has three states: true clears InProgress, false sets it, and
                    // null leaves it unchanged.
                    if (sbm.IsServiceDone == true)
                    {
                        // Диагностика закончена, процесса нет
                        DiagnosticNotificationControl.ViewModel.InProgress = false;
                    }
                    else if (sbm.IsServiceDone == false)
                    {
                        // Диагностика начата, процесс создан
                        DiagnosticNotificationControl.ViewModel.InProgress = true;
                    }
                }));
            });

            Receive<Terminated>(
                t =>
                {
                    // Сообщение о том, что актор уничтожен
                    NLog.LogManager.GetCurrentClassLogger().Info($"Актор {t.ActorRef.Path} был уничтожен, AddressTerminated = {t.AddressTerminated}, Existence confirmed = {t.ExistenceConfirmed}");
                }
            );
        }
    }
}
