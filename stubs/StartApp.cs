// Stand-in for the StartApp ads SDK, an ad service that isn't rebuilt here: each call prints what it was asked.
using System;

namespace StartApp
{
	public static class StartAppWrapper
	{
		public static void loadAd () => Console.WriteLine ("StartApp loadAd");

		public static void init () => Console.WriteLine ("StartApp init");

		public static void showAd () => Console.WriteLine ("StartApp showAd");
	}
}
