/*
 * Describes one new share offering as seven strings: product code and name, date, apply code,
 * price, apply limit and total amount. The model is filled through setters after the parameterless
 * constructor. There is no validation, and numeric values stay as text until a caller converts
 * them.
 */
namespace QUABERIX.Component.Information
{
    public class InfoNewSharesModel
    {
        private string _ProdCode;
        private string _ProdName;
        private string _Date;
        /// <summary>
        /// ApplyCode is kept separately from ProdCode, and nothing here relates or checks the two.
        /// </summary>
        private string _ApplyCode;
        /// <summary>
        /// Price, ApplyLimit and TotalAmount are strings that are never parsed or checked against
        /// each other here, so formatting and comparison belong to the caller.
        /// </summary>
        private string _Price;
        private string _ApplyLimit;
        private string _TotalAmount;

        public InfoNewSharesModel()
        { }

        public string ProdCode
        {
            get
            {
                return this._ProdCode;
            }
            set
            {
                this._ProdCode = value;
            }
        }

        public string ProdName
        {
            get
            {
                return this._ProdName;
            }
            set
            {
                this._ProdName = value;
            }
        }

        public string Date
        {
            get
            {
                return this._Date;
            }
            set
            {
                this._Date = value;
            }
        }

        public string ApplyCode
        {
            get
            {
                return this._ApplyCode;
            }
            set
            {
                this._ApplyCode = value;
            }
        }

        public string Price
        {
            get
            {
                return this._Price;
            }
            set
            {
                this._Price = value;
            }
        }

        public string ApplyLimit
        {
            get
            {
                return this._ApplyLimit;
            }
            set
            {
                this._ApplyLimit = value;
            }
        }

        public string TotalAmount
        {
            get
            {
                return this._TotalAmount;
            }
            set
            {
                this._TotalAmount = value;
            }
        }

    }
}
