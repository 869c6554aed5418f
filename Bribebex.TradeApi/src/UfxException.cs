/*
 * Wraps a reply error code and text in an exception. Its Message prefers a text loaded once per
 * process from a configured errors list, keyed by the code's decimal string.
 */
using System;
using System.Collections.Generic;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class UfxException : Exception
    {
        private static Dictionary<string, string> _exceptionMessages;

        /// <summary>
        /// A repeated key makes Dictionary.Add throw, and the type initializer then fails.
        /// </summary>
        static UfxException()
        {
            _exceptionMessages = new Dictionary<string, string>();
            var config = Config.Open("Config/UfxErrorMessages.xml");
            foreach (var item in config["errors"].Items)
            {
                _exceptionMessages.Add(item.Key, item.Value);
            }
        }

        private string _message;
        public int ExceptionCode { get; private set; }

        public UfxException(int code, string message)
        {
            ExceptionCode = code;
            _message = message;
        }

        public override string Message
        {
            get
            {
                // For code 42 the key is "42"; a configured entry wins over the constructor's
                // text.
                var key = ExceptionCode.ToString();
                if (_exceptionMessages.ContainsKey(key))
                    return _exceptionMessages[key];
                else
                    return _message;
            }
        }

        public byte[] Buffer { get; set; }
    }
}
