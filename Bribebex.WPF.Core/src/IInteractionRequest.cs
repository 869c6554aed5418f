/*
 * Exposes one Raised event, carrying InteractionRequestEventArgs, to whoever subscribes.
 */
using System;

namespace Bribebex.WPF.Core {
    public interface IInteractionRequest {
        event EventHandler<InteractionRequestEventArgs> Raised;
    }
}
