/*
 * Builds sample content for the document-tree controls: feature, shell, relation, embodiment,
 * zone, draft, text-document, library, component-group and properties trees. Most methods ask the
 * Forest singleton to plant a tree of a given kind for the data context's id, fetch the model it
 * created, and fill that model with hard-coded item hierarchies. The draft and text-document
 * builders instead take the id of a tree the caller has already planted, and the library builder
 * fills a model passed in by the caller. Each builder first configures its nodes (headers, flags,
 * attributes) and then attaches them parent by parent with Add, so a tree's shape can be read from
 * its block of Add calls. Some methods return the root model; the void ones return nothing, so
 * callers find the filled model again through Forest by its tree id.
 */
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.DocumentTree;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Contains only static builders and keeps no fields. Each call creates new node objects, so no
    /// node is shared between two calls or between two trees.
    /// </summary>
    public class TEST_Model
    {
        /// <summary>
        /// Plants a FeatureTree for dc.Id and fills the model Forest hands back. That model then
        /// holds a single "Invisible Root" item with two branches under it: a short "Root 0"
        /// branch, and a "Root 1" branch five levels deep. The leaves of the deep branch carry
        /// projection modes, lock and rebuild flags, errors, accents, edit mode, a load-type list
        /// and a custom icon. The method returns the same BaseTreeModel instance it fetched from
        /// Forest.
        /// </summary>
        public static BaseTreeModel CreateTestModel(DataContext dc)
        {
            // PlantTree must run before GetTreeModel, because the returned id is the only handle
            // this method has to the new model.
            TreeID id = Forest.Instance.PlantTree(dc.Id, TreeKindEnum.FeatureTree);
            BaseTreeModel _root = Forest.Instance.GetTreeModel(id);

            TreeItem child0_0_0_0_0 = new TreeItem() { Header = "Leaf 1.0.0.0.0", ProjectionMode = 1};
            TreeItem child0_0_0_0_1 = new TreeItem() { Header = "Leaf 1.0.0.0.1", ProjectionMode = 3, States = ItemStateFlags.Locked };
            // ItemStateFlags values combine with bitwise OR, so this item holds both Locked and
            // Rebuild at once. IsInactive is set on the next line, outside the object initializer.
            TreeItem child0_0_0_0_2 = new TreeItem() { Header = "Leaf 1.0.0.0.2", ProjectionMode = 4, States = ItemStateFlags.Locked | ItemStateFlags.Rebuild };
            child0_0_0_0_2.IsInactive = true;
            TreeItem child0_0_0_0_3 = new TreeItem() { Header = "Leaf 1.0.0.0.3", ProjectionMode = 2, States = ItemStateFlags.Locked };

            // The error flag sits on the parent twig, not on its leaves, so the sample contains an
            // item with an error whose children have none.
            TreeItem child0_0_0_0 = new TreeItem() { Header = "Twig 1.0.0.0", HasError = true };

            TreeItem child0_0_0_1_0 = new TreeItem() { Header = "Leaf 1.0.0.1.0", IsAccented = true };
            // Combines accent, error and edit mode on one item. This leaf also gets IsFinite near
            // the end of the method, after it has been attached to its parent.
            TreeItem child0_0_0_1_1 = new TreeItem() { Header = "Leaf 1.0.0.1.1", IsAccented = true, HasError = true, IsInEditMode = true  };
            // A long header that mixes Latin and Cyrillic text, on an item that also starts in
            // edit mode. This row is wider than the others.
            TreeItem child0_0_0_1_2 = new TreeItem() { Header = "Leaf 1.0.0.1.2 очень длинное описание узла дервянного деррва", IsInEditMode = true  };
            TreeItem child0_0_0_1_3 = new TreeItem() { Header = "Leaf 1.0.0.1.3" };
            // IsItemsHolder is set on a leaf that receives no children in this method.
            TreeItem child0_0_0_1_4 = new TreeItem() { Header = "Leaf 1.0.0.1.4", IsItemsHolder = true };
            TreeItem child0_0_0_1_5 = new TreeItem() { Header = "Leaf 1.0.0.1.5" };
            TreeItem child0_0_0_1_6 = new TreeItem() { Header = "Leaf 1.0.0.1.6" };
            TreeItem child0_0_0_1_7 = new TreeItem() { Header = "Leaf 1.0.0.1.7" };
            TreeItem child0_0_0_1_8 = new TreeItem() { Header = "Leaf 1.0.0.1.8" };
            // Value is assigned before any entry is added. It holds the uint of Simplified, which
            // equals the value passed with the Simplified entry below. Each Add call takes an enum
            // member, its uint value and a display label.
            child0_0_0_1_8.LoadType.Value = (uint)LoadTypeEnum.Simplified;
            child0_0_0_1_8.LoadType.Add(LoadTypeEnum.Complete, (uint)LoadTypeEnum.Complete, "Полный");
            child0_0_0_1_8.LoadType.Add(LoadTypeEnum.Empty, (uint)LoadTypeEnum.Empty, "Пустой");
            child0_0_0_1_8.LoadType.Add(LoadTypeEnum.Simplified, (uint)LoadTypeEnum.Simplified, "Упрощенный");
            child0_0_0_1_8.LoadType.Add(LoadTypeEnum.Dimensions, (uint)LoadTypeEnum.Dimensions, "Габарит");
            // This entry pairs Undefined with the value 0 and a null label, while every other
            // entry in this list passes the uint of its own enum member.
            child0_0_0_1_8.LoadType.Add(LoadTypeEnum.Undefined, (uint)0, null);
            // The entries are added in this order: Complete, Empty, Simplified, Dimensions, the
            // Undefined entry, Configuration. The Branch 1.0.0 list below uses the same order,
            // with three Custom entries and a second Undefined entry inserted before
            // Configuration.
            child0_0_0_1_8.LoadType.Add(LoadTypeEnum.Configuration, (uint)LoadTypeEnum.Configuration, "Типы загрузки...");
            TreeItem child0_0_0_1_9 = new TreeItem() { Header = "Leaf 1.0.0.1.9" };
            // The icon is a string built from a code point with char.ConvertFromUtf32 and shown in
            // the font set here. A code point below 0x10000 gives a one-char string. Values above
            // 0x10FFFF, and values in the surrogate range 0xD800–0xDFFF, make ConvertFromUtf32
            // throw ArgumentOutOfRangeException.
            child0_0_0_1_9.IconFont = new FontFamily("Gentium Basic");
            child0_0_0_1_9.Icon = char.ConvertFromUtf32(1421);
            TreeItem child0_0_0_1_10 = new TreeItem() { Header = "Leaf 1.0.0.1.10" };
            TreeItem child0_0_0_1_11 = new TreeItem() { Header = "Leaf 1.0.0.1.11" };
            TreeItem child0_0_0_1_12 = new TreeItem() { Header = "Leaf 1.0.0.1.12" };
            TreeItem child0_0_0_1_13 = new TreeItem() { Header = "Leaf 1.0.0.1.13" };
            TreeItem child0_0_0_1_14 = new TreeItem() { Header = "Leaf 1.0.0.1.14" };
            TreeItem child0_0_0_1_15 = new TreeItem() { Header = "Leaf 1.0.0.1.15" };
            // This twig is expanded from the start and holds sixteen named leaves, so the expanded
            // tree shows a long list without any further setup.
            TreeItem child0_0_0_1 = new TreeItem() { Header = "Twig 1.0.0.1", IsFinGhostVisible = false, IsExpanded = true };

            // Branch 1.0.0 has its Value and IsModified set directly, before its list entries are
            // added.
            TreeItem child0_0_0 = new TreeItem() { Header = "Branch 1.0.0", IsFinGhostVisible = false };
            child0_0_0.LoadType.Value = (uint)LoadTypeEnum.Complete;
            child0_0_0.LoadType.IsModified = true;
            child0_0_0.LoadType.Add(LoadTypeEnum.Complete, (uint)LoadTypeEnum.Complete, "Полный");
            child0_0_0.LoadType.Add(LoadTypeEnum.Empty, (uint)LoadTypeEnum.Empty, "Пустой");
            child0_0_0.LoadType.Add(LoadTypeEnum.Simplified, (uint)LoadTypeEnum.Simplified, "Упрощенный");
            child0_0_0.LoadType.Add(LoadTypeEnum.Dimensions, (uint)LoadTypeEnum.Dimensions, "Габарит");
            child0_0_0.LoadType.Add(LoadTypeEnum.Undefined, (uint)0, null);
            // The three Custom entries share one enum member; only their uint values (7, 8, 9) and
            // their labels differ.
            child0_0_0.LoadType.Add(LoadTypeEnum.Custom, (uint)7, "Пользовательский 1");
            child0_0_0.LoadType.Add(LoadTypeEnum.Custom, (uint)8, "Пользовательский 2");
            child0_0_0.LoadType.Add(LoadTypeEnum.Custom, (uint)9, "Пользовательский 3");
            // A second entry identical to the earlier Undefined entry (value 0, null label), so
            // this list holds that entry twice.
            child0_0_0.LoadType.Add(LoadTypeEnum.Undefined, (uint)0, null);
            child0_0_0.LoadType.Add(LoadTypeEnum.Configuration, (uint)LoadTypeEnum.Configuration, "Типы загрузки...");
            TreeItem child0_0 = new TreeItem() { Header = "Trunk 1.0", IsFinGhostVisible = false };
            TreeItem child0 = new TreeItem() { Header = "Root 1", IsFinGhostVisible = false };

            // This is the only item added directly to _root. Both "Root" branches hang under it,
            // and it starts expanded.
            TreeItem invisibleRoot = new TreeItem() { Header = "Invisible Root", IsExpanded = true };

            TreeItem child1_0_0_0_0 = new TreeItem() { Header = "Branch 0.1.0" };
            TreeItem child1_0_0_0_1 = new TreeItem() { Header = "Branch 0.1.1" };
            TreeItem child1_0_0_0_2 = new TreeItem() { Header = "Branch 0.1.2" };

            TreeItem child1_0_0_0 = new TreeItem() { Header = "Trunk 0.1", HasError = true };
            TreeItem child1_0_0 = new TreeItem() { Header = "Trunk 0.0" };
            TreeItem child1_0 = new TreeItem() { Header = "Root 0", HasError = true };

            // From here the tree is assembled top-down. Each node was fully configured above and
            // is attached to its parent only now.
            _root.Header = "3D Tree";
            _root.Add(invisibleRoot);
            invisibleRoot.Add(child1_0);
            child1_0.Add(child1_0_0);
            child1_0.Add(child1_0_0_0);
            // Some nodes are expanded in their initializer and others, like this one, after Add.
            // Both orders are used in this file.
            child1_0.IsExpanded = true;
            child1_0_0_0.Add(child1_0_0_0_0);
            child1_0_0_0.Add(child1_0_0_0_1);
            child1_0_0_0.Add(child1_0_0_0_2);
            child1_0_0_0.IsExpanded = true;
            invisibleRoot.Add(child0);
            child0.Add(child0_0);
            child0.IsExpanded = true;
            child0_0.Add(child0_0_0);
            child0_0.IsExpanded = true;
            child0_0_0.Add(child0_0_0_0);
            child0_0_0.IsExpanded = true;
            child0_0_0_0.Add(child0_0_0_0_0);
            child0_0_0_0.Add(child0_0_0_0_1);
            child0_0_0_0.Add(child0_0_0_0_2);
            child0_0_0_0.Add(child0_0_0_0_3);
            child0_0_0_0.IsExpanded = true;
            for (int i = 0; i < 10; i++)
            {
                child0_0_0_0.Add(new TreeItem() { Header = $"L_{i}" });
            }
            child0_0_0.Add(child0_0_0_1);
            child0_0_0.IsExpanded = true;
            child0_0_0_1.Add(child0_0_0_1_0);
            child0_0_0_1.Add(child0_0_0_1_1);
            child0_0_0_1.Add(child0_0_0_1_2);
            child0_0_0_1.Add(child0_0_0_1_3);
            child0_0_0_1.Add(child0_0_0_1_4);
            child0_0_0_1.Add(child0_0_0_1_5);
            child0_0_0_1.Add(child0_0_0_1_6);
            child0_0_0_1.Add(child0_0_0_1_7);
            child0_0_0_1.Add(child0_0_0_1_8);
            child0_0_0_1.Add(child0_0_0_1_9);
            child0_0_0_1.Add(child0_0_0_1_10);
            child0_0_0_1.Add(child0_0_0_1_11);
            child0_0_0_1.Add(child0_0_0_1_12);
            child0_0_0_1.Add(child0_0_0_1_13);
            child0_0_0_1.Add(child0_0_0_1_14);
            child0_0_0_1.Add(child0_0_0_1_15);

            // IsFinite is the only flag in this tree set after its item has been attached to a
            // parent.
            child0_0_0_1_1.IsFinite = true;

            return _root;
        }

        /// <summary>
        /// Plants a ShellTree and builds the same five-level shape as the feature tree's "Root 1"
        /// branch. There is no invisible root item and no generated L_ leaves, and the leaf flags
        /// differ. The hierarchy is fully attached before TreeComposition is set at the end. The
        /// method returns nothing.
        /// </summary>
        public static void CreateTestShellModel(DataContext dc)
        {
            TreeID id = Forest.Instance.PlantTree(dc.Id, TreeKindEnum.ShellTree);

            // The as cast yields null when the planted model is not a ShellTreeModel, and the
            // first member access below would then throw NullReferenceException. The ShellTree
            // kind must therefore produce a ShellTreeModel.
            ShellTreeModel _shell = Forest.Instance.GetTreeModel(id) as ShellTreeModel;

            TreeItem child0_0_0_0_0 = new TreeItem() { Header = "Leaf 1.0.0.0.0", ProjectionMode = 3 };
            TreeItem child0_0_0_0_1 = new TreeItem() { Header = "Leaf 1.0.0.0.1", ProjectionMode = 2, States = ItemStateFlags.Locked };
            TreeItem child0_0_0_0_2 = new TreeItem() { Header = "Leaf 1.0.0.0.2", ProjectionMode = 4, States = ItemStateFlags.Locked };
            TreeItem child0_0_0_0_3 = new TreeItem() { Header = "Leaf 1.0.0.0.3", ProjectionMode = 2, States = ItemStateFlags.Locked };

            TreeItem child0_0_0_0 = new TreeItem() { Header = "Twig 1.0.0.0", HasError = true };

            TreeItem child0_0_0_1_0 = new TreeItem() { Header = "Leaf 1.0.0.1.0", IsAccented = true };
            TreeItem child0_0_0_1_1 = new TreeItem() { Header = "Leaf 1.0.0.1.1", HasError = true };
            TreeItem child0_0_0_1_2 = new TreeItem() { Header = "Leaf 1.0.0.1.2 очень длинное описание узла дерева компонентов" };
            TreeItem child0_0_0_1_3 = new TreeItem() { Header = "Leaf 1.0.0.1.3" };
            TreeItem child0_0_0_1_4 = new TreeItem() { Header = "Leaf 1.0.0.1.4" };
            TreeItem child0_0_0_1_5 = new TreeItem() { Header = "Leaf 1.0.0.1.5" };
            TreeItem child0_0_0_1_6 = new TreeItem() { Header = "Leaf 1.0.0.1.6" };
            TreeItem child0_0_0_1_7 = new TreeItem() { Header = "Leaf 1.0.0.1.7" };
            TreeItem child0_0_0_1_8 = new TreeItem() { Header = "Leaf 1.0.0.1.8" };
            TreeItem child0_0_0_1_9 = new TreeItem() { Header = "Leaf 1.0.0.1.9" };
            TreeItem child0_0_0_1_10 = new TreeItem() { Header = "Leaf 1.0.0.1.10" };
            TreeItem child0_0_0_1_11 = new TreeItem() { Header = "Leaf 1.0.0.1.11" };
            TreeItem child0_0_0_1_12 = new TreeItem() { Header = "Leaf 1.0.0.1.12" };
            TreeItem child0_0_0_1_13 = new TreeItem() { Header = "Leaf 1.0.0.1.13" };
            TreeItem child0_0_0_1_14 = new TreeItem() { Header = "Leaf 1.0.0.1.14" };
            TreeItem child0_0_0_1_15 = new TreeItem() { Header = "Leaf 1.0.0.1.15" };
            TreeItem child0_0_0_1 = new TreeItem() { Header = "Twig 1.0.0.1", IsFinGhostVisible = false };

            TreeItem child0_0_0 = new TreeItem() { Header = "Branch 1.0.0" };
            // Value and IsModified are set here, but no entries are added to this item's LoadType,
            // unlike the matching branch in the feature tree.
            child0_0_0.LoadType.Value = (uint)LoadTypeEnum.Dimensions;
            child0_0_0.LoadType.IsModified = true;
            TreeItem child0_0 = new TreeItem() { Header = "Trunk 1.0", IsFinGhostVisible = false };
            TreeItem child0 = new TreeItem() { Header = "Root 1", IsFinGhostVisible = false };

            _shell.Header = "Дерево компонентов";
            // The top item is added straight to the shell model, with no intermediate root item.
            _shell.Add(child0);
            child0.Add(child0_0);
            child0_0.Add(child0_0_0);
            child0_0_0.Add(child0_0_0_0);
            child0_0_0_0.Add(child0_0_0_0_0);
            child0_0_0_0.Add(child0_0_0_0_1);
            child0_0_0_0.Add(child0_0_0_0_2);
            child0_0_0_0.Add(child0_0_0_0_3);
            child0_0_0.Add(child0_0_0_1);
            child0_0_0_1.Add(child0_0_0_1_0);
            child0_0_0_1.Add(child0_0_0_1_1);
            child0_0_0_1.Add(child0_0_0_1_2);
            child0_0_0_1.Add(child0_0_0_1_3);
            child0_0_0_1.Add(child0_0_0_1_4);
            child0_0_0_1.Add(child0_0_0_1_5);
            child0_0_0_1.Add(child0_0_0_1_6);
            child0_0_0_1.Add(child0_0_0_1_7);
            child0_0_0_1.Add(child0_0_0_1_8);
            child0_0_0_1.Add(child0_0_0_1_9);
            child0_0_0_1.Add(child0_0_0_1_10);
            child0_0_0_1.Add(child0_0_0_1_11);
            child0_0_0_1.Add(child0_0_0_1_12);
            child0_0_0_1.Add(child0_0_0_1_13);
            child0_0_0_1.Add(child0_0_0_1_14);
            child0_0_0_1.Add(child0_0_0_1_15);

            // Set only after every Add call, so the value is applied to a model that already holds
            // the complete hierarchy.
            _shell.TreeComposition = 4;
        }

        /// <summary>
        /// Plants a RelationTree and casts its model to DependenciesTreeModel, so the same
        /// null-cast rule as the shell builder applies. It builds a header-hidden "Stump" item
        /// holding three Depend items, with three, two and three children.
        /// </summary>
        public static void CreateDependenciessTree(DataContext dc)
        {
            TreeID id = Forest.Instance.PlantTree(dc.Id, TreeKindEnum.RelationTree);
            DependenciesTreeModel _dependencies = Forest.Instance.GetTreeModel(id) as DependenciesTreeModel;
            _dependencies.Header = "Зависимости";

            // The stump's header is hidden, so the Depend items below it are the first rows with
            // visible text.
            TreeItem stump = new TreeItem() { Header = "Stump", IsHeaderVisible = false };

            TreeItem depend0 = new TreeItem() { Header = "Depend 0" };
            // Rebuild is set on Depend 1 and on both of its children, so this group is the only
            // one carrying that flag throughout.
            TreeItem depend1 = new TreeItem() { Header = "Depend 1", States = ItemStateFlags.Rebuild };
            TreeItem depend2 = new TreeItem() { Header = "Depend 2" };

            TreeItem child0_0 = new TreeItem() { Header = "Trunk 0.1" };
            TreeItem child0_1 = new TreeItem() { Header = "Trunk 0.2" };
            TreeItem child0_2 = new TreeItem() { Header = "Trunk 0.3" };

            TreeItem child1_0 = new TreeItem() { Header = "Trunk 1.1", States = ItemStateFlags.Rebuild };
            TreeItem child1_1 = new TreeItem() { Header = "Trunk 1.2", States = ItemStateFlags.Rebuild };

            TreeItem child2_0 = new TreeItem() { Header = "Trunk 2.1" };
            TreeItem child2_1 = new TreeItem() { Header = "Trunk 2.2" };
            TreeItem child2_2 = new TreeItem() { Header = "Trunk 2.3" };
            TreeItem child2_3 = new TreeItem() { Header = "Trunk 2.4" };

            child2_3.Header = "Trunk 2.4";

            depend0.Add(child0_0);
            depend0.Add(child0_1);
            depend0.Add(child0_2);

            depend1.Add(child1_0);
            depend1.Add(child1_1);

            depend2.Add(child2_0);
            depend2.Add(child2_1);
            depend2.Add(child2_2);

            stump.Add(depend0);
            stump.Add(depend1);
            stump.Add(depend2);

            // The stump is attached last, so the model receives a subtree that is already complete
            // in a single Add.
            _dependencies.Add(stump);
        }

        /// <summary>
        /// Plants an EmbodimentsTree and builds the same stump layout as the dependencies tree
        /// (three roots with three, two and three children), with an EmbodimentMark on every item.
        /// The cast to EmbodimentsTreeModel follows the same null-cast rule as the other builders.
        /// </summary>
        public static void CreateEmbodimentsTree(DataContext dc)
        {
            TreeID id = Forest.Instance.PlantTree(dc.Id, TreeKindEnum.EmbodimentsTree);
            EmbodimentsTreeModel _embodiments = Forest.Instance.GetTreeModel(id) as EmbodimentsTreeModel;
            _embodiments.Header = "Дерево исполнений";

            TreeItem stump = new TreeItem() { Header = "Stump", IsHeaderVisible = false };

            TreeItem depend0 = new TreeItem() { Header = "Root 0", EmbodimentMark = 1 };
            TreeItem depend1 = new TreeItem() { Header = "Root 1", EmbodimentMark = 1 };
            TreeItem depend2 = new TreeItem() { Header = "Root 2", EmbodimentMark = 1 };

            TreeItem child0_0 = new TreeItem() { Header = "Trunk 0.1", EmbodimentMark = 1 };
            // The only item with EmbodimentMark 2; every other item in this tree has mark 1.
            TreeItem child0_1 = new TreeItem() { Header = "Trunk 0.2", EmbodimentMark = 2 };
            TreeItem child0_2 = new TreeItem() { Header = "Trunk 0.3", EmbodimentMark = 1 };

            TreeItem child1_0 = new TreeItem() { Header = "Trunk 1.1", EmbodimentMark = 1 };
            TreeItem child1_1 = new TreeItem() { Header = "Trunk 1.2", EmbodimentMark = 1 };

            TreeItem child2_0 = new TreeItem() { Header = "Trunk 2.1", EmbodimentMark = 1 };
            TreeItem child2_1 = new TreeItem() { Header = "Trunk 2.2", EmbodimentMark = 1 };
            TreeItem child2_2 = new TreeItem() { Header = "Trunk 2.3", EmbodimentMark = 1 };
            TreeItem child2_3 = new TreeItem() { Header = "Trunk 2.4", EmbodimentMark = 1 };

            child2_3.Header = "Trunk 2.4";

            depend0.Add(child0_0);
            depend0.Add(child0_1);
            depend0.Add(child0_2);

            depend1.Add(child1_0);
            depend1.Add(child1_1);

            depend2.Add(child2_0);
            depend2.Add(child2_1);
            depend2.Add(child2_2);

            stump.Add(depend0);
            stump.Add(depend1);
            stump.Add(depend2);

            _embodiments.Add(stump);
        }

        /// <summary>
        /// Same layout and the same EmbodimentMark values as the embodiments builder, but it plants
        /// a ZonesTree and casts to ZonesTreeModel. Here too, "Trunk 0.2" is the only item with
        /// mark 2.
        /// </summary>
        public static void CreateZonesTree(DataContext dc)
        {
            TreeID id = Forest.Instance.PlantTree(dc.Id, TreeKindEnum.ZonesTree);
            ZonesTreeModel _zones = Forest.Instance.GetTreeModel(id) as ZonesTreeModel;
            _zones.Header = "Дерево зон";

            TreeItem stump = new TreeItem() { Header = "Stump", IsHeaderVisible = false };

            TreeItem depend0 = new TreeItem() { Header = "Root 0", EmbodimentMark = 1 };
            TreeItem depend1 = new TreeItem() { Header = "Root 1", EmbodimentMark = 1 };
            TreeItem depend2 = new TreeItem() { Header = "Root 2", EmbodimentMark = 1 };

            TreeItem child0_0 = new TreeItem() { Header = "Trunk 0.1", EmbodimentMark = 1 };
            TreeItem child0_1 = new TreeItem() { Header = "Trunk 0.2", EmbodimentMark = 2 };
            TreeItem child0_2 = new TreeItem() { Header = "Trunk 0.3", EmbodimentMark = 1 };

            TreeItem child1_0 = new TreeItem() { Header = "Trunk 1.1", EmbodimentMark = 1 };
            TreeItem child1_1 = new TreeItem() { Header = "Trunk 1.2", EmbodimentMark = 1 };

            TreeItem child2_0 = new TreeItem() { Header = "Trunk 2.1", EmbodimentMark = 1 };
            TreeItem child2_1 = new TreeItem() { Header = "Trunk 2.2", EmbodimentMark = 1 };
            TreeItem child2_2 = new TreeItem() { Header = "Trunk 2.3", EmbodimentMark = 1 };
            TreeItem child2_3 = new TreeItem() { Header = "Trunk 2.4", EmbodimentMark = 1 };

            child2_3.Header = "Trunk 2.4";

            depend0.Add(child0_0);
            depend0.Add(child0_1);
            depend0.Add(child0_2);

            depend1.Add(child1_0);
            depend1.Add(child1_1);

            depend2.Add(child2_0);
            depend2.Add(child2_1);
            depend2.Add(child2_2);

            stump.Add(depend0);
            stump.Add(depend1);
            stump.Add(depend2);

            _zones.Add(stump);
        }

        /// <summary>
        /// Fills an existing tree identified by id; unlike most builders it does not plant one. It
        /// uses draft-specific item models (plain items, layers, local and extern fragments, a
        /// macro, an imported view and an imported image, view items and a root) carrying color,
        /// visibility and activity attributes. After the hierarchy is built, it casts the root to
        /// DraftTreeModel to fill the views list, the layers list and the filter's type buttons. It
        /// returns the model it fetched.
        /// </summary>
        public static BaseTreeModel CreateTestDraftModel(DataContext dc, TreeID id)
        {
            BaseTreeModel _root = Forest.Instance.GetTreeModel(id);

	        DraftItemModel child0_0_0_0_0 = new DraftItemModel() { Header = "Leaf 1.0.0.0.0" };
	        // Color.FromRgb makes an opaque color (alpha 255); RGB (100, 100, 0) is the default
	        // color on most draft items below.
	        child0_0_0_0_0.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            DraftItemModel child0_0_0_0_1 = new DraftItemModel() { Header = "Leaf 1.0.0.0.1", IsCurrent = true };
            child0_0_0_0_1.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            DraftImportedViewModel child0_0_0_0_2 = new DraftImportedViewModel() { Header = "Imported CreateView 1.0.0.0.2 длинное описание узла" };
            child0_0_0_0_2.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            DraftImportedImageModel child0_0_0_0_3 = new DraftImportedImageModel() { Header = "Imported Image 1.0.0.0.3" };
            child0_0_0_0_3.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);

	        // The holder's header is hidden and it starts expanded, so its four children show
	        // directly under Branch 1.0.0.
	        DraftHolderItemModel child0_0_0_0 = new DraftHolderItemModel() { Header = "Twig 1.0.0.0", IsHeaderVisible = false, IsExpanded = true};

            DraftExternFragmentModel child0_0_0_1_0 = new DraftExternFragmentModel() { Header = "Extern frag 1.0.0.1.0", Number = 1 };
            child0_0_0_1_0.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            // Five state flags OR-ed onto one local fragment, so a single row carries all of them
            // at once.
            DraftLocalFragmentModel child0_0_0_1_1 = new DraftLocalFragmentModel() { Header = "Local frag 1.0.0.1.1", Number = 2, States = ItemStateFlags.Rebuild | ItemStateFlags.Current | ItemStateFlags.Uncuttable | ItemStateFlags.ViewBreak | ItemStateFlags.LocalView };
            child0_0_0_1_1.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            // This item cannot be renamed, has color number 3, and gets visibility None with the
            // visibility attribute then disabled. EnumValue is stored as uint, so the enum value
            // is cast.
            DraftItemModel child0_0_0_1_2 = new DraftItemModel() { Header = "Leaf 1.0.0.1.2 очень длинное описание узла дервянного деррва", IsUnrenamable = true};
            child0_0_0_1_2.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_2.ColorAttribute.Number = 3;
            child0_0_0_1_2.VisibilityAttribute.EnumValue = (uint) VisibilityEnum.None;
            child0_0_0_1_2.VisibilityAttribute.IsEnabled = false;
            // The macro gets a negative Number (-3), while the two fragments above use 1 and 2.
            DraftMacroModel child0_0_0_1_3 = new DraftMacroModel() { Header = "Macro 1.0.0.1.3", Number = -3, IsItemsHolder = true };
            child0_0_0_1_3.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            DraftLayerModel child0_0_0_1_4 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.4", HasError = true };
            child0_0_0_1_4.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            // ViewColor is cleared to null after DefaultColor is set, so this layer has a default
            // color but no view color.
            child0_0_0_1_4.ColorAttribute.ViewColor = null;
            child0_0_0_1_4.ColorAttribute.Number = 4;
            // The only named layer with no DefaultColor; its visibility is OnlyView, with the
            // visibility attribute disabled.
            DraftLayerModel child0_0_0_1_5 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.5" };
            child0_0_0_1_5.VisibilityAttribute.EnumValue = (uint) VisibilityEnum.OnlyView;
            child0_0_0_1_5.VisibilityAttribute.IsEnabled = false;
            DraftLayerModel child0_0_0_1_6 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.6" };
            child0_0_0_1_6.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            // Color numbers across these layers grow from three to five digits (448, 449, 4509,
            // 45634). The activity attribute of this layer is disabled.
            child0_0_0_1_6.ColorAttribute.Number = 448;
            child0_0_0_1_6.ActivityAttribute.IsEnabled = false;
            // Error, current and accented all on one layer; IsAccented is set after the
            // initializer, as it is on the next two layers.
            DraftLayerModel child0_0_0_1_7 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.7 (accented)", HasError = true, IsCurrent = true };
            child0_0_0_1_7.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_7.ColorAttribute.Number = 449;
            child0_0_0_1_7.IsAccented = true;
            DraftLayerModel child0_0_0_1_8 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.8 (accented)", HasError = true };
            child0_0_0_1_8.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_8.ColorAttribute.Number = 4509;
            child0_0_0_1_8.IsAccented = true;
            DraftLayerModel child0_0_0_1_9 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.9 (accented)" };
            child0_0_0_1_9.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_9.ColorAttribute.Number = 45634;
            child0_0_0_1_9.IsAccented = true;
            DraftLayerModel child0_0_0_1_10 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.10" };
            child0_0_0_1_10.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_10.ColorAttribute.Number = 451;
            // Visibility is set to OnlyModel, as a uint.
            child0_0_0_1_10.VisibilityAttribute.EnumValue = (uint) VisibilityEnum.OnlyModel;
            // Edit mode, error and visibility None on one layer.
            DraftLayerModel child0_0_0_1_11 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.11", IsInEditMode = true, HasError = true };
            child0_0_0_1_11.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_11.ColorAttribute.Number = 452;
            child0_0_0_1_11.VisibilityAttribute.EnumValue = (uint) VisibilityEnum.None;
            DraftLayerModel child0_0_0_1_12 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.12" };
            child0_0_0_1_12.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_12.ColorAttribute.Number = 453;
            DraftLayerModel child0_0_0_1_13 = new DraftLayerModel() { Header = "Leaf 1.0.0.1.13" };
            child0_0_0_1_13.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_13.ColorAttribute.Number = 454;
            DraftItemModel child0_0_0_1_14 = new DraftItemModel() { Header = "Leaf 1.0.0.1.14" };
            child0_0_0_1_14.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_14.ColorAttribute.Number = 455;
            DraftItemModel child0_0_0_1_15 = new DraftItemModel() { Header = "Leaf 1.0.0.1.15" };
            child0_0_0_1_15.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
            child0_0_0_1_15.ColorAttribute.Number = 456;

	        DraftItemModel child0_0_0_1 = new DraftItemModel() { Header = "Twig 1.0.0.1" };
	        child0_0_0_1.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);

	        DraftItemModel child0_0_0 = new DraftItemModel() { Header = "Branch 1.0.0" };
	        child0_0_0.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);

	        DraftItemModel child0_0 = new DraftItemModel() { Header = "Trunk 1.0" };
	        child0_0.ColorAttribute.DefaultColor = Color.FromRgb(100, 100, 0);
	        // The activity attribute, like the visibility attribute, stores its enum value as
	        // uint, so ActivityEnum.Active is cast.
	        child0_0.ActivityAttribute.EnumValue = (uint) ActivityEnum.Active;
           
            // Page numbers of 2, 122 and 2222345 put one, three and seven digits on the three view
            // items.
            DraftViewItemModel child0_1_0 = new DraftViewItemModel() { Header = "Branch 0.1.0" };
            child0_1_0.PageNumber.PageNumber = 2;
            DraftViewItemModel child0_1_1 = new DraftViewItemModel() { Header = "Branch 0.1.1" };
            child0_1_1.PageNumber.PageNumber = 122;
            DraftViewItemModel child0_1_2 = new DraftViewItemModel() { Header = "Branch 0.1.2" };
            child0_1_2.PageNumber.PageNumber = 2222345;
            DraftViewItemModel child0_1 = new DraftViewItemModel() { Header = "Trunk 0.0" };
            // Trunk 0.0, the view branch, is added to the root before Trunk 1.0, the draft-item
            // branch.
            DraftRootItemModel child0 = new DraftRootItemModel() { Header = "Root 0" };

            _root.Header = "2D Tree";
            _root.Add(child0);
            child0.Add(child0_1);
            child0_1.Add(child0_1_0);
            child0_1.Add(child0_1_1);
            child0_1.Add(child0_1_2);
            child0.Add(child0_0);
            child0_0.Add(child0_0_0);
            child0_0_0.Add(child0_0_0_0);
            child0_0_0_0.Add(child0_0_0_0_0);
            child0_0_0_0.Add(child0_0_0_0_1);
            child0_0_0_0.Add(child0_0_0_0_2);
            child0_0_0_0.Add(child0_0_0_0_3);
	        // IsInactive is set on the holder after its four children are attached.
	        child0_0_0_0.IsInactive = true;
            child0_0_0.Add(child0_0_0_1);
            child0_0_0_1.Add(child0_0_0_1_0);
            child0_0_0_1.Add(child0_0_0_1_1);
            child0_0_0_1.Add(child0_0_0_1_2);
            child0_0_0_1.Add(child0_0_0_1_3);
            child0_0_0_1.Add(child0_0_0_1_4);
            child0_0_0_1.Add(child0_0_0_1_5);
            child0_0_0_1.Add(child0_0_0_1_6);
            child0_0_0_1.Add(child0_0_0_1_7);
            child0_0_0_1.Add(child0_0_0_1_8);
            child0_0_0_1.Add(child0_0_0_1_9);
            child0_0_0_1.Add(child0_0_0_1_10);
            child0_0_0_1.Add(child0_0_0_1_11);
            child0_0_0_1.Add(child0_0_0_1_12);
            child0_0_0_1.Add(child0_0_0_1_13);
            child0_0_0_1.Add(child0_0_0_1_14);
            child0_0_0_1.Add(child0_0_0_1_15);

	        for (int i = 0; i < 1000; i++)
	        {
		        child0_0_0_1.Add(new DraftItemModel() { Header = $"L_{i}" });
            }

	        // Expansion is set after all children, including the 1000 generated ones, have been
	        // added.
	        child0_0_0.IsExpanded = true;
	        child0_0.IsExpanded = true;

            // The id must refer to a tree whose model is a DraftTreeModel; otherwise this cast
            // yields null and the list accesses below throw NullReferenceException.
            DraftTreeModel model = _root as DraftTreeModel;

            model.ViewsList.Items.Add(new AttrComboItem() { Header = "System View (1:1)" });
            model.ViewsList.Items.Add(new AttrComboItem() { Header = "View 1 (1:2)" });
            model.ViewsList.Items.Add(new AttrComboItem() { Header = "View 2 (10:11)" });

            model.LayersList.Items.Add(new AttrComboItem() { Header = "System Layer" });
            model.LayersList.Items.Add(new AttrComboItem() { Header = "Layer 1" });
            model.LayersList.Items.Add(new AttrComboItem() { Header = "Layer 2" });

            // Three Check-type buttons are assigned in turn to the same local variable, but each
            // one is a new instance, so each Add receives a distinct object.
            var button = new GuiElements.Common.Models.FontButtonModel() { Header = "123", ButtonType = GuiElements.UIControls.ButtonTypeEnum.Check };
            model.FilterModel.TypeButtons.Add(button);
            button = new GuiElements.Common.Models.FontButtonModel() { Header = "456", ButtonType = GuiElements.UIControls.ButtonTypeEnum.Check };
            model.FilterModel.TypeButtons.Add(button);
            button = new GuiElements.Common.Models.FontButtonModel() { Header = "789", ButtonType = GuiElements.UIControls.ButtonTypeEnum.Check };
            model.FilterModel.TypeButtons.Add(button);

            return _root;
        }

        /// <summary>
        /// Fills an existing tree identified by id. The tree gets a Root 0 item, then a Trunk 0.0
        /// holder, then three text-document nodes. Each node's color number and two count
        /// attributes are set, with Value equal to Number (2, 3 and 4). The method returns the
        /// fetched model.
        /// </summary>
        public static BaseTreeModel CreateTextDocTree(DataContext dc, TreeID id)
        {
            BaseTreeModel _root = Forest.Instance.GetTreeModel(id);

            TextDocumentNodeModel child0_1_0 = new TextDocumentNodeModel() { Header = "Branch 0.1.0" };
            child0_1_0.ColorAttribute.Number = 2;
            // Each node gets its own new CountAttributeData for the list count and for the
            // continuity count.
            child0_1_0.CountListAttribute.Data = new CountAttributeData() { Value = 2, Number = 2};
            child0_1_0.CountContinuityAttribute.Data = new CountAttributeData() { Value = 2, Number = 2 };
            TextDocumentNodeModel child0_1_1 = new TextDocumentNodeModel() { Header = "Branch 0.1.1" };
            child0_1_1.ColorAttribute.Number = 22;
            // Only the middle node has its color attribute marked current.
            child0_1_1.ColorAttribute.IsCurrent = true;
            child0_1_1.CountListAttribute.Data = new CountAttributeData() { Value = 3, Number = 3 };
            child0_1_1.CountContinuityAttribute.Data = new CountAttributeData() { Value = 3, Number = 3 };
            // Uses the same font and code point as the icon on leaf 1.0.0.1.9 in the feature tree.
            child0_1_1.IconFont = new FontFamily("Gentium Basic");
            child0_1_1.Icon = char.ConvertFromUtf32(1421);
            TextDocumentNodeModel child0_1_2 = new TextDocumentNodeModel() { Header = "Branch 0.1.2" };
            child0_1_2.ColorAttribute.Number = 222;
            child0_1_2.CountListAttribute.Data = new CountAttributeData() { Value = 4, Number = 4 };
            child0_1_2.CountContinuityAttribute.Data = new CountAttributeData() { Value = 4, Number = 4 };
            DraftHolderItemModel child0_1 = new DraftHolderItemModel() { Header = "Trunk 0.0" };
            DraftRootItemModel child0 = new DraftRootItemModel() { Header = "Root 0" };

            _root.Header = "Текстовый документ";
            _root.Add(child0);
            child0.Add(child0_1);
            child0_1.Add(child0_1_0);
            child0_1.Add(child0_1_1);
            child0_1.Add(child0_1_2);

            return _root;
        }

        /// <summary>
        /// Does not use Forest. It fills the LibraryModel passed in and returns that same instance
        /// as a BaseTreeModel. The result is two folder nodes, Root 0 and Trunk 0.0, with three
        /// leaf nodes under the inner folder. Two of the leaves get icon strings built from code
        /// points; no IconFont is set on them.
        /// </summary>
        public static BaseTreeModel CreateLibraryTree(LibraryModel ftm, System.Drawing.Bitmap bmp)
        {
            LibraryNodeModel child0_1_0 = new LibraryNodeModel() { Header = "Branch 0.1.0", Icon = char.ConvertFromUtf32(57512) };
            LibraryNodeModel child0_1_1 = new LibraryNodeModel() { Header = "Branch 0.1.1", Icon = char.ConvertFromUtf32(59289) };
            LibraryNodeModel child0_1_2 = new LibraryNodeModel() { Header = "Branch 0.1.2" };
            LibraryNodeModel child0_1 = new LibraryNodeModel() { Header = "Trunk 0.0", IsFolder = true };
            LibraryNodeModel child0 = new LibraryNodeModel() { Header = "Root 0", IsFolder = true };

            ftm.Header = "Библиотеки";
            // Marks the library model as available before any node is attached.
            ftm.IsAvailable = true;
            ftm.Add(child0);
            child0.Add(child0_1);
            child0_1.Add(child0_1_0);
            child0_1.Add(child0_1_1);
            child0_1.Add(child0_1_2);

            return ftm;
        }

        /// <summary>
        /// Plants a ComponentsTree and builds Root 0, then Trunk 0.0, then three branches. The
        /// items are ComponentGroupsItemModel instances held in ExplorerTreeItemModel variables,
        /// which requires ComponentGroupsItemModel to derive from ExplorerTreeItemModel.
        /// </summary>
        public static BaseTreeModel CreateCmpGrpTree(DataContext dc)
        {
            TreeID id = Forest.Instance.PlantTree(dc.Id, TreeKindEnum.ComponentsTree);
            BaseTreeModel _root = Forest.Instance.GetTreeModel(id);
            _root.Header = "Кмп.грп.";

            ExplorerTreeItemModel child0_1_0 = new ComponentGroupsItemModel() { Header = "Branch 0.0.0" };
            ExplorerTreeItemModel child0_1_1 = new ComponentGroupsItemModel() { Header = "Branch 0.0.1" };
            ExplorerTreeItemModel child0_1_2 = new ComponentGroupsItemModel() { Header = "Branch 0.0.2" };
            ExplorerTreeItemModel child0_1 = new ComponentGroupsItemModel() { Header = "Trunk 0.0" };
            ExplorerTreeItemModel child0 = new ComponentGroupsItemModel() { Header = "Root 0" };

            _root.Add(child0);
            child0.Add(child0_1);
            child0_1.Add(child0_1_0);
            child0_1.Add(child0_1_1);
            child0_1.Add(child0_1_2);


            return _root;
        }

        /// <summary>
        /// Plants a PropertiesTree and casts its model to PropertiesTreeModel, so the same
        /// null-cast rule as the other builders applies. Nodes have no header; each carries a list
        /// of cell models in PropertyModels instead. The model gets three top-level nodes, multiple
        /// selection, four additional column headers and 1000 generated rows under child0_2.
        /// </summary>
        public static void CreatePropertiesTree(DataContext dc)
        {
            TreeID id = Forest.Instance.PlantTree(dc.Id, TreeKindEnum.PropertiesTree);
            PropertiesTreeModel _properties = Forest.Instance.GetTreeModel(id) as PropertiesTreeModel;
            _properties.Header = "СЧИ";
            // Switches the model to the WPF Multiple selection mode, which lets several rows be
            // selected at once.
            _properties.SelectionMode = System.Windows.Controls.SelectionMode.Multiple;

            var child0 = new GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel();
            var child0_0 = new GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel();
            var child0_1 = new GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel();
            var child0_2 = new GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel();
            var child0_1_0 = new GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel();
            var child0_1_1 = new GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel();

            // The node hierarchy is linked before any cells are added. Each cell's constructor
            // then receives the node it is added to.
            child0_1.Add(child0_1_0);
            child0_1.Add(child0_1_1);

            child0.Add(child0_0);
            child0.Add(child0_1);
            child0.Add(child0_2);

            _properties.Add(child0);

            // child0 gets three text cells; its children get between one and four cells each, so
            // rows hold different numbers of cells.
            child0.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child0) { Text = "0" });
            child0.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child0) { Text = "prop 0" });
            child0.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child0) { Text = "prop 1" });

            child0_0.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child0_0) { Text = "0-0" });

            // child0_1 holds a single title cell instead of text cells.
            child0_1.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTitleModel(child0_1) { Text = "An experimental title node" });

            child0_2.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child0_2) { Text = "0-2" });
            child0_2.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child0_2) { Text = "prop 0" });

            child0_1_0.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child0_1_0) { Text = "0-1-0" });
            // A plain base cell with no text sits between two text cells.
            child0_1_0.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellBaseModel(child0_1_0));
            child0_1_0.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child0_1_0) { Text = "prop 1" });
            // The digital cell gets a spin step of 0.1 and is disabled.
            child0_1_0.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellDigitalModel(77, 76, 78, true, child0_1_0) { Spin = 0.1, IsEnabled = false });
            // Each of the four column headers receives the properties model itself as its
            // constructor argument.
            _properties.AdditionalColumnHeaders.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyHeaderModel(_properties) { Header = "Наименование" });
            _properties.AdditionalColumnHeaders.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyHeaderModel(_properties) { Header = "Автор" });
            _properties.AdditionalColumnHeaders.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyHeaderModel(_properties) { Header = "Дата" });
            _properties.AdditionalColumnHeaders.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyHeaderModel(_properties) { Header = "Вес" });

            // One variable is reused across the loop, but each pass creates a new node, so the
            // 1000 children are distinct objects.
            GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel child;

            for (int i = 0; i < 1000; i ++)
            {
                child = new GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel();
                // The index goes into the first cell's text: i = 0 gives "0-2-0", and the last
                // pass gives "0-2-999".
                child.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child) { Text = $"0-2-{i}" });
                child.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child) { Text = "prop 0" });
                child.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child) { Text = "prop 1" });
                child0_2.Add(child);
            }


            var chisPub = new GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel();
            var chisAllendar = new GuiElements.DocumentTree.PropertiesTree.Models.PropertiesTreeNodeModel();
            // Both nodes are added after child0, so the model holds three top-level nodes.
            _properties.Add(chisPub);
            _properties.Add(chisAllendar);

            chisPub.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(chisPub) { Text = "1" });
            chisAllendar.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(chisPub) { Text = "2" });

            // A disabled list cell with four strings. SelectedIndex is set after the items are
            // added, and the value 2 selects the third string, since the index is zero-based.
            var propCellSeason = new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellListModel(child0_1_1) { IsEnabled = false };
            propCellSeason.Items.Add("Зимний");
            propCellSeason.Items.Add("Весенний");
            propCellSeason.Items.Add("Летний");
            propCellSeason.Items.Add("Осенний");
            propCellSeason.SelectedIndex = 2;
            // The list cell was built first but is added after this text cell, so child0_1_1's
            // cell order is text, list, bool.
            child0_1_1.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellTextModel(child0_1_1) { Text = "0-1-1", IsEnabled = false });
            child0_1_1.PropertyModels.Add(propCellSeason);
            // The bool cell is added with only its owner node and no value set.
            child0_1_1.PropertyModels.Add(new GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellBoolModel(child0_1_1));
        }
    }
}
