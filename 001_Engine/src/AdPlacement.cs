/*
 * Holds one ad placement's settings as plain get/set properties: a name, group, network list, sale
 * check string, and flags for payers, network throttling, being active and being a sale.
 */
using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;





using Excel;

namespace Engine
{
    public class AdPlacement
    {
		private string name;
		private bool showToPayers;
		private bool useNetworkThrottle;
		private bool isActive;
		private bool isSale;
		private string saleCheck;
		private List<string> networks;
		private string group;
		
	    public AdPlacement() {
	    }
	    
		public string Name
		{
			get => name;
			set => name = value;
		}
		
		public bool ShowToPayers
		{
			get => showToPayers;
			set => showToPayers = value;
		}
		
		public bool UseNetworkThrottle
		{
			get => useNetworkThrottle;
			set => useNetworkThrottle = value;
		}
		
		public bool IsActive
		{
			get => isActive;
			set => isActive = value;
		}
		
		public bool IsSale
		{
			get => isSale;
			set => isSale = value;
		}
		
		public string SaleCheck
		{
			get => saleCheck;
			set => saleCheck = value;
		}
		
		/// <summary>
		/// The getter hands back the stored list itself, so a caller that adds to it changes this
		/// placement's list; it stays null until assigned.
		/// </summary>
		public List<string> Networks
		{
			get => networks;
			set => networks = value;
		}
		
		public string Group
		{
			get => group;
			set => group = value;
		}
    }
}
