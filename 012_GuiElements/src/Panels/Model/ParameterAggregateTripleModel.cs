/*
 * Combines up to three parameter models into one control. It marks each as nested and passes the
 * context id and Init on to them. Visibility comes from the outer pair: the whole control
 * collapses only when both the first and third models are collapsed, and the middle one is visible
 * only while neither outer model is collapsed. AddToPredefinedInput is passed only to the outer
 * two. Init and AddToPredefinedInput index the positions directly, so three models must be added
 * before they are called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GuiElements.ApplicationModels;

namespace GuiElements.Panels.Model
{
    public class ParameterAggregateTripleModel : ParameterControlModel
    {
        private readonly List<ParameterControlModel> _nestedModels;

        /// <summary>
        /// Starts at -1. Only changes made after a model is added reach it; a model added later
        /// does not get the current context.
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

        public ParameterAggregateTripleModel() : base()
        {
            _nestedModels = new List<ParameterControlModel>();
        }

        public void Add(ParameterControlModel parameterModel)
        {
            // A fourth or later model is ignored without notice and is neither marked nor watched.
            if (_nestedModels.Count < 3)
            {
                parameterModel.IsNestedInAggregate = true;
                // Each nested model's property changes are watched so visibility can be
                // recomputed.
                parameterModel.PropertyChanged += NestedModel_PropertyChanged;
                _nestedModels.Add(parameterModel);
            }
        }

        public override void AddToPredefinedInput()
        {
            _nestedModels[0].AddToPredefinedInput();
            _nestedModels[2].AddToPredefinedInput();
        }

        public ParameterControlModel[] ParameterModels
        {
            // Returns a new array, so callers cannot add to the aggregate through it.
            get { return _nestedModels.ToArray(); }
        }

        private void NestedModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Visibility")
            {
                // The handler can fire before all three models exist, for example while only two
                // are added; ElementAt then throws, and the empty catch drops that and any other
                // exception. Only Collapsed counts in these tests, so Hidden outer models leave
                // the control Visible.
                try
                {
                    if (_nestedModels.ElementAt(0).Visibility == Visibility.Collapsed &&
                        _nestedModels.ElementAt(2).Visibility == Visibility.Collapsed)
                    {
                        // Делаем контрол невидимым, если невидимы два его компонента
                        Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Иначе делаем его видимым
                        Visibility = Visibility.Visible;
                    }
                    // Если одна из крайних моделей невидима, то центральную модель делаем невидимой
                    if (_nestedModels.ElementAt(0).Visibility == Visibility.Collapsed ||
                        _nestedModels.ElementAt(2).Visibility == Visibility.Collapsed)
                    {
                        // Setting the middle model's Visibility raises this handler again through
                        // its own subscription. The outer states are unchanged, so the second pass
                        // reaches the same result and stops.
                        _nestedModels.ElementAt(1).Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        _nestedModels.ElementAt(1).Visibility = Visibility.Visible;
                    }

                }
                catch (Exception)
                {
                }
            }
        }

        public override void Init(GroupsPanelModel panel)
        {
            // The base model is initialized first, then the three nested models in order.
            base.Init(panel);
            _nestedModels[0].Init(panel);
            _nestedModels[1].Init(panel);
            _nestedModels[2].Init(panel);
        }
    }
}
