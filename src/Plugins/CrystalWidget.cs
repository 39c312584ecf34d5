/*
 * Panel for a crystal match event that asks the server for the event state and enables joining
 * only while it is open. OnEnable subscribes to connection and message events, fills defaults from
 * room 1's configuration, and sends request 10017 with a loading overlay; OnDisable unsubscribes.
 * Replies are queued in dataCallback and handled one per frame in Update, where the subtitle and
 * the play button are set from the reply code.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using YZSocket;
using LitJson;

namespace SYNEVAN
{
    public class CrystalWidget : AbstractNetCallback
    {
		public GameObject loadingWidget;

		public UILabel labSubTitle ;
		public UIButton btnPlay ;
		public UILabel labLimit ; //说明
		public UILabel labPrize ; //收获
		public GameObject eventListener ;

		/// <summary>
		/// Keeps repeated OnEnable calls from subscribing twice, and OnDisable from unsubscribing
		/// what was never subscribed.
		/// </summary>
		private bool bInitDelegate = false ;
		private List<YZSocket.Message> messageList = new List<YZSocket.Message>();
		/// <summary>
		/// Index 0 is the closed text and index 1 the open text; the reply code selects one.
		/// </summary>
		private string[] strTitle = new string[] { "**活动暂未开启，敬请期待**" , "**活动已开启，请点击参赛报名**" };

		private void addDelegate()
		{
			if (!bInitDelegate)
			{
				Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate (connectCallback);
				Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate (disconnectCallback);
				
				initNetWork ();
				sclient.CallBack_Get_Crystal_Game_State_Event += new Constant.CallBack_Get_Crystal_Game_State_Delegate(dataCallback);

				bInitDelegate = true ;
			}
		}
		
		private void removeDelegate()
		{
			if (bInitDelegate)
			{
				Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate (connectCallback);
				Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate (disconnectCallback);
				
				sclient.CallBack_Get_Crystal_Game_State_Event -= new Constant.CallBack_Get_Crystal_Game_State_Delegate(dataCallback);
				
				bInitDelegate = false ;
			}
		}

		private void OnEnable()
		{
			addDelegate ();
			resetUI ();
			getCrystalGameState ();
		}

		private void getCrystalGameState()
		{
			Hashtable table = new Hashtable ();
			sclient.send (10017 , table);
			if( loadingWidget != null )
			{
				loadingWidget.SetActive (true);
			}
		}

		private void OnDisable()
		{
			removeDelegate ();
		}

		private void resetUI()
		{
			if( labSubTitle != null )
			{
				labSubTitle.text =  strTitle[0];
			}

			if( btnPlay != null )
			{
				btnPlay.isEnabled = false ;
			}

			UserInfo user = UserInfo.getInstance();
			// Room 1 holds the event's configured fee and prizes; without it the panel keeps the
			// closed defaults set above.
			RoomInfo roomInfo = user.getRoomInfo(1);												//判断是否配置数据
			if( roomInfo == null )
			{
				return ;
			}

			if( labLimit != null )
			{
				string strMinLimit = roomInfo.m_strMinLimit.Replace("万" , "0000");
				// The ten-thousand unit character is replaced with 0000 before addUnit formats the
				// number; for example, 2万 becomes 20000.
				string strPay = roomInfo.m_strPay.Replace("万" , "0000");
				labLimit.text = string.Format("1.报名费{0}金币,凑齐5个人自动开场,开场每人发2万金币." ,  strPay.addUnit()) ;
			}
			if( labPrize != null )
			{

				long nCrystal = roomInfo.m_nCrystal ;
				long nPoints = roomInfo.m_nPoints ;
				// The prize text is set only when both crystal and points are positive; otherwise
				// the label keeps its earlier text.
				if( nCrystal > 0L && nPoints > 0L )
				{
					labPrize.text  = string.Format("活动奖励:最终获胜者,黄钻+{0},积分+{1},并有一定几率获得豪华座驾." , nCrystal , nPoints ) ;
				}
			}
		}

		private void Update()
		{
			// At most one queued reply is handled per frame, so UI changes happen inside Update.
			if (messageList.Count > 0)									//消息处理
			{
				YZSocket.Message msg = messageList [0] ;
				handleUIMessage(msg);
				messageList.Remove (msg);
			}
		}

		/// <summary>
		/// 参加比赛
		/// </summary>
		public void takePartInCrystalPK()
		{
			if( eventListener != null )
			{
				// Asks the listener to join room 1, the same room whose configuration resetUI
				// reads.
				eventListener.SendMessage("joinRoom" ,  1, SendMessageOptions.DontRequireReceiver ) ;
			}
		}

		public override void netError ()
		{

		}
		
		public void connectCallback (bool succeed, YZSocket.Erro_Socket error, string exception)
		{
		}
		
		public void disconnectCallback (bool succeed, YZSocket.Erro_Socket error, string exception)
		{
		}

		public void dataCallback( Message msg)
		{
			switch (msg.cid)
			{
			case 10017:
				messageList.Add(msg);
				break;
			default:
				break ;
			}
		}

		private void handleUIMessage( Message msg )
		{
			switch( msg.cid )
			{
			case 10017:
				getCrystalGameStateCallback(msg.getJData());
				if( loadingWidget != null )
				{
					loadingWidget.SetActive (false);
				}
				break ;
			default:
				break ;
			}
		}

		private void getCrystalGameStateCallback( JsonData data)
		{
			if (data == null || data ["code"] == null) 
			{
				return;
			}

			int nCode = ConvertUtil.ToInt32 (data ["code"]);
			if( labSubTitle != null )
			{
				if( data["p"] == null )
				{
					// A present p field means no attempts are left today, which overrides the
					// code; otherwise code 0 or 1 picks a title and any other value falls back to
					// index 0.
					labSubTitle.text = ( nCode >= 0 && nCode < strTitle.Length ) ? strTitle[nCode] : strTitle[0] ;
				}
				else
				{
					labSubTitle.text = "**您今天比赛次数已用光**" ;
				}
			}

			if( btnPlay != null )
			{
				// Only code 1 enables joining, even when p was present.
				btnPlay.isEnabled = ( nCode == 1 ) ;
			}
		}
    }
}
