/*
 * Shows one broadcast's text on a child label named "info" and keeps its broadcast ID, which
 * sorting code reads to order entries; Awake caches the label, then each setBroadcastInfo call
 * stores the data and refreshes the display.
 */
using SYNEVAN;
using UnityEngine;

namespace SYNEVAN
{	
	/// <summary>
	/// 广播的数据信息 UI 的显示类
	/// </summary>
	public class BroadcastInfoMgr : MonoBehaviour
	{
		//显示区域对象
		private Transform labInfo;
		public long m_nID; //广播ID
		private string m_strInfo; //广播信息

		// Use this for initialization
		void Start ()
		{
		}

        void Awake()
        {
            if (labInfo == null)
            {
                // Looked up once here; if no child is named "info", labInfo stays null and
                // updateUI leaves the text unchanged.
                labInfo = this.transform.FindChild("info");
            }
        }
		void Update ()
	    {	
			
		}
        //设置广播显示信息
		public void setBroadcastInfo(long nID,string strInfo)
		{
				m_nID = nID;
				m_strInfo = strInfo;
				updateUI ();
		}
		private void updateUI()
		{
			if (labInfo != null) {				
				    labInfo.GetComponent<UILabel>().text = m_strInfo;
			}		
		    UISprite back = this.gameObject.GetComponent<UISprite>();
            // SetAnchor ties all four sides of the background sprite to the grandparent, then top
            // and bottom are released so only the horizontal edges follow the container.
            back.SetAnchor(this.gameObject.transform.parent.parent);
            back.bottomAnchor.target = null;
            back.topAnchor.target = null;
		}
        //取广播ID
        public long getBroadcastID()
        {
            return this.m_nID;
        }
	}
}
