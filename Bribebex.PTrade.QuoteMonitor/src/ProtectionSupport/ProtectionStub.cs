/*
 * Declares a class whose static constructor, instance constructor and Initialize method each
 * return at once without doing any work.
 */
namespace ProtectionSupport
{
    using System.Runtime.CompilerServices;
    
    internal class ProtectionStub
    {
        
        private static bool initialized;
        
        /// <summary>
        /// NoInlining keeps this empty method as a real call, so callers cannot fold it away.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
            return;
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public ProtectionStub()
        {
            return;
        }
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static ProtectionStub()
        {
            return;
        }
    }
}
