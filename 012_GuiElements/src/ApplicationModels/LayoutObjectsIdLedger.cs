using System;
using System.Collections.Generic;
using GuiElements.Common;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// The fixed panel keys of the layout objects and the tab order of the known panels. A layout
    /// object id is "LOBJ_NAME" or "LOBJ_NAME:key".
    /// </summary>
    public static class LayoutObjectsIdLedger
    {
        /// <summary>
        /// Model keys of the panels that have one fixed instance. Keys of user models start at
        /// 100001 (DataContext), so these never collide with them.
        /// </summary>
        public enum PanelID : uint
        {
            // Master/detail panel N is MasterDetailModelPanel + N: + 1 the feature tree, 1007..1009
            // the properties master/detail and its two sub-models.
            MasterDetailModelPanel = 1001,
            ProcessParamsModel = 1010,
            ComponentsGroups = 1011,
            EnumeratingObjectsModel = 1012,
            NumericGroupsModel = 1013,
            TransparentTree = 1014
        }

        private static readonly Dictionary<string, uint> _fixedKeys = new Dictionary<string, uint>
        {
            { "LOBJ_PROCESS_PANEL", (uint)PanelID.ProcessParamsModel },
            { "LOBJ_COMPONENT_GROUPS", (uint)PanelID.ComponentsGroups },
            { "LOBJ_ENUMERATING_OBJECTS_PANEL", (uint)PanelID.EnumeratingObjectsModel },
            { "LOBJ_NUMERIC_GROUPS", (uint)PanelID.NumericGroupsModel },
        };

        /// <summary>
        /// Tab order of the panels that share the left hub; an unknown id goes last.
        /// </summary>
        private static readonly string[] _tabOrder =
        {
            "LOBJ_FEATURE_TREE", "LOBJ_SKETCH_TREE", "LOBJ_LAYERS_TREE", "LOBJ_VAR_TREE", "LOBJ_PROCESS_PANEL",
            "LOBJ_MASTER_DETAIL", "LOBJ_LIBRARY_TREE", "LOBJ_COMPONENTS_TREE", "LOBJ_COMPONENT_GROUPS",
            "LOBJ_SPECIFICATION_TREE", "LOBJ_TEXT_DOC_TREE", "LOBJ_ZONES_TREE", "LOBJ_EXPRESSION_TREE",
            "LOBJ_CHECKBOX_TREE", "LOBJ_MIRROR_REFLECTION_TREE", "LOBJ_ENUMERATING_OBJECTS_PANEL", "LOBJ_NUMERIC_GROUPS"
        };

        /// <summary>
        /// Layout objects kept open in every workspace, so a workspace switch leaves them in place.
        /// </summary>
        private static readonly HashSet<string> _workspaceIndependent = new HashSet<string>
        {
            "LOBJ_AUX_TOOL_BAR", "LOBJ_ETHEREAL_CONTEXT_PANEL", "LOBJ_FLOATING_PR_PANEL"
        };

        public static int GetTabIndexForObj(string layoutObjectID)
        {
            int index = Array.IndexOf(_tabOrder, StripKey(layoutObjectID));
            return index >= 0 ? index : _tabOrder.Length;
        }

        /// <summary>
        /// The key after ':' when there is one, else the fixed key of the id; 0 when neither exists.
        /// </summary>
        public static uint LobjID2modelKeyConverter(string layoutObjectID)
        {
            if (string.IsNullOrEmpty(layoutObjectID))
                return 0;
            int colon = layoutObjectID.LastIndexOf(':');
            if (colon >= 0 && uint.TryParse(layoutObjectID.Substring(colon + 1), out uint key))
                return key;
            return _fixedKeys.TryGetValue(layoutObjectID, out key) ? key : 0;
        }

        public static bool IsLayoutObjectWorkspaceIndependent(string layoutObjectID)
        {
            return layoutObjectID != null && _workspaceIndependent.Contains(StripKey(layoutObjectID));
        }

        /// <summary>
        /// Panels that a maximized work area hides; the floating and auxiliary panels stay.
        /// </summary>
        public static bool IsLayoutObjectSuitableForHide(ILayoutObject layoutObject)
        {
            return layoutObject != null && !IsLayoutObjectWorkspaceIndependent(layoutObject.LayoutObjectID);
        }

        private static string StripKey(string layoutObjectID)
        {
            if (layoutObjectID == null)
                return string.Empty;
            int colon = layoutObjectID.IndexOf(':');
            return colon >= 0 ? layoutObjectID.Substring(0, colon) : layoutObjectID;
        }
    }
}
