/*
 * Message carrying a list of component codes, built on MessageBase. The constructor creates no
 * list, so ComponentCodeList stays null until a caller assigns one.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure.Models
{
    public class ComponentCodeInfo : MessageBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComponentCodeInfo()
        {
        }

        private List<string> _componentCodeList;

        public List<string> ComponentCodeList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _componentCodeList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _componentCodeList = value; }
        } 
    }
}
