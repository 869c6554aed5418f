/*
 * Makes a shallow copy: creates a new instance of the object's runtime type through its
 * parameterless constructor, then copies each writable public property value across. Reference
 * values are shared with the original, fields are not copied, and a null argument throws at
 * GetType.
 */
using System.Reflection;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ObjectCloneHelper
    {
        public static T Clone<T>(T sampleObject)
        {
            //定义一个Type类型对象，将其初始化为sampleObject的类型
            System.Type type = sampleObject.GetType();
            //定义PropertyInfo数组对象，接收该类型对象的属性信息
            PropertyInfo[] pis = type.GetProperties();

            //创建并保存新对象
            T newObject = (T)type.InvokeMember("", BindingFlags.CreateInstance, null, sampleObject, null);

            //遍历PropertyInfo数组
            foreach (PropertyInfo pi in pis)
            {
                //如果该属性是可写的
                if (pi.CanWrite)
                {
                    //从sampleObject对象中获取属性值，并保存在oldValue中
                    object oldValue = pi.GetValue(sampleObject, null);
                    //设置新对象中该属性的值
                    pi.SetValue(newObject, oldValue, null);
                }
            }
            //返回新对象
            return newObject;
        }
    }
}
