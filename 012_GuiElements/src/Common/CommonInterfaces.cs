/*
 * Declares the contracts that the GUI library's parts program against. Layout objects carry an ID,
 * custom and default layout parameters, availability and visibility storage keyed by a
 * document-type string, and lateral variants add a panel ID, icon and tab state. Smaller contracts
 * cover state-aware command models, search-token sources, master-detail pairs, reorderable
 * collections and models whose updates or events can be paused. Changing a member signature here
 * affects every implementing class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiResources;

namespace GuiElements.Common
{
	internal interface DragDropData
	{
		void Undo();
	}

	internal interface IDockable
	{
		void AfterDropped();
	}

	public interface ILayoutObject
	{
		event EventHandler AvailableChanged;

		string LayoutObjectID { get; set; }

		LayoutParameters CustomLayoutParameters { get; set; }

		LayoutParameters DefaultLayoutParameters { get; set; }

		bool IsAvailable { get; set; }

		bool IsCustomAvailability { get; set; }

		bool IsSynchronous { get; }

		object[] ExtendedData { get; set; }

		FrameworkElement ProvideRoamingControl();

		/// <summary>
		/// SerializeVisibility and DeserializeVisibility take the same docType string, so a round
		/// trip needs the same value passed to each.
		/// </summary>
		void SerializeVisibility(string docType);

		void DeserializeVisibility(string docType);
	}

	public interface ILayoutObjectLateral : ILayoutObject
	{
		bool IsBackgroundTab { get; set; }

		LayoutObjectAdoptionEnum Adoption { get; set; }

		uint PanelID { get; set; }

		string Icon { get; set; }
	}

	public interface IMasterDetailModel
	{
		BaseModel MasterModel { get; set; }

		BaseModel DetailModel { get; set; }

		double MasterDetailProportion { get; set; }
	}

	internal interface IMenuProvider
	{
		ReadOnlyObservableCollection<MenuItem> MenuItems { get; }
	}

	public interface IQuickPanelCollection
	{
		void Add(BaseModel item);

		void Add(CommandDescription item);
	}

	internal interface ISearchEngine
	{
		IEnumerable<SearchToken> Items { get; }
	}

	public interface ISearchable
	{
		/// <summary>
		/// The event hands the source itself to handlers, so one handler can serve many searchables
		/// and call AcquireSearchTokens on the sender again.
		/// </summary>
		event Action<ISearchable> SearchTokensCollectionChanged;

		IEnumerable<SearchToken> AcquireSearchTokens();
	}

	internal interface ISplitCommand
	{
		CommandParams Command { get; }

		bool IsActiveItemIncluded { get; set; }

		MenuItem ActiveItem { get; }

		List<MenuItem> Items { get; }

		string IconSymbol { get; }

		void SetLatestCommand(CommandParams commandParams);
	}

	public interface IStateAware
	{
		Visibility Visibility { get; set; }

		bool IsEnabled { get; set; }

		bool HideDisabled { get; set; }

		bool IsChecked { get; set; }

		CommandParams Command { get; set; }

		ToolTipDefinition ToolTipDefinition { get; set; }

		/// <summary>
		/// Returns the nested state-aware models, which lets a caller walk a model tree and apply
		/// visibility, enabled or checked state level by level.
		/// </summary>
		IEnumerable<IStateAware> GetChildStateAwareModels();
	}

	internal interface IStatusMessageProvider
	{
		string StatusMessage { get; set; }
	}

	public interface ISuspendable
	{
		void SuspendModel();

		void ResumeModel();

		void NotifyPropertiesChanged();
	}

	public interface ISuspendableEvent
	{
		void DisableEvent();

		void EnableEvent();

		bool IsEnableEvent();

		bool EventsAllowed { get; set; }
	}

	public interface ISwappable
	{
		/// <summary>
		/// Move takes the old and new indices of one element, the same shape as
		/// ObservableCollection&lt;T&gt;.Move.
		/// </summary>
		void Move(int oldIndex, int newIndex);

		void Insert(int index, object obj);

		void Add(object obj);

		void Remove(object obj);
	}

	internal interface IToolTipProvider
	{
		ToolTipDefinition ToolTipDefinition { get; set; }
	}

	internal interface IUndockable
	{
		void Undock();
	}

	public interface IWindow
	{
		GuiElements.LayoutManager.LayoutManager WindowLayoutManager { get; }
	}

	public interface IWindowWithOverlay
	{
		bool IsOverlayEnabled { get; set; }
	}
}
