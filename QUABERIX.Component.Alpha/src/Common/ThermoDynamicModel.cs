/*
 * Plain data holder pairing a Number string with a ColorValue string.
 */
using TORREBEX.WPF.Controls;

namespace QUABERIX.Component.Alpha.Common
{
    public class ThermoDynamicModel
    {
        public string Number { get; set; }
        public string ColorValue { get; set; }
    }
}
