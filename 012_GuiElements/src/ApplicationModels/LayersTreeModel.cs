/*
 * Adapts the feature tree for layers. The constructor switches off the load type, calculation, PLM
 * and operation number attributes, keeps visibility on, and enables activity, edit mode and
 * projection only outside the viewer version. Four checkable menu items mirror those flags and are
 * watched for IsChecked changes. The activity handler here copies the check into IsActivityEnabled
 * and raises a setting change unless notifications are locked. The model also exposes a layers
 * combo, hides the filter button and takes its tab index from the shared ledger.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.DocumentTree;
using GuiElements.Localization.Provider;




namespace GuiElements.ApplicationModels
{	
	using Utils = GuiElements.Localization.Provider.Utils;
	public sealed class LayersTreeModel : FeatureTreeModel
	{
		public LayersTreeModel() : base (TreeKindEnum.LayersTree)
		{
			layoutObjectID			= "LOBJ_LAYERS_TREE";
			isLoadTypeEnabled		= false;
			isCalcEnabled			= false;
			isPLMStatusEnabled		= false;
			isPLMChangesEnabled		= false;
			isPLMCompositionEnabled	= false;
			isVisibilityModeEnabled = true;
			// In the viewer version these three attributes start off, and their menu items start
			// unchecked.
			isActivityEnabled		= !GuiSettings.ProductInfo.IsViewerVersion;
			isEditModeEnabled		= !GuiSettings.ProductInfo.IsViewerVersion;
			isProjectionEnabled		= !GuiSettings.ProductInfo.IsViewerVersion;

			isOpNumberEnabled		= false;

			isAvailable				= false;

			menuEditMode = new GuiElements.Common.Models.MenuItem 
			{ 
				Command		= new WpfCommandParams(MENU_ID_EDIT_MODE), 
				Text		= Utils.LocText(GuiElements.Properties.Resources.FeatureTree_MenuAttrEditMode), 
				CheckStyle	= MenuItemStyleEnum.Checkable, 
				IsChecked	= isEditModeEnabled
			};

			menuVisibilityMode = new GuiElements.Common.Models.MenuItem 
			{ 
				Command		= new WpfCommandParams(MENU_ID_VISIBILITY_MODE), 
				Text		= Utils.LocText(GuiElements.Properties.Resources.FeatureTree_MenuAttrVisibility), 
				CheckStyle	= MenuItemStyleEnum.Checkable, 
				IsChecked	= isVisibilityModeEnabled
			};

			menuActivity = new GuiElements.Common.Models.MenuItem 
			{ 
				Command		= new WpfCommandParams(MENU_ID_ACTIVITY), 
				Text		= Utils.LocText(GuiElements.Properties.Resources.FeatureTree_MenuAttrActivity), 
				CheckStyle	= MenuItemStyleEnum.Checkable, 
				IsChecked	= isActivityEnabled
			};

			menuProjection = new GuiElements.Common.Models.MenuItem 
			{ 
				Command		= new WpfCommandParams(MENU_ID_PROJECTION), 
				Text		= Utils.LocText(GuiElements.Properties.Resources.FeatureTree_MenuAttrProjection), 
				CheckStyle	= MenuItemStyleEnum.Checkable, 
				IsChecked	= isProjectionEnabled
			};

			AddMenuItem(menuVisibilityMode);
			AddMenuItem(menuActivity);
			AddMenuItem(menuEditMode);
			AddMenuItem(menuProjection);

			// The handlers are attached only after the items are added with their initial
			// IsChecked values, so building the menu does not trigger them.
			this.menuEditMode.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.EditModeMenu_PropertyChanged);
			this.menuVisibilityMode.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.VisibilityModeMenu_PropertyChanged);
			this.menuActivity.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ActivityMenu_PropertyChanged);
			this.menuProjection.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ProjectionMenu_PropertyChanged);

			LayersList = new DraftAttrComboModel();
			LayersList.IsVisible = true;

			FilterModel.IsFilterButtonVisible = false;

			// Both the default and the custom parameters get the ledger tab index for this layout
			// id, so neither keeps an earlier tab index.
			defaultLayoutParameters.TabIndexModern = LayoutObjectsIdLedger.GetTabIndexForObj(layoutObjectID);
			customLayoutParameters.TabIndexModern  = defaultLayoutParameters.TabIndexModern;

			Icon = ((char)0xE859).ToString();
		}

		public DraftAttrComboModel LayersList { get; set; }
	
		/// <summary>
		/// Other property changes are ignored. The property is updated before OnSettingChanged, so
		/// listeners see the new state.
		/// </summary>
		protected void ActivityMenu_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
			{
				IsActivityEnabled	= this.menuActivity.IsChecked;
				if(!_lockSettingChangedNotification)
				{
					OnSettingChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Finds the menu entry by its command WParam, which is 8 here; First throws if no entry
		/// has that value. isEnabled defaults to false.
		/// </summary>
		public void SetActivityAttrAvailability(bool isAvailable, bool isEnabled = false)
		{
			SetAttrAvailability(this._menuItems.First(n => n.Command.WParam == MENU_ID_ACTIVITY), isAvailable, isEnabled );
		}

		public bool IsActivityEnabled
		{
			get 
			{ 
				return this.isActivityEnabled;  
			}

			// Private: in this class it is set only from the activity menu handler.
			private set
			{
				if (this.isActivityEnabled != value)
				{
					this.isActivityEnabled = value;
					NotifyPropertyChanged(nameof(IsActivityEnabled));
				}
			}
		}
		
		protected GuiElements.Common.Models.MenuItem menuActivity;
		protected bool isActivityEnabled;

		/// <summary>
		/// Hides the base value of the same name. Inside this class, including the constructor's
		/// menu command and the lookup above, 8 is used.
		/// </summary>
		protected static new readonly uint MENU_ID_ACTIVITY		= 8;
	}
}
