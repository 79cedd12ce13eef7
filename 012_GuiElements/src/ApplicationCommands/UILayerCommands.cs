/*
 * Gathers UI command names as static string fields and adds an enum of document tab menu codes.
 * Each string holds exactly its field's name: CMUN_THEME holds "CMUN_THEME", so
 * nameof(UILayerCommands.CMUN_THEME) gives equal text.
 */
namespace GuiElements.ApplicationCommands
{
    public static class UILayerCommands
    {
        /// <summary>
        /// Being static readonly rather than const, these fields are not compile-time constants:
        /// they cannot appear as switch case labels or attribute arguments, and other assemblies
        /// read their values at run time instead of having them copied in.
        /// </summary>
        public static readonly string CMUN_TRAY_ROWS                             = "CMUN_TRAY_ROWS";
        public static readonly string CMUN_SET_SELECTOR_POSITION                 = "CMUN_SET_SELECTOR_POSITION";
        public static readonly string CMUN_SEGMENT_COLUMNS                       = "CMUN_SEGMENT_COLUMNS";
        public static readonly string CMUN_TOOLBAR_REMOVE_COMMAND                = "CMUN_TOOLBAR_REMOVE_COMMAND";
        public static readonly string CMUN_TOOLBAR_REMOVE                        = "CMUN_TOOLBAR_REMOVE";
        public static readonly string CMUN_TOOLBAR_RENAME                        = "CMUN_TOOLBAR_RENAME";
        public static readonly string CMUN_MAXIMIZE_WORKAREA                     = "CMUN_MAXIMIZE_WORKAREA";
        public static readonly string CMUN_TEST_RECORDER                         = "CMUN_TEST_RECORDER";
    

        /// <summary>
        /// Blank lines only group the fields visually; to code they are one flat set of public
        /// fields.
        /// </summary>
        public static readonly string CMUN_DOCUMENT_TAB                          = "CMUN_DOCUMENT_TAB";
        public static readonly string CMUN_ANGLE_CONTROL                         = "CMUN_ANGLE_CONTROL";
        public static readonly string CMUN_TREE_COMPOSITION                      = "CMUN_TREE_COMPOSITION";
        public static readonly string CMUN_TREE_HEADER                           = "CMUN_TREE_HEADER";
        public static readonly string CMUN_HIGHLIGHT                             = "CMUN_HIGHLIGHT";
        public static readonly string CMUN_SETTINGS                              = "CMUN_SETTINGS";
        public static readonly string CMUN_TREE_TOOLBAR                          = "CMUN_TREE_TOOLBAR";
        public static readonly string CMUN_THEME                                 = "CMUN_THEME";
        public static readonly string CMUN_ICON                                  = "CMUN_ICON";
        public static readonly string CMUN_NEW_TABS                              = "CMUN_NEW_TABS";
        public static readonly string CMUN_SAVE_LATEST_COMMAND                   = "CMUN_SAVE_LATEST_COMMAND";
        public static readonly string CMUN_LANGUAGE                              = "CMUN_LANGUAGE";
        public static readonly string CMUN_FONT_SIZE                             = "CMUN_FONT_SIZE";

        public static readonly string CMUN_UI_CUSTOMIZATION                      = "CMUN_UI_CUSTOMIZATION";
        public static readonly string CMUN_UI_CUSTOMIZE                          = "CMUN_UI_CUSTOMIZE";
        public static readonly string CMUN_CUSTOMIZE_CONTEXT_PANEL               = "CMUN_CUSTOMIZE_CONTEXT_PANEL";
        public static readonly string CMUN_CONTEXT_PANEL_ITEM_VISIBILITY         = "CMUN_CONTEXT_PANEL_ITEM_VISIBILITY";
        public static readonly string CMUN_CONTEXT_PANEL_REMOVE_ITEM             = "CMUN_CONTEXT_PANEL_REMOVE_ITEM";
        public static readonly string CMUN_CONTEXT_PANEL_BEGIN_GROUP             = "CMUN_CONTEXT_PANEL_BEGIN_GROUP";
        public static readonly string CMUN_CONTEXT_PANEL_RESET                   = "CMUN_CONTEXT_PANEL_RESET";

        public static readonly string CMUN_RESET_UI_CONFIGURATION                = "CMUN_RESET_UI_CONFIGURATION";
        public static readonly string CMUN_SAVE_UI_CONFIGURATION                 = "CMUN_SAVE_UI_CONFIGURATION";
        public static readonly string CMUN_LOAD_UI_CONFIGURATION                 = "CMUN_LOAD_UI_CONFIGURATION";
        
        public static readonly string CMUN_CUSTOMIZING_TOOLBAR_SET               = "CMUN_CUSTOMIZING_TOOLBAR_SET";

        /// <summary>
        /// Context menu codes of a document tab (WParam of its WPF commands).
        /// </summary>
        public enum DocumentTabItemCommands
        {
            /// <summary>
            /// Numbering starts at 1 and each later member adds one, so CloseAll is 2 and
            /// CopyFullPath is 7; 0 names no member, so default(DocumentTabItemCommands) matches
            /// none of them.
            /// </summary>
            Close = 1,
            CloseAll,
            CloseOthersDocumentWindow,
            /// <summary>
            /// Inserting a member above this one would move NewDocWindow from 4 to 5 and renumber
            /// every member after it as well.
            /// </summary>
            NewDocWindow,
            MoveToNewWin,
            OpenFolderWithFile,
            CopyFullPath
        }
    }
}
