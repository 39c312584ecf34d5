namespace SYNEVAN
{
	/// <summary>
	/// 用户信息变化事件, 由 UserInfo.addEventListener 注册监听
	/// </summary>
	public enum UserInfoEvent
	{
		kGoldChange,			// 携带金币/水晶/积分/钱包金币变化
		kSexChange,				// 性别变化
		kIconChange,			// 头像变化
		kNameChange,			// 昵称变化
		kVipLevelChange,		// VIP等级(及充值进度)变化
		kDetailInfoChange,		// 签名/联系方式/地址/生日/年龄变化
		kCharmChange,			// 魅力值变化
		kMedalNumChange,		// 奖章数量变化
		kFamilyIDChange,		// 所属家族变化
		kFamilyNoticeChange,	// 家族公告变化
	}

	/// <summary>
	/// 用户信息变化的回调
	/// </summary>
	public delegate void UserInfoEventDelegate();
}
