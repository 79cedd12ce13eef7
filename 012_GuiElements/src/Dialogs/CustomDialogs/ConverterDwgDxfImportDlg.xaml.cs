/*
 * Data models for the dialog's tables. Most of them raise change notifications through BaseModel,
 * and only when a value differs. ConvertObjectItemModel pairs an AutoCadObj string with the chosen
 * BraverioObject and the BraverioObjCollection to choose from. Each BraverioObject carries a
 * ParameterType, a value, combo choices and a NumericRangeValidator whose bounds are exposed as
 * MinValue and MaxValue. SheetModel holds a sheet name and its enabled flag, and
 * SymbolCorresponding is a plain three-field row. LineTypeModel keeps a color, line name,
 * thickness, a 0-10 thickness validator switched by ThicknessEnabled, and a style combo model.
 */
using GuiElements.Common.Models;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace GuiElements.Dialogs.CustomDialogs
{	
    public partial class ConverterDwgDxfImportDlg : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Определяет, содержит ли объект необходимые свойства одного из видов параметров:
        /// Textbox: Name, Label, Value
        /// ComboBox: Name, Label, StringValueCollection, Value
        /// Spin: Name, Label, Value, MinValue, MaxValue
		/// </summary>
		public class ConvertObjectItemModel : BaseModel
        {
			/// <summary>
			/// Определяет тип параметра объекта. 
			/// </summary>
			public enum ParameterType
			{
				/// <summary>
				/// Значение не определено, ошибка
				/// </summary>
				Empty,
				
                TextBox,
                /// <summary>
                /// В свойстве StringValueCollection должна содержаться коллекция 
                /// строковых значений, которые необходимо выбирать. 
                /// </summary>
                ComboBox,
                /// <summary>
                /// For this kind, Value must be a boxed double, because the Value setter casts it
                /// to double.
                /// </summary>
                Spin,
			}

			public class BraverioObject : BaseModel
			{
                /// <summary>
                /// General constructor. The choice list starts empty and the validator is built
                /// with its parameterless constructor until MinValue or MaxValue is set.
                /// </summary>
                public BraverioObject(ParameterType paramType, string name, string label, object value)
                {
                    Name = name;
                    ParamType = paramType;
                    Label = label;
                    Value = value;

                    StringValueCollection = new ObservableCollection<string>();
                    Validator = new NumericRangeValidator();
                }

                /// <summary>
                /// Combo constructor. It copies the given list into StringValueCollection, fixes
                /// the kind as ComboBox and stores the string as the object value.
                /// </summary>
                public BraverioObject(string name, string label, string value, List<string> values)
                {
                    Name = name;
                    ParamType = ParameterType.ComboBox;
                    Label = label;
                    Value = value;

                    StringValueCollection = new ObservableCollection<string>(values);
                    Validator = new NumericRangeValidator();
                }

                private string _name;
                public string Name
                {
                    get { return _name; }
                    set
                    {
                        if (_name != value)
                        {
                            _name = value;
                            NotifyPropertyChanged("Name");
                        }
                    }
                }
                
                private ParameterType _paramType;
				public ParameterType ParamType
                {
                    get { return _paramType; }
                    set
                    {
                        if (_paramType != value)
                        {
                            _paramType = value;
                            NotifyPropertyChanged("ParamType");
                        }
                    }
                }

                private string _label;
                public string Label
                {
                    get { return _label; }
                    set
                    {
                        if (_label != value)
                        {
                            _label = value;
                            NotifyPropertyChanged("Label");
                        }
                    }
                }

                private object _value;
                public object Value
                {
                    get { return _value; }
                    set
                    {
                        // For Spin parameters a NaN value is ignored, and the old value stays.
                        if (_paramType == ParameterType.Spin)
                        {
                            if (Double.IsNaN((double)value))
                                return;
                        }
                        
                        // On object, != compares references, so an equal number boxed again still
                        // counts as a change. For example, assigning 2.0 after 2.0 replaces the
                        // value and notifies.
                        if (_value != value)
                        {
                            _value = value;
                            NotifyPropertyChanged("Value");
                        }
                    }
                }

                public ObservableCollection<string> StringValueCollection { get; private set; }

                public NumericRangeValidator Validator { get; private set;  }

                /// <summary>
                /// MinValue and MaxValue read and write straight through to the validator. They
                /// have no storage of their own and raise no change notification.
                /// </summary>
                public double MinValue
                {
                    get { return Validator.MinValue; }
                    set { Validator.MinValue = value; }
                }

                public double MaxValue
                {
                    get { return Validator.MaxValue; }
                    set { Validator.MaxValue = value; }
                }
			}

			/// <summary>
			/// The list is copied into a new ObservableCollection, so later changes to the passed
			/// List do not appear here.
			/// </summary>
			public ConvertObjectItemModel(string autoCadObj, BraverioObject curKomObj, List<BraverioObject> komObjCollection)
			{
                _autoCadObj = autoCadObj;
                _braverioObj = curKomObj;
                BraverioObjCollection = new ObservableCollection<BraverioObject>(komObjCollection);
			}
			
            private string _autoCadObj;
            public string AutoCadObj
            {
                get { return _autoCadObj; }
                set
                {
                    if (_autoCadObj != value)
                    {
                        _autoCadObj = value;
                        NotifyPropertyChanged("AutoCadObj");
                    }
                }
            }

            private BraverioObject _braverioObj;
            /// <summary>
            /// Unlike the other setters, this one notifies even when the same object is assigned
            /// again.
            /// </summary>
            public BraverioObject BraverioObj
            {
                get { return _braverioObj; }
                set
                {
                    _braverioObj = value;
                    NotifyPropertyChanged("BraverioObj");
                }
            }

            public ObservableCollection<BraverioObject> BraverioObjCollection { get; private set; }
		}

		public class SheetModel : BaseModel
		{
			/// <summary>
			/// A sheet starts disabled unless enabled is passed as true.
			/// </summary>
			public SheetModel(string sheet, bool enabled = false)
			{
				_sheetName = sheet;
				_isSheetEnabled = enabled;
			}
			
			private bool _isSheetEnabled;
			public bool IsSheetEnabled
			{
				get { return _isSheetEnabled; }
				set
				{
					if (_isSheetEnabled != value)
					{
						_isSheetEnabled = value;
						NotifyPropertyChanged("IsSheetEnabled");
					}
				}
			}

			private string _sheetName;
			public string SheetName
			{
				get { return _sheetName; }
				set
				{
					if (_sheetName != value)
					{
						_sheetName = value;
						NotifyPropertyChanged("SheetName");
					}
				}
			}

		}

		/// <summary>
		/// A plain row with auto-properties and no change notification, so editing an instance does
		/// not by itself refresh bound cells.
		/// </summary>
		public class SymbolCorresponding
		{
			public SymbolCorresponding(int number, string braverio, string autocad)
			{
				SymbolNumber = number;
				BraverioSymbol = braverio;
				AutoCADSymbol = autocad;
			}

			public int SymbolNumber { get; set; }
			public string BraverioSymbol { get; set; }
			public string AutoCADSymbol { get; set; }
		}

		public class LineTypeModel : BaseModel
		{
			/// <summary>
			/// The validator must exist before ThicknessEnabled is assigned, because that setter
			/// writes its EnableValidation. Since the setter acts only on a change, passing false
			/// leaves the validator's EnableValidation unchanged.
			/// </summary>
			public LineTypeModel(ParameterStyleComboBoxModel lineStyleComboBoxModel, Color color, string autoCadLine, double thickness, bool thicknessEnabled)
			{
				_lineColor = color;
				_autocadLine = autoCadLine;
				_lineThickness = thickness;
				_thicknessValidator = new NumericRangeValidator(0D, 10D);
				ThicknessEnabled = thicknessEnabled;
                _styleComboBoxModel = lineStyleComboBoxModel;
            }

			private Color _lineColor;
			public Color LineColor
			{
				get { return _lineColor; }
				set
				{
					if (_lineColor != value)
					{
						_lineColor = value;
						NotifyPropertyChanged("LineColor");
					}
				}
			}
			
			private string _autocadLine;
			public string AutoCadLine
			{
				get { return _autocadLine; }
				set
				{
					if (_autocadLine != value)
					{
						_autocadLine = value;
						NotifyPropertyChanged("AutoCadLine");
					}
				}
			}
			
			private double _lineThickness;
			public double LineThickness
			{
				get { return _lineThickness; }
				set
				{
					// A NaN value is dropped, so a failed parse keeps the previous thickness.
					if (_lineThickness != value && !Double.IsNaN(value))
					{
						_lineThickness = value;
						NotifyPropertyChanged("LineThickness");
					}
				}
			}

			private bool _thicknessEnabled;
			public bool ThicknessEnabled
			{
				get { return _thicknessEnabled; }
				set
				{
					if (_thicknessEnabled != value)
					{
						_thicknessEnabled = value;
						// Range checking is switched on and off together with whether the
						// thickness can be edited.
						_thicknessValidator.EnableValidation = _thicknessEnabled;
						NotifyPropertyChanged("ThicknessEnabled");
					}
				}
			}

			private NumericRangeValidator _thicknessValidator;
			public NumericRangeValidator ThicknessValidator
			{
				get { return _thicknessValidator; }
				private set
				{
					if (_thicknessValidator != value)
					{
						_thicknessValidator = value;
						NotifyPropertyChanged("ThicknessValidator");
					}
				}
			}

            private ParameterStyleComboBoxModel _styleComboBoxModel;            
            public ParameterStyleComboBoxModel StyleComboBoxModel
            {
                get { return _styleComboBoxModel; }
                set
                {
                    if (_styleComboBoxModel != value)
                    {
                        _styleComboBoxModel = value;
                        NotifyPropertyChanged("StyleComboBoxModel");
                    }
                }
            }
        }
	}
}
