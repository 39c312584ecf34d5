/*
 * Plain data holder for one points-lottery entry: an integer ID plus several display strings.
 */
namespace SYNEVAN
{
	public class PointsLotteryInfo {
		public int nID;
		public string strSubjectDesc;
		public string strDetailDesc;
		public string strBgName;
		public string strIconName;
		public string strText;
		public string strShowTitle;
		
		public PointsLotteryInfo()
		{
		}
	}
}
