/*
 * Holds one calendar entry as five plain strings: date, product code, product name, info and type.
 * It can be filled property by property after the empty constructor, or all at once through the
 * five-argument one. Nothing is parsed or checked, so a null or empty string is stored exactly as
 * given.
 */
using System;

namespace QUABERIX.Component.Information
{
    public class InfoCalendarModel
    {
        /// <summary>
        /// Backing fields stay null until a constructor or setter assigns them.
        /// </summary>
        private string _Date;
        private string _ProdCode;
        private string _ProdName;
        private string _Info;
        private string _Type;

        public InfoCalendarModel()
        { }

        /// <summary>
        /// Assigns through the property setters rather than the fields, so any check later placed
        /// in a setter also runs here.
        /// </summary>
        public InfoCalendarModel(string date, string prodCode, string prodName, string info, string type)
        {
            this.Date = date;
            this.ProdCode = prodCode;
            this.ProdName = prodName;
            this.Info = info;
            this.Type = type;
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

        public string Info
        {
            get
            {
                return this._Info;
            }
            set
            {
                this._Info = value;
            }
        }

        public string Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                this._Type = value;
            }
        }
    }
}
