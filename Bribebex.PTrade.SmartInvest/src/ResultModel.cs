/*
 * Key and value pair for a results list, where Foreground colours the value: when UseUpDownColor
 * is set, positive numbers show red, negative green, and zero or unparsable text black.
 */
using System;
using System.Windows.Media;

namespace Bribebex.PTrade.SmartInvest
{
    public class ResultModel : ModelBase
    {
        /// <summary>
        /// Brushes are static, built once in the static constructor and shared by every instance.
        /// </summary>
        private static Brush redBrush;
        private static Brush greenBrush;
        private static Brush BlackBrush;

        static ResultModel()
        {
            redBrush = new SolidColorBrush(Colors.Red);
            greenBrush = new SolidColorBrush(Colors.Green);
            BlackBrush = new SolidColorBrush(Colors.Black);
        }

        public ResultModel(string key, string value, bool useUpDownColor)
        {
            this.Key = key;
            this.Value = value;
            this.UseUpDownColor = useUpDownColor;
        }

        private string key;
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                SetProperty<string>(ref key, value);
            }
        }

        private string value;
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                SetProperty<string>(ref this.value, value);
            }
        }

        private bool useUpDownColor;
        public bool UseUpDownColor
        {
            get
            {
                return useUpDownColor;
            }
            set
            {
                SetProperty<bool>(ref useUpDownColor, value);
            }
        }

        /// <summary>
        /// Foreground has no setter of its own; it stays current because SetProperty raises
        /// PropertyChanged with a null name, so bindings re-read it after Value or UseUpDownColor
        /// changes.
        /// </summary>
        public Brush Foreground
        {
            get
            {
                if (UseUpDownColor)
                {
                    decimal d = 0.0M;
                    // Trailing percent signs are stripped first, so "-1.25%" parses as a negative
                    // number and gives green; text like "N/A" fails TryParse and falls through to
                    // black.
                    if (decimal.TryParse(this.Value.TrimEnd(new char[]{'%'}), out d))
                    {
                        if (d > 0.0M)
                        {
                            return redBrush;
                        }
                        else if (d < 0.0M)
                        {
                            return greenBrush;
                        }
                        else
                        {
                            return BlackBrush;
                        }
                    }
                }

                return BlackBrush;
            }
        }
    }
}
