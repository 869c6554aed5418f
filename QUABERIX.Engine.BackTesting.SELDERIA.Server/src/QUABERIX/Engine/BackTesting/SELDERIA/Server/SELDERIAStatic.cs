/*
 * Keeps process-wide state: one Api instance, built once in the static constructor and exposed
 * read-only, plus a user name and user id that any caller can set or read and that stay null until
 * assigned.
 */
using System.Collections.Concurrent;
using System.Net.Http;
using System.Web;
using QUABERIX.Core;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    public static class SELDERIAStatic
    {
        private static readonly Api ApiX;
        private static string _UserName;
        private static string _UserId;
        static SELDERIAStatic()
        {
            ApiX = new Api();

        }


        public static Api Api => ApiX;

        public static string UserName
        {
            get => _UserName;
            set => _UserName = value;
        }

        public static string UserId
        {
            get => _UserId;
            set => _UserId = value;
        }
    }

}
