/*
 * Maps numeric result codes and string keys to user-facing message text held in one in-memory
 * dictionary. The dictionary is filled once, when getInstance first creates the shared instance,
 * so every lookup goes through getInstance. getErrorInfo turns a code into a key of the form
 * ERROR_CODE_n and hands it to getInfo. Both getInfo overloads fall back to the ERROR_CODE_0 entry
 * when a key is absent, so callers always get a string instead of an exception.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InfoMgr 
{
	/// <summary>
	/// Key-to-message table; it is written only by initInfo and read by both getInfo overloads, so
	/// its contents stay fixed after the first getInstance call.
	/// </summary>
	private Dictionary<string,string>	m_dictInfo = new Dictionary<string, string>();

	/// <summary>
	/// Shared instance created lazily by getInstance; it stays null until the first call.
	/// </summary>
	private static InfoMgr _instance = null;
	
	public static InfoMgr getInstance()
	{
		// The null check makes construction and initInfo run only on the first call, so the table
		// is filled exactly once and later calls reuse it.
		if( _instance == null )
		{
			_instance = new InfoMgr();
			// initInfo must run before the instance is returned, because getInfo reads
			// ERROR_CODE_0 as its fallback and that key exists only after this call.
			_instance.initInfo();
		}

		return _instance;
	}

	//获取错误码
	public string getErrorInfo( int nCode )
	{
		// Builds the key from the decimal form of the code, keeping the minus sign. For example,
		// -93 becomes "ERROR_CODE_-93", which has an entry. A code with no entry, such as 5 or
		// -116, falls through to the ERROR_CODE_0 text.
		return getInfo(string.Format("ERROR_CODE_{0}", nCode));
	}
	
	public string getInfo( string strKey )
	{
		// ContainsKey is checked before indexing because the dictionary indexer throws
		// KeyNotFoundException for an absent key.
		if( m_dictInfo.ContainsKey( strKey ) )
		{
			return m_dictInfo[strKey];
		}
		
		// Every unknown key returns the same ERROR_CODE_0 message, so a caller cannot tell a
		// missing key from a real code-0 result by the text alone.
		return m_dictInfo["ERROR_CODE_0"];
	}

	/// <summary>
	/// Returns the message with args substituted into its {0}-style placeholders. A call with only
	/// one string argument binds to the overload above, not to this one.
	/// </summary>
	public string getInfo(String strKey, params object[] args)
	{
		if(m_dictInfo.ContainsKey(strKey))
		{
			// string.Format throws FormatException if the stored text has a placeholder index at
			// or beyond args.Length. Extra args beyond the placeholders are ignored, so a text
			// with no placeholders comes back unchanged.
			return string.Format(m_dictInfo[strKey], args);
		}
		
		// The fallback text is returned without formatting, so args have no effect when the key is
		// missing.
		return m_dictInfo["ERROR_CODE_0"];

	}

	/// <summary>
	/// Fills the table once, from getInstance. Dictionary.Add throws ArgumentException on a
	/// duplicate key, so each key added here must be unique, although several keys may share the
	/// same text.
	/// </summary>
	private void initInfo()
	{
		// This entry must stay, because both getInfo overloads index ERROR_CODE_0 directly as
		// their fallback and would throw without it.
		m_dictInfo.Add("ERROR_CODE_0"			, "操作失败，请稍后再试!"				);
		m_dictInfo.Add("ERROR_CODE_-1"			, "操作失败，请稍后再试!(-1)"			);
		m_dictInfo.Add("ERROR_CODE_-2"			, "操作失败，请稍后再试!(-2)"			);
		m_dictInfo.Add("ERROR_CODE_-3"			, "登录校验失败"						);
		m_dictInfo.Add("ERROR_CODE_-92"			, "奖章不足"							);
		m_dictInfo.Add("ERROR_CODE_-93"			, "金币不足"							);
		m_dictInfo.Add("ERROR_CODE_-94"			, "金币不足加入房间"							);
		m_dictInfo.Add("ERROR_CODE_-95"			, "金币太多"							);
		m_dictInfo.Add("ERROR_CODE_-96"			, "魅力值不足"						);
		m_dictInfo.Add("ERROR_CODE_-97"			, "积分不足"							);
		m_dictInfo.Add("ERROR_CODE_-98"			, "黄钻不足"							);
		m_dictInfo.Add("ERROR_CODE_-99"			, "金币不足"							);
		m_dictInfo.Add("ERROR_CODE_-100"		, "游戏场景不存在"					);
		m_dictInfo.Add("ERROR_CODE_-101"		, "用户不在比赛中"					);
		m_dictInfo.Add("ERROR_CODE_-102"		, "用户没有参与游戏"					);
		m_dictInfo.Add("ERROR_CODE_-103"		, "下注失败，索引无效"				);
		m_dictInfo.Add("ERROR_CODE_-104"		, "下注失败，没有进行游戏，或者已放弃游戏");
		m_dictInfo.Add("ERROR_CODE_-105"		, "全压失败,用户数大于2"				);
		m_dictInfo.Add("ERROR_CODE_-106"		, "用户不在游戏中"					);
		m_dictInfo.Add("ERROR_CODE_-107"		, "游戏已经开始，准备失败"			);
		m_dictInfo.Add("ERROR_CODE_-108"		, "用户不在游戏中"					);
		m_dictInfo.Add("ERROR_CODE_-109"		, "用户未进行游戏或已经放弃"			);
		m_dictInfo.Add("ERROR_CODE_-110"		, "游戏已经超过预定时间，自动关闭"		);
		m_dictInfo.Add("ERROR_CODE_-111"		, "游戏人数已满"						);
		m_dictInfo.Add("ERROR_CODE_-112"		, "银行金币不足"						);
		m_dictInfo.Add("ERROR_CODE_-113"		, "银行金币已满"						);
		m_dictInfo.Add("ERROR_CODE_-114"		, "礼物不存在"						);
		m_dictInfo.Add("ERROR_CODE_-115"		, "礼物数量有误"						);
		m_dictInfo.Add("ERROR_CODE_-117"		, "不在游戏中"						);
        // The numeric suffix must match getErrorInfo's formatting exactly, with no padding or
        // spaces, or the lookup falls back to ERROR_CODE_0.
        m_dictInfo.Add("ERROR_CODE_-118", "未达到轮数，不能必牌");
        m_dictInfo.Add("ERROR_CODE_-119", "用户使用道具,无法比牌");
        m_dictInfo.Add("ERROR_CODE_-120", "未轮到用户下注");
        m_dictInfo.Add("ERROR_CODE_-121", "vip等级太低");
        m_dictInfo.Add("ERROR_CODE_-122", "游戏未开始");
        m_dictInfo.Add("ERROR_CODE_-124", "游戏已关闭");
		m_dictInfo.Add("ERROR_CODE_-125"		, "禁止换场"						);
		m_dictInfo.Add("ERROR_CODE_-126"		, "没有参与游戏"						);
		m_dictInfo.Add("ERROR_CODE_-127"		, "对方没有看牌"						);
		m_dictInfo.Add("ERROR_CODE_-128"		, "比赛已开始"						);
		m_dictInfo.Add("ERROR_CODE_-130"		, "正在操作中"						);
		m_dictInfo.Add("ERROR_CODE_-131"		, "玩家正在操作中"					);
		m_dictInfo.Add("ERROR_CODE_-200"		, "今日已领取过奖励"					);
		
		m_dictInfo.Add("ERROR_CODE_-201"		, "已出售"							);
		m_dictInfo.Add("ERROR_CODE_-202"		, "信息不存在"				    	);
		m_dictInfo.Add("ERROR_CODE_-203"		, "已下架"							);
		m_dictInfo.Add("ERROR_CODE_-204"		, "已过期"							);
		m_dictInfo.Add("ERROR_CODE_-205"		, "商品不存在"						);
		m_dictInfo.Add("ERROR_CODE_-206"		, "坐驾已拥有，不能重复购买"			);
		m_dictInfo.Add("ERROR_CODE_-207"		, "坐驾已拥有，不能重复购买"			);
		m_dictInfo.Add("ERROR_CODE_-208"		, "排行数据未生成"					);
		m_dictInfo.Add("ERROR_CODE_-209"		, "今日已领取过奖励"					);
		m_dictInfo.Add("ERROR_CODE_-210"		, "非法领取礼物"						);
		m_dictInfo.Add("ERROR_CODE_-211"		, "没有礼物可以领取"					);
		m_dictInfo.Add("ERROR_CODE_-212"		, "礼物领取失败"						);
		m_dictInfo.Add("ERROR_CODE_-213"		, "礼包重复领取"						);
		// The digits inside this message are part of the display text; none of the messages here
		// contain braces, so formatting through the params overload leaves them as they are.
		m_dictInfo.Add("ERROR_CODE_-220"		, "3天内玩牌局数低于20局，无法领取登录奖励" );
		m_dictInfo.Add("ERROR_CODE_-221"		, "渠道版本为空"						);

		m_dictInfo.Add("ERROR_CODE_-300"		, "道具不存在"						);
		m_dictInfo.Add("ERROR_CODE_-301"		, "换牌失败，索引错误"				);
		m_dictInfo.Add("ERROR_CODE_-302"		, "换牌失败，超出次数"				);
		m_dictInfo.Add("ERROR_CODE_-303"		, "使用道具失败，超出次数"			);
		m_dictInfo.Add("ERROR_CODE_-304"		, "换牌失败，超出次数"				);
		m_dictInfo.Add("ERROR_CODE_-305"		, "不能使用道具"						);
		m_dictInfo.Add("ERROR_CODE_-306"		, "道具不足"							);
		m_dictInfo.Add("ERROR_CODE_-307"		, "已被禁言"							);
		
		m_dictInfo.Add("ERROR_CODE_-400"		, "任务不存在"						);
		m_dictInfo.Add("ERROR_CODE_-401"		, "未达到领取条件"					);
		m_dictInfo.Add("ERROR_CODE_-402"		, "已领取过"							);
		m_dictInfo.Add("ERROR_CODE_-403"		, "彩票功能已关闭"					);
		m_dictInfo.Add("ERROR_CODE_-404"		, "还未开启,暂时无法押注"		);

		
		m_dictInfo.Add("ERROR_CODE_-410"		, "抽奖功能已关闭"					);
		m_dictInfo.Add("ERROR_CODE_-411"		, "未中奖"							);

		
		m_dictInfo.Add("ERROR_CODE_-420"		, "今天已经评价"						);
		m_dictInfo.Add("ERROR_CODE_-421"		, "今日未服务"						);
		
		m_dictInfo.Add("ERROR_CODE_-500"		, "座驾不存在"						);
		m_dictInfo.Add("ERROR_CODE_-501"		, "无剩余座驾"						);
		m_dictInfo.Add("ERROR_CODE_-502"		, "座驾已拍出"						);
		m_dictInfo.Add("ERROR_CODE_-503"		, "竞价不能低于底价"					);
		m_dictInfo.Add("ERROR_CODE_-504"		, "竞价幅度不能低于一万"				);		
		m_dictInfo.Add("ERROR_CODE_-505"		, "底价不能大于一口价"				);		
		m_dictInfo.Add("ERROR_CODE_-506"		, "您已出过价"						);		

		m_dictInfo.Add("ERROR_CODE_-507"		, "赠送座驾失败"						);		
		
		m_dictInfo.Add("ERROR_CODE_-510"		, "已增加推广员"					);
		m_dictInfo.Add("ERROR_CODE_-511"		, "推广码错误"						);
		m_dictInfo.Add("ERROR_CODE_-512"		, "没有可领取的首次充值奖励"				);
		m_dictInfo.Add("ERROR_CODE_-513"		, "没有可领取的充值奖励"				);
		m_dictInfo.Add("ERROR_CODE_-514"		, "推广数量不足"						);
		m_dictInfo.Add("ERROR_CODE_-515"		, "推广数量错误"						);
		m_dictInfo.Add("ERROR_CODE_-516"		, "超过推广限额"						);
		m_dictInfo.Add("ERROR_CODE_-517"		, "已经聚宝盆领取奖励"				);
		m_dictInfo.Add("ERROR_CODE_-518"		, "非新用户无法绑定"					);
		m_dictInfo.Add("ERROR_CODE_-519"		, "没有购买聚宝盆"					);
		
		m_dictInfo.Add("ERROR_CODE_-550"		, "更新金币超时"						);
		m_dictInfo.Add("ERROR_CODE_-551"		, "游戏中不能存取金币"				);
		
		m_dictInfo.Add("ERROR_CODE_-600"		, "家族不存在"						);
		m_dictInfo.Add("ERROR_CODE_-601"		, "已申请其它家族"					);
		m_dictInfo.Add("ERROR_CODE_-602"		, "不能创建家族"						);
		m_dictInfo.Add("ERROR_CODE_-603"		, "不是VIP,不能申请家族"				);
		m_dictInfo.Add("ERROR_CODE_-604"		, "家族名重复"						);
		m_dictInfo.Add("ERROR_CODE_-605"		, "家族名非法"						);
		m_dictInfo.Add("ERROR_CODE_-606"		, "家族名过长"						);
		m_dictInfo.Add("ERROR_CODE_-607"		, "退出家族失败"						);
		m_dictInfo.Add("ERROR_CODE_-608"		, "前缀重复"							);
		m_dictInfo.Add("ERROR_CODE_-609"		, "已有家族"							);
		m_dictInfo.Add("ERROR_CODE_-610"		, "用户没有权限"						);
		m_dictInfo.Add("ERROR_CODE_-611"		, "宣言过长"							);
		m_dictInfo.Add("ERROR_CODE_-612"		, "前缀过长"							);
		m_dictInfo.Add("ERROR_CODE_-613"		, "家族已满"							);	
		m_dictInfo.Add("ERROR_CODE_-614"		, "家族申请无效"						);	
		m_dictInfo.Add("ERROR_CODE_-615"		, "用户没有家族"						);	
		m_dictInfo.Add("ERROR_CODE_-616"		, "今日不能再捐献"					);	
		m_dictInfo.Add("ERROR_CODE_-617"		, "荣誉点不够"						);	
		m_dictInfo.Add("ERROR_CODE_-618"		, "家族等级达到最高"					);	
		m_dictInfo.Add("ERROR_CODE_-619"		, "等级不够，暂未开放"				);	
		m_dictInfo.Add("ERROR_CODE_-620"		, "点数过大"							);	
		m_dictInfo.Add("ERROR_CODE_-621"		, "副族长已满"						);	
		m_dictInfo.Add("ERROR_CODE_-622"		, "副族长不是VIP6"					);	
		m_dictInfo.Add("ERROR_CODE_-623"		, "该用户不是副族长"					);	
		m_dictInfo.Add("ERROR_CODE_-624"		, "大飞机不够"						);	
		m_dictInfo.Add("ERROR_CODE_-625"		, "不能刷屏"							);	
		m_dictInfo.Add("ERROR_CODE_-626"		, "被族长禁言"						);	
		m_dictInfo.Add("ERROR_CODE_-627"		, "公告过长"							);
		m_dictInfo.Add("ERROR_CODE_-628"		, "招募关闭"							);
		m_dictInfo.Add("ERROR_CODE_-629"		, "没有成员"							);
		m_dictInfo.Add("ERROR_CODE_-630"		, "已加入其它家族"					);	
		m_dictInfo.Add("ERROR_CODE_-631"		, "用户不是该家族成员"				);	
		m_dictInfo.Add("ERROR_CODE_-632"		, "红包数额太小"						);
		m_dictInfo.Add("ERROR_CODE_-633"		, "今日发红包太多"					);
		m_dictInfo.Add("ERROR_CODE_-640"		, "没有抢到礼包"						);
		m_dictInfo.Add("ERROR_CODE_-641"		, "抢礼包太频繁"						);	
		m_dictInfo.Add("ERROR_CODE_-642"		, "抢礼包已关闭"						);	
		m_dictInfo.Add("ERROR_CODE_-643"		, "此功能只限于新手玩家"				);	
		
		m_dictInfo.Add("ERROR_CODE_-644"		, "未完成新手任务"					);	
		
		m_dictInfo.Add("ERROR_CODE_-650"		, "已赞过"							);	
		
		m_dictInfo.Add("ERROR_CODE_-1000"		, "已是朋友关系"						);
		m_dictInfo.Add("ERROR_CODE_-1001"		, "加好友送礼物错误");
		m_dictInfo.Add("ERROR_CODE_-1002"		, "输入的用户ID不存在");	
		m_dictInfo.Add("ERROR_CODE_-1003"		, "好友数量已达上限");	
		m_dictInfo.Add("ERROR_CODE_-1004"		, "昵称或性别不能为空");	
		m_dictInfo.Add("ERROR_CODE_-1005"		, "昵称或性别不能为空");	
		m_dictInfo.Add("ERROR_CODE_-1006"		, "无法发送私信,您不是对方的好友");	
		m_dictInfo.Add("ERROR_CODE_-1100"		, "昵称不能为空");	
		m_dictInfo.Add("ERROR_CODE_-1101"		, "昵称不能重复");	
		m_dictInfo.Add("ERROR_CODE_-1200"		, "仇人不能添加,您不是对方的好友");
		
		m_dictInfo.Add("ERROR_CODE_-1300"		, "未达到领取条件");	
		m_dictInfo.Add("ERROR_CODE_-1301"		, "用户不存在，请重新登录");
		m_dictInfo.Add("ERROR_CODE_-1302"		, "奖励已领取");	
		m_dictInfo.Add("ERROR_CODE_-1303"		, "用户没有绑定手机");
		
		m_dictInfo.Add("ERROR_CODE_-1401"		, "许愿树功能已关闭");	
		m_dictInfo.Add("ERROR_CODE_-1402"		, "不是同花顺用户");	
		m_dictInfo.Add("ERROR_CODE_-1403"		, "没有找到相关愿望信息");	
		m_dictInfo.Add("ERROR_CODE_-1404"		, "愿望已实现");
		m_dictInfo.Add("ERROR_CODE_-1405"		, "该愿望已过期");	
		
		m_dictInfo.Add("ERROR_CODE_-1500"		, "未抢到红包");
		m_dictInfo.Add("ERROR_CODE_-1501"		, "红包未开启");
		m_dictInfo.Add("ERROR_CODE_-1502"		, "红包已过期");
		m_dictInfo.Add("ERROR_CODE_-1503"		, "已抢过此红包");
		m_dictInfo.Add("ERROR_CODE_-1504"		, "抢红包失败");
		m_dictInfo.Add("ERROR_CODE_-1505"		, "红包发送失败");
		m_dictInfo.Add("ERROR_CODE_-1506"		, "当前有人在发红包");
		// New entries follow the same pattern. A key appended here becomes reachable through
		// getErrorInfo only if it uses the ERROR_CODE_ prefix and a decimal integer suffix.
		m_dictInfo.Add("ERROR_CODE_-1507"		, "不能抢自己的红包");
	}
}
