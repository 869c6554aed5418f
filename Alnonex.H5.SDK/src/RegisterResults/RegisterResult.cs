/*
 * Reads a native registration answer once, at construction. HasError is true only when the result
 * string is non-empty and differs from SDKDef.DEFAULT_STR.
 */
using System;
using Alnonex.H5.SDK;
using h5sdkCSharp;

namespace RegisterResults
{
	class RegisterResult : AnsweredResult, IRegisterAnsInfo
	{
		public RegisterResult(CH5RegisterAnsInfo o)
		{
			if (o == null)
				throw new ArgumentNullException();
			this.UserName = o.GetUserName();
			this.Password = o.GetPassword();
			// 这个可能为空
			this.HasError = (!string.IsNullOrEmpty(o.GetResult()) && o.GetResult() != SDKDef.DEFAULT_STR);
			this.Error = o.GetError();
		}

		#region IRegisterAnsInfo 成员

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

		#endregion
	}
}
