/*
 * Links a groups panel model to a native variable-parameter linker; the constructor leaves the
 * linker null, and the panel's three expression callbacks exist only after SetVarParamLinker runs.
 */
using GuiElements.ApplicationModels;

partial class ParamExpressionHandler
{
    unsafe ItVarParamLinker* varParamLinker_;
    GroupsPanelModel panelModel_;

    public unsafe ParamExpressionHandler(GroupsPanelModel panelModel)
    {
        varParamLinker_ = null;
        panelModel_ = panelModel;
    }

    public unsafe void SetVarParamLinker(ItVarParamLinker* varParamLinker)
    {
        varParamLinker_ = varParamLinker;
        // Plain assignment replaces any delegates set by an earlier call.
        panelModel_.GetParamExpressionCallBack = new GetParamExpressionDelegate(GetExpression);
        panelModel_.ParseParamExpressionCallBack = new ParseParamExpressionDelegate(ParseExpression);
        panelModel_.SetParamExpressionCallBack = new SetParamExpressionDelegate(SetParamExpression);
    }
}
