/*
 * Provides a WPF value converter that shows or hides UI depending on whether a KeyShortcut has any
 * text, and a bindable model holding one command's current and default key shortcut, name, path
 * and icon. The model reads its icon font from Application.Current.Resources, so it needs a
 * running WPF application. It uses the GuiSettings singleton to mark shortcuts that are system
 * shortcuts. Comparer orders these models for sorting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media;
using GuiElements.Common.Models;
using CommandParams = GuiElements.Commands.CommandParams;
using GuiElements.Common.Shortcuts;
using System.Windows;
using System.Windows.Data;
using Converter = System.Windows.Data.IValueConverter;
using GuiElements.GuiSettings;
using GuiUtils.Test;
using GuiElements.Utils;

namespace GuiElements.Dialogs.CustomDialogs {
	[ValueConversion(typeof(KeyShortcut), typeof(Visibility))]
	public class ShortcutToVisibilityConverter : Converter {
		/// <summary>
		/// A parameter exactly equal to String_Reverse inverts the result: a shortcut whose
		/// ToString is empty gives Collapsed normally and Visible when reversed.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			String par = parameter as string;
			// The ordinal comparison is case-sensitive, so any other parameter text keeps the
			// normal direction.
			bool reverse = !string.IsNullOrEmpty(par) && string.CompareOrdinal(par, GuiElements.Properties.Internal.String_Reverse) == 0;
			KeyShortcut val = value as KeyShortcut;
			// Null or non-KeyShortcut values are Collapsed even in reverse mode.
			if (val == null) {
				return Visibility.Collapsed;
			}
			if (reverse) {
				return string.IsNullOrEmpty(val.ToString()) ? Visibility.Visible : Visibility.Collapsed;
			}
			return string.IsNullOrEmpty(val.ToString()) ? Visibility.Collapsed : Visibility.Visible;
		}

		/// <summary>
		/// Binding back from Visibility is not supported, so bindings using this converter must be
		/// one-way.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
	
	public class CommandShortcutModel : BaseModel, ITestHintable {
        /// <summary>
        /// Starts with empty shortcuts and the fallback glyph; IsSystem stays false because no
        /// system check runs here.
        /// </summary>
        public CommandShortcutModel() {
            _defaultShortcut = new KeyShortcut();
            _shortcut = new KeyShortcut();
            CommandName = string.Empty;
            CommandPath = string.Empty;
            CommandIcon = char.ConvertFromUtf32(0xF7D1);
            CommandIconFont = Application.Current.Resources["GlyphDefaultFont"] as FontFamily;
        }

        public CommandShortcutModel(CommandParams command, string name, string path, string icon, int vKey,
            ModifierKeys modifiers, int defVKey, ModifierKeys defModifiers, string group) {
            _defaultShortcut = new KeyShortcut() { VKey = defVKey, Modifiers = defModifiers };
            _shortcut = new KeyShortcut() { VKey = vKey, Modifiers = modifiers };
            // IsSystem is computed once from the initial shortcut; assigning Shortcut later leaves
            // it unchanged.
            _isSystem = GuiSettings.GuiSettings.Instance.Shortcuts.IsSystemShortcut(_shortcut);
            CommandName = name;
            CommandPath = path;
            // A null or empty icon falls back to the same glyph the parameterless constructor
            // uses.
            CommandIcon = string.IsNullOrEmpty(icon) ? char.ConvertFromUtf32(0xF7D1) : icon; //"&#xF7D1"
            CommandIconFont = Application.Current.Resources["GlyphDefaultFont"] as FontFamily;
            Command = command;
            Group = group;
        }
		private string _commandName;
		private string _commandPath;
		private string _selection;
		private string _commandIcon;
		/// <summary>
		/// This initializer runs before either constructor body, so the setter there replaces it
		/// only with a different font that has a source.
		/// </summary>
		private FontFamily _iconFont = (FontFamily) Application.Current.Resources["GlyphDefaultFont"];
		private KeyShortcut _shortcut;
		private KeyShortcut _defaultShortcut;
		private CommandParams _command;
		private string _group;
        private bool _isSystem;

		public string CommandId { get; set; }

		public CommandParams Command {
			get { return _command; }
			set { _command = value; }
		}

		/// <summary>
		/// Command name
		/// </summary>
		public string CommandName {
			get { return _commandName; }
			// Setters raise PropertyChanged only when the value actually changes, which avoids
			// redundant binding refreshes.
			set {
				if (value != _commandName) {
					_commandName = value;
					NotifyPropertyChanged("CommandName");
				}
			}
		}

		/// <summary>
		/// Command path
		/// </summary>
		public string CommandPath {
			get { return _commandPath; }
			set {
				if (value != _commandPath) {
					_commandPath = value;
					NotifyPropertyChanged("CommandPath");
				}
			}
		}

		/// <summary>
		/// Selection
		/// </summary>
		public string Selection {
			get { return _selection; }
			set {
				if (value != _selection) {
					_selection = value;
					NotifyPropertyChanged("Selection");
				}
			}
		}

		public bool IsAutoIcon { get; set; }

		public string CommandIcon {
			get { return _commandIcon; }
			set {
				if (value != _commandIcon) {
					_commandIcon = value;
					NotifyPropertyChanged("CommandIcon");
				}
			}
		}

		public FontFamily CommandIconFont {
			get {
				// When the stored font fails the path check, an empty FontFamily is returned
				// instead.
				if (AppFontsFamilyUtil.IsValidFontFamilyPath(_iconFont)) {
					return _iconFont;
				}
				return new FontFamily();
			}
			set {
				// Null, equal or source-less fonts are ignored, keeping the previous font.
				if (value != null && !_iconFont.Equals(value) && !string.IsNullOrEmpty(value.Source)) {
					_iconFont = value;
					NotifyPropertyChanged("CommandIconFont");
				}
			}
		}

		public KeyShortcut Shortcut {
			get { return _shortcut; }
			set {
				// Assigning the same KeyShortcut instance again raises no notification, so
				// mutating it in place does not refresh bindings.
				if (value != _shortcut) {
					_shortcut = value;
					NotifyPropertyChanged("Shortcut");
				}
			}
		}

		public KeyShortcut DefaultShortcut {
			get { return _defaultShortcut; }
			set {
				if (value != _defaultShortcut) {
					_defaultShortcut = value;
					NotifyPropertyChanged("DefaultShortcut");
				}
			}
		}

		/// <summary>
		/// Group and Command raise no change notification, so bound views do not see later
		/// assignments.
		/// </summary>
		public string Group {
			get { return _group; }
			set { _group = value; }
		}

	    public bool IsSystem {
	        get { return _isSystem; }
	    }

        /// <summary>
        /// Sorts by CommandName, then CommandId on ties. For example, two "Copy" entries with ids
        /// "b" and "a" return a positive result, placing "a" first. It fits List.Sort as a
        /// Comparison delegate.
        /// </summary>
        public static int Comparer(CommandShortcutModel l, CommandShortcutModel r) {
			var compare = l.CommandName.CompareTo(r.CommandName);
			if (compare == 0) {
				compare = l.CommandId.CompareTo(r.CommandId);
			}
			return compare;
		}

		public string GetHint() {
			return CommandName;
		}
	}
}
