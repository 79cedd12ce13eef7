using System;
using GuiElements.Panels;

partial class ParamExpressionHandler
{
    /// <summary>
    /// The expression callbacks of the panel, answered by the host's variable-parameter linker.
    /// </summary>
    unsafe string GetExpression(IntPtr parameter, uint editFieldIndex)
    {
        return varParamLinker_ != null ? varParamLinker_->GetExpression(parameter, editFieldIndex) : null;
    }

    unsafe bool ParseExpression(string expression, ref double value, ref ExpressionTypeEnum type)
    {
        return varParamLinker_ != null && varParamLinker_->Parse(expression, ref value, ref type);
    }

    unsafe void SetParamExpression(IntPtr parameter, uint editFieldIndex, string expression, double value)
    {
        if (varParamLinker_ != null)
            varParamLinker_->SetExpression(parameter, editFieldIndex, expression);
    }
}
