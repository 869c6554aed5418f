/*
 * Lets XAML turn an enum type into a dictionary that maps each member name to its Description
 * text, read by reflection when the extension is evaluated. The type comes from the constructor
 * argument or from the EnumType property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Markup;

namespace Bribebex.PBOXFAST.Infrastructure.Helper
{
    [MarkupExtensionReturnType(typeof(object[]))]
    public class EnumValuesExtension : MarkupExtension
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EnumValuesExtension()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EnumValuesExtension(Type enumType)
        {
            this.EnumType = enumType;
        }

        /// <summary>
        /// ConstructorArgument ties this property to the one-argument constructor, so XAML can give
        /// the type either by position or by name.
        /// </summary>
        [ConstructorArgument("enumType")]
        public Type EnumType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _enumType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _enumType = value; }
        } //定义枚举类型

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            Dictionary<string,string> dControlEnum = new Dictionary<string, string>();

            if (this.EnumType == null) //如果没有找到枚举类型值抛出异常
            {
                // Thrown when the markup is evaluated, so a missing EnumType fails as the XAML is
                // loaded.
                throw new ArgumentException("can't find the EnumType property!");
            }
            /*利用反射处理枚举的值*/

            FieldInfo[] fs = this.EnumType.GetFields();//获取所有类型变量
            for (int i = 1; i < fs.Length; i++)//跳过 value__
            {
                string name = fs[i].Name;
                // Indexing [0] requires every member to carry a DescriptionAttribute; a member
                // without one throws IndexOutOfRangeException here.
                string description = ((DescriptionAttribute[])fs[i].GetCustomAttributes(typeof(DescriptionAttribute), false))[0].Description; //获取每个字段的描述
                dControlEnum.Add(name, description);
            }
            return dControlEnum; //返回枚举类型数据
        }

        private Type _enumType;
    }

}
