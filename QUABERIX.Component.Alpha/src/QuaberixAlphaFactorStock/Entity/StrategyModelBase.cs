/*
 * A base for bindable strategy rows. It holds model and factor ids, a gene flag, symbol and area
 * selections, a number range stored as strings, weights, a description, sort method, unit and
 * source. Most properties are stored through the inherited GetValue and SetValue helpers. GeneFlag
 * instead keeps its own field and raises change notification by name, and Id, ModelId, FactorId
 * and StrategyName are plain auto-properties. Setting Weight also raises WeightChanged, so
 * listeners can react to a weight edit.
 */
using TORREBEX.WPF.Core;
using System;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class StrategyModelBase : ViewModelBase
    {
        /// <summary>
        /// Seeds the weights with 0 and the three number strings with empty text instead of null.
        /// Weight's setter runs here, but no handler can be attached yet, so WeightChanged fires to
        /// nobody.
        /// </summary>
        public StrategyModelBase()
        {
            Weight = 0;
            RealWeight = 0;
            Num = "";
            StartNum = "";
            EndNum = "";
        }

        /// <summary>
        /// The backing field starts at 1, so GeneFlag reads 1 on a new instance before any set.
        /// </summary>
        private int _geneFlag = 1;

        /// <summary>
        /// Each new instance gets a fresh GUID string. An instance rebuilt for an existing record
        /// keeps that new value unless the caller overwrites it.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string ModelId { get; set; }

        public string FactorId { get; set; }

        public string StrategyName { get; set; }

        public int GeneFlag
        {
            get
            {
                return _geneFlag;
            }
            set
            {
                _geneFlag = value;
                // Notification is raised by name on every set, with no check that the value
                // actually changed.
                base.OnPropertyChanged("GeneFlag");
            }
        }

        public int SelectedSymbol
        {
            get
                => GetValue<int>(() => SelectedSymbol);
            set
                => SetValue<int>(() => SelectedSymbol, value);
        }

        public string SelectedArea
        {
            get
                => GetValue<string>(() => SelectedArea);
            set
                => SetValue<string>(() => SelectedArea, value);
        }

        public int RangeArea
        {
            get
                => GetValue<int>(() => RangeArea);
            set
                => SetValue<int>(() => RangeArea, value);
        }

        public string Num
        {
            get
                => GetValue<string>(() => Num);
            set
                => SetValue<string>(() => Num, value);
        }

        public string StartNum
        {
            get
                => GetValue<string>(() => StartNum);
            set
                => SetValue<string>(() => StartNum, value);
        }

        public string EndNum
        {
            get
                => GetValue<string>(() => EndNum);
            set
                => SetValue<string>(() => EndNum, value);
        }

        public double Weight
        {
            get
                => GetValue<double>(() => Weight);
            set
            {
                SetValue<double>(() => Weight, value);
                // Raised after SetValue, on every assignment, including one that repeats the
                // current value. Handlers get the instance as sender and can read the new Weight
                // from it.
                WeightChanged?.Invoke(this, new EventArgs());
            }
        }

        public event System.EventHandler WeightChanged;

        /// <summary>
        /// Stored independently; nothing in this class derives it from Weight, so callers must keep
        /// the two in step.
        /// </summary>
        public double RealWeight
        {
            get
                => GetValue<double>(() => RealWeight);
            set
                => SetValue<double>(() => RealWeight, value);
        }

        public string Description
        {
            get
                => GetValue<string>(() => Description);
            set
                => SetValue<string>(() => Description, value);
        }

        public int SortMethod
        {
            get
                => GetValue<int>(() => SortMethod);
            set
                => SetValue<int>(() => SortMethod, value);
        }

        public string Unit
        {
            get
                => GetValue<string>(() => Unit);
            set
                => SetValue<string>(() => Unit, value);
        }

        public string FactorSource
        {
            get
                => GetValue<string>(() => FactorSource);
            set
                => SetValue<string>(() => FactorSource, value);
        }
    }
}
