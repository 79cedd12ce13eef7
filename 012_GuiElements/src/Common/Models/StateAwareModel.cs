/*
 * Base for bindable UI models tied to a command: each carries enabled, checked and visibility
 * state, a tooltip and CommandParams. When a model whose command has Message 273 changes its
 * enabled state, that state is stored under the command's WParam in a static dictionary shared by
 * every instance. GetEnabledDictionaryState reads that dictionary and treats unknown commands as
 * enabled. With HideDisabled on, disabling also collapses the model and enabling makes it visible
 * again.
 */
using System.Collections.Generic;
using System.Windows;
using GuiElements.Commands;
using GuiUtils.Test;

namespace GuiElements.Common.Models
{
	public abstract class StateAwareModel : BaseModel, IStateAware, IToolTipProvider
	{
		protected bool isChecked;

		private bool _isEnabled;

		private Visibility _visibility;

		private CommandParams _command;

		private ToolTipDefinition _toolTipDefinition;
		
		/// <summary>
		/// Static, so entries outlive the models that wrote them, and the last write for a given
		/// WParam wins.
		/// </summary>
		[MemoryLeakIgnore]
		static readonly Dictionary<uint, bool> _wmCommandEnabledDictionary = new Dictionary<uint, bool>();

		private bool _hideDisabled;
		
		public StateAwareModel()
		{
			_isEnabled = true;
			isChecked = false;
			_visibility = Visibility.Visible;
			_command = new CommandParams();
		}

		public virtual bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;
					// The Command setter accepts null, so this null check is needed.
					if (Command != null && Command.Message == 273)
					{
						_wmCommandEnabledDictionary[Command.WParam] = _isEnabled;
					}
					if (HideDisabled)
					{
						Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
					}
					NotifyPropertyChanged("IsEnabled");
				}
			}
		}

		public virtual bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				if (isChecked != value)
				{
					isChecked = value;
					NotifyPropertyChanged("IsChecked");
				}
			}
		}

		public virtual Visibility Visibility
		{
			get
			{
				return _visibility;
			}
			set
			{
				if (_visibility != value)
				{
					_visibility = value;
					NotifyPropertyChanged("Visibility");
				}
			}
		}

		public virtual ToolTipDefinition ToolTipDefinition
		{
			get
			{
				return _toolTipDefinition;
			}
			set
			{
				_toolTipDefinition = value;
				NotifyPropertyChanged("ToolTipDefinition");
			}
		}

		public virtual CommandParams Command
		{
			get
			{
				return _command;
			}
			set
			{
				if (_command != value)
				{
					_command = value;
					NotifyPropertyChanged("Command");
				}
			}
		}

		public virtual bool HideDisabled
		{
			get { return _hideDisabled; }
			set
			{
				// Raises no notification and does not update Visibility by itself; it takes effect
				// at the next IsEnabled change.
				if (_hideDisabled != value)
				{
					_hideDisabled = value;
				}
			}
		}

		public static bool GetEnabledDictionaryState(CommandParams cm)
		{
			bool result = true;
			// Defaults to true for a null command, a different message, or a WParam that has never
			// been recorded.
			if (cm != null && cm.Message == 273 && _wmCommandEnabledDictionary.ContainsKey(cm.WParam))
			{
				result = _wmCommandEnabledDictionary[cm.WParam];
			}
			return result;
		}

		/// <summary>
		/// The base class has no child models and returns an empty array.
		/// </summary>
		public virtual IEnumerable<IStateAware> GetChildStateAwareModels()
		{
			return new IStateAware[0];
		}
	}
}
