/*
 * Exposes a delegate through a property, leaving how the target is held to implementations.
 */
using System;

namespace Bribebex.WPF.Core {
    public interface IDelegateReference {
        Delegate Target { get; }
    }
}
