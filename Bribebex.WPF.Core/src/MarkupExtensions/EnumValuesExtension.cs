/*
 * Builds, at XAML load time, a dictionary from each member name of EnumType to its Description
 * attribute text, or to the name itself when it has none, and leaves out names listed in
 * IgnoreList. The enum type can be given positionally, because ConstructorArgument maps the
 * constructor's argument to EnumType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;

namespace Bribebex.WPF.Core.MarkupExtensions
{
    public class EnumValuesExtension : MarkupExtension
    {
        private Type m_enumType;
        
        public EnumValuesExtension()
        {
        }
        
        public EnumValuesExtension(Type enumType)
        {
            this.EnumType = enumType;
        }

        [ConstructorArgument("enumType")]
        public Type EnumType
        {
            get { return m_enumType; }
            set { m_enumType = value; }
        }


        private string[] m_IgnoreList;

        public string[] IgnoreList
        {
            get { return m_IgnoreList; }
            set { m_IgnoreList = value; }
        }
        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var dic = new Dictionary<string, string>();

            // The public static fields of an enum type are its members. Each call builds a new
            // dictionary, and member names are unique, so Add never meets a duplicate key.
            foreach (var field in EnumType.GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                if (IgnoreList == null || (!IgnoreList.Contains(field.Name)))
                {
                    var attribute = field.GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if (attribute != null && attribute.Length > 0)
                    {
                        dic.Add(field.Name, (attribute[0] as DescriptionAttribute).Description);
                    }
                    else
                    {
                        dic.Add(field.Name, field.Name);
                    }
                }
            }

            return dic;
        }
    }
}
