/*
 * Holds enums for tree kinds, number widths, panel docking and document modes, plus a callback
 * type that returns a bool for visibility.
 */
namespace GuiElements.ApplicationModels
{
    public enum TreeKindEnum
    {
        Undefined,
        FeatureTree,
        ShellTree,
        RelationTree,
        DraftTree,
        VarTree,
        SimpleTree,
        CheckBoxTree,
        EmbodimentsTree,
        TextDocumentTree,
        SpecificationTree,
        VerticalTree,
        LibraryTree,
        ZonesTree,
        ComponentsTree,
        MirrorReflectionTree,
        PropertiesTree,
        HandbookTree,
        ExpressionTree,
        ParamTree,
        LayersTree,
        SketchTree
    }
    
    public delegate bool CheckVisibilityDelegate();

    public enum OpNumberWidthEnum : uint
    {
        /// <summary>
        /// Values run from 3 to 6, each two above the number in its name.
        /// </summary>
        Width1 = 3,
        Width2 = 4,
        Width3 = 5,
        Width4 = 6
    }

    public enum ParamPanelsDockingMode
    {
        Left,
        LeftInside,
        Right,
        RightInside
    }

    [System.Flags]
    public enum DocumentModeEnum : int
    {
        /// <summary>
        /// The values are powers of two so modes can combine: Trial | Sketch is 10.
        /// </summary>
        NoFuncLimit = 1,
        Trial = 2,
        Demo = 4,
        Sketch = 8,
        DocInDoc = 16,
        FuncLimit = 32,
        DocTemplate = 0x40
    }

    public enum DisplaysDocumentModeEnum
    {
        /// <summary>
        /// Each value is the bit position of the same-named flag above: Demo is 4, or 1 &lt;&lt; 2,
        /// there and 2 here.
        /// </summary>
        NoFuncLimit = 0,
        Trial = 1,
        Demo = 2,
        Sketch = 3,
        DocInDoc = 4,
        FuncLimit = 5,
        DocTemplate = 6
    }
}
