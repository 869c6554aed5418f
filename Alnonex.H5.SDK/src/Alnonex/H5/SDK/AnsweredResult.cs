/*
 * Base for answered results: derived constructors fill HasError and Error through the protected
 * setters, so callers can only read them.
 */
using System;


namespace Alnonex.H5.SDK
{
    public class AnsweredResult : IAnsweredResult
    {
        public Boolean HasError
        {
            get;
            protected set;
        }

        public String Error
        {
            get;
            protected set;
        }
    }
}
