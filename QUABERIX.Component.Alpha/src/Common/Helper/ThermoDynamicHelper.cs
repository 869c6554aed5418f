/*
 * Builds a shared colour scale for a thermometer legend: labelled buckets running from below minus
 * an extreme value to above it, each with an "R:G:B" string that blends from a source colour
 * toward a destination colour. The lazily created Instance fills its list once in the constructor
 * with extreme 8.5 and step 1. Calling GetDynamicCollection again clears and refills the same
 * ObservableCollection, so bound views update.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    public class ThermoDynamicHelper
    {
        private static volatile ThermoDynamicHelper instance;
        private static readonly object obj = new object();

        /// <summary>
        /// 最新温度计
        /// </summary>
        public static ThermoDynamicHelper Instance
        {
            get
            {
                // The outer check skips the lock once the object exists; the inner check stops two
                // threads that both saw null from each creating one, and volatile makes the
                // published reference visible to all threads.
                if (null == instance)
                {
                    lock (obj)
                    {
                        if (null == instance)
                        {
                            instance = new ThermoDynamicHelper();
                        }
                    }
                }
                return instance;
            }
        }

        public ObservableCollection<ThermoDynamicModel> ThermoDynamics { get; set; }

        /// <summary>
        /// 根据极值和间隔 动态组装颜色及数值集合
        /// </summary>
        /// <param name="extremeVal">极值</param>
        /// <param name="interval">递增间隔</param>
        internal void GetDynamicCollection(double extremeVal, int interval)
        {
            if (ThermoDynamics == null)
                ThermoDynamics = new ObservableCollection<ThermoDynamicModel>();
            ThermoDynamics.Clear();
            double extremeMinVal = 0 - extremeVal;
            // The extreme is rounded up before doubling and the division is integer, e.g. 8.5 with
            // step 1 gives 9*2/1 = 18 middle buckets, 20 in all; a step of 0 throws
            // DivideByZeroException.
            int itemCount = ((int)Math.Ceiling(extremeVal) * 2) / interval;//正负极值都要
            //第一个值 由于负无穷只有一个数值所以+1
            ThermoDynamics.Add(new ThermoDynamicModel() { Number = string.Format("<-{0}", extremeVal), ColorValue = GetRGBString(itemCount + 2, ThermoDynamics.Count) });
            for (int i = 0; i < itemCount; i++)
            {
                //由于从左至右递增
                ThermoDynamics.Add(new ThermoDynamicModel() { Number = (i * interval - extremeVal).ToString(), ColorValue = GetRGBString(itemCount + 2, ThermoDynamics.Count) });
            }
            //最后一个值  为正无穷值也只有一个数值所以+1
            ThermoDynamics.Add(new ThermoDynamicModel() { Number = string.Format(">{0}", extremeVal), ColorValue = GetRGBString(itemCount + 2, ThermoDynamics.Count) });
        }

        /// <summary>
        /// 根据个数及index 动态获取此index对应的RGB
        /// </summary>
        /// <param name="count">总计个数</param>
        /// <param name="index">当前index</param>
        /// <returns></returns>
        private string GetRGBString(int count, int index, string split = ":")
        {
            // index/count stays below 1, so each channel stays between source and destination;
            // e.g. with count 20, index 10 gives red 76 + 112*0.5 = 132.
            byte redVal = Convert.ToByte(sourceColor.R + (int)(index / (double)count * redSpace));
            byte greenVal = Convert.ToByte(sourceColor.G + (int)(index / (double)count * greenSpace));
            byte BlueVal = Convert.ToByte(sourceColor.B + (int)(index / (double)count * blueSpace));
            return string.Format("{0}{1}{2}{3}{4}", redVal, split, greenVal, split, BlueVal);
        }

        private Color sourceColor = Color.FromArgb(0xff, 0x4c, 0x89, 0x43);
        private Color destColor = Color.FromArgb(0xff, 0xbc, 0x17, 0x0c);

        private int redSpace;
        private int greenSpace;
        private int blueSpace;
        private double _extremeVal = 8.5;

        public ThermoDynamicHelper()
        {
            redSpace = destColor.R - sourceColor.R;
            greenSpace = destColor.G - sourceColor.G;
            blueSpace = destColor.B - sourceColor.B;
            // Must run after the channel spans are set, since filling the scale reads them; the
            // colour fields are ready because field initializers run before the constructor body.
            ThermoDynamics = new ObservableCollection<ThermoDynamicModel>();
            GetDynamicCollection(_extremeVal, 1);
        }
    }
}
