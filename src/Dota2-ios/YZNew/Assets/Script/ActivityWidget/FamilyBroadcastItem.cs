/*
 * Shows one broadcast as a list row. setItemInfo stores the data and activates the object, and
 * Unity's OnEnable then finds the label and widget once and sizes and fills them from that data.
 * setItemInfo must therefore come before the row is enabled. If the object is already active,
 * SetActive(true) does not rerun OnEnable, so the row keeps its old text.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class FamilyBroadcastItem : MonoBehaviour
    {
		UILabel labContent;
		UIWidget uiItem;
		
		FamilyBroadcastInfo m_oItemInfo;
		bool bInitControl = false; 

		void initControl()
		{
			labContent = Extends.findComponent<UILabel>(transform, "content");
			uiItem = transform.GetComponent<UIWidget>();
		}
		
		public void setItemInfo(FamilyBroadcastInfo oInfo)
		{
			m_oItemInfo = oInfo;
			
			gameObject.SetActive(true);
		}

		public System.DateTime getItemTime()
		{
			return m_oItemInfo.m_dtSend;
		}
		
		void OnEnable()
		{
			if(false == bInitControl)
			{
				initControl();
				bInitControl = true;
			}

			initUI();
		}
		
		void initUI()
		{
			string strContent = m_oItemInfo.m_strContent;
			Vector2 vctSize = UILabelAid.getLabelSize(1018, 2, 10, strContent);
			if(null != labContent)
			{
				labContent.width = (int)vctSize.x;
				labContent.height = (int)vctSize.y;
				labContent.text = strContent;
			}
			if(null != uiItem)
			{
				// The row height is the measured label height plus a fixed 17, so a 40-high label
				// gives a 57-high row.
				uiItem.height = 17 + (int)vctSize.y;
			}
		}
		
		void Start ()
		{

		}
		
		void Update ()
		{
		}
    }
}
