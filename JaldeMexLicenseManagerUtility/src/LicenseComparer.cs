/*
 * Treats two LicenseData records as equal when both are null, or when their fulfillment id, status
 * and seat count all match.
 */
using System.Collections.Generic;

namespace JaldeMex.LicenseManager.Utility
{
	public class LicenseComparer : IEqualityComparer<LicenseData>
	{
		public bool Equals(LicenseData x, LicenseData y)
		{
			bool e = true;
			if (x == null && y == null)
				e = true;
			else if (x == null || y == null)
				e = false;
			else if (
					(x.FulfillmentId == y.FulfillmentId) && 
					(x.Status == y.Status) && 
					(x.SeatCount == y.SeatCount)
				)
				e = true;
			else
				e = false;
			return e;
		}

		public int GetHashCode(LicenseData obj)
		{
			// Every record gets the same hash, so hash-based collections decide by Equals alone.
			return 1;
		}
	}
}
