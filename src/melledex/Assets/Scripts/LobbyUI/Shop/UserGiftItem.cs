/*
 * Displays one gift slot. Awake finds the "icon", "default" and "num" children. Each enable resets
 * the slot, setting the count label to "0" and clearing the stored id and count. setGiftItemInfo
 * then either fills the slot with a sprite name and count or, for a zero count, resets it.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class UserGiftItem : MonoBehaviour
	{
		private Transform spriteGift = null;
		private Transform spriteNone = null;
		private Transform labNum = null;

		private int m_nID = 0;
		private int m_nNum = 0;
		// Use this for initialization
		void Awake()
		{
			if (spriteGift == null) {
				spriteGift = transform.FindChild("icon");
			}

			if (spriteNone == null) {
				spriteNone = transform.FindChild("default");
			}

			if (labNum == null) {
				labNum = transform.FindChild("num");
			}
		}
		
		void resetItem()
		{
			if (spriteGift != null) {
			}

			if (spriteNone != null) {
			}

			if (labNum != null) {
				labNum.GetComponent<UILabel>().text = "0";
			}

			m_nID = 0;
			m_nNum = 0;
		}
		
		void OnEnable()
		{
			resetItem ();
		}

		void Start()
		{
		
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}

		public void setGiftItemInfo(int nID, int nNum)
		{
			m_nID = nID;
			m_nNum = nNum;

			// A zero count resets the slot instead of showing an icon, so the id just stored is
			// cleared again.
			if (m_nNum == 0) {
				resetItem ();
				return;
			}

			// For example, id 3 with count 5 sets the sprite name to gift3 and the label to "5".
			string strIconName = string.Format("gift{0}",nID);

			if (spriteGift != null) {
				spriteGift.GetComponent<UISprite>().spriteName = strIconName;
			}

			if (spriteNone != null) {
			}
			
			if (labNum != null) {
				labNum.GetComponent<UILabel>().text = nNum.ToString();
			}
		}
	}

}
