/*
 * Base for bindable models. It raises PropertyChanged through NotifyPropertyChanged except while
 * the model is suspended, and it resolves its DataContext from ContextId, which starts at -1.
 */
namespace GuiElements.Common.Models {
	using GuiElements.ApplicationModels;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	public abstract class BaseModel : INotifyPropertyChanged, ISuspendable {
		private int _contextId = -1;

		protected bool isSuspended;

		public event PropertyChangedEventHandler? PropertyChanged;

		public virtual int ContextId {
			get => _contextId;

			set {
				if (value != _contextId) {
					_contextId = value;
				}
			}
		}

		public DataContext ModelContext
			=> DataContext.FindContext(ContextId);

		public string Uid { get; set; }

		public virtual void SuspendModel() {
			isSuspended = true;
		}

		public virtual void ResumeModel() {
			isSuspended = false;
		}

		public virtual void NotifyPropertiesChanged() {
		}

		/// <summary>
		/// Changes made between SuspendModel and ResumeModel raise nothing, and resuming does not
		/// replay them. The base NotifyPropertiesChanged is empty, so a subclass that needs a
		/// refresh overrides it.
		/// </summary>
		protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "") {
			if (isSuspended == false && 
				PropertyChanged is not null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
