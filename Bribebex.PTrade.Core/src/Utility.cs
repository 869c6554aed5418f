/*
 * Static helpers for the trade core: wav playback that does not wait for the sound, decimal-place
 * counting, and step-rounding extensions for int and double that TradeHelper uses to align split
 * quantities to the exchange step. A reflective read of a static property completes the set.
 */
using System;
using System.IO;
using System.Media;
using Bribebex.Core;
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public static class Utility
    {
        public static void PlaySound(string path)
        {
            try
            {
                // Missing paths are skipped silently, and any exception from loading or playing is
                // logged rather than thrown; Play returns without waiting for the sound to end.
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    SoundPlayer soundPlayer = new SoundPlayer(path);
                    soundPlayer.Play();
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
        }
        public static int GetPrecision(double value)
        {
            string str = value.ToString();
            // Counts the characters after '.' in the default string form, e.g. 0.01 gives 4 - 1 -
            // 1 = 2.
            return str.Length - str.IndexOf('.') - 1;
        }
     
        /// <summary>
        /// Snaps value to a multiple of tick: 250 with tick 100 gives 200 for Floor, 300 for
        /// Ceiling and 200 for Round, because Math.Round rounds 2.5 to the even 2.
        /// </summary>
        public static int Round(this int value, int tick, RoundType roundType = RoundType.Floor)
        {
            int pos = 0;
            switch (roundType)
            {
                case RoundType.Ceiling:
                    pos = (int)Math.Ceiling((double)value / tick);
                    break;
                case RoundType.Floor:
                    pos = (int)Math.Floor((double)value / tick);
                    break;
                case RoundType.Round:
                default:
                    pos = (int)Math.Round((double)value / tick);
                    break;
            }

            return tick * pos;
        }
        public static double Round(this double value, double tick, RoundType roundType = RoundType.Floor)
        {
            int pos = 0;
            switch (roundType)
            {
                case RoundType.Ceiling:
                    pos = (int)Math.Ceiling(value / tick);
                    break;
                case RoundType.Floor:
                    pos = (int)Math.Floor(value / tick);
                    break;
                case RoundType.Round:
                default:
                    pos = (int)Math.Round(value / tick);
                    break;
            }

            // The product is rounded to tick's decimal places to remove binary error, e.g. 10.237
            // with tick 0.01 floors to 1023 steps and returns 10.23.
            return Math.Round(tick * pos, GetPrecision(tick));
        }

        public static T GetValue<T>(Type type, string name)
        {
            // Reads a static property by name with a null target; a missing name makes GetProperty
            // return null, and the call then throws NullReferenceException.
            return ObjectHelper.CastTo<T>(type.GetProperty(name).GetValue(null), default(T));
        }
    }
}
