/*
 * Fills one message row. setItemInfo stores the message and a click callback, and OnEnable wires
 * both buttons to that callback, sizes the row from the text and anchors the label inside the row.
 * setItemInfo must come before enabling, because OnEnable reads the stored message.
 */
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
	public class MessageContentItem : MonoBehaviour
	{	
		GameObject btnDelete = null;
		UILabel labContent = null;
		UIWidget contentItem = null;
		GameObject btnGoto = null;
		
		bool bInitControl = false;
		
		MessageItem m_oItemInfo = null;
		
		MessageDelegate callback;
		
		/// <summary>
		/// Puts the higher state first. It returns -1 only when this row's state is greater, and 1
		/// otherwise, so equal states also give 1.
		/// </summary>
		public int compare(MessageContentItem oTargetItem)
		{
			int state = getState();
			int targetState = oTargetItem.getState();
			
			if(state > targetState)
			{
				return -1;
			}
			return 1;
		}
		
		public int getState()
		{
			return m_oItemInfo.m_nState;
		}
		
		void initControl()
		{
			btnDelete = Extends.findGameObject(transform, "btnDelete");
			
			labContent = Extends.findComponent<UILabel>(transform, "content");
			contentItem = transform.GetComponent<UIWidget>();
			btnGoto = Extends.findGameObject(transform, "btnGoto");			
		}
		
		/// <summary>
		/// Activating the object runs OnEnable if it was inactive, which lays out the row with this
		/// message.
		/// </summary>
		public void setItemInfo(MessageItem oItemInfo, MessageDelegate callback)
		{
			m_oItemInfo = oItemInfo;
			
			this.callback = callback;
			
			this.gameObject.SetActive(true);
		}

		void OnEnable () 
		{
			if(!bInitControl)
			{
				initControl();
				
				bInitControl = true;
			}
			
			if(btnDelete != null)
			{
				// Assigning onClick with = replaces any earlier handler, so repeated enables do
				// not stack calls. Both buttons pass the same message and row to whichever
				// callback the list supplied.
				UIEventListener.Get(btnDelete).onClick = delegate(GameObject go)
				{
					if(callback != null)
					{
						callback(m_oItemInfo, this.gameObject);
					}
				};
			}
			
			if(btnGoto != null)
			{
				UIEventListener.Get(btnGoto).onClick = delegate(GameObject go)
				{
					if(callback != null)
					{
						callback(m_oItemInfo, this.gameObject);
					}
				};
			}
			
			//获取大小
			Vector2 size = UILabelAid.getLabelSize(747, 5, 5, m_oItemInfo.m_strContent);
			
			// 根据行数计算间隔增量
			int rowCount = (int)size.y/40;
			// For example, a text height of 120 gives rowCount 3, interval 15 and a row height of
			// 120 + 15 + 58 = 193.
			int interval = rowCount * 5;
			
			
			if(contentItem != null)
			{
				// 设置UIWidget的宽高度
				contentItem.height = (int)size.y + interval + 58;
			}
			
			if(labContent != null)
			{
				labContent.SetAnchor(this.gameObject);
				labContent.leftAnchor.Set(0f, 25f);
				labContent.rightAnchor.Set(1f, -(25f+50f+200f));
				labContent.topAnchor.Set(1f, -38f);
				labContent.bottomAnchor.Set(0f, 20f);
				
				labContent.text = m_oItemInfo.m_strContent.addColorTag("6f2700");				
			}
		}
		
		// Use this for initialization
		void Start () 
		{
		}
		
		// Update is called once per frame
		void Update () 
		{
		}
	}
}
