/*
 * Fills one list row from a PlaysituationItem: the three card sprites become "poker" plus the
 * stored index, the face labels are copied, the amount is formatted with ToGold, one of isLook or
 * notLook is shown, and the pattern code is turned into a name. The caller's GameObject is kept in
 * eventListener.
 */
using UnityEngine;
using YZSocket;
using LitJson;

namespace SYNEVAN
{
	/// <summary>
	/// 控制战局信息
	/// </summary>
	public class PlaysituationInfoMgr : MonoBehaviour
	{
		//参加此局
		public GameObject isLook;

		//不参加此局
		public GameObject notLook;
		/// <summary>
		/// 手牌1
		/// </summary>
		public UISprite HandPoker1;
		/// <summary>
		/// 手牌2
		/// </summary>
		public UISprite HandPoker2;
		/// <summary>
		/// 手牌3
		/// </summary>
		public UISprite HandPoker3;
		/// <summary>
		/// 手牌1点数
		/// </summary>
		public UILabel PokerNumber1;
		/// <summary>
		/// 手牌2点数
		/// </summary>
		public UILabel PokerNumber2;
		/// <summary>
		/// 手牌3点数
		/// </summary>
		public UILabel PokerNumber3;
		/// <summary>
		/// 牌回案类型
		/// </summary>
		public UILabel Handpatterns;
		/// <summary>
		/// 使用金额
		/// </summary>
		public UILabel useMoney;

		private PlaysituationItem m_oItemInfo;
		//点击事件的监听
		public GameObject eventListener;

		void Start ()
		{
		
		}

	
		/// <summary>
		/// A null item returns before the row is activated; useMoney, isLook, notLook and
		/// Handpatterns have no null checks and must be assigned.
		/// </summary>
		public void setPlaysituationInfo (PlaysituationItem item, GameObject listener)
		{
			if (item == null) {
				return;
			}
			gameObject.SetActive (true);
			m_oItemInfo = item;

			if (null != HandPoker1) {
				// For example, an index of 2 selects the sprite "poker2".
				HandPoker1.spriteName = "poker" + m_oItemInfo.HandPoker1.ToString ();
			}
			if (null != HandPoker2) {
				HandPoker2.spriteName = "poker" + m_oItemInfo.HandPoker2.ToString ();
			}
			if (null != HandPoker3) {
				HandPoker3.spriteName = "poker" + m_oItemInfo.HandPoker3.ToString ();
			}
			if (null != PokerNumber1) {
				PokerNumber1.text = m_oItemInfo.PokerNumber1;
			}
			if (null != PokerNumber2) {
				PokerNumber2.text = m_oItemInfo.PokerNumber2;
			}
			if (null != PokerNumber3) {
				PokerNumber3.text = m_oItemInfo.PokerNumber3;
			}
			useMoney.text = item.m_useMoney.ToGold ();

			isLook.SetActive (m_oItemInfo.bIslook);
			notLook.SetActive (!m_oItemInfo.bIslook);

			// Codes 5 to 10 have names; any other code leaves the label's existing text unchanged.
			switch (m_oItemInfo.Handpatterns) {
			case 10:
				Handpatterns.text = "豹子";
				break;
			case 9:
				Handpatterns.text = "同花顺";
				break;
			case 8:
				Handpatterns.text = "金花";
				break;
			case 7:
				Handpatterns.text = "顺子";
				break;
			case 6:
				Handpatterns.text = "对子";
				break;
			case 5:
				Handpatterns.text = "单张";
				break;
			default:
				break;
			}


			eventListener = listener;
		}
	}
}
