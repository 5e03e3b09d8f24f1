// Stand-in for PreciseLocale (the device's locale): the store prices are in US dollars.
public static class PreciseLocale
{
	public static string GetCurrencySymbol()
	{
		return "$";
	}
}
