/*
 * Holds one family ranking entry as plain public fields, with no behavior or validation of its
 * own.
 */
namespace SYNEVAN
{
	public class FamilyRankInfo
	{
		public int iRank;
		public long iFamilyID;
		public string sFamilyName;
		public int iFamilyLevel;
		public long iReputation;
		public int iPatriarchID;
		public string sPatriarchName;
		public int iPatriarchVip;
		public int iSize;
		/// <summary>
		/// Nothing here links iRealSize to iSize; each is set separately.
		/// </summary>
		public int iRealSize;
		public string sManifesto;
		public string sPatriarchNameColor;
		public long applyFId;
	}
}
