/*
 * Shows one message row with its text and attached goods, sizing the row from the height of the
 * text. setItemInfo stores the message and a click callback, then activates the object; OnEnable
 * finds the controls once, wires the button to the callback, fits the label and builds one icon
 * per goods entry by cloning templates held by the grandparent transform. compare orders rows by
 * message time.
 */
using UnityEngine;
using YZSocket;
using LitJson;

namespace SYNEVAN
{
	public class MessageGoodItem : MonoBehaviour
	{
		GameObject btnGet = null;
		UILabel labContent = null;
		UIWidget contentItem = null;
		GameObject grid = null;
		GameObject driverItem = null;
		GameObject goldItem = null;
		GameObject propsItem = null;
		GameObject textItem = null;	
		
		bool bInitControl = false;
		
		/// <summary>
		/// Must be set by setItemInfo before OnEnable runs, since OnEnable reads its content and
		/// goods without a null check.
		/// </summary>
		MessageItem m_oItemInfo = null;
		
		MessageDelegate callback;
		
		/// <summary>
		/// Orders rows by message time, oldest first, when used as a sort comparison.
		/// </summary>
		public int compare(MessageGoodItem oTargetItem)
		{
			return m_oItemInfo.m_dtTime.CompareTo(oTargetItem.getMessageTime());
		}
		
		public System.DateTime getMessageTime()
		{
			return m_oItemInfo.m_dtTime;
		}
		
		void initControl()
		{
			btnGet = Extends.findGameObject(transform, "btnGet");
			
			labContent = Extends.findComponent<UILabel>(transform, "content");
			contentItem = transform.GetComponent<UIWidget>();
			grid = Extends.findGameObject(transform, "Grid");
			
			// The goods templates are looked up on the grandparent, so this row must sit two
			// levels below the object that holds them.
			Transform parent = transform.parent.parent;
			
			driverItem = Extends.findGameObject(parent, "good_driver");
			goldItem = Extends.findGameObject(parent, "good_gold");
			propsItem = Extends.findGameObject(parent, "good_props");
			textItem = Extends.findGameObject(parent, "good_text");
		}

		void OnEnable () 
		{
			if(!bInitControl)
			{
				initControl();
				
				bInitControl = true;
			}			
			
			if(btnGet != null)
			{
				// Assigns onClick rather than adding to it, so re-enabling replaces the handler
				// instead of stacking calls.
				UIEventListener.Get(btnGet).onClick = delegate(GameObject go)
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
			// Example: a text height of 80 gives rowCount 2, interval 10 and a row height of 80 +
			// 10 + 154 = 244.
			int interval = rowCount * 5;
			
			if(contentItem != null)
			{
				// 设置UIWidget的宽高度
				contentItem.height = (int)size.y + interval + 154;
			}
			
			if(labContent != null)
			{
				labContent.SetAnchor(this.gameObject);
				labContent.leftAnchor.Set(0f, 25f);
				// The right edge is inset 25 + 50 + 200 = 275 from the row's right side.
				labContent.rightAnchor.Set(1f, -(25f+50f+200f));
				labContent.topAnchor.Set(1f, -(32f-9f));
				// The bottom sits the text height plus interval below the top offset of 23; with
				// height 80 and interval 10 it is 113 below the top.
				labContent.bottomAnchor.Set(1f, -(32f-9f+size.y+interval));
				
				labContent.text = m_oItemInfo.m_strContent.addColorTag("6f2700");				
			}			
			
			// Goods are added to the grid on every enable, with no earlier removal.
			initGoods(JsonMapper.ToObject(m_oItemInfo.m_strGoods));
		}
		
		void initGoods(JsonData data)
		{
			if(data == null)
			{
				return;	
			}
			
			for(int i=0; i<data.Count; i++)
			{
				JsonData nData = data[i];
				if(nData == null)
				{
					continue;
				}
				
				// The type picks the template and resid picks the sprite; an unknown type adds
				// nothing.
				int type = ConvertUtil.ToInt32(nData["type"]);
				int resId = ConvertUtil.ToInt32(nData["resid"]);
				
				GameObject gItem = null;
				
				switch(type)
				{
					case 1:
					{
						//金币
						gItem = NGUITools.AddChild(grid, goldItem);
						break;
					}
					
					case 2:
					{
						//积分
						gItem = NGUITools.AddChild(grid, textItem);
						UILabel gLabel = Extends.findComponent<UILabel>(gItem.transform, "Label");
						if(gLabel != null)
						{
							gLabel.text = string.Format("积分");
						}
						break;
					}						
					
					// Reuses the gold template and swaps its icon to a different sprite.
					case 3:
					{
						//礼金
						gItem = NGUITools.AddChild(grid, goldItem);
						UISprite gSpr = Extends.findComponent<UISprite>(gItem.transform, "icon");
						if(gSpr!=null)
						{
							gSpr.spriteName = "recharge2";	
							gSpr.MakePixelPerfect();
						}
						break;
					}						
					
					case 4:
					{
						//奖券
						gItem = NGUITools.AddChild(grid, textItem);
						break;
					}						
					
					case 5:
					{
						//座驾
						gItem = NGUITools.AddChild(grid, driverItem);
						UISprite gSpr = gItem.GetComponent<UISprite>();
						if(gSpr!=null)
						{ 
							DriverInfo info = DriverInfo.getInstance();
							// The background sprite follows the level returned for resId, while
							// the icon uses resId directly, so resId 3 gives icon "driver3".
							int nLevel = info.GetDriverLevel(resId);
							gSpr.spriteName = string.Format("driver_bg{0}", nLevel);
						}
						
						UISprite gIcon = Extends.findComponent<UISprite>(gItem.transform, "icon");
						if(gIcon!=null)
						{
							gIcon.spriteName = string.Format("driver{0}", resId);	
						}
						break;
					}	
					
					case 6:
					{
						//道具
						gItem = NGUITools.AddChild(grid, propsItem);
						UISprite gSpr = gItem.GetComponent<UISprite>();
						if(gSpr!=null)
						{ 
							gSpr.spriteName = string.Format("props{0}", resId);
						}
						break;
					}
					default:
					break;
				}
				
				// Clones are activated here so each case only needs to create and dress its clone.
				if(gItem!=null)
				{
					gItem.SetActive(true);
				}
			}
		}

		public void setItemInfo(MessageItem oItemInfo, MessageDelegate callback)
		{
			m_oItemInfo = oItemInfo;
			// Backslashes are removed from the goods JSON before OnEnable parses it.
			m_oItemInfo.m_strGoods = oItemInfo.m_strGoods.Replace("\\", string.Empty);
			
			this.callback = callback;
			
			// Activating the object runs OnEnable when it was inactive and its parents are active,
			// which builds the row from the data set above.
			this.gameObject.SetActive(true);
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
