/*
 * Two-member choice; T2 is zero, so an unset field of this type reads as T2.
 */
namespace Bribebex.TradeApi {
		public enum MSApiModel
	{
		 T2,
		 T3
	}
}
