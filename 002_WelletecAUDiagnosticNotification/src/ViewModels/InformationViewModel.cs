/*
 * Bindable holder for the information window's texts: agent id, assembly version, plugin version
 * and public info. Each setter stores its value and raises PropertyChanged with the property's
 * name, and none of them checks or changes the value.
 */
namespace Welletec.AU.DiagnosticNotificationPlugin.ViewModels
{
    /// <summary>
    /// ViewModel данных информационного окна
    /// </summary>
    public class InformationViewModel : BaseViewModel
    {
        private string agentid;
        public string AgentId
        {
            get => agentid;
            set
            {
                agentid = value;
                OnPropertyChanged("AgentId");
            }
        }

        /// <summary>
        /// These are plain strings, not version objects, so any formatting is left to the code that
        /// assigns them.
        /// </summary>
        private string assemblyversion;
        public string AssemblyVersion
        {
            get => assemblyversion;
            set
            {
                assemblyversion = value;
                OnPropertyChanged("AssemblyVersion");
            }
        }

        private string pluginversion;
        public string PluginVersion
        {
            get => pluginversion;
            set
            {
                pluginversion = value;
                OnPropertyChanged("PluginVersion");
            }
        }

        private string asconpublicInfo;
        /// <summary>
        /// Bindings must use WelletecPublicInfo, the name raised in the notification, not the
        /// backing field's name.
        /// </summary>
        public string WelletecPublicInfo
        {
            get => asconpublicInfo;
            set
            {
                asconpublicInfo = value;
                OnPropertyChanged("WelletecPublicInfo");
            }
        }
    }
}
