/*
 * Holds the state of a progress display that names a source file and an output file as bindable
 * properties. These cover a label for the output file, a message, a numeric progress value with
 * its maximum, and visibility flags for two labels and a cancel button. A title, help id and
 * parent handle complete the set. Show and Close toggle InProcess, and SetProgress is the only way
 * to change Percentage, setting it before the message. Setters raise PropertyChanged through
 * NotifyPropertyChanged only when a value actually changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GuiElements.Dialogs.Models
{
    public class ReadDwgProgressModel : INotifyPropertyChanged
    {
        private bool _inProcess;
        private bool _isIndeterminate;
        /// <summary>
        /// All three visibility flags start as true, so the two labels and the cancel button show
        /// unless a caller turns them off.
        /// </summary>
        private bool _sourceFileLabelIsVisible;
        private bool _outputFileLabelIsVisible;
        private bool _cancelButtonIsVisible;
        private string _sourceFile;
        private string _outputFile;
        /// <summary>
        /// The constructor never sets this field, so OutputFileLabel reads null until a caller
        /// assigns it.
        /// </summary>
        private string _outputFileLabel;
        private string _messageText;
        /// <summary>
        /// Progress starts at 0 against a maximum that starts at 100.
        /// </summary>
        private double _percentage;
        private double _maxValue;
        private string _title;
        private int _helpId;
        private IntPtr _parent;

        public event PropertyChangedEventHandler PropertyChanged;

        public ReadDwgProgressModel()
        {
            _inProcess = false;
            _sourceFileLabelIsVisible = true;
            _outputFileLabelIsVisible = true;
            _cancelButtonIsVisible = true;
            _isIndeterminate = false;
            _sourceFile = String.Empty;
            _outputFile = String.Empty;
            _messageText = String.Empty;
            _percentage = 0;
            _maxValue = 100;
            _title = String.Empty;
            _helpId = -1;
            _parent = IntPtr.Zero;
        }

        public void Show()
        {
            // Show called twice raises one event, because the InProcess setter ignores an
            // unchanged value.
            InProcess = true;
        }

        public void Close()
        {
            InProcess = false;
        }

        /// <summary>
        /// Percentage is set before MessageText, so a listener reacting to Percentage still sees
        /// the previous message. Each property raises its own event, or none if unchanged. For
        /// example, SetProgress(40, "Reading") on a fresh model raises Percentage and then
        /// MessageText.
        /// </summary>
        public void SetProgress(double percentage, string messageText)
        {
            Percentage = percentage;
            MessageText = messageText;
        }

        /// <summary>
        /// [CallerMemberName] supplies the calling property's name, for example "Percentage" from
        /// that setter. With no subscribers, the null-conditional call does nothing.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool InProcess
        {
            get
            {
                return _inProcess;
            }
            private set
            {
                if (value != _inProcess)
                {
                    _inProcess = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool IsIndeterminate
        {
            get
            {
                return _isIndeterminate;
            }
            set
            {
                // Switching to indeterminate mode leaves the stored Percentage and Maximum
                // untouched.
                if (value != _isIndeterminate)
                {
                    _isIndeterminate = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool SourceFileLabelIsVisible
        {
            get
            {
                return _sourceFileLabelIsVisible;
            }
            set
            {
                if (value != _sourceFileLabelIsVisible)
                {
                    _sourceFileLabelIsVisible = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool OutputFileLabelIsVisible
        {
            get
            {
                return _outputFileLabelIsVisible;
            }
            set
            {
                if (value != _outputFileLabelIsVisible)
                {
                    _outputFileLabelIsVisible = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool СancelButtonIsVisible
        {
            get
            {
                return _cancelButtonIsVisible;
            }
            set
            {
                if (value != _cancelButtonIsVisible)
                {
                    _cancelButtonIsVisible = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string SourceFile
        {
            get
            {
                return _sourceFile;
            }
            set
            {
                if (value != _sourceFile)
                {
                    _sourceFile = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string OutputFile
        {
            get
            {
                return _outputFile;
            }
            set
            {
                if (value != _outputFile)
                {
                    _outputFile = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string OutputFileLabel
        {
            get
            {
                return _outputFileLabel;
            }
            set
            {
                if (value != _outputFileLabel)
                {
                    _outputFileLabel = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string MessageText
        {
            get
            {
                return _messageText;
            }
            set
            {
                if (value != _messageText)
                {
                    _messageText = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public double Percentage
        {
            get
            {
                return _percentage;
            }
            // The setter is private, so SetProgress is the only way to change this value.
            private set
            {
                // Negative input is dropped, and any value at or above _maxValue is stored as
                // _maxValue: with Maximum at 100, both 150 and 100 store 100. The guard compares
                // the raw value, so assigning 150 while 100 is already stored passes the check and
                // raises PropertyChanged again with the same stored value.
                if (value != _percentage && value >= 0)
                {
                    _percentage = value >= _maxValue ? _maxValue : value;
                    NotifyPropertyChanged();
                }
            }
        }

        public double Maximum
        {
            get
            {
                return _maxValue;
            }
            set
            {
                // Changing Maximum does not touch the stored Percentage; the cap applies on the
                // next SetProgress call. Lowering Maximum from 100 to 50 while Percentage is 80
                // keeps 80 until then. A Maximum of 0 is accepted, after which every later
                // progress value is stored as 0.
                if (value != _maxValue && value >= 0)
                {
                    _maxValue = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (value != _title)
                {
                    _title = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int HelpId
        {
            get
            {
                return _helpId;
            }
            set
            {
                // Starts at -1 and raises an event only when a different number is assigned.
                if (value != _helpId)
                {
                    _helpId = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public IntPtr Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                // Handles compare by value, so assigning the handle that is already stored raises
                // nothing.
                if (value != _parent)
                {
                    _parent = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
