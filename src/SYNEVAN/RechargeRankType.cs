namespace SYNEVAN
{
	/// <summary>
	/// 充值排行的日期类型, 值即请求里的 day
	/// </summary>
	public enum RechargeRankType
	{
		kToday = 0,			// 今日
		/// <summary>
		/// Sent as the request's day, so yesterday is -1 and the values are not in order.
		/// </summary>
		kYesterday = -1,	// 昨日
		kThisMonth = 1,		// 本月
		kLastMonth = 2,		// 上月
	}
}
