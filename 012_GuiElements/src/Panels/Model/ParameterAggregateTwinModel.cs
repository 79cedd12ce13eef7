/*
 * Pairs two parameter models in one control. It marks each as nested and passes the context id,
 * AddToPredefinedInput and Init on to both. Unlike the three-model aggregate, it does not watch
 * the nested models' properties, so its own visibility does not follow theirs.
 */
using System.Collections.Generic;
using GuiElements.ApplicationModels;

namespace GuiElements.Panels.Model
{
    public class ParameterAggregateTwinModel : ParameterControlModel
    {
        private readonly List<ParameterControlModel> _nestedModels;

        /// <summary>
        /// Starts at -1. Only changes made after a model is added reach it.
        /// </summary>
        private int _contextId = -1;

        public override int ContextId
        {
            get { return _contextId; }
            set
            {
                if (value != _contextId)
                {
                    _contextId = value;
                    // Передаем контекст дочерним моделям
                    foreach (var nestedModel in _nestedModels)
                    {
                        nestedModel.ContextId = _contextId;
                    }
                }
            }
        }

        public ParameterAggregateTwinModel() : base()
        {            
            _nestedModels = new List<ParameterControlModel>();
        }

        public void Add(ParameterControlModel parameterModel)
        {
            // Models beyond the second are ignored without notice.
            if (_nestedModels.Count < 2)
            {
                parameterModel.IsNestedInAggregate = true;
                _nestedModels.Add(parameterModel);
            }
        }

        public override void AddToPredefinedInput()
        {
            // This method and Init index positions 0 and 1 directly, so both models must be added
            // before either is called.
            _nestedModels[0].AddToPredefinedInput();
            _nestedModels[1].AddToPredefinedInput();
        }

        public ParameterControlModel[] ParameterModels
        {
            get { return _nestedModels.ToArray(); }
        }

        public override void Init(GroupsPanelModel panel)
        {
            base.Init(panel);
            _nestedModels[0].Init(panel);
            _nestedModels[1].Init(panel);
            
        }
    }
}
