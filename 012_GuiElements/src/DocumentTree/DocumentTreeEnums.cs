/*
 * Enumerations for document-tree items and their draft attributes, item-state bit flags, PLM and
 * calculation states, and tree-toolbar command ids. Many of the uint enums reserve 0 for
 * Undefined, and several use 1 for Indeterminate with concrete states from 2. Several enums give
 * two names one value; Enum.ToString or GetName on such a value may return either name, so code
 * should compare values rather than names.
 */
using System;
using System.ComponentModel;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Several of these uint enums skip a value, for example 1 in CountContinuityEnum, so their
	/// numbers are not contiguous.
	/// </summary>
	/// <summary>
	/// Activity value named by the sample trees of TEST_Model; the same number as
	/// ActivityAttributeEnum.Active.
	/// </summary>
	public enum ActivityEnum : uint
	{
		Active = ActivityAttributeEnum.Active
	}

	/// <summary>
	/// Undefined (0) and Indeterminate (1) come before the concrete states, which start at 2;
	/// LayerAttributeEnum, PrintAttributeEnum, VisibilityAttributeEnum and DraftAttributeEnum keep
	/// the same layout.
	/// </summary>
	public enum ActivityAttributeEnum : uint
	{
		Undefined = 0,
		Indeterminate = 1,
		Active = 2,
		Background = 3
	}

	public enum CountContinuityEnum : uint
	{
		Undefined = 0,
		Continue = 2,
		FromX = 3,
		None = 4
	}

	public enum CountListEnum : uint
	{
		Undefined = 0,
		AutoCount = 2,
		FixedCount = 3,
		NoCount = 4
	}

	/// <summary>
	/// One set of values for the draft attribute buttons: the values match ActivityAttributeEnum,
	/// VisibilityAttributeEnum, LayerAttributeEnum, PrintAttributeEnum, ScaleAttributeEnum and
	/// MultipleAttributeEnum, which the host reads back from the command parameter.
	/// </summary>
	public enum DraftAttributeEnum : uint
	{
		/// <summary>
		/// Many names here share values: Active, Visible, LayerSource, PrintAllowed, Scaled and
		/// MultipleLeavingOnlyOriginalHorizontally are all 2. As a result, a value converts back to
		/// a name ambiguously, and a switch over this enum may list each number only once.
		/// </summary>
		None = 0,
		Indeterminate = 1,
		Active = 2,
		Background = 3,
		Visible = 2,
		Invisible = 3,
		ByLayerVisible = 4,
		ByLayerInvisible = 5,
		LayerSource = 2,
		LayerCurrent = 3,
		PrintAllowed = 2,
		PrintForbidden = 3,
		Scaled = 2,
		NonScaled = 3,
		MultipleNonLeaving = 1,
		MultipleLeavingOnlyOriginalHorizontally = 2,
		MultipleLeavingOnlyOriginalVertically = 3,
		MultipleLeavingAll = 4,
		MultipleLeavingMax8 = 5,
		MultipleSymmetricOnlyOriginalHorizontally = 6,
		MultipleSymmetricOnlyOriginalVertically = 7,
		MultipleSymmetricAll = 8,
		MultipleSymmetricMax8 = 9
	}

	/// <summary>
	/// Values are implicit, 0 to 14 in declaration order, with no Undefined member, so a default
	/// value means Activity.
	/// </summary>
	public enum DraftAttributesEnum
	{
		Activity,
		Color,
		Import,
		IsCurrent,
		Layer,
		Multiple,
		Number,
		Orientation,
		PageNumber,
		PageSize,
		Print,
		Scale,
		Visibility,
		CountList,
		CountContinuity
	}

	[TypeConverter(typeof(DropPermEnumTypeConverter))]
	public enum DropPermissionEnum
	{
		Undefined,
		Expected,
		Forbidden,
		After,
		Into,
		// A node dragged from a tree over the work area (set by the main window, 015); above
		// Forbidden, so it is kept as the latest valid permission.
		Control,

		// Names the main window (015) gives the same permissions.
		NotDefined = Undefined,
		/// <summary>
		/// OutofWorkarea is 2, the same value as Forbidden, and NotDefined is 0; Control keeps the
		/// next implicit value, 5.
		/// </summary>
		OutofWorkarea = Forbidden
	}

	public enum EditModeEnum : uint
	{
		Undefined = 0,
		Indeterminate = 1,
		Editable = 2,
		NonEditable = 3,
		EditByLayer = 4,
		Mixed = 5
	}

	public enum EmbodimentEnum : uint
	{
		Undefined = 0,
		AnyEmbodiment = 1,
		CurrentEmbodiment = 2
	}

	/// <summary>
	/// Pairs an attribute kind with an untyped value, so a reader casts Value to the type that goes
	/// with Attribute.
	/// </summary>
	internal interface IDraftAttribute
	{
		DraftAttributesEnum Attribute { get; }

		object Value { get; }
	}

	public enum ImportAttributeEnum : uint
	{
		Undefined = 0,
		External = 2,
		Incorporated = 3
	}

	/// <summary>
	/// Each flag is a distinct power of two, from 1 to 268435456, with 524288 left unassigned
	/// between LocalView and UpdateNeeded. States combine with bitwise OR: for example, Locked |
	/// Current is 33, and HasFlag(Current) on that value is true. The underlying type is int, and
	/// the top flag, 2 to the 28th, stays within its range.
	/// </summary>
	[Flags]
	public enum ItemStateFlags
	{
		None = 0,
		Locked = 1,
		Rebuild = 2,
		Inside3dmacro = 4,
		LCSdependent = 8,
		ComprisedOfParts = 16,
		Current = 32,
		RdOnlyAccessM3d = 64,
		DetailedFold = 128,
		SketchUndefined = 256,
		SketchDefined = 512,
		SketchRedefined = 1024,
		EditRestricted = 2048,
		EditImpossible = 4096,
		FixedComponent = 8192,
		PutInRecalcState = 16384,
		RdOnlyAccessA3d = 32768,
		Uncuttable = 65536,
		ViewBreak = 131072,
		LocalView = 262144,
		UpdateNeeded = 1048576,
		BrokenLink = 2097152,
		NotCalculated = 4194304,
		ModelDataLoaded = 8388608,
		RevealComposition = 16777216,
		Deformations = 33554432,
		FlexSubassambly = 67108864,
		InheritMate = 134217728,
		ExternalRef = 268435456
	}

	public enum LayerAttributeEnum : uint
	{
		Undefined = 0,
		Indeterminate = 1,
		SourceLayer = 2,
		CurrentLayer = 3
	}

	public enum LoadTypeEnum : uint
	{
		Undefined = 0,
		Complete = 1,
		Partially = 2,
		Empty = 3,
		Simplified = 4,
		Dimensions = 5,
		Configuration = 6,
		Custom = 7
	}

	/// <summary>
	/// No member is 0, so a default MultipleAttributeEnum names no count.
	/// </summary>
	public enum MultipleAttributeEnum : uint
	{
		One = 1,
		Two = 2,
		Three = 3,
		Four = 4,
		Five = 5,
		Six = 6,
		Seven = 7,
		Eight = 8,
		Nine = 9
	}

	public enum OrientationAttributeEnum : uint
	{
		Portrait = 1,
		Landscape = 2,
		Vertical = Portrait,
		Horizontal = Landscape
	}

	public enum PLMChangesEnum : uint
	{
		Undefined = 0,
		NoChanges = 1,
		ChangesNotCommited = 2,
		UpdateNeeded = 3,
		Conflict = 4
	}

	public enum PLMCompositionEnum : uint
	{
		Undefined = 0,
		ObjectNotSync = 1,
		ObjectSync = 2,
		ChildrenObjectsNotSync = 3,
		ObjectsNotSync = 4,
		Conflict = 5
	}

	public enum PLMStatusEnum : uint
	{
		Undefined = 0,
		NotRegistered = 1,
		Available = 2,
		InProgress = 3,
		Blocked = 4,
		Error = 5
	}

	public enum PageSizeAttributeEnum : uint
	{
		A0 = 1,
		A1 = 2,
		A2 = 3,
		A3 = 4,
		A4 = 5,
		A5 = 6,
		/// <summary>
		/// RullerLong shares the value 6 with A5, so a stored 6 cannot tell them apart; Custom
		/// follows at 7.
		/// </summary>
		RullerLong = 6,
		Custom = 7
	}

	public enum PrintAttributeEnum : uint
	{
		Undefined = 0,
		Indeterminate = 1,
		PrintAllowed = 2,
		CannotPrint = 3
	}

	public enum ProjectionEnum : uint
	{
		Undefined = 0,
		Indeterminate = 1,
		On = 2,
		Off = 3,
		ByLayer = 4
	}

	public enum ScaleAttributeEnum : uint
	{
		Undefined = 0,
		Scaled = 2,
		NonScaled = 3
	}

	public enum Subject2CalculationsEnum : uint
	{
		Undefined = 0,
		Indeterminate = 1,
		Calculated = 2,
		NotCalculated = 3,
		CalculatedByVar = 4,
		NotCalculatedByVar = 5,
		InheritedCalculated = 6,
		InheritedNotCalculated = 7,
		Inherited = 8
	}

	public enum Subject2CompositionEnum : uint
	{
		Undefined = 0,
		InComposition = 1,
		NotInComposition = 2,
		InCompositionAndHidden = 3,
		NotInCompositionAndHidden = 4
	}

	public enum Subject2SpecDescrEnum : uint
	{
		Undefined = 0,
		InSpecDescription = 1,
		NotInSpecDescription = 2,
		InSpecDescriptionAndHidden = 3,
		NotInSpecDescriptionAndHidden = 4
	}

	/// <summary>
	/// Ids are explicit and grouped: tree switching and node removal use 101 to 108, embodiments
	/// 201 to 203, zones 301 to 305, creation 1001 to 1007, the text document 2001, and spec pages
	/// 3001 and 3002. A new command needs an unused number.
	/// </summary>
	public enum TreeToolBarCommandsEnum
	{
		Undefined = 0,
		SwitchFeatureTree = 101,
		SwitchShellTree = 102,
		SwitchDependenciesTree = 103,
		SwitchEmbodimentsTree = 104,
		SwitchZonesTree = 105,
		SwitchRecalculationTree = 106,
		SwitchLayersTree = 107,
		RemoveNode = 108,
		EmbodimentAdd = 201,
		EmbodimentsTable = 202,
		EmbodimentSaveCopy = 203,
		ZonesAdd = 301,
		ZoneSplit = 302,
		ZoneInside = 303,
		ZoneIntersect = 304,
		ZoneOutside = 305,
		CreateDraft = 1001,
		CreateLayer = 1002,
		CreateView = 1003,
		CreateFragment = 1004,
		CreateMacro = 1005,
		CreatePicture = 1006,
		CreateImportedView = 1007,
		TextDocNewSection = 2001,
		SpecAddPageAtBeginning = 3001,
		SpecAddPageInEnd = 3002
	}

	/// <summary>
	/// Visibility states named by the sample trees of TEST_Model.
	/// </summary>
	public enum VisibilityEnum : uint
	{
		None,
		OnlyModel,
		OnlyView
	}

	public enum VisibilityAttributeEnum : uint
	{
		Undefined = 0,
		Indeterminate = 1,
		Visible = 2,
		Invisible = 3,
		VisibleByLayer = 4,
		InvisibleByLayer = 5
	}

	public enum VisibilityModeEnum : uint
	{
		Undefined = 0,
		Indeterminate = 1,
		Visible = 2,
		Invisible = 3,
		ByLayer = 4,
		InheritedVisible = 5,
		InheritedInvisible = 6,
		Inherited = 7,
		VisibleByLayer = 8,
		InvisibleByLayer = 9,
		/// <summary>
		/// VISIBLE equals Visible (2), and DEPENDS_ON_OLD equals ByLayer (4).
		/// </summary>
		VISIBLE = Visible,
		DEPENDS_ON_OLD = ByLayer
	}
}
