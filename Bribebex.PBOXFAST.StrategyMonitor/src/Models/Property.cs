/*
 * Wraps one property of an object as a bindable item. Reads and writes go through a
 * PropertyDescriptor against an owner object, and the descriptor's value-changed callback is
 * turned into PropertyChanged notifications. Display metadata such as tooltip, minimum, format
 * string and visibility names is read from attributes on the descriptor, with an empty or default
 * result when the attribute is absent. IsEnabled and IsVisibility look up another property on the
 * same owner by name and parse its value as a boolean. The constructor subscribes to the
 * descriptor, and only Dispose() removes that subscription; the finalizer path leaves it in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Bribebex.PBOXFAST.Strategy;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    /// <summary>
    /// 参数对象封装类
    /// </summary>
    public class Property : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The object actually handed to the descriptor for every get and set; it can differ from
        /// the instance passed to the constructor.
        /// </summary>
        private object owner;
        private PropertyDescriptor property;
        /// <summary>
        /// Backing delegate for PropertyChanged, replaced as a whole by the compare-and-swap
        /// accessors below.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;
        private bool disposed = false;


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="instance">父级对象</param>
        /// <param name="property">具体属性</param>
        public Property(object instance, PropertyDescriptor property)
        {
            // A custom type descriptor can expose properties that really live on another object,
            // so GetPropertyOwner gives the object the descriptor must be applied to.
            if (instance is ICustomTypeDescriptor)
            {
                owner = ((ICustomTypeDescriptor)instance).GetPropertyOwner(property);
            }
            else
            {
                owner = instance;
            }
            // From here on, any change made through the descriptor on the owner calls
            // property_ValueChanged until Dispose(true) unsubscribes.
            this.property = property;  
            // 添加信息变更的事件
            this.property.AddValueChanged(owner, this.property_ValueChanged);
        }

        /// <summary>
        /// 子集
        /// </summary>
        public IEnumerable<Property> Children { get; set; }

        /// <summary>
        /// 属性的值
        /// </summary>
        public object Value
        {
            get
            {
                return property.GetValue(owner);
            }
            set
            {
                // When the new value equals the current one (including both being null), nothing
                // is written and no notifications are raised.
                object oldValue = property.GetValue(owner);
                if (!object.Equals(value, oldValue))
                {
                    Type ptype = property.PropertyType;
                    // A value is stored as is when the property takes any object, when null is
                    // given for a reference or nullable type, or when the runtime type already fits;
                    // anything else goes through a text round trip.
                    if (ptype == typeof(object) || value == null && (ptype.IsClass || Nullable.GetUnderlyingType(ptype) != null) || (value != null && ptype.IsAssignableFrom(value.GetType())))
                    {
                        property.SetValue(owner, value);
                    }
                    else
                    {
                        // Other values are converted from their text form, e.g. a double 5.0 for
                        // an int property becomes "5" and then 5; text the converter cannot parse
                        // (2.5 for an int) throws, and null for a non-nullable value type reaches
                        // value.ToString() and throws NullReferenceException.
                        object obj = TypeDescriptor.GetConverter(ptype).ConvertFrom(value.ToString());
                        property.SetValue(owner, obj);
                    }

                    // After a boolean switch changes, each child raises PropertyChanged for Value,
                    // so bindings on the children read their values again.
                    if (ptype == typeof(bool) && Children != null)
                    {
                        foreach (var tmp in Children)
                        {
                            tmp.Now(nameof(Value));
                        }
                    }

                    // Enum choices notify the children in the same way as booleans.
                    if (ptype.IsEnum && Children != null)
                    {
                        foreach (var tmp in Children)
                        {
                            tmp.Now(nameof(Value));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 参数名
        /// </summary>
        public string Name
        {
            get
            {
                return property.Name;
            }
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Falls back to the code name when the descriptor has no display name.
                return property.DisplayName ?? property.Name;
            }
        }


        /// <summary>
        /// 提示MemoAttribute
        /// </summary>
        public string Tooltip
        {
            get
            {
                // Empty string when the property carries no TooltipAttribute.
                string tooltip = string.Empty;
                var tipAttrib = property.Attributes[typeof(TooltipAttribute)] as TooltipAttribute;
                if (tipAttrib != null)
                {
                    tooltip = tipAttrib.Tooltip;
                }

                return tooltip;
            }
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public decimal MinValue
        {
            get
            {
                // decimal.MinValue stands for no lower bound when no MinValueAttribute is present.
                decimal minValue = decimal.MinValue;
                var minAttrib = property.Attributes[typeof(MinValueAttribute)] as MinValueAttribute;
                if (minAttrib != null)
                {
                    minValue = (decimal)minAttrib.MinValue;
                }

                return minValue;
            }
        }


        /// <summary>
        /// 格式化字符串
        /// </summary>
        public string FormatString
        {
            get
            {
                // Empty format when the property has no DisplayFormatAttribute.
                string format = string.Empty;
                var minAttrib = property.Attributes[typeof(DisplayFormatAttribute)] as DisplayFormatAttribute;
                if (minAttrib != null)
                {
                    format = minAttrib.DataFormatString;
                }

                return format;
            }
        }

        /// <summary>
        /// 属性类型
        /// </summary>
        public Type PropertyType
        {
            get
            {
                return property.PropertyType;
            }
        }

        /// <summary>
        /// 参数的类目
        /// </summary>
        public string Category
        {
            get
            {               
                return property.Category;
            }
        }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                bool IsEnabled = true;
                // The category text is used as the name of another property on the owner. E.g.
                // category "UseStop" with a bool UseStop = false gives false. No such property
                // gives true, text that does not parse gives false because TryParse sets its
                // output to false, and a null value throws on ToString().
                PropertyDescriptor Visibility =  TypeDescriptor.GetProperties(owner)[Category];
                if (Visibility != null)
                {
                    bool.TryParse(Visibility.GetValue(owner).ToString(), out IsEnabled);
                }

                return IsEnabled;
            }
        }

        /// <summary>
        /// Visibility参数名称
        /// </summary>
        public string VisibilityParameter
        {
            get
            {
                string visibility = string.Empty;
                var tipAttrib = property.Attributes[typeof(VisibilityParameterAttribute)] as VisibilityParameterAttribute;
                if (tipAttrib != null)
                {
                    visibility = tipAttrib.VisibilityParameter;
                }

                return visibility;
            }
        }


        /// <summary>
        /// 可见性判定条件值
        /// </summary>
        public string VisibilityValue
        {
            get
            {
                string visibility = string.Empty;
                var tipAttrib = property.Attributes[typeof(VisibilityAttribute)] as VisibilityAttribute;
                if (tipAttrib != null)
                {
                    visibility = tipAttrib.VisibilityValue;
                }

                return visibility;
            }
        }

        /// <summary>
        /// 可见性
        /// </summary>
        public bool IsVisibility
        {
            get
            {
                // No VisibilityAttribute, or an empty value, means always visible.
                if (string.IsNullOrEmpty(VisibilityValue))
                {
                    return true;
                }

                bool visibility = false;
                // This local shadows the field; VisibilityValue names another property on the
                // owner. Unlike IsEnabled, a missing property yields false here.
                PropertyDescriptor property = TypeDescriptor.GetProperties(owner)[VisibilityValue];
                if (property != null)
                {
                    bool.TryParse(property.GetValue(owner).ToString(), out visibility);
                }

                return visibility;
            }
        }

        /// <summary>
        /// Runs when the owner's value changes through the descriptor, and notifies bindings on
        /// Value and on Category.
        /// </summary>
        private void property_ValueChanged(object sender, EventArgs e)
        {
            Now(nameof(Value));
            Now(nameof(Category));
        }


        /// <summary>
        /// 属性改变
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add: the delegate is combined from a snapshot and swapped in only if the
            // field still holds that snapshot; otherwise the loop retries with the newer delegate.
            add
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler assumed;
                
                do
                {
                    assumed = handler;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, updated, assumed);

                } while (handler != assumed);
            }

            // Same compare-and-swap loop as add, using Delegate.Remove.
            remove
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = handler;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, updated, assumed);

                } while (handler != assumed);
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the given name; internal so a parent's Value setter can
        /// notify its children.
        /// </summary>
        internal void Now(string name)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

       
        /// <summary>
        /// 销毁
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose() call does nothing, so the handler is removed only once.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // dispose other objects
                    property.RemoveValueChanged(owner, this.property_ValueChanged);
                }
            }
            disposed = true;
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~Property()
        {
            // Passes false, so the descriptor subscription is not removed when the object is
            // finalized.
            Dispose(false);
        }
    }
}
