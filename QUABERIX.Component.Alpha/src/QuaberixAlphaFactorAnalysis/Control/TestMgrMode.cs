/*
 * Bindable model for one test entry: a name, favorite and checked flags, run, start and end times,
 * and an ID. Every property except OldName stores its value through ViewModelBase's GetValue and
 * SetValue, keyed by a lambda naming the property itself.
 */
using TORREBEX.WPF.Core;
using System;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    public class TestMgrMode : ViewModelBase
    {
        /// <summary>
        /// A plain auto-property that does not go through SetValue, unlike the other properties.
        /// </summary>
        public string OldName { get; set; }
        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }
        public bool IsFavorites
        {
            get { return GetValue(() => IsFavorites); }
            set { SetValue(() => IsFavorites, value); }
        }
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        public DateTime RunTime
        {
            get { return GetValue(() => RunTime); }
            set { SetValue(() => RunTime, value); }
        }
        public DateTime StartTime
        {
            get { return GetValue(() => StartTime); }
            set { SetValue(() => StartTime, value); }
        }
        public DateTime EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }
        public string ID
        {
            get { return GetValue(() => ID); }
            set { SetValue(() => ID, value); }
        }
    }
}
