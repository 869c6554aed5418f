/*
 * Turns a native register answer into a managed result by copying the user name, password, error
 * text and an error flag once, in the constructor.
 */
using System;
using Alnonex.H5.SDK;
using h5sdkCSharp;

namespace Alnonex.H5.SDK
{
    internal class H5RegisterAnsInfo : AnsweredResult, IRegisterAnsInfo, IAnsweredResult
    {
        public H5RegisterAnsInfo(CH5RegisterAnsInfo ansinfo)
        {
            if (ansinfo == null)
            {
                throw new ArgumentNullException();
            }

            UserName = ansinfo.GetUserName();
            Password = ansinfo.GetPassword();
            // An empty or null result string counts as success; HasError is true only when a
            // result is present and differs from Config.OK.
            HasError = (!string.IsNullOrEmpty(ansinfo.GetResult()) &&
                         ansinfo.GetResult() != Config.OK);
            Error = ansinfo.GetError();
        }

        public string UserName
        {
            get;
            protected set;
        }

        public string Password
        {
            get;
            protected set;
        }
    }
}
