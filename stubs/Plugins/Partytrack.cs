// Stand-in for the Partytrack (Adways) tracking plug-in. A stand-in: nothing is sent; it keeps
// whether tracking was started and every payment event reported.
using System.Collections.Generic;

public static class Partytrack
{
	// Test-readable state.
	public static bool Started;
	public static readonly List<(string itemName, int itemNum, string currency, double price)> Payments = new List<(string, int, string, double)>();

	public static void start( int appId, string appKey )
	{
		Started = true;
	}

	public static void sendPayment( string itemName, int itemNum, string currency, double price )
	{
		Payments.Add( (itemName, itemNum, currency, price) );
	}

	internal static void Reset()
	{
		Started = false;
		Payments.Clear();
	}
}
