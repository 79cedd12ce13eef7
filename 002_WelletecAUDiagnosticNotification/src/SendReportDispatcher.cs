using Akka.Actor;
using Welletec.AU.DiagnosticNotificationPlugin.Controls;
using Welletec.AU.DiagnosticNotificationPlugin.ViewModels;
using Welletec.GARVANEX.DiagnosticService.Common;
using System;
using System.Data.SQLite;
using System.Windows;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    /// <summary>
    ///  Диспетчер отправки отчёта
    /// </summary>
    public class SendReportDispatcher : ReceiveActor
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public SendReportDispatcher()
        {
            // Runs for each collected or failed diagnostic: stores the report, then decides
            // between the report-sending window and the quick-fix window.
            Receive<SendReportData>(srd =>
            {
                // Zero means "no known error"; it is also the value left when the lookup fails for
                // any reason.
                int ErrorCode = 0;
                if (srd.ErrorInformation != null)
                {
                    try
                    {
                        // No matching row makes ExecuteScalar return null, so ToString throws and
                        // the empty catch keeps ErrorCode at 0; a non-numeric ID ends the same
                        // way.
                        ErrorCode = int.Parse(DiagnosticNotificationControl.ViewModel.SQLEngine.ExecuteScalar(Properties.Resources.ErrorTable_SelectErrorID,
                            new SQLiteParameter[] {
                                    new SQLiteParameter("@errormsg", srd.ErrorInformation),
                            }).ToString()
                        );
                    }
                    catch { }
                }

                // ServerType true (server destination) maps to Ftp and false to Local; CollectionType
                // is the service's IsUponRequest, so true means Manual. ServerType also picks which
                // window is shown below.
                DiagnosticReportContainer drc = new DiagnosticReportContainer
                {
                    IsCollected = srd.IsReportCollected,
                    IsSent = false,
                    ReportDateTime = srd.CollectionTime,
                    ReportInformation = srd.InterfaceMessage,
                    ReportPath = srd.ReportPath,
                    ServerType = srd.ServerType ? DiagnosticServerType.Ftp : DiagnosticServerType.Local,
                    CollectionType = srd.CollectionType ? DiagnosticCollectionType.Manual : DiagnosticCollectionType.Automatic,
                    ProcessName = srd.ProcessName,
                    IsNew = true,
                    ErrorID = ErrorCode
                };
                // Clears the last notification text once a report arrives.
                DiagnosticNotificationControl.ViewModel.MessageHeader = string.Empty;
                DiagnosticNotificationControl.ViewModel.MessageText = string.Empty;

                // The actor runs off the UI thread, so the view model and windows are touched
                // through the WPF dispatcher. Callbacks at the same priority run in order, so the
                // report is added before either window opens.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    try
                    {
                        // добавляем отчёт, независимо от того отправили его или нет
                        DiagnosticNotificationControl.ViewModel.AddReport(drc);
                    }
                    catch (Exception ex)
                    {
                        // An exception inside a dispatcher callback is raised on the UI thread,
                        // not in the actor, so it is logged here.
                        NLog.LogManager.GetCurrentClassLogger().Error($"{ex.Message}{ex.StackTrace}");

                    }
                }));

                // The sending window is shown only for Ftp reports that were actually collected; an
                // uncollected Ftp report is stored and nothing more.
                if ((srd.ServerType && srd.IsReportCollected))
                {
                    // Если отчёт собрался, показываем окно отправки отчёта
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        SendSDReportWindow screated = new SendSDReportWindow(drc, false);
                        screated.Show();
                    }));
                }
                else if (!srd.ServerType)
                {
                    // Only Local reports with a recognised error get the quick-fix window.
                    if (ErrorCode != 0)
                    {
                        // When the quiet-mode registry key is set, the report is still stored but
                        // no window appears.
                        if (!RegistryData.CheckQuietModeKey())
                        {
                            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                // Если отчёт содержит ошибку, показываем окно быстрого решения
                                ExpressSolutionWindow screated = new ExpressSolutionWindow(drc.ErrorMessage, drc.ErrorUrl, drc.ErrorHeader);
                                screated.Show();
                            }));
                        }
                    }
                }
            });
        }
    }
}
