
namespace SELLAFEN.FutureSpotArbitrage
{
}
