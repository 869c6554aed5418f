/*
 * Keeps one process-wide Api instance, created once by the static constructor, alongside settable
 * user name and id.
 */
namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server {
    public static  class BRINOLIAStatic
    {
        
        static BRINOLIAStatic()
        {
            Api = new Api();
        }
        public static Api Api { get; }
        public static string UserName { get; set; }
        public static string UserId { get; set; }
    }
}
