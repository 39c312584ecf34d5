/*
 * Holds a driver ID and the sort ID that selects its sprites and name.
 */
using YZDedug;

namespace SYNEVAN
{
	public class MyAcutionDriverInfo
	{
		public long m_nDriverID;
		public int m_nDriverSortID;
	}
}
