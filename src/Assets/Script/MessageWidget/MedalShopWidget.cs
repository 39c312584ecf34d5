/*
 * Runs a shop where medals buy goods: on each enable it reads the rows of the shop_medal table,
 * clones one item per row into a scroll grid, and shows the user's three medal counts. A purchase
 * goes from showConfirmExchangeWidget through the tips confirm dialog to executeExchange, which
 * sends the item id to the server and shows the loading widget. The server reply reaches
 * dataCallback, which only queues it; Update passes one queued message per frame to
 * handleUIMessage, which applies the result and hides the loading widget. OnDisable undoes the
 * subscriptions made in OnEnable.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
using YZSocket;
using Mono.Data.Sqlite;
using System.Collections.Generic;

namespace SYNEVAN
{
	public class MedalShopWidget : AbstractNetCallback
	{
		public TipsScript tipsScript;
		public GameObject loadingWidget;
		/// <summary>
		/// Set after the first initControl so the lookups of child objects run once per component.
		/// </summary>
		bool bInitControl = false;
		/// <summary>
		/// Guards addDelegate and removeDelegate so repeated enable and disable cycles never
		/// subscribe the same handler twice.
		/// </summary>
		bool bInitDelegate = false;
		
		/// <summary>
		/// Display names indexed by shop item id minus one, so id 1 maps to the first entry; an id
		/// above the table length would throw in showConfirmExchangeWidget.
		/// </summary>
		string[] strItemName = {
			"1W金币",
			"1W金币",
			"1W金币",
			"5W金币",
			"5W金币",
			"5W金币",
			"10W金币",
			"10W金币",
			"50W金币",
			"100W金币",
			"鲜花",
			"99朵鲜花",
			"跑车",
			"踢人卡",
			"迈凯轮"
		};

		GameObject grid = null;
		
		GameObject itemPrefabs = null;
		
		UIScrollBar scrollbar = null;	
		
		UILabel labCopperMedal;
		UILabel labSilverMedal;
		UILabel labGoldMedal;
		
		/// <summary>
		/// Server messages queued by dataCallback and consumed one per frame by Update.
		/// </summary>
		List<Message> messageList = new List<Message>();
		
		void addDelegate()
		{
			if(!bInitDelegate)
			{
				initNetWork();
				Constant.callBack_Connect+= connectCallback;
				Constant.callBack_Disconnect += disconnectCallback;
				sclient.CallBack_Exchange_Medal_Event += dataCallback;
				
				bInitDelegate = true;
			}
		}
		
		void removeDelegate()
		{
			if(bInitDelegate)
			{
				Constant.callBack_Connect-= connectCallback;
				Constant.callBack_Disconnect -= disconnectCallback;
				sclient.CallBack_Exchange_Medal_Event -= dataCallback;
				
				bInitDelegate = false;
			}
		}
		
		void OnEnable()
		{
			addDelegate();
			
			if(!bInitControl)
			{
				initControl();	
				
				bInitControl = true;
			}
			
			// The grid is emptied and rebuilt on every enable, so the list always reflects the
			// current table rows.
			clearList();
			initMedalShopList();			
			
			UserInfo.addEventListener(UserInfoEvent.kMedalNumChange, medalNumChangeEvent);
		}
		
		void initControl()
		{
			grid = Extends.findGameObject(transform, "Scroll View/Grid");
			itemPrefabs = Extends.findGameObject(transform, "Scroll View/medal_item");
		
			scrollbar = Extends.findComponent<UIScrollBar>(transform, "scrollbar");
						
			labCopperMedal = Extends.findComponent<UILabel>(transform, "topContent/copper/Label");
			labSilverMedal = Extends.findComponent<UILabel>(transform, "topContent/silver/Label");
			labGoldMedal = Extends.findComponent<UILabel>(transform, "topContent/gold/Label");
			
			// Medal index 0, 1 and 2 fill the copper, silver and gold labels; medalNumChangeEvent
			// repeats this mapping.
			labCopperMedal.text = UserInfo.getInstance().getMedalNum(0).ToString();
			labSilverMedal.text = UserInfo.getInstance().getMedalNum(1).ToString();
			labGoldMedal.text = UserInfo.getInstance().getMedalNum(2).ToString();
		}
		
		void medalNumChangeEvent()
		{
			labCopperMedal.text = UserInfo.getInstance().getMedalNum(0).ToString();
			labSilverMedal.text = UserInfo.getInstance().getMedalNum(1).ToString();
			labGoldMedal.text = UserInfo.getInstance().getMedalNum(2).ToString();
		}
		
		void goldChangeEvent()
		{
		}
		
		/// <summary>
		/// Mirrors OnEnable: handlers and the medal listener are removed, items destroyed, and a
		/// loading widget left open by an unanswered exchange is hidden.
		/// </summary>
		void OnDisable()
		{
			removeDelegate();	
			
			clearList();
			
			
			if(loadingWidget!=null)
			{
				loadingWidget.SetActive(false);
			}
			
			UserInfo.removeEventListener(UserInfoEvent.kMedalNumChange,medalNumChangeEvent);
		}
		
		void Start ()
		{
		
		}
		
		void clearList()
		{
			if(grid != null)
			{
				// 移除所有物品显示
				int nItemCount= grid.transform.childCount;
				for(int i = 0; i < nItemCount; ++i)
				{
					Transform item = grid.transform.GetChild(i);				
					// Destroy only takes effect later in the frame, so the children are still
					// counted here.
					GameObject.Destroy(item.gameObject);
				}
				
				// Detaching removes the doomed children from the grid at once, so a rebuild in the
				// same frame does not lay them out.
				grid.transform.DetachChildren();
			}
		}
		
		new void Update ()
		{
			// Handles at most one message per frame; any others wait for following frames.
			if(messageList.Count > 0)
			{
				
				Message messgae = messageList[0];
				this.handleUIMessage(messgae);
				messageList.Remove(messgae);
			}
		}
					
		new void handleUIMessage(Message msg)
		{
			switch(msg.cid)
			{
			case (Int32)TCPGameServerProtocol.AS_HAPPY_LAND_EXCHANGE:
				exchangeMedalCallback(msg.getJData());
				
				if(loadingWidget!=null)
				{
					loadingWidget.SetActive(false);
				}
				break;
			default:
			break;
			}
		}
		
		void initMedalShopList()
		{
			// Rows come ordered by id, and that order becomes the grid order; column positions
			// must match the Get calls below.
			string strSql = string.Format("select id,copper,silver,gold,resid,[type] from shop_medal order by id");
			YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
			{
				while(sdr!=null && sdr.Read())
				{
					MedalItem md = new MedalItem();
					md.id = sdr.GetInt32(0);
					md.copper = sdr.GetInt64(1);
					md.silver = sdr.GetInt64(2);
					md.gold = sdr.GetInt64(3);
					md.resId = sdr.GetInt32(4);
					md.resType = sdr.GetInt32(5);
					
					if(md!=null)
					{
						// Each row gets its own clone of the item template, and the clone receives
						// this widget's GameObject along with the item data.
						GameObject item = NGUITools.AddChild(grid, itemPrefabs);
						item.SetActive(true);				
						item.GetComponent<MedalShopItem>().setMedalInfo(md, this.gameObject);
					}
				}
				
				// Runs once after all rows are added, so the grid is laid out a single time per
				// rebuild.
				flushMedalShopList();
			});
		}
		
		void flushMedalShopList()
		{
			grid.GetComponent<UIGrid>().Reposition();
			grid.GetComponent<UIGrid>().repositionNow = true;	
			
			NGUITools.SetDirty(grid);
			
			grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
			
			// Resets the scrollbar to 0 after layout so a rebuilt list starts from the beginning.
			scrollbar.value = 0;
		}
		
		// 弹出确认兑换框
		void showConfirmExchangeWidget(MedalItem itemInfo)
		{
			string content = string.Empty;
			content += "商品名称：" + strItemName[itemInfo.id-1] + "\n";
			content += "需要奖章：";
			
			// Only non-zero costs are listed, so copper 0, silver 5 and gold 0 shows just the
			// silver amount.
			if(itemInfo.copper != 0)
			{
				content += itemInfo.copper.ToString() + "铜章";
			}
			if(itemInfo.silver != 0)
			{
				content += itemInfo.silver.ToString() + "银章";
			}
			if(itemInfo.gold != 0)
			{
				content += itemInfo.gold.ToString() + "金章";
			}
			
			// The item id is the data handed to executeExchange once the dialog closes.
			tipsScript.confirm(content,itemInfo.id, executeExchange);
		}
		
		void executeExchange(bool yes, object oData)
		{
			Hashtable ht = new Hashtable();
			ht.Add("marketid",(int)oData);
			// oData must be the int id passed by showConfirmExchangeWidget; it is sent as the
			// market id.
			sclient.send((Int32)HandleID.EXCHANGE_GOODS_WITH_MEDAL, ht);						
			
			if(loadingWidget!=null)
			{
				loadingWidget.SetActive(true);
			}
		}
		
		void exchangeMedalCallback(JsonData data)
		{
			if(data==null || data["code"] == null)
			{
				return;	
			}
			
			// Code 1 is success; each other listed code shows its own tip, and any unknown code
			// falls to the last branch.
			int retCode = ConvertUtil.ToInt32(data["code"]);
			if(retCode == 1) //兑换成功
			{
				// Medal counts, gold, crystals and score are updated only for fields present in
				// the reply; missing ones keep their old values.
				if(data["usermedal"]!=null)
				{
					parseMedalInfo(data["usermedal"]);
				}
				
				if(data["user"]!=null)
				{
					JsonData user = data["user"];
					if(user["gold"]!=null)
					{
						UserInfo.getInstance().setGoldCoinsCarry(ConvertUtil.ToInt64(user["gold"]));
					}
					
					if(user["crystal"]!=null)
					{
						UserInfo.getInstance().setCrystals(ConvertUtil.ToInt64(user["crystal"]));
					}
					
					if(user["score"]!=null)
					{
						UserInfo.getInstance().setPoints(ConvertUtil.ToInt64(user["score"]));
					}					
				}
				
				TipsWidget.showTip("兑换成功！");
			}
			else if(retCode == -1)
			{
				TipsWidget.showTip("未捕获的异常");
			}
			else if(retCode == -2)
			{
				TipsWidget.showTip("参数错误");
			}
			else if(retCode == -205)
			{
				TipsWidget.showTip("商品不存在");
			}
			else if(retCode == -92)
			{
				TipsWidget.showTip("奖章不足");
			}
			else if(retCode== -114)
			{
				TipsWidget.showTip("礼物不存在");
			}
			else if(retCode == -300)
			{
				TipsWidget.showTip("道具不存在");
			}
			else if(retCode== -500)
			{
				TipsWidget.showTip("座驾不存在");
			}
			else
			{
				TipsWidget.showTip(0);
			}
		}

		void parseMedalInfo(JsonData data)
		{
			if(data == null)
			{
				return;	
			}
			
			UserInfo userInfo = UserInfo.getInstance();
			
			for(int i=0; i<data.Count; i++)
			{
				if(data[i] == null)
				{
					continue;	
				}	
				
				JsonData medalItem = data[i];
				if(medalItem["medaltype"] != null && medalItem["num"]!=null)
				{
					int medaltype = ConvertUtil.ToInt32(medalItem["medaltype"]);
					int num = ConvertUtil.ToInt32(medalItem["num"]);
					
					// Server medal types start at 1 while local indices start at 0, so type 1
					// updates index 0, the copper label.
					userInfo.setMedalNum(medaltype-1,num);	
				}
			}
		}

		public override void netError()
		{
		}

		//-----------连接服务器回调 -------
		public void connectCallback(bool success, Erro_Socket error, string exception)
		{			
		}
		
		//------------断开连接回调-------------
		public void disconnectCallback(bool success, Erro_Socket error, string exception)
		{
		}
		
		//------------监听收到数据包-----------		
		public void dataCallback(Message msg)
		{
			switch(msg.cid)
			{
				// Only exchange replies are queued; every other message id is ignored here.
				case (Int32)TCPGameServerProtocol.AS_HAPPY_LAND_EXCHANGE:
					YZDebug.Log("get exchange medal call back");
					
					messageList.Add(msg);
					
					break;
				default:
					break;
			}
		}
	}
}
