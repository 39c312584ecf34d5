/*
 * Runs a notice panel that lists activity entries and announcements and syncs their like counts
 * with the server. Each enable registers handlers for network commands 10100 and 10101 and clears
 * both lists, then builds the lists after 0.3 seconds. The recharge entry is built in code, the
 * notices come from a local SQLite query, and finally the like counts are requested. Notice items
 * are kept in a dictionary keyed by notice id so both handlers can reach them. Whether the user
 * has liked a notice is cached in PlayerPrefs under a key made from the user id and the notice id.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
namespace SYNEVAN
{
	public class NoticeWidget : MonoBehaviour
	{
		public const int Activity_Login = 1;		// 签到
		public const int Activity_Crystal_PK = 2;	// 水晶卡PK
		public const int Activity_Recharge = 3;		// 充值

		public GameObject signInPrizeWidget;
		public ShowRechargeWidget rechargeWidgetMgr;
		public GameObject crystalWidget;

		public UIWidget dragWidget;

		public GameObject activityGrid;
		public GameObject activityPrefabs;

		// 活动界面的控件
		public UIWidget activityWidget;

		public GameObject noticeList;

		public GameObject noticeTitle;
		public GameObject noticeContent;

		public int activityItemHeight = 150;

		private GameObject lastItem = null;
		private int m_nActivityCount = 0;
		private GameObject m_goFirstItem = null;

		private GameObject m_goItem;
		private bool m_bInitControl = false;
		private bool m_bInitListener = false;
		private Dictionary<int, global::NoticeItem> m_dictNoticeItem = new Dictionary<int, global::NoticeItem>(); // 公告列表

		public static bool bHasShow = false;

		void Awake()
		{
			// This lookup runs before the null check and replaces any value set in the Inspector
			// with the "sign_in_widget" child of the parent.
			signInPrizeWidget = Extends.findGameObject( transform.parent, "sign_in_widget" );

			// A missing reference is only logged here; the later code would still fail on it.
			if ( null == activityGrid || null == noticeList || null == activityPrefabs
				|| null == noticeTitle || null == signInPrizeWidget || null == crystalWidget
				|| null == rechargeWidgetMgr || null == noticeContent )
			{
				Debug.LogError(" there are some object not to set");
			}
		}

		void OnEnable()
		{
			initControl();

			addListener();

			clearActivityList();

			clearNoticeList();

			// Invoke finds the method by its name as a string, so renaming initData without
			// changing this string silently stops the lists from being built.
			Invoke( "initData", 0.3f );

			Extends.setTipsState(TipsID.kNotice,NewTipsEvent.kNoticeTips,NewTipsType.kNone);
		}

		void OnDisable()
		{
			removeListener();

			clearActivityList();

			clearNoticeList();
		}

		private void initControl()
		{
			if ( m_bInitControl ) return;

			m_bInitControl = true;

			m_goItem = Extends.findGameObject( base.transform, "Scroll View/drag_widget/noticeItem" );
		}

		private void addListener()
		{
			// The flag stops the handlers from being registered twice; removeListener clears it,
			// so the next OnEnable registers them again.
			if ( m_bInitListener ) return;

			m_bInitListener = true;

			NetworkMgr.addNetworkDelegate( 10100, getNoticeLikeInfoCallback );
			NetworkMgr.addNetworkDelegate( 10101, clickLikeCallback );
		}

		private void removeListener()
		{
			m_bInitListener = false;

			NetworkMgr.removeNetworkDelegate( 10100, getNoticeLikeInfoCallback );
			NetworkMgr.removeNetworkDelegate( 10101, clickLikeCallback );
		}

		private void initData()
		{
			initActivityData();

			initNoticeData();

			getNoticeLikeInfo();
		}

		private void clearActivityList()
		{
			if ( null != activityGrid )
			{
				int nChildCnt = activityGrid.transform.childCount;
				for ( int i = 0; i < nChildCnt; ++i )
				{
					Transform child = activityGrid.transform.GetChild( i );
					// Destroy only takes effect at the end of the frame, so the object is still
					// counted as a child here.
					GameObject.Destroy( child.gameObject );
				}
				// Detaching sets childCount to zero at once, so a rebuild in the same frame does
				// not see the dying children.
				activityGrid.transform.DetachChildren();
			}

			m_nActivityCount = 0;
		}

		private void clearNoticeList()
		{
			if ( null != noticeList )
			{
				int nChildCnt = noticeList.transform.childCount;
				for ( int i = 0; i < nChildCnt; ++i )
				{
					Transform child = noticeList.transform.GetChild( i );
					GameObject.Destroy( child.gameObject );
				}
				noticeList.transform.DetachChildren();

				// The first notice built after a clear anchors to the list root itself.
				lastItem = noticeList;
				m_goFirstItem = null;
			}
		}

		private void initActivityData()
		{
			GameObject activity = NGUITools.AddChild( activityGrid, activityPrefabs );
			activity.SetActive( true );

			ActivityInfoMgr itemMgr = activity.GetComponent<ActivityInfoMgr>();
			itemMgr.setActivityInfo( Activity_Recharge, true );
			m_nActivityCount++;

			if (activityWidget != null)
			{
				// The panel height grows with the number of entries, for example 150 × 1 = 150
				// with the single recharge entry.
				activityWidget.SetDimensions( activityWidget.width, activityItemHeight * m_nActivityCount );
			}

			UIGrid uiGrid = activityGrid.GetComponent<UIGrid>();
			uiGrid.Reposition();
		}

		private void initNoticeData()
		{
			m_dictNoticeItem.Clear();

			// Only notices whose [start]..[end] window contains the current local time are
			// selected, highest orderid first, so they are laid out in that order.
			string sql = string.Format( "select id,title,content,comment from notice where datetime('now','localtime') between [start] and [end] order by orderid desc" );
			YZAccessDB.QueryConfig( sql, (Mono.Data.Sqlite.SqliteDataReader sdr) => {
				while ( null != sdr && sdr.Read() )
				{
					int id = sdr.GetInt32(0);
					string title = sdr.GetString(1);
					string content = sdr.GetString(2);
					int comment = sdr.GetInt32( 3 );
                    GameObject notice = NGUITools.AddChild( noticeList, m_goItem);
					if ( null != notice )
					{
						global::NoticeItem itemMgr = notice.GetComponent<global::NoticeItem>();

						NoticeItemInfo info = new NoticeItemInfo();
						info.m_nID = id;
						info.m_strTitle = title;
						info.m_strContent = content;
						info.m_nCommont = comment;

						itemMgr.setData( info );
						itemMgr.updateContentLabel();

						UISprite sprite = notice.GetComponent<UISprite>();
						// Each item's top anchor points at the item before it, 20 units lower,
						// which stacks the notices downward in query order.
						sprite.topAnchor.target = lastItem.transform;
						sprite.topAnchor.Set( 0.0f, -20.0f );
						lastItem = notice;

						// Dictionary.Add throws if the id is already present, so notice ids must
						// be unique.
						m_dictNoticeItem.Add( id, itemMgr );

						notice.name = id.ToString();

						notice.SetActive( true );
					}

				}
				
				// After the loop, child 0 is the topmost notice, which addNoticeItem needs in
				// order to insert above it.
				if ( noticeList.transform.childCount > 0 )
				{
					m_goFirstItem = noticeList.transform.GetChild( 0 ).gameObject;
				}

			} );
		}

		// 添加公告item
		public void addNoticeItem( NoticeItemInfo info )
		{
			if ( null == info )
			{
				YZDebug.Log( "NoticeWidget's addNoticeItem's info is null" );
				return;
			}

            GameObject notice = NGUITools.AddChild(noticeList,m_goItem);
			if ( null != notice )
			{
				global::NoticeItem itemMgr = notice.GetComponent<global::NoticeItem>();
				itemMgr.setData( info );
				itemMgr.updateContentLabel();

				UISprite sprite = notice.GetComponent<UISprite>();
				// The new item takes the top slot under the list root, and the old first item is
				// re-anchored just below it, so it shows first even though it is the last child in
				// the hierarchy.
				sprite.topAnchor.target = noticeList.transform;
				sprite.topAnchor.Set(0.0f, -20.0f);

				// 重置原第一个节点的top Anchor
				if ( null != m_goFirstItem )
				{
					UISprite firstItemSprite = m_goFirstItem.GetComponent<UISprite>();
					firstItemSprite.topAnchor.target = sprite.transform;
					firstItemSprite.topAnchor.Set( 0.0f, -20.0f );
				}

				m_goFirstItem = notice;

				m_dictNoticeItem.Add( info.m_nID, itemMgr );

				notice.name = info.m_nID.ToString();

				notice.SetActive( true );

				// Deactivating and reactivating the list sends its widgets through disable and
				// enable, which lays out the changed anchors again.
				noticeList.SetActive( false );
				noticeList.SetActive( true );

			}
		}

		// 执行活动界面
		private void executeActivity( int nActivityID )
		{
			// Each case opens the matching panel and hides this one, but only when that panel's
			// reference is set; any other id does nothing.
			switch ( nActivityID )
			{
				case Activity_Login :
				{
					if ( null != signInPrizeWidget )
					{
						signInPrizeWidget.SetActive( true );

						gameObject.SetActive( false );
					}
				}
				break;

				case Activity_Crystal_PK :
				{
					if ( null != crystalWidget )
					{
						crystalWidget.SetActive( true );

						gameObject.SetActive( false );
					}
				}
				break;

				case Activity_Recharge :
				{
					if ( null != rechargeWidgetMgr )
					{
						rechargeWidgetMgr.showWidget();
						gameObject.SetActive( false );
					}
				}
				break;
			}
		}

		// 获取公告点赞信息
		private void getNoticeLikeInfo()
		{
			NetworkMgr.sendNetworkCmd( 10100, null );
			// The loading indicator stays up until getNoticeLikeInfoCallback hides it.
			WidgetMgr.getInstance().showLoading( true );

		}

		private void getNoticeLikeInfoCallback( JsonData data )
		{
			WidgetMgr.getInstance().showLoading( false );

			if ( null == data || null == data["code"] )
			{
				YZDebug.Log( "NoticeWidget's getLikeInfoCallback's data is null or code is null" );
				return;
			}

			int nCode = Extends.getData<int>( data, "code" );

			switch ( nCode )
			{
				case 1 :
				{
					// Each entry under "info" carries id, assist and tread; entries whose id is
					// not a listed notice are ignored.
					if ( null != data["info"] )
					{
						JsonData likeInfoJsonData = data["info"];

						for ( int i = 0; i < likeInfoJsonData.Count; ++i )
						{
							int nID = Extends.getData<int>( likeInfoJsonData[i], "id" );
							int nAssist = Extends.getData<int>( likeInfoJsonData[i], "assist" );
							int nTread = Extends.getData<int>( likeInfoJsonData[i], "tread" );
							if ( m_dictNoticeItem.ContainsKey( nID ) )
							{
								m_dictNoticeItem[nID].setLikeNum( nAssist, nTread );
								// The button state comes only from the local PlayerPrefs cache,
								// not from the server reply.
								m_dictNoticeItem[nID].updateBtn( loadClickLikeState( nID ) );
							}
						}
					}
				}
				break;

				default :
				{
					YZDebug.Log( InfoMgr.getInstance().getErrorInfo( nCode ) );
				}
				break;
			}
		}

		private void clickLikeCallback( JsonData data )
		{
			WidgetMgr.getInstance().showLoading( false );

			if ( null == data || null == data["code"] )
			{
				YZDebug.Log( "NoticeItem's clickLikeCallback's data is null or code is null" );
				return;
			}

			int nCode = Extends.getData<int>( data, "code" );
			// The id is read before the code check because both handled cases need it to find the
			// notice item.
			int nNoticeID = Extends.getData<int>( data, "id" );

			switch ( nCode )
			{
				case 1 :
				{
					// 点赞
					int nFlag = Extends.getData<int>( data, "flag" );

					if ( m_dictNoticeItem.ContainsKey( nNoticeID ) )
					{
						// The flag from the reply is passed to the item to pick its animation, and
						// the like is then cached so that later loads show the button as already
						// used.
						m_dictNoticeItem[nNoticeID].playClickLikeAnim( nFlag );

						// 记录缓存数据
						saveClickLikeState( nNoticeID );
					}
				}
				break;

				case -650 :
				{
					// 已点过
					if ( m_dictNoticeItem.ContainsKey( nNoticeID ) )
					{
						// The server reports this notice as already liked, so the button is set to
						// its used state and the cache is synced.
						m_dictNoticeItem[nNoticeID].updateBtn( true );

						// 记录缓存数据
						saveClickLikeState( nNoticeID );
					}
				}
				break;

				default :
				{
					YZDebug.Log( InfoMgr.getInstance().getErrorInfo( nCode ) );
				}
				break;
			}
		}

		// 保存点赞的状态
		private void saveClickLikeState( int nID )
		{
			// The key joins the two ids as strings, for example user 12 and notice 3 give "123".
			PlayerPrefs.SetInt( UserInfo.getInstance().getUserId().ToString() + nID.ToString(), 1 );
		}

		// 加载点赞的状态
		private bool loadClickLikeState( int nID )
		{
			// A missing key yields 0, so a notice never liked on this device reads as false.
			int nTag = PlayerPrefs.GetInt( UserInfo.getInstance().getUserId().ToString() + nID.ToString(), 0 );

			return nTag == 1 ? true : false;
		}
	}
}
