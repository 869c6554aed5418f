/*
 * Models one node of a factor tree. Each node has identifying text fields, four lists of key/value
 * items for algorithm parameters, types, objects and selection types, a check flag, and a list of
 * child nodes of the same type. Children starts as an empty list, so walking the tree never meets
 * a null child list unless a caller assigns one.
 */
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class WQuantFactorTree : BindableBase
    {
        public WQuantFactorTree()
        {
           // Sets Children through its setter so that a leaf has an empty list. The four key/value
           // lists get no such start and are not set here.
           Children =new List<WQuantFactorTree>();
        }

        public WQuantFactorTree MySelf
        {
            // Returns the node itself, giving a binding a property path to the whole node.
            get { return this; }
        }

        public string FactorID
        {
            get { return GetValue(() => FactorID); }
            set { SetValue(() => FactorID, value); }
        }

        public string FactorMain
        {
            get { return GetValue(() => FactorMain); }
            set { SetValue(() => FactorMain, value); }
        }

        public string FactorType
        {
            get { return GetValue(() => FactorType); }
            set { SetValue(() => FactorType, value); }
        }

        public IList<WQuantKeyValueInfo> AlgoParams
        {
            get { return GetValue(() => AlgoParams); }
            set { SetValue(() => AlgoParams, value); }
        }
        public IList<WQuantKeyValueInfo> AlgoType
        {
            get { return GetValue(() => AlgoType); }
            set { SetValue(() => AlgoType, value); }
        }
        public IList<WQuantKeyValueInfo> AlgoObject
        {
            get { return GetValue(() => AlgoObject); }
            set { SetValue(() => AlgoObject, value); }
        }
        public IList<WQuantKeyValueInfo> SelectionType
        {
            get { return GetValue(() => SelectionType); }
            set { SetValue(() => SelectionType, value); }
        }

        public string FactorName
        {
            get { return GetValue(() => FactorName); }
            set { SetValue(() => FactorName, value); }
        }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public IList<WQuantFactorTree> Children
        {
            get { return GetValue(() => Children); }
            set { SetValue(() => Children, value); }
        }
    }
}
