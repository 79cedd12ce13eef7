/*
 * Shows the final result of a package build. It displays either a failure block with a message, or
 * a panel with elapsed time, file count and problem-file count. Each Set method shows one part and
 * collapses the other, and Reset makes all of them visible again.
 */
using System.Windows;
using System.Windows.Controls;

namespace KDPackageBuilder_MainApp
{
    /// <summary>
    /// Логика взаимодействия для ReportPage_InfoBlock.xaml
    /// </summary>
    public partial class ReportPage_InfoBlock : UserControl
    {
        #region Конструкторы
            public ReportPage_InfoBlock()
            {
                InitializeComponent();

                Reset();
            }
        #endregion

        #region Внешние функции
            public void Reset()
            {
                completeAbnormallyBlock.Visibility = Visibility.Visible;
                completeNormallyPanel.Visibility = Visibility.Visible;
                numberOfProblemFiles.Visibility = Visibility.Visible;
            }

            public void SetPackageBuildCompleteAbnormallyState(string what)
            {
                completeAbnormallyBlock.Visibility = Visibility.Visible;
                completeNormallyPanel.Visibility = Visibility.Collapsed;

                // The failure message goes into the value text of the failure block.
                completeAbnormallyBlock.ValueText = what;
            }

            /// <summary>
            /// Time parts and counts arrive as ready-made strings and are shown as given; the
            /// problem-file row is hidden only for the exact string "0", so "00" still shows it.
            /// </summary>
            public void SetPackageBuildCompleteNormallyState( string elapsedTimeH, string elapsedTimeMin, string elapsedTimeS
                                                            , string numberOfFilesInPackage, string numberOfProblemFiles
                                                            ) 
            {
                //Если в пакете нет ошибок, т.е. файлов ошибок 0, то не показываем соответственную строку
                this.numberOfProblemFiles.Visibility = ("0" == numberOfProblemFiles) ? Visibility.Collapsed : Visibility.Visible;

                completeAbnormallyBlock.Visibility = Visibility.Collapsed;
                completeNormallyPanel.Visibility = Visibility.Visible;

                elapsedTime.Hours = elapsedTimeH;
                elapsedTime.Minutes = elapsedTimeMin;
                elapsedTime.Seconds = elapsedTimeS;

                this.numberOfFilesInPackage.ValueText = numberOfFilesInPackage;
                this.numberOfProblemFiles.ValueText = numberOfProblemFiles;
            }
        #endregion
    }
}
