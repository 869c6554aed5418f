/*
 * Chooses which classes are built for Greek calculations and for American and European pricing,
 * kept as three public static Type fields that start as OptionItemCalc, BAWPricingModel and
 * BSPricingModel. The static constructor may replace each one with a type from an external
 * assembly whose path and type names come from a configuration string run through dec. Any failure
 * there is swallowed, so the defaults stay in place. The factory methods create a new instance of
 * the current type on every call. The listing methods return the built-in types plus every type in
 * an assembly that implements the matching interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configuration;


namespace QUABERIX.QuoteDataProcess
{
    public class GetOptionCalc
    {
        public static Type OptionCalcType = typeof(OptionItemCalc);
        public static Type AmericanPriceType = typeof(BAWPricingModel);
        public static Type EuropeanPriceType = typeof(BSPricingModel);
        public static string DllPath = "";
        /// <summary>
        /// A static constructor runs once before the first use of the class, so replacements take
        /// effect before any factory call.
        /// </summary>
        static GetOptionCalc()
        {

            #region 加载第三方dll
            //加载第三方计算dll
            try
            {
                // Index 0 of the decoded array is treated as the assembly path and indexes 1 to 3
                // as the type names for the Greek calculator, the American model and the European
                // model.
                string[] reval = dec(AppSettings.JS(132));

                // A null result keeps the built-in types and leaves DllPath empty.
                if (reval == null)
                {
                    return;
                }

                DllPath = reval[0];
                if (!string.IsNullOrEmpty(reval[0]))
                {
                    var assembly = System.Reflection.Assembly.LoadFrom(reval[0]);
                    try
                    {
                        // Each replacement sits in its own try, so a name that is missing or fails
                        // to construct leaves only that field at its default; an instance is
                        // created just to read its type.
                        var o = assembly.CreateInstance(reval[1]);
                        if (o != null)
                        {
                            OptionCalcType = o.GetType();
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        var o = assembly.CreateInstance(reval[2]);
                        if (o != null)
                        {
                            AmericanPriceType = o.GetType();
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        var o = assembly.CreateInstance(reval[3]);
                        if (o != null)
                        {
                            EuropeanPriceType = o.GetType();
                        }
                    }
                    catch
                    {
                    }

                }




            }
            catch
            {
            }
            #endregion

        }

        /// <summary>
        /// 获取希弗斯计算工具
        /// </summary>
        /// <returns></returns>
        public static IOptionCalc GetOptionItemCalc()
        {
            // Activator needs a public parameterless constructor, and the cast throws if the
            // configured type does not implement IOptionCalc.
            return (IOptionCalc)Activator.CreateInstance(OptionCalcType);
        }

        /// <summary>
        /// 获取期权计算工具
        /// </summary>
        /// <param name="pricingModel">计算类型</param>
        /// <returns></returns>
        public static IOptionPricing GetOptionPricoing(PricingModel pricingModel)
        {
            // Every model other than BAW is served by the European type.
            if (pricingModel == PricingModel.BAW)
            {
                return (IOptionPricing)Activator.CreateInstance(AmericanPriceType);
            }
            else
            {
                return (IOptionPricing)Activator.CreateInstance(EuropeanPriceType);
            }
        }

        /// <summary>
        /// 获取希弗斯计算工具中的类型Type集合
        /// </summary>
        /// <param name="path">第三方类库路径.</param>
        /// <returns></returns>
        public static List<Type> GetGreekTypes(string path = null)
        {
            // The built-in OptionItemCalc is always first, so the list is never empty even when
            // loading fails.
            List<Type> t = new List<Type>();
            t.Add(typeof(OptionItemCalc));
            try
            {
                // GetTypes can throw on assemblies with unloadable types; the empty catch then
                // leaves only the built-in entries.
                var types = GetTypesByPath(path);
                if (types != null && types.Count > 0)
                {
                    foreach (var item in types)
                    {
                        if (typeof(IOptionCalc).IsAssignableFrom(item))
                        {
                            t.Add(item);
                        }
                    }
                }
            }
            catch { }
            return t;
        }

        /// <summary>
        /// 获取计算工具模型中的类型Type集合
        /// </summary>
        /// <param name="path">第三方类库路径.</param>
        /// <returns></returns>
        public static List<Type> GetOptionPriceings(string path = null)
        {
            List<Type> t = new List<Type>();
            // BAWPricingModel and BSPricingModel are always the first two entries.
            t.Add(typeof(BAWPricingModel));
            t.Add(typeof(BSPricingModel));
            try
            {

                var types = GetTypesByPath(path);
                if (types != null && types.Count > 0)
                {
                    foreach (var item in types)
                    {
                        if (typeof(IOptionPricing).IsAssignableFrom(item))
                        {
                            t.Add(item);
                        }
                    }
                }
            }
            catch { }

            return t;
        }

        public static string GetDllPath() {
            return DllPath;
        }
        /// <summary>
        /// 获取指定dll中继承目标接口的类集合.
        /// </summary>
        /// <param name="path">dll路径</param>
        /// <returns></returns>
        private static List<Type> GetTypesByPath(string path = null)
        {
            // With no path given, the assembly loaded at startup is searched again; if that is
            // also empty, callers get only built-in types.
            if (string.IsNullOrEmpty(path))
            {
                path = DllPath;
            }

            if (string.IsNullOrEmpty(path))//如果path为空，返回null
            {
                return null;
            }
            // LoadFile loads into a separate context from the LoadFrom call in the static
            // constructor, so types found here may not be identical Type objects to the ones
            // stored in the fields.
            var assembly = System.Reflection.Assembly.LoadFile(path);
            var types = assembly.GetTypes().ToList();
            return types;


        }

        static string[] dec(string s)
        {
            return null;
        }

        public static void Save()
        {
        }
    }
}
