/*
 * Describes adorners declaratively: the collection exposes itself as its own content property, and
 * AdornerTemplate stores a type and constructor arguments to build an adorner on demand.
 */
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    [ContentProperty("Items")]
    public class AdornmentHelperCollection : DependencyCollection<DependencyObject>
    {
        public DependencyCollection<DependencyObject> Items { get => this; }
    }

    [ContentProperty("ConstructorParameters")]
    public class AdornerTemplate : DependencyObject
    {
        protected readonly List<object> Parameters = new List<object>();
        public List<object> ConstructorParameters { get => Parameters; set { Parameters.Clear(); Parameters.AddRange(value); } }
        public Type Type { get; set; }
        public virtual Adorner LoadContent(UIElement adornedElement)
        {
            var parameters = ConstructorParameters.ToList();
            // Type needs a constructor taking the adorned element first, then the stored
            // parameters; a non-Adorner result yields null.
            parameters.Insert(0, adornedElement);
            return Activator.CreateInstance(Type, parameters.ToArray()) as Adorner;
        }
    }
}
