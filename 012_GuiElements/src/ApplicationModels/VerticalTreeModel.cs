/*
 * Configures the vertical tree model with its tree kind, layout object ID and a left-hub default
 * layout whose tab index is undefined. It returns a new VerticalTree control per roaming request
 * and carries a template type and a next-item counter.
 */
using System;
using System.Windows;
using GuiElements.Trees;

namespace GuiElements.ApplicationModels;

[Serializable]
public class VerticalTreeModel : BaseTreeModel
{
    public VerticalTreeModel()
        : base(TreeKindEnum.VerticalTree)
    {
        _templateType = TemplateTypeEnum.Default;
        layoutObjectID = "LOBJ_FEATURE_TREE";
        defaultLayoutParameters = new Common.LayoutParameters
                                  {
                                      LayoutDockModern = Common.LayoutDockEnum.LeftHub,

                                      HubIndexModern = 0,
                                      StrandIndexModern = 0,
                                      TabIndexModern = Common.LayoutParameters.UndefinedTabIndex
                                  };
        customLayoutParameters = defaultLayoutParameters;
    }
        
    public override FrameworkElement ProvideRoamingControl()
    {
        return new VerticalTree();
    }

    /// <summary>
    /// Left out of XML serialization, and always reads false.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public override bool IsFinLegit { get => false; set { } }

    public int NextItemUid { get; set; }

    private TemplateTypeEnum _templateType;
    public TemplateTypeEnum TemplateType
    {
        get { return _templateType; }
        set
        {
            // The guard only skips redundant writes; no change notification is raised either way.
            if (_templateType != value)
            {
                _templateType = value;
            }
        }
    }

    public enum TemplateTypeEnum
    {
        Default = 0,
        Licence = 1,
    };
}
