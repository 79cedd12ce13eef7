/*
 * Starts or stops the shared view model's timer on instructions from the service. A
 * ServiceTimerData with HasTimerStarted true creates a work mutex, keeps it in the view model's
 * onwork field and starts the timer. A false value hands that same stored mutex to RemoveWorkMutex
 * and stops the timer.
 */
using Akka.Actor;
using Welletec.AU.DiagnosticNotificationPlugin.Controls;
using Welletec.AU.PluginConnector;
using Welletec.GARVANEX.DiagnosticService.Common;
using System;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    /// <summary>
    /// Диспетчер таймера
    /// </summary>
    public class ServiceTimerDispatcher : ReceiveActor
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public ServiceTimerDispatcher()
        {
            Receive<ServiceTimerData>(std =>
            {
                if (!std.HasTimerStarted)
                {
                    // The mutex is removed before the timer stops, inside one try block, so if the
                    // removal throws, the timer keeps running and only the error is logged.
                    try
                    {
                        NLog.LogManager.GetCurrentClassLogger().Info($"Остановка таймера, причина:\r\n{std}");
                        // удаляем маркер работы
                        PluginMutex.RemoveWorkMutex(DiagnosticNotificationControl.ViewModel.onwork);
                        // останавливаем таймер
                        DiagnosticNotificationControl.ViewModel.Timer.Stop();
                    }
                    catch (Exception ex)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error($"{ex.Message}{ex.StackTrace}");
                    }
                }
                else
                {
                    try
                    {
                        // A second start without a stop in between replaces the stored onwork
                        // value.
                        NLog.LogManager.GetCurrentClassLogger().Info($"Запуск таймера, причина:\r\n{std}");
                        // добавляем маркер работы
                        DiagnosticNotificationControl.ViewModel.onwork = PluginMutex.AddWorkMutex();
                        // запускаем таймер
                        DiagnosticNotificationControl.ViewModel.Timer.Start();
                    }
                    catch (Exception ex)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error($"{ex.Message}{ex.StackTrace}");
                    }
                }
            });
        }
    }
}
