/*
 * One string per variable tree column plus ParentName; a default instance leaves every field null.
 */
namespace GuiElements.VarTree
{
    public struct VisibilityFilter
    {
        public string ParentName;
        public string Name;
        public string Expression;
        public string CalculatedVal;
        public string RecalculatedVal;
        public string Deviation;
        public string ParameterDesc;
        public string Comment;
    }
}
