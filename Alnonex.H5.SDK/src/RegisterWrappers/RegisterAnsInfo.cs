/*
 * Reads a native registration answer's user name, password and outcome into the shared
 * answered-result shape when constructed, and rejects a null source.
 */
using System;
using Alnonex.H5.SDK;
using h5sdkCSharp;
using System.Runtime;

namespace RegisterWrappers
{
    /// <summary>
    /// 异步注册，处理结果类
    /// </summary>
    internal class RegisterAnsInfo :AnsweredResult, IRegisterAnsInfo
    {
        public RegisterAnsInfo(CH5RegisterAnsInfo o)
        {
            if (o == null)
            {
                throw new ArgumentNullException();
            }

            UserName = o.GetUserName();
            Password = o.GetPassword();
            // Same rule as the login answer: a null, empty or "0" result is success, and anything
            // else flags an error. The error text comes from GetError.
            HasError = ( !String.IsNullOrEmpty(o.GetResult()) && o.GetResult() != "0");
            Error = o.GetError();
        }


        /// <summary>
        /// 用户名
        /// </summary>
        public String UserName
        {
            get;
            protected set;
        }

	    /// <summary>
        /// 口令
        /// </summary>
        public String Password
        {
            get;
            protected set;
        }
    }
}
