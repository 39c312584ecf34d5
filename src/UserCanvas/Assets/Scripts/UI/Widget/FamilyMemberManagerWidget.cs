/*
 * Runs a panel that lists family members and lets the user dissolve the family, transfer it,
 * appoint or remove vice heads, and expel members. showWidget reaches the single instance stored
 * in Awake, and showPanel stores the list and caller callbacks, finds the controls once, registers
 * network-reply and push handlers, and rebuilds the rows. Each row calls memberManager with an
 * option code; that builds a request, sends it through FamilyMineWidget and shows the loading
 * widget. The matching reply callback hides it and shows a tip per result code. Push events update
 * rows and memberList and are then forwarded to the caller; the close button undoes these
 * registrations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

namespace SYNEVAN
{
    public class FamilyMemberManagerWidget : MonoBehaviour
    {
		/// <summary>
		/// Found once by initControl; every later method null-checks these before use, except where
		/// noted.
		/// </summary>
		private GameObject panel = null;
        private UIGrid uiGrid = null;
		private GameObject grid = null;
		private GameObject itemPrefab = null;
		private UIScrollBar scrollbar = null;
		private GameObject btnClose = null;
		public GameObject loadingWidget;
		public SwitchWidget shopWidget = null;

		private bool bInitControl = false;
		/// <summary>
		/// Replaced by the caller's list on each showPanel, so push handlers edit that same list
		/// object in place.
		/// </summary>
		private List<FamilyMemberInfo> memberList = new List<FamilyMemberInfo>();
		private DeleteMemberDelegate deleteCallback = null;
		private StatusChangeDelegate statusChangeCallback = null;
		private ShaikhChangeDelegate shaikhChangeCallback = null;

        /// <summary>
        /// Set in Awake; until an instance has woken, showWidget does nothing.
        /// </summary>
        private static FamilyMemberManagerWidget _instance = null;

		private void Awake()
		{
            _instance = gameObject.GetComponent<FamilyMemberManagerWidget>();
		}
		
        public static void showWidget(List<FamilyMemberInfo> memberList, 
        		DeleteMemberDelegate deleteCallback, 
        		StatusChangeDelegate statusChangeCallback,
        		ShaikhChangeDelegate shaikhChangeCallback)
        {
            if(_instance != null)
            {
                _instance.showPanel(memberList, deleteCallback, statusChangeCallback, shaikhChangeCallback);
            }
        }

        /// <summary>
        /// Callbacks are stored before the controls check, so they are updated even if the panel
        /// object was not found.
        /// </summary>
        private void showPanel(List<FamilyMemberInfo> memberList, 
        		DeleteMemberDelegate deleteCallback, 
        		StatusChangeDelegate statusChangeCallback,
        		ShaikhChangeDelegate shaikhChangeCallback)
        {
	        this.memberList = memberList;
			this.deleteCallback = deleteCallback;
			this.statusChangeCallback = statusChangeCallback;
			this.shaikhChangeCallback = shaikhChangeCallback;
	        if(!bInitControl)
	        {
				initControl();
	        }

			if(panel != null)
			{
				// Handlers are removed before being added, so reopening the panel re-registers
				// them rather than stacking a second copy, provided removal undoes a matching add.
				removeNetworkDelegate();
				addNetworkDelegate();

				PushListener.addPushEventDelegate<DeleteMemberDelegate>(PushEvent.kFamilyMemberDelete, deleteMember);
				PushListener.addPushEventDelegate<StatusChangeDelegate>(PushEvent.kFamilyStatusChange, statusChange);
				PushListener.addPushEventDelegate<ShaikhChangeDelegate>(PushEvent.kFamilyShaikhChange, shaikhChange);

				panel.SetActive(true);
				// Old rows are cleared before initUI so a reopened panel shows only the current
				// list.
				clearList();
				initUI();
			}
        }

		/// <summary>
		/// Custom grid comparer: higher status sorts first, and within equal status higher level
		/// sorts first. For example, status 2 against 1 returns -1, so the left row goes first.
		/// Equal status with levels 3 and 5 returns 1, so the level-5 row goes first. Equal status
		/// and level return 0.
		/// </summary>
		private int sort(Transform tfLeft, Transform tfRight)
		{
			FamilyMemberMangerItem left = tfLeft.GetComponent<FamilyMemberMangerItem>();
			FamilyMemberMangerItem right = tfRight.GetComponent<FamilyMemberMangerItem>();
			int nLeftStatus = left.getItemStatus();
			int nRigthStatus = right.getItemStatus();
			if(nLeftStatus > nRigthStatus)
			{
				return -1;
			}
			else if(nLeftStatus < nRigthStatus)
			{
				return 1;
			}

			int nLeftLevel = left.getItemLevel();
			int nRigthLevel = right.getItemLevel();
			if(nLeftLevel < nRigthLevel)
			{
				return 1;
			}
			else if(nLeftLevel == nRigthLevel)
			{
				return 0;
			}
			
			return -1;
		}

		private void initControl()
		{
			// Paths are relative to this object; any missing control stays null and its features
			// are skipped.
			panel = Extends.findGameObject(transform, "panel");
			uiGrid = Extends.findComponent<UIGrid>(transform, "panel/Scroll View/Grid");
			grid = Extends.findGameObject(transform, "panel/Scroll View/Grid");
			itemPrefab = Extends.findGameObject(transform, "panel/Scroll View/item");
            scrollbar = Extends.findComponent<UIScrollBar>(transform, "panel/scrollbar");
			btnClose = Extends.findGameObject(transform, "panel/widget/close");
            if (btnClose != null)
            {
                // Closing clears rows and unregisters exactly what showPanel registered, then
                // hides the panel and any pending loading indicator.
                UIEventListener.Get(btnClose).onClick = (GameObject go) => 
				{
                    if (panel != null)
                    {
						clearList();
						removeNetworkDelegate();

						PushListener.removePushEventDelegate<DeleteMemberDelegate>(PushEvent.kFamilyMemberDelete, deleteMember);
						PushListener.removePushEventDelegate<StatusChangeDelegate>(PushEvent.kFamilyStatusChange, statusChange);
						PushListener.removePushEventDelegate<ShaikhChangeDelegate>(PushEvent.kFamilyShaikhChange, shaikhChange);

                        panel.SetActive(false);
						hideLoadingWidget();
                    }
                };
            }

			if(uiGrid != null)
			{
				uiGrid.sorting = UIGrid.Sorting.Custom;
				// Reposition will use sort, so row order follows status and level rather than
				// insertion order.
				uiGrid.onCustomSort = sort;
			}
		}

		private void clearList()
		{
			if(grid != null)
			{
				// The count is read once. Destroy is deferred to the end of the frame, so children
				// keep their indexes during the loop. DetachChildren then unparents them at once,
				// so a reposition in the same frame does not see rows that are about to be
				// destroyed.
				int nCount = grid.transform.childCount;
				for (int i = 0; i < nCount; i++)
				{
					Transform trans = grid.transform.GetChild(i);
					UnityEngine.Object.Destroy(trans.gameObject);
				}
				grid.transform.DetachChildren();
			}
		}

		private void refreshList()
		{
			if(uiGrid != null)
			{
				// Reposition applies the custom sort now, and repositionNow asks the grid for
				// another pass on its next update.
				uiGrid.Reposition();
				uiGrid.repositionNow = true;
			}

			if(grid != null)
			{
                // Assumes the grid's parent carries a UIScrollView; no null check is made here.
                grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
			}

            if (scrollbar != null)
            {
                // Puts the scrollbar back at its start after the list changes.
                scrollbar.value = 0f;
            }
		}
		
		private void initUI()
		{
			// Null members are skipped, so the row count can be lower than memberList.Count.
			foreach(FamilyMemberInfo member in memberList)
			{
				if(grid == null || itemPrefab == null || member == null)
				{
					continue;
				}
				
				GameObject item = NGUITools.AddChild(grid, itemPrefab);
				if (item == null)
				{
					continue;
				}
				
				FamilyMemberMangerItem itemScript = item.GetComponent<FamilyMemberMangerItem>();
				if (itemScript != null)
				{
					// memberManager is passed in so each row can request an action for its member.
					itemScript.setItemInfo(member, memberManager);
				}
			}

			refreshList();
		}

		private void addNetworkDelegate()
		{
			// Each command id is paired with its reply callback; these pairs must match
			// removeNetworkDelegate exactly.
			FamilyMineWidget.addNetworkDelegate(YZConstant.DISSOLUTION_FAMILY, dissolutionCallback);
			FamilyMineWidget.addNetworkDelegate(8015, transferCallback);
			FamilyMineWidget.addNetworkDelegate(8012, appointCallback);
			FamilyMineWidget.addNetworkDelegate(8013, removalCallback);
			FamilyMineWidget.addNetworkDelegate((int)YZSocket.NewCmd.KICK_OUT_MEMBER_CID, expulsionCallback);
		}

		private void removeNetworkDelegate()
		{
			FamilyMineWidget.removeNetworkDelegate(YZConstant.DISSOLUTION_FAMILY, dissolutionCallback);
			FamilyMineWidget.removeNetworkDelegate(8015, transferCallback);
			FamilyMineWidget.removeNetworkDelegate(8012, appointCallback);
			FamilyMineWidget.removeNetworkDelegate(8013, removalCallback);
			FamilyMineWidget.removeNetworkDelegate((int)YZSocket.NewCmd.KICK_OUT_MEMBER_CID, expulsionCallback);
		}

		/// <summary>
		/// The option codes are 0 dissolve, 1 transfer, 2 appoint, 3 remove, and 4 expel; any other
		/// value sends nothing. Every request carries the family id and the current user id. All
		/// options except 0 and 1 add the row's UID as touid.
		/// </summary>
		private void memberManager(string strUID, int nOption)
		{
			int nCmd = 0;
			UserInfo userInfo = UserInfo.getInstance();
			int nUserID = userInfo.getUserId();
			long lFamilyID = userInfo.getFamilyID();
			Hashtable data = new Hashtable();
			data.Add("fid", lFamilyID);
			data.Add("headuid", nUserID);
			switch(nOption)
			{
			case 0:
				//dissolution
				nCmd = YZConstant.DISSOLUTION_FAMILY;
				break;
			case 1:
				//transfer
				List<string> viceShaikhUID = null;
				List<string> viceShaikhName = null;
				getViceShaikhInfo(out viceShaikhUID, out viceShaikhName);
				// With no vice heads, a message is shown and no request or picker is opened.
				if(viceShaikhUID.Count == 0)
				{
					ConfirmWidget.confirm("家族只能转让给副族长,\r\n您的家族当前还没有副族长!");
					return;
				}

				// The picker callback captures data and nCmd. touid is added and the request is
				// sent only if the user confirms, so cancelling sends nothing.
				FamilyTransferWidget.showWidget(viceShaikhUID.ToArray(), viceShaikhName.ToArray(), delegate(string strTargetID, bool bOK) 
				{
					if(bOK)
					{
						nCmd = 8015;
						data.Add("touid", strTargetID);
						FamilyMineWidget.sendNetworkCmd(nCmd, data);
						if(loadingWidget != null)
						{
							loadingWidget.SetActive(true);
						}
					}
				});
				// Returns so the shared send below is skipped; the picker callback sends on its
				// own.
				return;
			case 2:
				//appointment
				nCmd = 8012;
				data.Add("touid", strUID);
				break;
			case 3:
				//removal
				nCmd = 8013;
				data.Add("touid", strUID);
				break;
			case 4:
				//expulsion
				nCmd = (int)YZSocket.NewCmd.KICK_OUT_MEMBER_CID;
				data.Add("touid", strUID);
				break;
			default:
				break;
			}

			// nCmd stays 0 for unknown options, so nothing is sent and the loading widget stays
			// hidden.
			if(nCmd > 0)
			{
				FamilyMineWidget.sendNetworkCmd(nCmd, data);
				if(loadingWidget != null)
				{
					loadingWidget.SetActive(true);
				}
			}
		}

        void Start()
        {

        }

        void Update()
        {

        }

		private void hideLoadingWidget()
		{
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
		}

		/// <summary>
		/// Every reply callback first hides the loading widget. A null reply or one missing "code"
		/// is only logged. Unlisted codes show nothing.
		/// </summary>
		private void dissolutionCallback(JsonData data)
		{
			hideLoadingWidget();
			//logic here
			if(data == null || data["code"] == null)
			{
				YZDebug.Log("dissolution family error");
				return;
			}
			
			int nReturnCode = ConvertUtil.ToInt32(data["code"]);
			switch(nReturnCode)
			{
			case (int)CMD_ERROR_CODE.CEC_Error:
				//error
				TipsWidget.showTip("处理失败,请稍后重试!");
				break;
			case (int)CMD_ERROR_CODE.CEC_Parameter:
				//parameter error
				TipsWidget.showTip("参数错误,解散家族失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NoSetActionRole:
				//no right
				TipsWidget.showTip("您没有解散家族的权限!");
				break;
			case (int)CMD_ERROR_CODE.CEC_FamilyNoExist:
				//family not exist
				TipsWidget.showTip("家族不存在,解散家族失败!");
				break;
			// On success the local user loses the family (id 0, status member). Cached chat,
			// broadcast and apply rows for this user are deleted in one batch, and the panel is
			// hidden.
			case (int)CMD_ERROR_CODE.CEC_Success:
				//ok
				UserInfo userInfo = UserInfo.getInstance();
				userInfo.setFamilyID(0);
				userInfo.setFamilyStatus(CMD_FC_STATUS.FC_MEMBER);

				//delete cache
				long lUserID = UserInfo.getInstance().getUserId();
				// The id is a numeric value formatted into the SQL text; each statement ends with
				// a semicolon so the three run as one batch.
				string strSQL = string.Format("delete from family_chat where ownid = {0};\r\n", lUserID);
				strSQL += string.Format("delete from family_broadcast where ownid = {0};\r\n", lUserID);
				strSQL += string.Format("delete from family_apply where ownid = {0};\r\n", lUserID);

				YZAccessDB.QueryConfig(strSQL, null);
				
				//close panel
				if(panel != null)
				{
					panel.SetActive(false);
				}
				TipsWidget.showTip("家族己解散!");
				break;
			default:
				break;
			}
			//logic end
		}
		
		/// <summary>
		/// Handles the reply to command 8015, the command the transfer branch sends. On success
		/// only a tip is shown; role changes arrive through shaikhChange.
		/// </summary>
		private void transferCallback(JsonData data)
		{
			hideLoadingWidget();
			//logic here
			if(data == null || data["code"] == null)
			{
				YZDebug.Log("dissolution family error");
				return;
			}
			
			int nReturnCode = ConvertUtil.ToInt32(data["code"]);
			switch(nReturnCode)
			{
			case (int)CMD_ERROR_CODE.CEC_Error:
				//error
				TipsWidget.showTip("处理失败,请稍后重试!");
				break;
			case (int)CMD_ERROR_CODE.CEC_Parameter:
				//parameter error
				TipsWidget.showTip("参数错误,转让家族失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NoSetActionRole:
				//no right
				TipsWidget.showTip("您没有转让家族的权限!");
				break;
			case (int)CMD_ERROR_CODE.CEC_FamilyNoExist:
				//family not exist
				TipsWidget.showTip("家族不存在,转让家族失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NotInFamily:
				//not in family
				TipsWidget.showTip("用户没有家族,转让家族失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_TargetNotViceShaikh:
				//not vice
				TipsWidget.showTip("该用户不是副族长,转让家族失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_Success:
				//ok
				TipsWidget.showTip("家族转让成功!");
				break;
			default:
				break;
			}
			//logic end
		}
		
		/// <summary>
		/// Reply to command 8012 from option 2, with extra codes for family level, the vice-head
		/// limit and the target's VIP level.
		/// </summary>
		private void appointCallback(JsonData data)
		{
			hideLoadingWidget();
			//logic here
			if(data == null || data["code"] == null)
			{
				YZDebug.Log("dissolution family error");
				return;
			}
			
			int nReturnCode = ConvertUtil.ToInt32(data["code"]);
			switch(nReturnCode)
			{
			case (int)CMD_ERROR_CODE.CEC_Error:
				//error
				TipsWidget.showTip("处理失败,请稍后重试!");
				break;
			case (int)CMD_ERROR_CODE.CEC_Parameter:
				//parameter error
				TipsWidget.showTip("参数错误,设为副族长失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NoSetActionRole:
				//no right
				TipsWidget.showTip("您没有设置副族长的权限!");
				break;
			case (int)CMD_ERROR_CODE.CEC_FamilyNoExist:
				//family not exist
				TipsWidget.showTip("家族不存在,设为副族长失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NotInFamily:
				//not in family
				TipsWidget.showTip("用户没有家族,设为副族长失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_FamilyLowLevel:
				//family low level
				TipsWidget.showTip("对不起,家族必须达到3级后,才能设置副族长");
				break;
			case (int)CMD_ERROR_CODE.CEC_ExceedViceShaikhMax:
				//exceed vice max
				TipsWidget.showTip("副族长人数己满,设为副族长失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_TargetNoVip6:
				//vip6
				TipsWidget.showTip("该用户还未达到vip6,设为副族长失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_Success:
				//ok
				TipsWidget.showTip("任命副族长成功!");
				break;
			default:
				break;
			}
			//logic end
		}
		
		/// <summary>
		/// Reply to command 8013 from option 3. It uses the same codes as transfer, with its own
		/// texts.
		/// </summary>
		private void removalCallback(JsonData data)
		{
			hideLoadingWidget();
			//logic here
			if(data == null || data["code"] == null)
			{
				YZDebug.Log("dissolution family error");
				return;
			}
			
			int nReturnCode = ConvertUtil.ToInt32(data["code"]);
			switch(nReturnCode)
			{
			case (int)CMD_ERROR_CODE.CEC_Error:
				//error
				TipsWidget.showTip("处理失败,请稍后重试!");
				break;
			case (int)CMD_ERROR_CODE.CEC_Parameter:
				//parameter error
				TipsWidget.showTip("参数错误,解除职务失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NoSetActionRole:
				//no right
				TipsWidget.showTip("您没有解除职务的权限!");
				break;
			case (int)CMD_ERROR_CODE.CEC_FamilyNoExist:
				//family not exist
				TipsWidget.showTip("家族不存在,解除职务失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NotInFamily:
				//not in family
				TipsWidget.showTip("用户没有家族,解除职务失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_TargetNotViceShaikh:
				//not vice
				TipsWidget.showTip("该用户不是副族长,解除职务失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_Success:
				//ok
				TipsWidget.showTip("解除职务成功!");
				break;
			default:
				break;
			}
			//logic end
		}
		
		/// <summary>
		/// Reply to the kick-out command from option 4, which also reports missing or insufficient
		/// props.
		/// </summary>
		private void expulsionCallback(JsonData data)
		{
			hideLoadingWidget();
			//logic here
			if(data == null || data["code"] == null)
			{
				YZDebug.Log("dissolution family error");
				return;
			}
			
			int nReturnCode = ConvertUtil.ToInt32(data["code"]);
			switch(nReturnCode)
			{
			case (int)CMD_ERROR_CODE.CEC_Error:
				//error
				TipsWidget.showTip("处理失败,请稍后重试!");
				break;
			case (int)CMD_ERROR_CODE.CEC_Parameter:
				//parameter error
				TipsWidget.showTip("参数错误,开除用户失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NoSetActionRole:
				//no right
				TipsWidget.showTip("您没有开除用户的权限!");
				break;
			case (int)CMD_ERROR_CODE.CEC_FamilyNoExist:
				//family not exist
				TipsWidget.showTip("家族不存在,开除用户失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NotInFamily:
				//not in family
				TipsWidget.showTip("用户没有家族,开除用户失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NotExistProp:
				//prop
				TipsWidget.showTip("道具不存在,开除用户失败!");
				break;
			case (int)CMD_ERROR_CODE.CEC_NotEnoughProp:
				//less prop
				ConfirmWidget.query("您的道具不足,是否前往商城购买!", delegate(bool bOK) 
				{
					if(bOK)
					{
						if(shopWidget != null)
						{
							shopWidget.showAndSwitchTo(1);
						}
					}
				});
				break;
			case (int)CMD_ERROR_CODE.CEC_Success:
				//ok
				TipsWidget.showTip("开除用户成功!");
				break;
			default:
				break;
			}
			//logic end
		}

		/// <summary>
		/// Fills two parallel lists where index i of each refers to the same vice head. Names are
		/// wrapped in NGUI color markup; color "ff0000" and name "A" give "[ff0000]A[-]".
		/// </summary>
		private void getViceShaikhInfo(out List<string> strUID, out List<string> strName)
		{
			strUID = new List<string>();
			strName = new List<string>();

			UserInfo userInfo = UserInfo.getInstance();
			foreach(FamilyMemberInfo member in memberList)
			{
				if(member.m_nStatus == (int)CMD_FC_STATUS.FC_VICESHOTH)
				{//vice shaikh
					strUID.Add(member.m_strUID);
					string strColor = userInfo.getUserNameColor(member.m_nVipLevel);
					string strText = string.Format("[{0}]{1}[-]", strColor, member.m_strName);
					strName.Add(strText);
				}
			}
		}

		/// <summary>
		/// Push handler: the row is looked up as a grid child named by the UID and destroyed, but
		/// only while the panel is shown; panel must be non-null here. The first matching entry is
		/// then removed from memberList and the caller is notified even if no row or entry matched.
		/// </summary>
		private void deleteMember(string strUID)
		{
			if(uiGrid != null && panel.activeInHierarchy)
			{
				GameObject item = Extends.findGameObject(uiGrid.transform, strUID);
				if(item != null)
				{
					UnityEngine.Object.Destroy(item);
				}
				refreshList();
			}

			//remove member list
			for(int i = 0; i < memberList.Count; i++)
			{
				FamilyMemberInfo member = memberList[i];
				if(member.m_strUID == strUID)
				{
					memberList.RemoveAt(i);
					break;
				}
			}

			if(deleteCallback != null)
			{
				deleteCallback(strUID);
			}
		}
		
		/// <summary>
		/// Push handler: updates the matching row whether or not the panel is visible, re-sorts,
		/// changes the first matching entry's status, and forwards the change to the caller.
		/// </summary>
		private void statusChange(string strUID, int nStatus)
		{
			if(uiGrid != null)
			{
				FamilyMemberMangerItem item = Extends.findScript<FamilyMemberMangerItem>(uiGrid.transform, strUID);
				if(item != null)
				{
					item.updateStatus(nStatus);
				}
				refreshList();
			}

			//update member list
			for(int i = 0; i < memberList.Count; i++)
			{
				FamilyMemberInfo member = memberList[i];
				if(member.m_strUID == strUID)
				{
					member.m_nStatus = nStatus;
					break;
				}
			}

			if(statusChangeCallback != null)
			{
				statusChangeCallback(strUID, nStatus);
			}
		}
		
		/// <summary>
		/// Push handler for a head change: the old head becomes a member and the target becomes
		/// head.
		/// </summary>
		private void shaikhChange(string strHeadUID, string strTargetUID)
		{
			//update member list
			for(int nCount = 0, i = 0; nCount < 2 && i < memberList.Count; i++)
			{
				FamilyMemberInfo member = memberList[i];
				if(member.m_strUID == strHeadUID)
				{
					member.m_nStatus = (int)CMD_FC_STATUS.FC_MEMBER;
					nCount++;
				}
				else if(member.m_strUID == strTargetUID)
				{
					member.m_nStatus = (int)CMD_FC_STATUS.FC_SHOTH;
					nCount++;
				}
			}
			
			//update user info
			UserInfo userInfo = UserInfo.getInstance();
			string strUserID = userInfo.getUserId().ToString();
			// Only the local user's own stored status is changed, and only if they are one of the
			// two parties.
			if(strUserID == strHeadUID)
			{
				userInfo.setFamilyStatus(CMD_FC_STATUS.FC_MEMBER);
			}
			else if(strTargetUID == strUserID)
			{
				userInfo.setFamilyStatus(CMD_FC_STATUS.FC_SHOTH);
			}
			
			//refresh list
			FamilyMemberMangerItem item = Extends.findScript<FamilyMemberMangerItem>(uiGrid.transform, strHeadUID);
			if(item != null)
			{
				item.updateStatus((int)CMD_FC_STATUS.FC_MEMBER);
			}
			item = Extends.findScript<FamilyMemberMangerItem>(uiGrid.transform, strTargetUID);
			if(item != null)
			{
				item.updateStatus((int)CMD_FC_STATUS.FC_SHOTH);
			}

			// Every row under the grid gets updateItem; rows without that method are ignored
			// rather than raising an error.
			grid.BroadcastMessage("updateItem", SendMessageOptions.DontRequireReceiver);

			if(shaikhChangeCallback != null)
			{
				shaikhChangeCallback(strHeadUID, strTargetUID);
			}
		}
    }
}
