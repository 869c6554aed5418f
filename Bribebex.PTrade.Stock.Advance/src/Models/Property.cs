/*
 * Wraps one property of an object, given as a PropertyDescriptor, in a bindable item for an editor
 * view. Value reads and writes through the descriptor and converts mismatched input with the
 * type's TypeConverter. The constructor subscribes to the descriptor's change notification, so
 * changes reported elsewhere raise PropertyChanged for Value. Display details come from attributes
 * on the property: tooltip, lower bound, format, unit, enable flag and unit options. Callers set
 * Children, which are told to refresh IsEnabled when a bool value changes, and UnitProperty, which
 * SelectedUnit writes through to. Dispose removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using Bribebex.PTrade.Stock.Advance.Attributes;

    /// <summary>
    /// 属性编辑器
    /// </summary>
    public class Property: INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The object the descriptor reads and writes. For an ICustomTypeDescriptor this is the
        /// owner it reports for the property, not the wrapper passed in.
        /// </summary>
        private object instance;
        private PropertyDescriptor property;
        private IEnumerable<Property> _children;
        private Property _unitProperty;
        private string _selectedUnit;                

        public Property(object instance, PropertyDescriptor property)
        {
            if (instance is ICustomTypeDescriptor)
            {
                this.instance = ((ICustomTypeDescriptor)instance).GetPropertyOwner(property);
            }
            else
            {
                this.instance = instance;
            }

            this.property = property;

            // The handler is registered on the resolved owner, the same object Dispose removes it from.
            this.property.AddValueChanged(this.instance, Parameter_PropertyChanged);
        }

        /// <summary>
        /// Runs when the descriptor reports a change on the owner. For a bool property, each child
        /// is told to re-read IsEnabled, since a child's enablement can hang on this flag. Children
        /// is raised last so that bound lists refresh.
        /// </summary>
        void Parameter_PropertyChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("Value");
            if (this.property.PropertyType == typeof(bool) && this.Children != null)
            {

                foreach (var child in this.Children)
                {
                    child.OnPropertyChanged("IsEnabled");
                }
            }
            this.OnPropertyChanged("Children");
        }

        public IEnumerable<Property> Children { get => _children; set => _children = value; }

        public Property UnitProperty { get => _unitProperty; set => _unitProperty = value; }

        public object Value
        {
            get
            {
                return this.property.GetValue(this.instance);
            }
            set
            {
                var oldValue = this.property.GetValue(this.instance);
                // Equal values return without writing, so no notification or child refresh
                // happens.
                if (!object.Equals(value, oldValue))
                {
                    var type = this.property.PropertyType;

                    // The value is assigned directly when the target is object, when it is null
                    // and the target is a reference or nullable type, or when its runtime type already fits.
                    // Anything else goes through the type's TypeConverter using the value's string
                    // form. For example, the string "5" becomes an int.
                    if (type == typeof(object) || ((value == null && (type.IsClass || Nullable.GetUnderlyingType(type) != null))) || (value != null && type.IsAssignableFrom(value.GetType())))
                    {
                        this.property.SetValue(this.instance, value);
                    }
                    else
                    {
                        // If ConvertFrom throws for text it cannot convert, the exception leaves
                        // before SetValue and the property keeps its old value.
                        var newValue = TypeDescriptor.GetConverter(type).ConvertFrom(value.ToString());
                        this.property.SetValue(this.instance, newValue);
                    }

                    // Children are refreshed here directly, whether or not the descriptor raises
                    // its change event for this set.
                    if (type == typeof(bool) && this.Children != null)
                    {

                        foreach (var child in this.Children)
                        {
                            child.OnPropertyChanged("IsEnabled");
                        }
                    }
                }
            }
        }

        public string Name
        {
            get { return this.property.Name; }
        }

        public string DisplayName
        {
            get { return this.property.DisplayName ?? this.property.Name; }
        }

        public string Tooltip
        {
            get
            {
                // Like FormatString, Unit and UnitPropertyName below, this returns an empty string
                // rather than null when the attribute is missing.
                string toolTip = string.Empty;
                var tooltip = this.property.Attributes[typeof(TooltipAttribute)] as TooltipAttribute;
                if (tooltip != null)
                {
                    toolTip = tooltip.Tooltip;
                }
                return toolTip;
            }
        }

        public decimal MinValue
        {
            get
            {
                // These bits form decimal.MinValue, so a property without MinValueAttribute has no
                // effective lower bound.
                decimal minValue = new decimal(-1, -1, -1, true, 0);
                var min = this.property.Attributes[typeof(MinValueAttribute)] as MinValueAttribute;
                if (min != null)
                {
                    minValue = (decimal)min.MinValue;
                }
                return minValue;
            }
        }

        public string FormatString
        {
            get
            {
                string formatString = string.Empty;
                var formatter = this.property.Attributes[typeof(System.ComponentModel.DataAnnotations.DisplayFormatAttribute)] as System.ComponentModel.DataAnnotations.DisplayFormatAttribute;
                if (formatter != null)
                {
                    formatString = formatter.DataFormatString;
                }
                return formatString;
            }
        }

        public string Unit
        {
            get
            {
                string unit = string.Empty;
                var u = this.property.Attributes[typeof(UnitAttribute)] as UnitAttribute;
                if (u != null)
                {
                    unit = u.Unit;
                }
                return unit;
            }
        }
        public Type PropertyType
        {
            get
            {
                return this.property.PropertyType;
            }
        }

        public string Category
        {
            get
            {
                return this.property.Category;
            }
        }

        public string UnitPropertyName
        {
            get
            {
                string result = "";
                var option = this.property.Attributes[typeof(UnitOptionAttribute)] as UnitOptionAttribute;
                if (option != null)
                {
                    result = option.UnitPropertyName;
                }
                return result;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Enablement is decided in two steps. IsEnableAttribute gives the starting value,
                // which is true when the attribute is absent. If that value is true, the instance
                // is searched for a property whose name equals this property's Category, and the
                // text of its value decides; bool.TryParse yields false for text that is not a
                // bool. For example, Category "X" with instance.X == false disables this property.
                // With no property named X, the attribute alone decides.
                bool enable = true;
                var option = this.property.Attributes[typeof(IsEnableAttribute)] as IsEnableAttribute;
                if (option != null)
                {
                    enable = option.IsEnable;
                }
                if (enable)
                {
                    var isEnableProperty = TypeDescriptor.GetProperties(this.instance)[this.Category];
                    if (isEnableProperty != null)
                    {
                        bool.TryParse(isEnableProperty.GetValue(this.instance).ToString(), out enable);
                    }
                }
                return enable;
            }
        }

        public Dictionary<string, string> EnumOptions
        {
            get
            {
                var result = new Dictionary<string, string>();
                // An enum type's public static fields are its members. Each member maps from its
                // name to its DescriptionAttribute text, or to its name when it has none. A new
                // dictionary is built on every read.
                var enumProperties = this.PropertyType.GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (var item in enumProperties)
                {
                    var attrs = item.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
                    if (attrs != null && attrs.Length > 0)
                    {
                        result.Add(item.Name, attrs[0].Description);
                    }
                    else
                    {
                        result.Add(item.Name, item.Name);
                    }
                }
                return result;
            }
        }

        public Dictionary<string, string> UnitOptions
        {
            get
            {
                // Stays null when the property has no UnitOptionAttribute.
                Dictionary<string, string> result = null;
                var option = this.property.Attributes[typeof(UnitOptionAttribute)] as UnitOptionAttribute;
                if (option != null)
                {
                    // Options come from the runtime type of the attribute's Unit value and are
                    // listed the same way as in EnumOptions.
                    var enumProperties = option.Unit.GetType().GetFields(BindingFlags.Static | BindingFlags.Public);
                    result = new Dictionary<string, string>();
                    foreach (var item in enumProperties)
                    {
                        var attrs = item.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
                        if (attrs != null && attrs.Length > 0)
                        {
                            result.Add(item.Name, attrs[0].Description);
                        }
                        else
                        {
                            result.Add(item.Name, item.Name);
                        }
                    }
                    // Reading the options also loads SelectedUnit from UnitProperty's current
                    // value, and that setter writes the value back into UnitProperty. UnitProperty
                    // must therefore be assigned before this getter runs on a property that
                    // carries the attribute.
                    this.SelectedUnit = this.UnitProperty.Value.ToString();
                }
                return result;
            }
        }

        public string SelectedUnit
        {
            get
            {
                return _selectedUnit;
            }
            set
            {
                _selectedUnit = value;
                // The selected unit string goes through UnitProperty.Value, which converts it to
                // that property's type. Without a UnitProperty, only the field changes.
                if (this.UnitProperty != null)
                {
                    this.UnitProperty.Value = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Internal so that a parent Property can raise IsEnabled on its children.
        /// </summary>
        internal void OnPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region IDisposable

        private bool disposed = false;

        /// <summary>
        /// Only an explicit Dispose touches the descriptor; the finalizer path skips it because the
        /// descriptor and owner may already be finalized. The disposed flag is set either way, so
        /// later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // A new delegate for the same method and target compares equal to the one
                    // added in the constructor, so this removes that subscription.
                    this.property.RemoveValueChanged(this.instance, new EventHandler(this.Parameter_PropertyChanged));
                }
            }
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Property()
        {
            Dispose(false);
        }

        #endregion
    }
}
