/*
 * Shows progress of the package build as one InfoBlock row per stage. SetStage marks the previous
 * stage Done and the new one Progress, so rows advance in the order stages are set. Cancelling
 * hides the stage grid and shows one waiting row with wait-time text. Reset returns every row to
 * Waiting with empty values, and several properties write counts or a version into particular
 * rows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using InfoBlock_State = KDPackageBuilder_MainApp.InfoBlock.State;

namespace KDPackageBuilder_MainApp
{
    /// <summary>
    /// Логика взаимодействия для ProcessPage_InfoBlock.xaml
    /// </summary>
    public partial class ProcessPage_InfoBlock : UserControl
    {
        #region Нутренние данные и типы
            /// <summary>
            /// The row now in Progress; it is null after Reset until the first SetStage.
            /// </summary>
            private InfoBlock _currentInfoBlock;
            /// <summary>
            /// Keyed by System.Enum, so lookups must pass Stage values; the constructor fills one
            /// entry per stage.
            /// </summary>
            private Dictionary<System.Enum, InfoBlock> _infoBlockDictionary = new Dictionary<System.Enum, InfoBlock>();

            public enum Stage
            {
                waitingConnectToKSInvisible,
                registerBallastFiles,
                mainKDocsProcessing,
                kdocsWithRefOnPackageKDocsFind,
                rebuildExternalReference,
                reportProcessing,
                archivateProcessing //Перезапись kdocs в архив
            }
        #endregion

        #region Конструкторы и финализаторы
            public ProcessPage_InfoBlock()
            {
                InitializeComponent();

                _infoBlockDictionary.Add(Stage.waitingConnectToKSInvisible, ksInvisibleState);
                _infoBlockDictionary.Add(Stage.registerBallastFiles, ballastFilesState);
                _infoBlockDictionary.Add(Stage.mainKDocsProcessing, mainKDocProcessingState);
                _infoBlockDictionary.Add(Stage.kdocsWithRefOnPackageKDocsFind, kdocsWithRefOnPackageKDocsFindState);
                _infoBlockDictionary.Add(Stage.rebuildExternalReference, rebuildExternalReferenceState);
                _infoBlockDictionary.Add(Stage.reportProcessing, reportProcessingState);
                _infoBlockDictionary.Add(Stage.archivateProcessing, archivateProcessingState);

                // Every row starts in Waiting, which hides its texts and shows the waiting icon.
                Reset();
            }
        #endregion

        #region Внешние функции
            public void Reset()
            {
                _currentInfoBlock = null;
                infoGrid.Visibility = Visibility.Visible;

                cancellingWaitState.Visibility = Visibility.Hidden;
                // Takes the cancelling row out of Progress, so IsCancellingWaitState returns false
                // after a reset.
                cancellingWaitState.CurrentState = InfoBlock.State.Waiting;

                foreach (var item in _infoBlockDictionary.Values)
                {
                    item.CurrentState = InfoBlock.State.Waiting;
                    item.ValueText = string.Empty;
                }
            }

            /// <summary>
            /// False collapses the archiving text row instead of just hiding it.
            /// </summary>
            public bool ShowArchivingRow
            {
                get { return archivingTextBlock.Visibility == Visibility.Visible; }
                set { archivingTextBlock.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
            }

            public void SetStage(Stage stage)
            {
                // Example: SetStage(registerBallastFiles) then SetStage(mainKDocsProcessing)
                // leaves the ballast row Done and the main row spinning.
                if (_currentInfoBlock != null)
                {
                    _currentInfoBlock.CurrentState = InfoBlock_State.Done;
                }

                _currentInfoBlock = _infoBlockDictionary[stage];
                _currentInfoBlock.CurrentState = InfoBlock_State.Progress;
            }

            public void SetCancellingWaitState(string waitingTimeBegin)
            {
                // Needs an earlier SetStage, since _currentInfoBlock is null after Reset; the
                // interrupted stage gets the fail icon with its texts hidden.
                _currentInfoBlock.CurrentState = InfoBlock_State.FailIcon;
                cancellingWaitState.CurrentState = InfoBlock_State.Progress;
                
                infoGrid.Visibility = Visibility.Hidden;
                cancellingWaitState.Visibility = Visibility.Visible;
                cancellingWaitState.ValueText = waitingTimeBegin;
            }

            public bool IsCancellingWaitState()
            {
                // True from SetCancellingWaitState until the next Reset.
                return InfoBlock_State.Progress == cancellingWaitState.CurrentState;
            }

            public void ChangeWaitingTime(string waitingTime)
            {
                // Changes only the text; it is visible only after SetCancellingWaitState has shown
                // the row.
                cancellingWaitState.ValueText = waitingTime;
            }


            /// <summary>
            /// Each of these properties reads or writes the value text of one stage row, shown only
            /// in states where that row's texts are visible.
            /// </summary>
            public string KSInvisibleVersion
            {
                get => ksInvisibleState.ValueText;
                set { ksInvisibleState.ValueText = value; }
            }

            public string NumberOfBallastFilesFound
            {
                get => ballastFilesState.ValueText;
                set { ballastFilesState.ValueText = value; }
            }

            public string NumberOfPackageKDocs
            {
                get => mainKDocProcessingState.ValueText;
                set { mainKDocProcessingState.ValueText = value; }
            }

            public string NumberOfTestedKDocs
            {
                get => kdocsWithRefOnPackageKDocsFindState.ValueText;
                set { kdocsWithRefOnPackageKDocsFindState.ValueText = value; }
            }

            public string NumberOfRemainingKDocsToRebuildExtRef
            {
                get => rebuildExternalReferenceState.ValueText;
                set { rebuildExternalReferenceState.ValueText = value; }
            }

            public string NumberOfRemainingKDocsToBeAddedToArchive
            {
                get => archivateProcessingState.ValueText;
                set { archivateProcessingState.ValueText = value; }
            }
        #endregion
    }
}
