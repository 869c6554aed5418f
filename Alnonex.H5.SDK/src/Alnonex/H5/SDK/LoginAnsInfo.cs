/*
 * Reads a native login answer once, at construction, into properties that callers can read but
 * only this class and its subclasses can set: user name, token, both auth fields and the error
 * state.
 */
using System;
using h5sdkCSharp;


namespace Alnonex.H5.SDK
{
    /// <summary>
    /// Asynchronous login for answered results
    /// </summary>
    public class LoginAnsInfo : AnsweredResult, ILoginAnsInfo
    {
        public LoginAnsInfo(CH5LoginAnsInfo self)
        {
            // A null source is rejected before any getter is called.
            if (self == null)
            {
                throw new ArgumentNullException();
            }

            UserName = self.GetUserName();
            Token = self.GetToken();
            AuthId = self.GetAuthId();
            AuthString = self.GetAuthString();
            // A null, empty or "0" result counts as success; any other result, such as "1", sets
            // HasError. Error is taken as given either way.
            HasError = ( !String.IsNullOrEmpty(self.GetResult()) && self.GetResult() != "0");
            Error = self.GetError();
        }

        public String UserName
        {
            get;
            protected set;
        }

        public String Token
        {
            get;
            protected set;
        }

        public String AuthId
        {
            get;
            protected set;
        }

        public String AuthString
        {
            get;
            protected set;
        }

    }
}
