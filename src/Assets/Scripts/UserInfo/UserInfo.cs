/*
 * Holds the logged-in player's profile in one lazily created instance, filled from the server's
 * "user" JSON by updateUserInfoByJson. That method reads only the keys that are present, records
 * which groups of fields changed, and afterwards raises one UserInfoEvent per changed group to
 * listeners kept in a static dictionary. The single-value setters follow the same rule: they
 * compare with the stored value and notify only on a real change. Game, skill and wealth levels,
 * VIP progress, the record string and the birthday parts are derived on demand from the stored
 * fields and the threshold tables. Bank and friend limits are read from the SQLite vip table
 * through YZAccessDB.QueryTask.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
	/// <summary>
	/// 当前登录用户的信息, 由登录及各操作返回的 user 数据填充
	/// </summary>
	public class UserInfo
	{
		/// <summary>
		/// Set only by getInstance and never cleared, so every caller shares this one profile for
		/// the life of the process.
		/// </summary>
		private static UserInfo _instance = null;

		/// <summary>
		/// Static rather than per instance, so listeners added before the first getInstance call
		/// are kept. Each event's list holds a callback at most once, because addEventListener
		/// checks Contains before adding.
		/// </summary>
		private static Dictionary<UserInfoEvent, List<UserInfoEventDelegate>> m_dictListeners = new Dictionary<UserInfoEvent, List<UserInfoEventDelegate>>();

		// 游戏等级上限(GameLevel 6颗星,每颗4级)
		private const int MAX_GAME_LEVEL = 24;

		/// <summary>Wins for skill level n (10 levels: SkillLevel's 5 stars in halves).</summary>
		private static readonly long[] SKILL_LEVEL_WINS = { 1, 10, 30, 60, 100, 200, 400, 700, 1000, 1500 };

		/// <summary>Gold (carried + wallet) for wealth level n.</summary>
		private static readonly long[] WEALTH_LEVEL_GOLD = { 0L, 10000L, 100000L, 500000L, 1000000L, 5000000L, 10000000L, 50000000L, 100000000L, 1000000000L };

		// 奖章种类: 铜/银/金
		private const int MEDAL_TYPE_COUNT = 3;

		private int m_nUserId;						// 用户ID
		private string m_strNickName = string.Empty;	// 昵称
		private string m_strNameColor = string.Empty;	// 昵称颜色
		private int m_nSex;							// 性别 1:男 0:女
		private string m_strIconUrl = string.Empty;	// 头像地址
		/// <summary>
		/// Kept in step with the icon URL: updateUserInfoByJson recomputes it through
		/// getIconCachePath whenever "img" changes, and setUserTexture can overwrite it directly.
		/// </summary>
		private string m_strUserTexture = string.Empty;	// 头像本地缓存文件
		private int m_nAge;							// 年龄
		private string m_strComment = string.Empty;	// 签名
		private string m_strContact = string.Empty;	// 联系方式
		private string m_strAddress = string.Empty;	// 地址
		/// <summary>
		/// Parsed on demand by splitBirth. Any value that is not three dash-separated integers
		/// makes the birthday getters return the empty string.
		/// </summary>
		private string m_strBirth = string.Empty;		// 生日 yyyy-MM-dd
		/// <summary>Register time, key regtime of the user data.</summary>
		private DateTime m_dtRegisterTime = DateTime.MinValue;

		/// <summary>
		/// Carried and wallet gold are added together by getWealthLevel() to find the wealth level.
		/// </summary>
		private long m_lGoldCoinsCarry;				// 携带金币
		private long m_lGoldCoinsStore;				// 钱包(保险柜)金币
		private long m_lCrystals;					// 水晶(黄钻)
		private long m_lPoints;						// 积分
		private long m_lCharms;						// 魅力

		private int m_nVipLevel;					// VIP等级
		/// <summary>Yuan still to pay for the next VIP level, key vipmoney.</summary>
		private long m_lVipMoney;
		/// <summary>Yuan paid in all, key paymoney.</summary>
		private long m_lPayMoney;

		private long m_lWinTimes;					// 胜场
		private long m_lLoseTimes;					// 负场
		/// <summary>
		/// Always holds three entries, and -1 marks an empty slot. parseMaxCard and setMaxCard both
		/// replace it with a fresh array of length 3.
		/// </summary>
		private int[] m_arrMaxCard = { -1, -1, -1 };	// 最大牌型
		private int m_nGameRankNumber;				// 比赛最好名次
		private int m_nPlayGameNumber;				// 玩过的局数
		/// <summary>
		/// Indexed by the server's medaltype minus one, so type 1 is stored at index 0 and type 3
		/// at index 2.
		/// </summary>
		private int[] m_arrMedalNum = new int[MEDAL_TYPE_COUNT];	// 奖章数量

		private int m_nCurrentDriver;				// 当前装备的座驾ID
		private int m_nCurrentDriverSortID;			// 当前装备的座驾类型ID

		private long m_lFamilyID;					// 家族ID
		/// <summary>
		/// Taken from the "family" key only when that key holds a plain value; an object or array
		/// there leaves it unchanged.
		/// </summary>
		private int m_nFamilyStatus;				// 家族中的身份
		private string m_strFamilyNotice = string.Empty;	// 家族公告
		private int m_nDonateHonour;				// 今日已捐献的荣誉
		private long m_lHistoryHonour;				// 历史捐献的荣誉

		private int m_nDays;						// 聚宝盆剩余天数
		private string m_strGoldMineDaysTime = string.Empty;	// 聚宝盆天数最后扣减的日期
		/// <summary>Bankruptcy grants a day, key protecttimes.</summary>
		private int m_nProtectTimes;

		public int Plat;							// 平台标识
		public string Cid = string.Empty;			// 用户渠道
		public string Imsi = string.Empty;			// 手机卡标识
		public bool canSmsRecharge;					// 是否可以短信充值
		public bool useRechargeEx;					// 是否使用新充值界面
		private bool m_bSwitchAccount;				// 是否切换过账号
		/// <summary>
		/// Read once in the constructor and never updated afterwards.
		/// </summary>
		private string m_strApplicationVersion;		// 应用版本号
		/// <summary>
		/// Set by every server update and by every profile edit, and cleared only by
		/// finishedUpdateUserDetailInfo. A screen polls isNeedUpdateUserDetailInfo and redraws
		/// while the flag is true.
		/// </summary>
		private bool m_bNeedUpdateUserDetailInfo;	// 用户详细信息界面是否需要刷新

		/// <summary>
		/// An entry is created the first time a room id appears and is updated in place after that.
		/// Entries are never removed, so a room missing from a later list keeps its last values.
		/// </summary>
		private Dictionary<int, RoomInfo> m_dictRoomInfo = new Dictionary<int, RoomInfo>();	// 房间配置, 键为房间类型

		public bool m_bOpenPointsLottery;			// 是否开放积分抽奖

		public static UserInfo getInstance()
		{
			// Lazy creation on the first call; every later call returns the same object.
			if (_instance == null)
			{
				_instance = new UserInfo();
			}

			return _instance;
		}

		private UserInfo()
		{
			m_strApplicationVersion = Application.version;
		}

		#region 事件

		/// <summary>
		/// 注册用户信息变化的监听
		/// </summary>
		public static void addEventListener(UserInfoEvent kEvent, UserInfoEventDelegate callback)
		{
			// Null callbacks are dropped here, so notifyUserInfoChange never has to check for
			// null.
			if (callback == null)
			{
				return;
			}

			List<UserInfoEventDelegate> list = null;
			if (!m_dictListeners.TryGetValue(kEvent, out list))
			{
				list = new List<UserInfoEventDelegate>();
				m_dictListeners.Add(kEvent, list);
			}

			// Registering the same callback twice does nothing, so a single removeEventListener
			// call is enough to detach it.
			if (!list.Contains(callback))
			{
				list.Add(callback);
			}
		}

		/// <summary>
		/// 移除用户信息变化的监听
		/// </summary>
		public static void removeEventListener(UserInfoEvent kEvent, UserInfoEventDelegate callback)
		{
			List<UserInfoEventDelegate> list = null;
			// Removing a callback that was never added, or from an event with no list, does
			// nothing. An emptied list stays in the dictionary.
			if (callback != null && m_dictListeners.TryGetValue(kEvent, out list))
			{
				list.Remove(callback);
			}
		}

		/// <summary>
		/// 通知监听者用户信息己变化
		/// </summary>
		public static void notifyUserInfoChange(UserInfoEvent kEvent)
		{
			List<UserInfoEventDelegate> list = null;
			// Returns at once when the event has no listeners at all.
			if (!m_dictListeners.TryGetValue(kEvent, out list) || list.Count == 0)
			{
				return;
			}

			// 回调中可能增删监听,先复制一份
			UserInfoEventDelegate[] arrCallback = list.ToArray();
			// Because the loop runs over a snapshot, a listener removed during the loop is still
			// called this time, and a listener added during the loop is first called on the next
			// notify.
			foreach (UserInfoEventDelegate callback in arrCallback)
			{
				callback();
			}
		}

		#endregion

		#region 静态工具

		/// <summary>
		/// 取URL中的文件名(不含扩展名), 用作头像缓存的键
		/// </summary>
		public static string getUrlFileName(string strUrl)
		{
			if (string.IsNullOrEmpty(strUrl))
			{
				return string.Empty;
			}

			// LastIndexOf returns -1 when there is no slash, so the whole string is used. For
			// example "img/face_12.png" gives "face_12", "a.b.png" gives "a.b", and a URL ending
			// in '/' gives the empty string.
			string strName = strUrl.Substring(strUrl.LastIndexOf('/') + 1);
			int nDot = strName.LastIndexOf('.');
			if (nDot >= 0)
			{
				strName = strName.Substring(0, nDot);
			}

			return strName;
		}

		/// <summary>
		/// 文件大小(字节), 文件不存在时为-1
		/// </summary>
		public static long getFileSize(string strPath)
		{
			// Returns -1 both when the file is missing and when reading its size throws.
			if (string.IsNullOrEmpty(strPath) || !File.Exists(strPath))
			{
				return -1;
			}

			try
			{
				return new FileInfo(strPath).Length;
			}
			catch (Exception e)
			{
				YZDebug.Log("get file size failed!\n" + e.ToString());
				return -1;
			}
		}

		/// <summary>
		/// 删除所有缓存的用户头像
		/// </summary>
		public static void deleteAllUserIcon()
		{
			string strDir = YZSocket.Constant.getFaceDir();
			if (!Directory.Exists(strDir))
			{
				return;
			}

			// Removes only files that match the user_*.png pattern that getIconCachePath produces.
			// A file that fails to delete is logged, and the loop moves on to the next file.
			foreach (string strFile in Directory.GetFiles(strDir, "user_*.png"))
			{
				try
				{
					File.Delete(strFile);
				}
				catch (Exception e)
				{
					YZDebug.Log("delete user icon failed!\n" + e.ToString());
				}
			}
		}

		/// <summary>
		/// 今天的日期 yyyy-MM-dd
		/// </summary>
		public static string getDate()
		{
			// Uses the device's local clock and time zone.
			return DateTime.Now.ToString("yyyy-MM-dd");
		}

		/// <summary>
		/// 解析其他用户的基本信息
		/// </summary>
		public static UserVo parseUserVo(JsonData data)
		{
			UserVo vo = new UserVo();
			// Missing or non-object data yields an empty UserVo rather than null, so callers can
			// read its fields without a null check.
			if (data == null || !data.IsObject)
			{
				return vo;
			}

			if (data["uid"] != null)
			{
				vo.m_nUID = ConvertUtil.ToInt32(data["uid"]);
			}
			if (data["nickname"] != null)
			{
				vo.m_strName = ConvertUtil.ToString(data["nickname"]);
			}
			// "nicknameColor" wins when both keys are present; "color" is only the fallback.
			if (data["nicknameColor"] != null)
			{
				vo.m_strNameColor = ConvertUtil.ToString(data["nicknameColor"]);
			}
			else if (data["color"] != null)
			{
				vo.m_strNameColor = ConvertUtil.ToString(data["color"]);
			}
			if (data["img"] != null)
			{
				vo.m_strFaceImg = ConvertUtil.ToString(data["img"]);
			}
			if (data["sex"] != null)
			{
				vo.m_nSex = ConvertUtil.ToInt32(data["sex"]);
			}

			return vo;
		}

		#endregion

		#region 解析服务器数据

		/// <summary>
		/// 用服务器返回的 user 数据更新用户信息, 数据中没有的项保持不变
		/// </summary>
		public void updateUserInfoByJson(JsonData user)
		{
			if (user == null || !user.IsObject)
			{
				return;
			}

			// Events are collected first and raised only after every field has been updated, so
			// each listener sees the complete new state and each event fires at most once per
			// call.
			List<UserInfoEvent> listEvent = new List<UserInfoEvent>();

			// 基本信息
			readInt(user, "uid", ref m_nUserId);
			// Uses the non-short-circuit | operator on purpose: with || a changed nickname would
			// skip reading nicknameColor. The same applies to every grouped read below.
			if (readString(user, "nickname", ref m_strNickName) | readString(user, "nicknameColor", ref m_strNameColor))
			{
				addEvent(listEvent, UserInfoEvent.kNameChange);
			}
			if (readInt(user, "sex", ref m_nSex))
			{
				addEvent(listEvent, UserInfoEvent.kSexChange);
			}
			// The cache path is recomputed only when the URL actually changes, so an unchanged
			// avatar keeps its cached file.
			if (readString(user, "img", ref m_strIconUrl))
			{
				m_strUserTexture = getIconCachePath(m_strIconUrl);
				addEvent(listEvent, UserInfoEvent.kIconChange);
			}
			if (readInt(user, "age", ref m_nAge)
				| readString(user, "comment", ref m_strComment)
				| readString(user, "contact", ref m_strContact)
				| readString(user, "addr", ref m_strAddress)
				| readString(user, "birth", ref m_strBirth))
			{
				addEvent(listEvent, UserInfoEvent.kDetailInfoChange);
			}
			// A regtime that cannot be parsed keeps the previous value. This field never raises an
			// event.
			if (user["regtime"] != null)
			{
				DateTime dtRegister;
				if (DateTime.TryParse(ConvertUtil.ToString(user["regtime"]), out dtRegister))
				{
					m_dtRegisterTime = dtRegister;
				}
			}

			// 财产
			if (readLong(user, "gold", ref m_lGoldCoinsCarry)
				| readLong(user, "bankgold", ref m_lGoldCoinsStore)
				| readLong(user, "crystal", ref m_lCrystals)
				| readLong(user, "score", ref m_lPoints))
			{
				addEvent(listEvent, UserInfoEvent.kGoldChange);
			}
			if (readLong(user, "charm", ref m_lCharms))
			{
				addEvent(listEvent, UserInfoEvent.kCharmChange);
			}

			// VIP
			if (readInt(user, "viplevel", ref m_nVipLevel)
				| readLong(user, "vipmoney", ref m_lVipMoney)
				| readLong(user, "paymoney", ref m_lPayMoney))
			{
				addEvent(listEvent, UserInfoEvent.kVipLevelChange);
			}

			// 战绩
			readLong(user, "win", ref m_lWinTimes);
			readLong(user, "lose", ref m_lLoseTimes);
			readInt(user, "bestrank", ref m_nGameRankNumber);
			if (user["maxcards"] != null)
			{
				// The whole array is replaced. Missing or unparsable slots become -1, even if they
				// held a value before.
				m_arrMaxCard = parseMaxCard(ConvertUtil.ToString(user["maxcards"]));
			}
			if (parseMedal(user["usermedal"]))
			{
				addEvent(listEvent, UserInfoEvent.kMedalNumChange);
			}

			// 座驾
			readInt(user, "did", ref m_nCurrentDriver);
			readInt(user, "drivid", ref m_nCurrentDriverSortID);

			// 家族
			if (readLong(user, "fid", ref m_lFamilyID))
			{
				addEvent(listEvent, UserInfoEvent.kFamilyIDChange);
			}
			JsonData jdFamily = user["family"];
			// Some replies carry an object or array under "family". Only a plain scalar is read
			// here as the member's status.
			if (jdFamily != null && !jdFamily.IsObject && !jdFamily.IsArray)
			{
				m_nFamilyStatus = ConvertUtil.ToInt32(jdFamily);
			}
			if (readString(user, "headnotice", ref m_strFamilyNotice))
			{
				addEvent(listEvent, UserInfoEvent.kFamilyNoticeChange);
			}
			// The donation honours are stored without raising any event.
			readInt(user, "honor", ref m_nDonateHonour);
			readLong(user, "hisor", ref m_lHistoryHonour);

			// 聚宝盆与破产保护
			readInt(user, "days", ref m_nDays);
			readInt(user, "protecttimes", ref m_nProtectTimes);

			// 房间配置
			parseRoomInfo(user["rooms"]);

			// 服务器给该用户的开关: each is read under its field's own name
			int nRedPacketSwitch = RedPacketMgr.getInstance().m_nSwitch;
			// The local copy is seeded with the current switch value, so a missing key or an
			// unchanged value leaves RedPacketMgr untouched.
			if (readInt(user, "m_nSwitch", ref nRedPacketSwitch))
			{
				RedPacketMgr.getInstance().m_nSwitch = nRedPacketSwitch;
			}
			// readBool reports no change, so these three flags raise no event.
			readBool(user, "m_bOpenPointsLottery", ref m_bOpenPointsLottery);
			readBool(user, "canSmsRecharge", ref canSmsRecharge);
			readBool(user, "useRechargeEx", ref useRechargeEx);

			// Set on every call, even when no field changed.
			m_bNeedUpdateUserDetailInfo = true;

			// Events fire in the order they were first detected, starting with name, sex, icon and
			// detail, then gold, charm, VIP, medals and family.
			foreach (UserInfoEvent kEvent in listEvent)
			{
				notifyUserInfoChange(kEvent);
			}
		}

		/// <summary>
		/// 用服务器返回的 user 数据(Json.NET)更新用户信息
		/// </summary>
		public void updateUserInfoByJson(JToken user)
		{
			if (user == null || user.Type != JTokenType.Object)
			{
				return;
			}

			// The Json.NET token is written out as compact text and parsed again with LitJson, so
			// both overloads go through the same parsing code above. Non-object tokens are
			// ignored.
			updateUserInfoByJson(JsonMapper.ToObject(user.ToString(Newtonsoft.Json.Formatting.None)));
		}

		private static void addEvent(List<UserInfoEvent> listEvent, UserInfoEvent kEvent)
		{
			// Removes duplicates, so for example a change to both nickname and colour queues
			// kNameChange only once.
			if (!listEvent.Contains(kEvent))
			{
				listEvent.Add(kEvent);
			}
		}

		// 读取整型项, 返回值是否有变化
		private static bool readInt(JsonData data, string strKey, ref int nValue)
		{
			// A missing key returns false and leaves the field untouched; the same holds for every
			// read helper.
			if (data[strKey] == null)
			{
				return false;
			}

			int nNew = ConvertUtil.ToInt32(data[strKey]);
			// Equal values return false, so an unchanged value raises no event.
			if (nNew == nValue)
			{
				return false;
			}

			nValue = nNew;
			return true;
		}

		// 读取长整型项, 返回值是否有变化
		private static bool readLong(JsonData data, string strKey, ref long lValue)
		{
			if (data[strKey] == null)
			{
				return false;
			}

			long lNew = ConvertUtil.ToInt64(data[strKey]);
			if (lNew == lValue)
			{
				return false;
			}

			lValue = lNew;
			return true;
		}

		// 读取布尔项(true/false 或 1/0)
		private static void readBool(JsonData data, string strKey, ref bool bValue)
		{
			if (data[strKey] != null)
			{
				// Unlike the other read helpers, this one overwrites whenever the key is present
				// and reports nothing.
				bValue = ConvertUtil.ToBoolean(data[strKey]);
			}
		}

		// 读取字符串项, 返回值是否有变化
		private static bool readString(JsonData data, string strKey, ref string strValue)
		{
			if (data[strKey] == null)
			{
				return false;
			}

			string strNew = ConvertUtil.ToString(data[strKey]);
			// The comparison is an ordinal string equality; a change in letter case counts as a
			// change.
			if (strNew == strValue)
			{
				return false;
			}

			strValue = strNew;
			return true;
		}

		// 最大牌型 "36,0,37"
		private static int[] parseMaxCard(string strMaxCard)
		{
			int[] arrCard = { -1, -1, -1 };
			if (string.IsNullOrEmpty(strMaxCard))
			{
				return arrCard;
			}

			string[] arrValue = strMaxCard.Split(',');
			// Only the first three values are read. "36,0,37" gives {36,0,37}, "36,x" gives
			// {36,-1,-1}, and a fourth value is ignored.
			for (int i = 0; i < arrCard.Length && i < arrValue.Length; i++)
			{
				int nCard;
				if (int.TryParse(arrValue[i].Trim(), out nCard))
				{
					arrCard[i] = nCard;
				}
			}

			return arrCard;
		}

		// 奖章 [{"medaltype":1,"num":2},...], 返回数量是否有变化
		private bool parseMedal(JsonData data)
		{
			if (data == null || !data.IsArray)
			{
				return false;
			}

			bool bChange = false;
			for (int i = 0; i < data.Count; i++)
			{
				JsonData medalItem = data[i];
				// Items missing either key are skipped. Medal types that are absent from the list
				// keep their previous counts.
				if (medalItem == null || medalItem["medaltype"] == null || medalItem["num"] == null)
				{
					continue;
				}

				int nIndex = ConvertUtil.ToInt32(medalItem["medaltype"]) - 1;
				int nNum = ConvertUtil.ToInt32(medalItem["num"]);
				// Only medaltype 1 to 3 map into the array. Other types, and counts equal to the
				// stored value, leave bChange false.
				if (nIndex >= 0 && nIndex < MEDAL_TYPE_COUNT && m_arrMedalNum[nIndex] != nNum)
				{
					m_arrMedalNum[nIndex] = nNum;
					bChange = true;
				}
			}

			return bChange;
		}

		/// <summary>Rooms [{"id":1,"minlimit":"2万","pay":"1万","crystal":5,"score":10},...] in the user data.</summary>
		private void parseRoomInfo(JsonData data)
		{
			if (data == null || !data.IsArray)
			{
				return;
			}

			for (int i = 0; i < data.Count; i++)
			{
				JsonData roomData = data[i];
				if (roomData == null || !roomData.IsObject || roomData["id"] == null)
				{
					// Entries without an "id" are skipped. For example {"id":2,"pay":"1万"} creates
					// or updates room type 2 and changes only its pay field.
					continue;
				}

				int nRoomType = ConvertUtil.ToInt32(roomData["id"]);
				RoomInfo info = null;
				if (!m_dictRoomInfo.TryGetValue(nRoomType, out info))
				{
					info = new RoomInfo();
					m_dictRoomInfo.Add(nRoomType, info);
				}

				// Each key that is absent keeps the room's previous value, so partial room lists
				// are merged with the stored data rather than replacing it.
				if (roomData["minlimit"] != null)
				{
					info.m_strMinLimit = ConvertUtil.ToString(roomData["minlimit"]);
				}
				if (roomData["pay"] != null)
				{
					info.m_strPay = ConvertUtil.ToString(roomData["pay"]);
				}
				if (roomData["crystal"] != null)
				{
					info.m_nCrystal = ConvertUtil.ToInt64(roomData["crystal"]);
				}
				if (roomData["score"] != null)
				{
					info.m_nPoints = ConvertUtil.ToInt64(roomData["score"]);
				}
			}
		}

		// 头像在本地的缓存文件
		private static string getIconCachePath(string strIconUrl)
		{
			string strName = getUrlFileName(strIconUrl);
			if (string.IsNullOrEmpty(strName))
			{
				return string.Empty;
			}

			// For example "img/face_12.png" maps to the face directory plus "user_face_12.png". An
			// empty file name gives the empty string instead of a path.
			return string.Format("{0}user_{1}.png", YZSocket.Constant.getFaceDir(), strName);
		}

		#endregion

		#region 平台与客户端

		public bool getSwitchAccount()
		{
			return m_bSwitchAccount;
		}

		public void setSwitchAccount(bool bSwitch)
		{
			m_bSwitchAccount = bSwitch;
		}

		public string getApplicationVersion()
		{
			return m_strApplicationVersion;
		}

		#endregion

		#region 基本信息

		public int getUserId()
		{
			return m_nUserId;
		}

		public string getNickName()
		{
			return m_strNickName;
		}

		/// <summary>
		/// 带颜色的昵称, 服务器没给颜色时按VIP等级取色
		/// </summary>
		public string getNickNameWithColor()
		{
			// A colour sent by the server wins. Without one the colour comes from the VIP level; a
			// level of 0 gives "ffffff".
			string strColor = string.IsNullOrEmpty(m_strNameColor) ? getUserNameColor(m_nVipLevel) : m_strNameColor;
			return getNickNameWithColor(strColor, m_strNickName);
		}

		/// <summary>
		/// 给名字加上颜色标签
		/// </summary>
		public string getNickNameWithColor(string strColor, string strName)
		{
			// A null name is turned into an empty string before addColorTag is applied.
			return (strName ?? string.Empty).addColorTag(strColor);
		}

		/// <summary>Name colour for a VIP level (the same colours as FamilyWidget).</summary>
		public string getUserNameColor(int nVipLevel)
		{
			// Each branch covers three levels: VIP 1 to 3 gives "008000", 4 to 6 gives "ff0000",
			// and so on, up to 16 and above, which gives "2b2bff". For example VIP 7 gives
			// "ffa500".
			if (nVipLevel > 15)
				return "2b2bff";
			else if (nVipLevel > 12)
				return "e86e05";
			else if (nVipLevel > 9)
				return "800080";
			else if (nVipLevel > 6)
				return "ffa500";
			else if (nVipLevel > 3)
				return "ff0000";
			else if (nVipLevel > 0)
				return "008000";

			return "ffffff";
		}

		public void modifyUserName(string strNickName)
		{
			// A null name or the current name changes nothing and raises no event.
			if (strNickName == null || strNickName == m_strNickName)
			{
				return;
			}

			m_strNickName = strNickName;
			notifyUserInfoChange(UserInfoEvent.kNameChange);
		}

		/// <summary>
		/// 修改资料成功后更新(昵称,性别,签名,联系方式,地址)
		/// </summary>
		public void modifyUserInfo(string strNickName, int nSex, string strComment, string strContact, string strAddress)
		{
			bool bNameChange = strNickName != null && strNickName != m_strNickName;
			if (bNameChange)
			{
				m_strNickName = strNickName;
			}

			// The stored birthday and age are passed back unchanged, so this overload can change
			// only sex, comment, contact and address. Its sex and detail events fire before
			// kNameChange.
			modifyUserInfo(nSex, strComment, strContact, strAddress, m_strBirth, m_nAge);

			if (bNameChange)
			{
				notifyUserInfoChange(UserInfoEvent.kNameChange);
			}
		}

		/// <summary>
		/// 修改资料成功后更新(性别,签名,联系方式,地址,生日,年龄)
		/// </summary>
		public void modifyUserInfo(int nSex, string strComment, string strContact, string strAddress, string strBirth, int nAge)
		{
			// Sex is always assigned, because an int has no "keep" value. The string arguments
			// below use null to mean "keep the current value".
			bool bSexChange = nSex != m_nSex;
			m_nSex = nSex;

			bool bDetailChange = false;
			if (strComment != null && strComment != m_strComment)
			{
				m_strComment = strComment;
				bDetailChange = true;
			}
			if (strContact != null && strContact != m_strContact)
			{
				m_strContact = strContact;
				bDetailChange = true;
			}
			if (strAddress != null && strAddress != m_strAddress)
			{
				m_strAddress = strAddress;
				bDetailChange = true;
			}
			if (strBirth != null && strBirth != m_strBirth)
			{
				m_strBirth = strBirth;
				bDetailChange = true;
			}
			if (nAge != m_nAge)
			{
				m_nAge = nAge;
				bDetailChange = true;
			}

			// The detail screen is flagged for a redraw even when nothing changed.
			m_bNeedUpdateUserDetailInfo = true;

			if (bSexChange)
			{
				notifyUserInfoChange(UserInfoEvent.kSexChange);
			}
			if (bDetailChange)
			{
				notifyUserInfoChange(UserInfoEvent.kDetailInfoChange);
			}
		}

		public bool isBoy()
		{
			// Only a sex of 1 counts as male; any other value returns false.
			return m_nSex == 1;
		}

		public int getUserAge()
		{
			return m_nAge;
		}

		public string getComment()
		{
			return m_strComment;
		}

		public string getContact()
		{
			return m_strContact;
		}

		public string getAddress()
		{
			return m_strAddress;
		}

		/// <summary>
		/// 生日 "yyyy年M月d日", 未设置时为空
		/// </summary>
		public string getBirthString()
		{
			string[] arrBirth = splitBirth();
			// Also returns empty when the age is 0 or less, even if the birth date itself parses.
			if (arrBirth == null || m_nAge <= 0)
			{
				return string.Empty;
			}

			// For example "2001-03-09" gives "2001年3月9日".
			return string.Format("{0}年{1}月{2}日", arrBirth[0], arrBirth[1], arrBirth[2]);
		}

		public string getBirthYear()
		{
			string[] arrBirth = splitBirth();
			return arrBirth == null ? string.Empty : arrBirth[0];
		}

		public string getBirthMonth()
		{
			string[] arrBirth = splitBirth();
			return arrBirth == null ? string.Empty : arrBirth[1];
		}

		public string getBirthDay()
		{
			string[] arrBirth = splitBirth();
			return arrBirth == null ? string.Empty : arrBirth[2];
		}

		// 生日拆成 年,月,日 (不带前导0), 格式不对时为null
		private string[] splitBirth()
		{
			if (string.IsNullOrEmpty(m_strBirth))
			{
				return null;
			}

			// Split on '-'. Parts after the third are ignored, and fewer than three parts returns
			// null.
			string[] arrValue = m_strBirth.Split('-');
			if (arrValue.Length < 3)
			{
				return null;
			}

			string[] arrBirth = new string[3];
			for (int i = 0; i < 3; i++)
			{
				int nValue;
				if (!int.TryParse(arrValue[i].Trim(), out nValue))
				{
					return null;
				}
				// The round trip through int drops leading zeros, so "03" becomes "3". Any part
				// that is not a number makes the whole result null.
				arrBirth[i] = nValue.ToString();
			}

			return arrBirth;
		}

		public DateTime getRegisterTime()
		{
			return m_dtRegisterTime;
		}

		public string getUserIconUrl()
		{
			return m_strIconUrl;
		}

		/// <summary>
		/// 头像的本地缓存文件
		/// </summary>
		public string getUserTexture()
		{
			return m_strUserTexture;
		}

		public void setUserTexture(string strTexture)
		{
			// Null is stored as the empty string, so getUserTexture never returns null after this
			// call.
			m_strUserTexture = strTexture ?? string.Empty;
		}

		/// <summary>
		/// 按性别的默认头像资源
		/// </summary>
		public string getDefTexture()
		{
			// For example a sex of 0 gives "common/user_0".
			return string.Format("common/user_{0}", m_nSex);
		}

		#endregion

		#region 财产

		public long getGoldCoinsCarry()
		{
			return m_lGoldCoinsCarry;
		}

		public void setGoldCoinsCarry(long lGold)
		{
			// Like the other setters in this region, it notifies kGoldChange only when the value
			// really changes.
			if (lGold == m_lGoldCoinsCarry)
			{
				return;
			}

			m_lGoldCoinsCarry = lGold;
			notifyUserInfoChange(UserInfoEvent.kGoldChange);
		}

		public long getGoldCoinsStore()
		{
			return m_lGoldCoinsStore;
		}

		/// <summary>
		/// 钱包金币增减, 存入为正, 取出为负
		/// </summary>
		public void modifyGoldCoinsStore(long lGold)
		{
			// Takes a delta rather than a new total. For example a wallet of 500 and a call with
			// -200 leaves 300. A zero delta returns without any event.
			if (lGold == 0)
			{
				return;
			}

			m_lGoldCoinsStore += lGold;
			notifyUserInfoChange(UserInfoEvent.kGoldChange);
		}

		public long getCrystals()
		{
			return m_lCrystals;
		}

		public void setCrystals(long lCrystals)
		{
			if (lCrystals == m_lCrystals)
			{
				return;
			}

			m_lCrystals = lCrystals;
			// Crystals and points share kGoldChange with gold, so the same listeners redraw for
			// all of them.
			notifyUserInfoChange(UserInfoEvent.kGoldChange);
		}

		public long getPoints()
		{
			return m_lPoints;
		}

		public void setPoints(long lPoints)
		{
			if (lPoints == m_lPoints)
			{
				return;
			}

			m_lPoints = lPoints;
			notifyUserInfoChange(UserInfoEvent.kGoldChange);
		}

		public long getCharms()
		{
			return m_lCharms;
		}

		public void setCharms(long lCharms)
		{
			if (lCharms == m_lCharms)
			{
				return;
			}

			m_lCharms = lCharms;
			notifyUserInfoChange(UserInfoEvent.kCharmChange);
		}

		/// <summary>
		/// 聚宝盆剩余天数
		/// </summary>
		public int Days
		{
			get { return m_nDays; }
			// Plain storage with no event; the same holds for GetGoldMineDaysTime below.
			set { m_nDays = value; }
		}

		/// <summary>
		/// 聚宝盆天数最后扣减的日期
		/// </summary>
		public string GetGoldMineDaysTime
		{
			get { return m_strGoldMineDaysTime; }
			set { m_strGoldMineDaysTime = value; }
		}

		/// <summary>
		/// 每天破产保护金币发放次数
		/// </summary>
		public int getProtectTimes()
		{
			return m_nProtectTimes;
		}

		#endregion

		#region VIP

		public int getVipLevel()
		{
			return m_nVipLevel;
		}

		public void setVipLevel(int nLevel)
		{
			if (nLevel == m_nVipLevel)
			{
				return;
			}

			m_nVipLevel = nLevel;
			notifyUserInfoChange(UserInfoEvent.kVipLevelChange);
		}

		/// <summary>
		/// 用户等级, 即VIP等级
		/// </summary>
		public int getUserLevel()
		{
			return m_nVipLevel;
		}

		/// <summary>
		/// 升到下一VIP等级还需充值的金额(元)
		/// </summary>
		public long getVipMoney()
		{
			return m_lVipMoney;
		}

		/// <summary>
		/// 累计充值金额(元)
		/// </summary>
		public long getPayMoney()
		{
			return m_lPayMoney;
		}

		/// <summary>
		/// 当前VIP等级到下一级的充值进度 0~1
		/// </summary>
		public float getVipPrecent()
		{
			if (m_lVipMoney <= 0)
			{
				// With nothing left to pay, the bar shows full for any VIP member and empty for
				// level 0.
				return m_nVipLevel > 0 ? 1f : 0f;
			}

			long lTotal = m_lPayMoney + m_lVipMoney;
			// For example 30 yuan paid and 70 still needed gives 30 / 100 = 0.3. The Clamp01 keeps
			// the result between 0 and 1.
			return Mathf.Clamp01((float)m_lPayMoney / lTotal);
		}

		/// <summary>
		/// 当前VIP等级的钱包上限(万金币)
		/// </summary>
		public long getBankLimit()
		{
			return getBankLimit(m_nVipLevel);
		}

		/// <summary>
		/// 指定VIP等级的钱包上限(万金币), 读配置表 vip
		/// </summary>
		public long getBankLimit(int nVipLevel)
		{
			long lLimit = 0;
			// The level is formatted into the SQL text as an integer.
			string strSql = string.Format("select bank_limit from vip where vip_level={0}", nVipLevel);
			// The callback writes into the captured local variable. The method returns whatever
			// value it holds once QueryTask returns, which is 0 when there is no row or the read
			// fails.
			YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
			{
				if (sdr != null && sdr.Read())
				{
					try
					{
						lLimit = sdr.GetInt64(0);
					}
					catch (Exception e)
					{
						// A failed read is logged, and the limit stays 0.
						YZDebug.Log("query vip bank_limit failed!\n" + e.ToString());
					}
				}
			});

			return lLimit;
		}

		/// <summary>
		/// 指定VIP等级的好友上限, 读配置表 vip
		/// </summary>
		public int getFriendLimit(int nVipLevel)
		{
			int nLimit = 0;
			string strSql = string.Format("select friend_limit from vip where vip_level={0}", nVipLevel);
			// Works the same way as getBankLimit, but reads friend_limit as an int.
			YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
			{
				if (sdr != null && sdr.Read())
				{
					try
					{
						nLimit = sdr.GetInt32(0);
					}
					catch (Exception e)
					{
						YZDebug.Log("query vip friend_limit failed!\n" + e.ToString());
					}
				}
			});

			return nLimit;
		}

		#endregion

		#region 等级与战绩

		/// <summary>Game level n from 5*n*(n-1) games played.</summary>
		public int getUserLevel(long lWin, long lLose)
		{
			// Negative counts are treated as 0.
			long lTotal = Math.Max(0L, lWin) + Math.Max(0L, lLose);
			int nLevel = 1;
			// Level n+1 is reached at 5·(n+1)·n games, so level 2 needs 10 games, level 3 needs 30
			// and level 4 needs 60, up to level 24 at most. For example 45 games: 45 ≥ 10 gives 2,
			// 45 ≥ 30 gives 3, and 45 < 60 stops at 3.
			while (nLevel < MAX_GAME_LEVEL && lTotal >= 5L * (nLevel + 1) * nLevel)
			{
				nLevel++;
			}

			return nLevel;
		}

		/// <summary>
		/// 游戏等级(按总局数)
		/// </summary>
		public int getLevel(long lWin, long lLose)
		{
			return getUserLevel(lWin, lLose);
		}

		/// <summary>
		/// 自己的游戏等级
		/// </summary>
		public int getGameLevel()
		{
			return getUserLevel(m_lWinTimes, m_lLoseTimes);
		}

		/// <summary>
		/// 技巧等级(按胜场) 0~10
		/// </summary>
		public int getSkillLevel(long lWin)
		{
			int nLevel = 0;
			// The level is the number of thresholds met, counted in order. 0 wins gives 0, 35 wins
			// gives 3 (1, 10 and 30 are met), and 1500 or more gives 10.
			while (nLevel < SKILL_LEVEL_WINS.Length && lWin >= SKILL_LEVEL_WINS[nLevel])
			{
				nLevel++;
			}

			return nLevel;
		}

		/// <summary>
		/// 自己的技巧等级
		/// </summary>
		public int getSkillLevel()
		{
			return getSkillLevel(m_lWinTimes);
		}

		/// <summary>
		/// 财富等级(按携带+钱包金币) 1~10
		/// </summary>
		public int getWealthLevel(long lWealth)
		{
			int nLevel = 1;
			// Starts at 1 and skips the table's first entry of 0. For example 150000 gold meets
			// 10000 and 100000, giving 3; 1000000000 or more gives 10.
			while (nLevel < WEALTH_LEVEL_GOLD.Length && lWealth >= WEALTH_LEVEL_GOLD[nLevel])
			{
				nLevel++;
			}

			return nLevel;
		}

		/// <summary>
		/// 财富等级(按携带+钱包金币)
		/// </summary>
		public int getlWealthLevel(long lWealth)
		{
			return getWealthLevel(lWealth);
		}

		/// <summary>
		/// 自己的财富等级
		/// </summary>
		public int getWealthLevel()
		{
			return getWealthLevel(m_lGoldCoinsCarry + m_lGoldCoinsStore);
		}

		/// <summary>No name is shown for a wealth level: always the empty string.</summary>
		public string getWealthName(int nLevel)
		{
			return string.Empty;
		}

		/// <summary>
		/// 财富等级的名称
		/// </summary>
		public string getlWealthName(int nLevel)
		{
			return getWealthName(nLevel);
		}

		/// <summary>
		/// 自己财富等级的名称
		/// </summary>
		public string getWealthLevelName()
		{
			return getWealthName(getWealthLevel());
		}

		/// <summary>
		/// 战绩 "胜率%(x胜/y负)"
		/// </summary>
		public string getRecordString()
		{
			long lTotal = m_lWinTimes + m_lLoseTimes;
			// No games shows 100%. Integer division truncates, so 2 wins and 1 loss shows 66%.
			int nRate = lTotal == 0 ? 100 : (int)(m_lWinTimes * 100 / lTotal);
			return string.Format("{0}%({1}胜/{2}负)", nRate, m_lWinTimes, m_lLoseTimes);
		}

		public void incrWinTimes()
		{
			// Changes the count without raising an event and without setting the redraw flag.
			m_lWinTimes++;
		}

		public void incrLoseTimes()
		{
			m_lLoseTimes++;
		}

		public int[] getMaxCard()
		{
			return m_arrMaxCard;
		}

		public void setMaxCard(int[] arrMaxCard)
		{
			if (arrMaxCard == null)
			{
				return;
			}

			// The values are copied into a new array of length 3 padded with -1, so later changes
			// to the caller's array do not affect the stored one, and a longer array is cut to
			// three.
			int[] arrCard = { -1, -1, -1 };
			for (int i = 0; i < arrCard.Length && i < arrMaxCard.Length; i++)
			{
				arrCard[i] = arrMaxCard[i];
			}
			m_arrMaxCard = arrCard;
		}

		/// <summary>Every rank is shown in white.</summary>
		public Color getRankColor(int nRank)
		{
			return Color.white;
		}

		/// <summary>
		/// 比赛最好名次, 0为没有名次
		/// </summary>
		public int getGameRankNumber()
		{
			return m_nGameRankNumber;
		}

		public void setGameRankNumber(int nRank)
		{
			m_nGameRankNumber = nRank;
		}

		public int getPlayGameNumber()
		{
			return m_nPlayGameNumber;
		}

		public void setPlayGameNumber(int nNumber)
		{
			m_nPlayGameNumber = nNumber;
		}

		/// <summary>
		/// 奖章数量, nType: 0铜 1银 2金
		/// </summary>
		public int getMedalNum(int nType)
		{
			// An out-of-range type returns 0 instead of throwing.
			if (nType < 0 || nType >= MEDAL_TYPE_COUNT)
			{
				return 0;
			}

			return m_arrMedalNum[nType];
		}

		public void setMedalNum(int nType, int nNum)
		{
			// Out-of-range types and unchanged counts are ignored without raising an event.
			if (nType < 0 || nType >= MEDAL_TYPE_COUNT || m_arrMedalNum[nType] == nNum)
			{
				return;
			}

			m_arrMedalNum[nType] = nNum;
			notifyUserInfoChange(UserInfoEvent.kMedalNumChange);
		}

		#endregion

		#region 座驾

		/// <summary>
		/// 当前装备的座驾ID, 0为没有
		/// </summary>
		public int getCurrentDriver()
		{
			return m_nCurrentDriver;
		}

		public void setCurrentDriver(long lDriverID)
		{
			m_nCurrentDriver = (int)lDriverID;
		}

		/// <summary>
		/// 当前装备的座驾类型ID, 0为没有
		/// </summary>
		public int getCurrentDriverSortID()
		{
			return m_nCurrentDriverSortID;
		}

		public void setCurrentDriverSotrID(int nSortID)
		{
			m_nCurrentDriverSortID = nSortID;
		}

		#endregion

		#region 家族

		public long getFamilyID()
		{
			return m_lFamilyID;
		}

		public void setFamilyID(long lFamilyID)
		{
			// Notifies kFamilyIDChange only when the ID differs, the same rule
			// updateUserInfoByJson follows for "fid".
			if (lFamilyID == m_lFamilyID)
			{
				return;
			}

			m_lFamilyID = lFamilyID;
			notifyUserInfoChange(UserInfoEvent.kFamilyIDChange);
		}

		/// <summary>
		/// 家族中的身份
		/// </summary>
		public int getFamilyStatus()
		{
			return m_nFamilyStatus;
		}

		public void setFamilyStatus(int nStatus)
		{
			m_nFamilyStatus = nStatus;
		}

		/// <summary>
		/// 以枚举值设置家族中的身份
		/// </summary>
		public void setFamilyStatus(Enum eStatus)
		{
			// Convert.ToInt32 reads the enum's underlying value; the status itself raises no
			// event.
			setFamilyStatus(Convert.ToInt32(eStatus));
		}

		/// <summary>
		/// 家族申请状态: 代码中没有读它的地方, 不用保存
		/// </summary>
		public void setFamilyApplicationStatus(int nStatus)
		{
		}

		public string getFamilyNotice()
		{
			return m_strFamilyNotice;
		}

		public void setFamilyNotice(string strNotice)
		{
			// Null is treated as empty, so clearing a notice that is already empty raises no
			// event.
			strNotice = strNotice ?? string.Empty;
			if (strNotice == m_strFamilyNotice)
			{
				return;
			}

			m_strFamilyNotice = strNotice;
			notifyUserInfoChange(UserInfoEvent.kFamilyNoticeChange);
		}

		/// <summary>
		/// 今日已捐献的家族荣誉
		/// </summary>
		public int getDonateHonour()
		{
			return m_nDonateHonour;
		}

		public void setDonateHonour(int nHonour)
		{
			m_nDonateHonour = nHonour;
		}

		/// <summary>
		/// 历史捐献的家族荣誉
		/// </summary>
		public long getHistoryHonour()
		{
			return m_lHistoryHonour;
		}

		public void setHistoryHonour(long lHonour)
		{
			m_lHistoryHonour = lHonour;
		}

		#endregion

		#region 房间

		/// <summary>
		/// 房间配置, 没有配置时为null
		/// </summary>
		public RoomInfo getRoomInfo(int nRoomType)
		{
			RoomInfo info = null;
			// When the room is unknown, TryGetValue leaves info null, and null is returned.
			m_dictRoomInfo.TryGetValue(nRoomType, out info);
			return info;
		}

		#endregion

		#region 用户详细信息界面刷新

		/// <summary>
		/// 标记用户详细信息界面需要刷新
		/// </summary>
		public void waitForUpdateAllUserInfo()
		{
			// Callers use this to force a redraw of the detail screen outside the usual server
			// updates.
			m_bNeedUpdateUserDetailInfo = true;
		}

		public bool isNeedUpdateUserDetailInfo()
		{
			return m_bNeedUpdateUserDetailInfo;
		}

		public void finishedUpdateUserDetailInfo()
		{
			// The screen calls this after it redraws, so the next edit or server update sets the
			// flag again.
			m_bNeedUpdateUserDetailInfo = false;
		}

		#endregion
	}
}
