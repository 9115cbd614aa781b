// Stand-in for the Tapjoy SDK's Tapjoy class: its offer and virtual currency events (no ad network here: none is ever raised).
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static event Action OnOffersResponse;
		public static event Action<string> OnOffersResponseFailure;
		public static event Action<string, int> OnAwardCurrencyResponse;
		public static event Action<string> OnAwardCurrencyResponseFailure;
		public static event Action<string, int> OnSpendCurrencyResponse;
		public static event Action<string> OnSpendCurrencyResponseFailure;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnEarnedCurrency;
	}
}
