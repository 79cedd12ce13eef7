using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GuiUtils.TestModels
{
    /// <summary>
    /// Test-mode switch of the application and the uid information the main window shows while a
    /// test is being recorded.
    /// </summary>
    public class TestModel : INotifyPropertyChanged
    {
        private static TestModel _instance;
        private bool _canShowUidInfo;
        private string _uidInfo;

        public static TestModel Instance => _instance ?? (_instance = new TestModel());

        /// <summary>
        /// Set once at start-up by the host when it runs the UI for recording or playback.
        /// </summary>
        public static bool IsTestMode { get; set; }

        public bool CanShowUidInfo
        {
            get => _canShowUidInfo;
            set
            {
                if (_canShowUidInfo == value)
                    return;
                _canShowUidInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Uid and position of the element under the mouse, shown only when CanShowUidInfo is set.
        /// </summary>
        public string UidInfo
        {
            get => _uidInfo;
            set
            {
                if (!CanShowUidInfo || _uidInfo == value)
                    return;
                _uidInfo = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
