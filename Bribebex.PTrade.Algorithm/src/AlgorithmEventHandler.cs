/*
 * Delegate types for algorithm events; each receives only its args object, with no sender
 * parameter.
 */
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Algorithm
{
    public delegate void AlgorithmProgressChangedEventHandler(AlgorithmProgressChangedEventArgs args);
    public delegate void AlgorithmOrderCreatedEventHandler(AlgorithmOrderCreatedEventArgs args);
}
