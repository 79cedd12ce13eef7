using System;
using System.Collections.Generic;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Registry of the tree models of all documents: a tree is planted for a document context, found
    /// by its <see cref="TreeID"/> and cut when the host closes it.
    /// </summary>
    public sealed class Forest
    {
        private static readonly Forest _instance = new Forest();
        private readonly Dictionary<TreeID, BaseTreeModel> _trees = new Dictionary<TreeID, BaseTreeModel>();
        private int _nextId = 1;

        private Forest() { }

        public static Forest Instance => _instance;

        /// <summary>
        /// Creates a tree model of the given kind for the document context and returns its id.
        /// </summary>
        public TreeID PlantTree(int contextId, TreeKindEnum kind)
        {
            BaseTreeModel model = CreateTreeModel(kind);
            model.ContextId = contextId;
            return AddTree(model);
        }

        /// <summary>
        /// Registers a tree model built elsewhere and gives it its id.
        /// </summary>
        public TreeID AddTree(BaseTreeModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            var id = new TreeID(_nextId++);
            model.ID = id;
            _trees[id] = model;
            return id;
        }

        public BaseTreeModel GetTreeModel(TreeID id)
        {
            _trees.TryGetValue(id, out BaseTreeModel model);
            return model;
        }

        /// <summary>
        /// Removes the tree from the forest; an unknown id is ignored.
        /// </summary>
        public void CutTree(TreeID id)
        {
            _trees.Remove(id);
        }

        private static BaseTreeModel CreateTreeModel(TreeKindEnum kind)
        {
            switch (kind)
            {
                case TreeKindEnum.FeatureTree: return new FeatureTreeModel();
                case TreeKindEnum.VarTree: return new VarTreeModel();
                case TreeKindEnum.CheckBoxTree: return new CheckBoxTreeModel();
                case TreeKindEnum.ExpressionTree: return new ExpressionTreeModel();
                case TreeKindEnum.HandbookTree: return new HandbookTreeModel();
                case TreeKindEnum.LayersTree: return new LayersTreeModel();
                case TreeKindEnum.LibraryTree: return new LibraryModel();
                case TreeKindEnum.MirrorReflectionTree: return new MirrorReflectionTreeModel();
                case TreeKindEnum.SketchTree: return new SketchTreeModel();
                case TreeKindEnum.SpecificationTree: return new SpecTreeModel();
                case TreeKindEnum.TextDocumentTree: return new TextDocumentTreeModel();
                case TreeKindEnum.VerticalTree: return new VerticalTreeModel();
                case TreeKindEnum.ZonesTree: return new ZonesTreeModel();
                case TreeKindEnum.DraftTree: return new DraftTreeModel();
                case TreeKindEnum.ShellTree: return new ShellTreeModel();
                case TreeKindEnum.RelationTree: return new DependenciesTreeModel();
                case TreeKindEnum.EmbodimentsTree: return new EmbodimentsTreeModel();
                case TreeKindEnum.SimpleTree: return new SimpleTreeModel();
                case TreeKindEnum.PropertiesTree: return new PropertiesTreeModel();
                case TreeKindEnum.ComponentsTree: return new ComponentsTree();
                case TreeKindEnum.ParamTree: return new Panels.Model.ParamTreeModel();
                default: throw new ArgumentException("Unsupported tree kind: " + kind, nameof(kind));
            }
        }
    }
}
