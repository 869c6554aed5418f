/*
 * Marks a class, possibly more than once, with the account type it requires; the type sits in a
 * plain backing field read and written through the UserType property.
 */
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    ///     需要交易账号权限的
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class NeedUserAttribute : Attribute
    {
        /// <summary>
        ///     账户类型
        /// </summary>
        public UserType UserType
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _userType;
            [MethodImpl(MethodImplOptions.NoInlining)] set => _userType = value;
        }

        private UserType _userType;
    }
}
