/*
 * Carries one economic-calendar row as eight strings: date, time, country, index name, predicted,
 * published and previous values, and importance. There is only a parameterless constructor, so
 * callers set each property afterwards, and any property left unset stays null. Figures are kept
 * as text, so a caller must parse them before comparing or doing arithmetic.
 */
namespace QUABERIX.Component.Information
{
    public class InfoEconomicCalendarModel
    {
        private string _Date;
        /// <summary>
        /// Date and Time are stored apart, and combining them into one moment is left to the
        /// caller.
        /// </summary>
        private string _Time;
        private string _Country;
        private string _IndexName;
        /// <summary>
        /// PredictValue, PublishValue and PreValue are independent strings, and nothing here
        /// derives or compares one against another.
        /// </summary>
        private string _PredictValue;
        private string _PublishValue;
        private string _PreValue;
        /// <summary>
        /// Importance is free text, and no range or fixed set of values is enforced.
        /// </summary>
        private string _Importance;


        /// <summary>
        /// Empty constructor; every field starts null.
        /// </summary>
        public InfoEconomicCalendarModel()
        { }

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

        public string Time
        {
            get
            {
                return this._Time;
            }
            set
            {
                this._Time = value;
            }
        }

        public string Country
        {
            get
            {
                return this._Country;
            }
            set
            {
                this._Country = value;
            }
        }

        public string IndexName
        {
            get
            {
                return this._IndexName;
            }
            set
            {
                this._IndexName = value;
            }
        }

        public string PredictValue
        {
            get
            {
                return this._PredictValue;
            }
            set
            {
                this._PredictValue = value;
            }
        }

        public string PublishValue
        {
            get
            {
                return this._PublishValue;
            }
            set
            {
                this._PublishValue = value;
            }
        }

        public string PreValue
        {
            get
            {
                return this._PreValue;
            }
            set
            {
                this._PreValue = value;
            }
        }

        public string Importance
        {
            get
            {
                return this._Importance;
            }
            set
            {
                this._Importance = value;
            }
        }
    }
}
