using System;

/// <summary>
/// Raised by a slot machine view when free spins are triggered. TradeSource names where a trade
/// for the free spins came from; it is empty for free spins won on the reels.
/// </summary>
public class FreeSpinEventArgs : EventArgs
{
	public FreeSpinEventArgs(string tradeSource)
	{
		TradeSource = tradeSource;
	}

	public string TradeSource { get; private set; }
}
