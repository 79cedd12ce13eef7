/*
 * Declares callbacks that get, set and parse parameter expressions; the parser returns a bool and
 * can write the value and type back through ref.
 */
namespace GuiElements.ApplicationModels
{
    public delegate string GetParamExpressionDelegate(System.IntPtr parameter, uint editFieldIndex);
    public delegate void   SetParamExpressionDelegate(System.IntPtr parameter, uint editFieldIndex, string expression, double value);
    public delegate bool   ParseParamExpressionDelegate(string expression, ref double value, ref Panels.ExpressionTypeEnum type);
}
