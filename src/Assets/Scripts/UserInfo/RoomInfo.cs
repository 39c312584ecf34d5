namespace SYNEVAN
{
	/// <summary>
	/// 房间(场次)配置, 由用户数据的 rooms 列表给出, 按房间类型保存在 UserInfo 中
	/// </summary>
	public class RoomInfo
	{
		public string m_strMinLimit = string.Empty;		// 进场最低金币限制(如 "2万")
		public string m_strPay = string.Empty;			// 报名费(如 "1万")
		public long m_nCrystal;							// 获胜奖励的水晶(黄钻)
		public long m_nPoints;							// 获胜奖励的积分
	}
}
