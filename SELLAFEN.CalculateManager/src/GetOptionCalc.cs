/*
 * Holds the types used to create the option calculator and the American and European pricing
 * models. The static constructor can replace them with types from an external assembly named in a
 * four-line settings file. The defaults are OptionItemCalc, BAWPricingModel and BSPricingModel,
 * and any loading failure leaves them in place. The factory methods instantiate whichever types
 * are current through Activator. Save writes the current assembly path and type names back to the
 * same file, so the next start reloads that selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using QUABERIX.Common.Models;
using System.IO;

namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// 获取期权计算类实体
    /// </summary>
    public class GetOptionCalc
    {
        /// <summary>
        /// 期权计算类
        /// </summary>
        public static Type OptionCalcType;
        /// <summary>
        /// 美式计算类
        /// </summary>
        public static Type AmericanPriceType;
        /// <summary>
        /// 欧式计算类
        /// </summary>
        public static Type EuropeanPriceType;

        /// <summary>
        /// 计算类路径
        /// </summary>
        public static string DllPath="";

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static GetOptionCalc()
        {
            // Defaults are set first, so any failure later in this constructor keeps working
            // built-in types.
            OptionCalcType = typeof(OptionItemCalc);
            AmericanPriceType = typeof(BAWPricingModel);
            EuropeanPriceType = typeof(BSPricingModel);
            DllPath = "";

            try
            {
                // Returns null when the settings file is absent, leaving the defaults and an empty
                // DllPath.
                string[] path = ReadDllFile(AppConfig.Instance.GAppDir + @"\ChargeComputer\Data\PriceComputer.dll");
                if (path == null)
                    return;

                GetOptionCalc.DllPath = path[0];

                // An empty first line means no external assembly, and the defaults stay in place.
                if (!string.IsNullOrEmpty(path[0]))
                {
                    Assembly assembly = Assembly.LoadFrom(path[0]);

                    try
                    {
                        // Each type name is resolved on its own. A missing line, an unknown name
                        // or a failed construction throws inside its own try, so only that slot
                        // keeps its default.
                        Type _type = assembly.CreateInstance(path[1]).GetType();
                        if (_type != null)
                            OptionCalcType = _type;

                    }
                    catch (Exception e)
                    { }

                    try
                    {
                        Type _type = assembly.CreateInstance(path[2]).GetType();
                        if (_type != null)
                            AmericanPriceType = _type;

                    }
                    catch (Exception e)
                    { }

                    try
                    {
                        Type _type = assembly.CreateInstance(path[3]).GetType();
                        if (_type != null)
                            EuropeanPriceType = _type;

                    }
                    catch (Exception e)
                    { }
                }
            }
            catch (Exception e)
            { }
            finally { }
        }

        /// <summary>
        /// 获取期权计算类
        /// </summary>
        /// <returns></returns>
        public static IOptionCalc GetOptionItemCalc()
        {
            // The cast throws if a loaded type doesn't implement IOptionCalc; the constructor
            // checks no interface.
            IOptionCalc optionItemCalc = (IOptionCalc)Activator.CreateInstance(OptionCalcType);
            return optionItemCalc;
        }

        /// <summary>
        /// 获取计算类型
        /// </summary>
        /// <param name="pricingModel"></param>
        /// <returns></returns>
        public static IOptionPricing GetOptionPricoing( PricingModel pricingModel)
        {
            // Only PricingModel.BAW selects the American type; every other value gets the European
            // type.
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
        /// 获取希腊字母计算类
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<Type> GetGreekTypes(string path=null)
        {           
            List<Type> list = new List<Type>();

            // The built-in calculator is always first, followed by any IOptionCalc types found in
            // the assembly.
            list.Add(typeof(OptionItemCalc));

            try
            {

                // A load or type-enumeration failure is swallowed, and the list then contains only
                // the built-in entry.
                List<Type> types = Getypes(path);
                if (types != null && types.Count > 0)
                {
                    foreach (var item in types)
                    {
                        if (typeof(IOptionCalc).IsAssignableFrom(item))
                        {
                            list.Add(item);
                        }
                    }
                }
            }
            catch (Exception e)
            { }

            return list;  
        }

        /// <summary>
        /// 获取定价类
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<Type> GetOptionPriceings(string path = null)
        {
            List<Type> list = new List<Type>();

            // Both built-in pricing models are always listed first, followed by IOptionPricing
            // types from the assembly.
            list.Add(typeof(BAWPricingModel));

            list.Add(typeof(BSPricingModel));
            try
            {

                List<Type> types = Getypes(path);
                if (types != null && types.Count > 0)
                {
                    foreach (var item in types)
                    {
                        if (typeof(IOptionPricing).IsAssignableFrom(item))
                        {
                            list.Add(item);
                        }
                    }
                }
            }
            catch (Exception e)
            { }

            return list;     

        }

        /// <summary>
        /// 获取计算程序集地址
        /// </summary>
        /// <returns></returns>
        public static string GetDllPath()
        {
            return DllPath;
        }

        #region
        /// <summary>
        /// 加载程序集中的所有类型
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static List<Type> Getypes(string path = null)
        {
            string fullName = DllPath;
            // An explicit path takes precedence over the configured DllPath; null is returned when
            // neither is set.
            if (string.IsNullOrEmpty(path))
            {
                path = DllPath;
            }
                
            if (string.IsNullOrEmpty(path))              
                return null;

            Assembly assem = System.Reflection.Assembly.LoadFile(path);

            return assem.GetTypes().ToList();
        }

        /// <summary>
        /// 读取路径
        /// </summary>
        /// <param name="dllPath"></param>
        /// <returns></returns>
        private static string[] ReadDllFile(string dllPath)
        {
            string Path = AppConfig.Instance.GAppDir + @"\GUI\GetOptionCalcPath.txt";

            if (!File.Exists(Path))
                return null;

            using (StreamReader sr = new StreamReader(Path, Encoding.UTF8))
            {
                // Reads the assembly path and the three type names in that order. Missing lines
                // come back as null.
                string[] lines = { sr.ReadLine(), sr.ReadLine(), sr.ReadLine(), sr.ReadLine() };
                return lines;
            }
        }

        /// <summary>
        /// 保存计算路径
        /// </summary>
        public static void Save()
        {
            string savedFile = AppConfig.Instance.GAppDir + @"\GUI\GetOptionCalcPath.txt";

            // Overwrites the settings file with four lines in the order ReadDllFile expects; an
            // empty DllPath is written as an empty first line.
            StreamWriter sw = new StreamWriter(savedFile, false, Encoding.UTF8);
            sw.WriteLine(DllPath);
            sw.WriteLine(OptionCalcType.FullName);
            sw.WriteLine(AmericanPriceType.FullName);
            sw.WriteLine(EuropeanPriceType.FullName);
            sw.Close();
        }
        #endregion
    }
}
