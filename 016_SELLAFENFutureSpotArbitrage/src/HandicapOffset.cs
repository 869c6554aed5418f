using SELLAFEN.Property;

namespace SELLAFEN.FutureSpotArbitrage
{
}
