/*
 * Plain data holder for a text, a shift amount and a shifted text; it does no shifting itself, so
 * callers keep ShiftText in step with Text and the amount.
 */
namespace TextShifting
{
    class ShiftModel
    {
        /// <summary>
        /// As a byte, the amount ranges from 0 to 255.
        /// </summary>
        private byte shiftAmount;

        private string text;

        private string shiftText;

        public byte GetShiftAmount()
        {
            return this.shiftAmount;
        }
        public void SetShiftAmount(byte e)
        {
            this.shiftAmount = e;
        }
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }
        public string ShiftText
        {
            get
            {
                return this.shiftText;
            }
            set
            {
                this.shiftText = value;
            }
        }
    }
}
