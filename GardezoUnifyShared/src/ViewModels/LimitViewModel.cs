/*
 * Judges a limit against the levels of a live trace, passing on the LimitModel's values and its
 * change notifications so a view can bind to it. The owner calls Update with each new set of
 * levels, and IsPassed is recomputed only then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Gardezo.Platform.Plots;
using Gardezo.UnifyShared.Models;

namespace Gardezo.UnifyShared.ViewModels
{
    /// <summary>
    /// A limit and whether the live trace passes it.
    /// </summary>
    public class LimitViewModel : ViewModelBase
    {
        private bool? m_isPassed;

        public LimitViewModel(LimitModel model)
        {
            Model = model;
            // Forwards the model's property names unchanged, so a binding to Type, Value or
            // Tolerance updates when the model changes.
            Model.PropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName);
        }

        public LimitModel Model { get; }

        public LimitType Type
        {
            get => Model.Type;
            set => Model.Type = value;
        }

        public double Value
        {
            get => Model.Value;
            set => Model.Value = value;
        }

        public double Tolerance
        {
            get => Model.Tolerance;
            set => Model.Tolerance = value;
        }

        /// <summary>
        /// Null while there are no levels to judge.
        /// </summary>
        public bool? IsPassed
        {
            get => m_isPassed;
            private set => Set(ref m_isPassed, value);
        }

        /// <summary>
        /// An empty list gives null, meaning "not judged", rather than a pass or a fail.
        /// </summary>
        internal void Update(IList<double> levels)
        {
            if (levels.Count == 0)
            {
                IsPassed = null;
                return;
            }

            double max = levels.Max();
            double min = levels.Min();

            switch (Type)
            {
                case LimitType.Maximum:
                    IsPassed = max <= Value;
                    break;
                case LimitType.Minimum:
                    IsPassed = min >= Value;
                    break;
                // Every level must lie within Value ± Tolerance: with Value -50 and Tolerance 3,
                // levels from -53 to -47 pass.
                case LimitType.Tolerance:
                    IsPassed = max <= Value + Tolerance && min >= Value - Tolerance;
                    break;
                default:
                    // Any other type judges the spread: levels from 2 to 7 span 5, so they pass
                    // for a Value of 6 or more.
                    IsPassed = max - min <= Value;
                    break;
            }
        }
    }
}
