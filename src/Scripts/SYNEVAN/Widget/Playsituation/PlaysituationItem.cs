using UnityEngine;
using YZSocket;
using LitJson;

namespace SYNEVAN
{
	//战局列表的实体类
	public class PlaysituationItem
	{
		/// <summary>
		/// 手牌1
		/// </summary>
		public int HandPoker1;
		/// <summary>
		/// 手牌2
		/// </summary>
		public int HandPoker2;
		/// <summary>
		/// 手牌3
		/// </summary>
		public int HandPoker3;
		/// <summary>
		/// 手牌1点数
		/// </summary>
		public string PokerNumber1;
		/// <summary>
		/// 手牌2点数
		/// </summary>
		public string PokerNumber2;
		/// <summary>
		/// 手牌3点数
		/// </summary>
		public string PokerNumber3;
		/// <summary>
		/// 牌回案类型
		/// </summary>
		public int Handpatterns;
		/// <summary>
		/// 使用金额
		/// </summary>
		public int m_useMoney;
		/// <summary>
		/// 是否希看
		/// </summary>
		public bool bIslook;
	}
}
