/*
 * Holds a settable list of purchase packages that stays null until assigned.
 */
using System.Collections.Generic;

/// <summary>
/// OOCv2Config
/// </summary>
public class OOCv2Config
{
	public OOCv2Config()
    {
	}
	
	public List<PurchasePackage> OOCv2PurchasePackage
	{
		get;
		set;
	}
}
