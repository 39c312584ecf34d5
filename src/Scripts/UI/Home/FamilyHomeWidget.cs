/*
 * Drives the family home panel. On each enable it asks the server, through FamilyMineWidget, for
 * the current family's details. It parses the reply into one shared FamilyInfo (m_oInfo) and
 * writes that into NGUI labels, sprites and buttons. Buttons open dialogs for quit, rename,
 * upgrade, donate, prefix and manifesto, and their confirm callbacks send commands. Each reply
 * comes back to a handler registered under its command id: it hides the overlay, maps negative
 * result codes to tips and, on code 1, patches m_oInfo and redraws only the affected fields. Push
 * events for honour and medals update the same m_oInfo, and all handlers are added in OnEnable and
 * removed in OnDisable.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using Mono.Data.Sqlite;

namespace SYNEVAN
{
    public class FamilyHomeWidget : MonoBehaviour
    {
		/// <summary>
		/// Guards the one-time lookup in initControl, which must run before the first OnEnable
		/// touches any control field; later enables reuse the cached references.
		/// </summary>
		private bool bInitControl = false;

		//Text
		private UILabel labName;
		private UILabel labID;
		private UILabel labLevel;
		private UILabel labPrestige;
		private UILabel labHonour;
		private UILabel labMemberNum;
		private UILabel labPrefix;
		/// <summary>
		/// labShaikh shows manager entry 0, while labShaikh1 and labShaikh2 show entries 1 and 2
		/// (see updateViceShaikh).
		/// </summary>
		private UILabel labShaikh;
		private UILabel labShaikh1;
		private UILabel labShaikh2;
		private UILabel labManifesto;

		//Image
		private GameObject shaikh1;
		private GameObject shaikh2;
		/// <summary>
		/// updateViceShaikh moves its top and bottom anchors, so the manifesto block follows the
		/// number of vice rows shown.
		/// </summary>
		private UIWidget manifesto;
		private UISprite spriteLevel;
		private UISprite spriteMedal1;
		private UISprite spriteMedal2;

		//Button
		private GameObject btnExit;
		private GameObject btnUpgrade;
		private GameObject btnDonate;
		private GameObject btnSetPrefix;
		private GameObject btnModifyName;
		private GameObject btnModifyManifesto;
		
		//WaitWidget
		public GameObject loadingWidget;
		/// <summary>
		/// These references are public and may be left unassigned, so every use checks for null
		/// first. loadingWidget covers most requests; fullLoadingWidget is shown only around the
		/// upgrade request.
		/// </summary>
		public ShowRechargeWidget rechargeMgr;
		public SwitchWidget shopWidget;
		public GameObject fullLoadingWidget;

		//family info
		private FamilyInfo m_oInfo = new FamilyInfo();

		//medal button
		private GameObject btnMedal1;
		/// <summary>
		/// The same children as spriteMedal1/2, kept as GameObjects so press listeners and their
		/// UIButton can be reached.
		/// </summary>
		private GameObject btnMedal2;

        /// <summary>
        /// Resolves each control by its path under this transform; the update methods null-check
        /// every field before use. Listeners are attached last, after all button fields have been
        /// assigned.
        /// </summary>
        void initControl()
		{
			labName = this.transform.findComponent<UILabel>("name/labName");
			labID = this.transform.findComponent<UILabel>("fid/labName");
			labLevel = this.transform.findComponent<UILabel>("level/labName");
			spriteLevel = this.transform.findComponent<UISprite>("level/icon");
			labPrestige = this.transform.findComponent<UILabel>("prestige/labName");
			labHonour = this.transform.findComponent<UILabel>("honour/labName");
			labMemberNum = this.transform.findComponent<UILabel>("member/labName");
			labPrefix = this.transform.findComponent<UILabel>("prefix/labName");
			labShaikh = this.transform.findComponent<UILabel>("shaikh/labName");
			labShaikh1 = this.transform.findComponent<UILabel>("vice_shaikh1/labName");
			labShaikh2 = this.transform.findComponent<UILabel>("vice_shaikh2/labName");
			labManifesto = this.transform.findComponent<UILabel>("manifesto/labName");
			
			shaikh1 = this.transform.findGameObject("vice_shaikh1");
			shaikh2 = this.transform.findGameObject("vice_shaikh2");
			manifesto = this.transform.findComponent<UIWidget>("manifesto");
			spriteMedal1 = this.transform.findComponent<UISprite>("medal/medal1");
			spriteMedal2 = this.transform.findComponent<UISprite>("medal/medal2");
			btnMedal1 = this.transform.findGameObject("medal/medal1");
			btnMedal2 = this.transform.findGameObject("medal/medal2");
			
			btnExit = this.transform.findGameObject("buttons/btnExitFamily");
			btnUpgrade = this.transform.findGameObject("buttons/btnUpgrade");
			btnDonate = this.transform.findGameObject("buttons/btnDonate");
			btnSetPrefix = this.transform.findGameObject("buttons/btnSetPrefix");
			btnModifyName = this.transform.findGameObject("buttons/btnModifyName");
			btnModifyManifesto = this.transform.findGameObject("buttons/btnModifyManifesto");

			addButtonListener();
		}

        /// <summary>
        /// Order matters here. Controls are looked up once, and button visibility is recomputed
        /// from the current status on every enable. Network callbacks are registered before
        /// getFamilyInfo sends its request, so the reply already has a handler.
        /// </summary>
        void OnEnable()
        {
			if(!bInitControl)
			{
				initControl();
				bInitControl = true;
			}

			initButtonState();
			PushListener.addPushEventDelegate<HonourChangeDelegate>(PushEvent.kFamilyHonourChange, honourChange);
			PushListener.addPushEventDelegate<MedalChangeDelegate>(PushEvent.kFamilyMedalChange, medalChange);
			addNetworkDelegate();
			getFamilyInfo();
        }

		/// <summary>
		/// Push handler: the pushed value replaces the stored honour rather than being added to it,
		/// and only the honour label is redrawn.
		/// </summary>
		void honourChange(long nHonour)
		{
			m_oInfo.m_nHonour = nHonour;
			updateHonour();
		}

		/// <summary>
		/// Push handler: passes the pushed id and count to setMedalInfo, then redraws both medal
		/// icons.
		/// </summary>
		void medalChange(int nMedal, int nTimes)
		{
			m_oInfo.setMedalInfo(nMedal, nTimes);
			updateMedal();
		}

		/// <summary>
		/// Wires click handlers through setButtonDelegate and press handlers on the two medal
		/// icons. The medal handlers read m_oInfo.m_listMedal when pressed, not when wired, so they
		/// show the data current at that moment; slot 0 belongs to the first icon and slot 1 to the
		/// second.
		/// </summary>
		void addButtonListener()
		{
			setButtonDelegate(btnExit, quitFamily);
			setButtonDelegate(btnModifyName, modifyFamilyName);
			setButtonDelegate(btnUpgrade, upgradeFamily);
			setButtonDelegate(btnDonate, donateHonour);
			setButtonDelegate(btnSetPrefix, setFamilyPrefix);
			setButtonDelegate(btnModifyManifesto, setFamilyManifesto);

			if(btnMedal1 != null)
			{
				UIEventListener.Get(btnMedal1).onPress = (GameObject go, bool state) =>{
					// state is true on press-down and false on release, so the tip is visible only
					// while the icon is held.
					if(state)
					{
						MedalInfo info = m_oInfo.m_listMedal[0];
						FamilyMedalTips.showWidget(info.m_nID, info.m_nTimes, go);
					}
					else
					{
						FamilyMedalTips.hideWidget();
					}
				};
			}

			if(btnMedal2 != null)
			{
				UIEventListener.Get(btnMedal2).onPress = (GameObject go, bool state) =>{
					if(state)
					{
						MedalInfo info = m_oInfo.m_listMedal[1];
						FamilyMedalTips.showWidget(info.m_nID, info.m_nTimes, go);
					}
					else
					{
						FamilyMedalTips.hideWidget();
					}
				};
			}
		}

		/// <summary>
		/// Visibility is set from the family status in UserInfo. Exit shows for any status below
		/// the Shaikh value, rename only at exactly that value, and upgrade, prefix and manifesto
		/// for anything above the Normal value. Donate is never toggled here. For example, at the
		/// Shaikh value exit is hidden and rename is shown.
		/// </summary>
		void initButtonState()
		{
			UserInfo userInfo = UserInfo.getInstance();
			int nFamilyStatus = userInfo.getFamilyStatus();
			
			if(btnExit != null)
			{
				btnExit.SetActive(nFamilyStatus < (int)af_consts.kFamilyStatusShaikh);
			}
			
			if(btnModifyName != null)
			{
				btnModifyName.SetActive(nFamilyStatus == (int)af_consts.kFamilyStatusShaikh);
			}
			
			if(btnUpgrade != null)
			{
				btnUpgrade.SetActive(nFamilyStatus > (int)af_consts.kFamilyStatusNormal);
			}
			
			if(btnSetPrefix != null)
			{
				btnSetPrefix.SetActive(nFamilyStatus > (int)af_consts.kFamilyStatusNormal);
			}

			if(btnModifyManifesto != null)
			{
				btnModifyManifesto.SetActive(nFamilyStatus > (int)af_consts.kFamilyStatusNormal);
			}
		}

		/// <summary>
		/// Registers one reply handler per command id; removeNetworkDelegate passes the same method
		/// for each id, so the two calls cancel out on disable.
		/// </summary>
		void addNetworkDelegate()
		{
			FamilyMineWidget.addNetworkDelegate((int)CmdID.kFamilyInfo, getFamilyInfoCallback);
			FamilyMineWidget.addNetworkDelegate((int)CmdID.kFamilyQuit, quitFamilyCallback);
			FamilyMineWidget.addNetworkDelegate((int)CmdID.kFamilyModifyName, modifyFamilyNameCallback);
			FamilyMineWidget.addNetworkDelegate((int)CmdID.kFamilyDonate, donateHonourCallback);
			FamilyMineWidget.addNetworkDelegate((int)CmdID.kFamilyUpgrade, upgradeFamilyCallback);
			FamilyMineWidget.addNetworkDelegate((int)CmdID.kFamilyModifyPrefix, setFamilyPrefixCallback);
			FamilyMineWidget.addNetworkDelegate((int)CmdID.kFamilyModifyManifesto, setFamilyManifestoCallback);
			FamilyMineWidget.addNetworkDelegate((int)CmdID.kGiftInfo, getGiftInfoCallback);
		}

		void removeNetworkDelegate()
		{
			FamilyMineWidget.removeNetworkDelegate((int)CmdID.kFamilyInfo, getFamilyInfoCallback);
			FamilyMineWidget.removeNetworkDelegate((int)CmdID.kFamilyQuit, quitFamilyCallback);
			FamilyMineWidget.removeNetworkDelegate((int)CmdID.kFamilyModifyName, modifyFamilyNameCallback);
			FamilyMineWidget.removeNetworkDelegate((int)CmdID.kFamilyDonate, donateHonourCallback);
			FamilyMineWidget.removeNetworkDelegate((int)CmdID.kFamilyUpgrade, upgradeFamilyCallback);
			FamilyMineWidget.removeNetworkDelegate((int)CmdID.kFamilyModifyPrefix, setFamilyPrefixCallback);
			FamilyMineWidget.removeNetworkDelegate((int)CmdID.kFamilyModifyManifesto, setFamilyManifestoCallback);
			FamilyMineWidget.removeNetworkDelegate((int)CmdID.kGiftInfo, getGiftInfoCallback);
		}

		/// <summary>
		/// Wraps a parameterless ButtonDelegate in an NGUI click handler. Because onClick is
		/// assigned rather than added to, a repeated call replaces the earlier handler instead of
		/// stacking a second one. A null button or callback is skipped.
		/// </summary>
		void setButtonDelegate(GameObject btnObject, ButtonDelegate callback)
		{
			if(btnObject != null && callback != null)
			{
				UIEventListener.Get(btnObject).onClick = (GameObject go) =>{
					callback();
				};
			}
		}

		/// <summary>
		/// Mirrors OnEnable: removes the push and network handlers so this panel no longer receives
		/// them, and hides both overlays so neither is still up on the next enable.
		/// </summary>
		void OnDisable()
		{
			PushListener.removePushEventDelegate<HonourChangeDelegate>(PushEvent.kFamilyHonourChange, honourChange);
			PushListener.removePushEventDelegate<MedalChangeDelegate>(PushEvent.kFamilyMedalChange, medalChange);
			removeNetworkDelegate();

			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}

			if(fullLoadingWidget != null)
			{
				fullLoadingWidget.SetActive(false);
			}
		}

        void Start()
        {
        }

        void Update()
        {        
        }

		/// <summary>
		/// Requests the family whose id UserInfo holds and shows the overlay. getFamilyInfoCallback
		/// hides it when the code is not 1; otherwise getGiftInfoCallback hides it after the
		/// follow-up request.
		/// </summary>
		void getFamilyInfo()
		{
			UserInfo userInfo = UserInfo.getInstance();
			
			System.Collections.Hashtable _params = new System.Collections.Hashtable();
			_params.Add(ProtoConsts.kCmdFamilyId, userInfo.getFamilyID());
			FamilyMineWidget.sendNetworkCmd((int)CmdID.kFamilyInfo, _params);

			if(loadingWidget != null)
			{
				loadingWidget.SetActive(true);
			}
		}

		//发送获取送礼信息的请求
		void getGiftInfo()
		{
			// Keyed by the user id, not the family id; getGiftInfoCallback writes the reply into
			// the local user_gift table.
			UserInfo userInfo = UserInfo.getInstance();
			System.Collections.Hashtable _params = new System.Collections.Hashtable();
			_params.Add(ProtoConsts.kCmdUid, userInfo.getUserId());
			FamilyMineWidget.sendNetworkCmd((int)CmdID.kGiftInfo, _params);
		}

		/// <summary>
		/// On any code other than 1 the overlay is hidden first. On 1 it stays up, the gift-info
		/// request is sent, and the base, medal and manager sections are parsed into m_oInfo,
		/// followed by a single full redraw. parserBaseInfo is the one that calls m_oInfo.clear(),
		/// and it runs before the other two parsers fill in medals and managers.
		/// </summary>
		void getFamilyInfoCallback(JsonData data)
		{
			if ((null == data) || (null == data[ProtoConsts.kCmdCode]))
			{
				YZDebug.Log("get family info error!");
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data[ProtoConsts.kCmdCode]);
			if (nResultCode != 1)
			{
				if(loadingWidget != null)
				{
					loadingWidget.SetActive(false);
				}
			}
			
			switch (nResultCode)
			{
				// Error codes arrive negated, so each case negates its ResultCode member; codes
				// not listed fall through to default and show nothing.
				case -(int)ResultCode.kInValidParams:
				{
					TipsWidget.showTip("参数错误,获取家族信息失败!");
				}break;
				
				case -(int)ResultCode.kFamilyNotExist:
				{
					TipsWidget.showTip("家族不存在,获取家族信息失败!");
				}break;
				
				case 1:
				{
					getGiftInfo();
					JsonData _baseInfo = data[ProtoConsts.kCmdFamilyResults];
					parserBaseInfo(_baseInfo);
					JsonData _medalInfo = data["medal"];
					parserMedalInfo(_medalInfo);
					JsonData _managerInfo = data["managers"];
					parserManagerInfo(_managerInfo);
					updateUI();
				}break;
				
				default:break;
			}
		}

		/// <summary>
		/// Copies each known key from the base node into m_oInfo and skips absent keys, which keep
		/// whatever clear() left. honor and prestige are read as 64-bit values, the others as
		/// 32-bit ints or strings. A null node returns before clear(), leaving the previous data in
		/// place.
		/// </summary>
		void parserBaseInfo(JsonData data)
		{
			if (data == null)
			{
				return;
			}

			m_oInfo.clear();

			if(data["id"] != null)
			{
				m_oInfo.m_nID = ConvertUtil.ToInt32(data["id"]);
			}

			if(data["fname"] != null)
			{
				m_oInfo.m_strName = ConvertUtil.ToString(data["fname"]);
			}

			if(data["prefix"] != null)
			{
				m_oInfo.m_strPrefix = ConvertUtil.ToString(data["prefix"]);
			}

			if(data["honor"] != null)
			{
				m_oInfo.m_nHonour = ConvertUtil.ToInt64(data["honor"]);
			}
			
			if(data["level"] != null)
			{
				m_oInfo.m_nLevel = ConvertUtil.ToInt32(data["level"]);
			}
			
			if(data["realsize"] != null)
			{
				m_oInfo.m_nMemberNum = ConvertUtil.ToInt32(data["realsize"]);
			}

			if(data["descript"] != null)
			{
				m_oInfo.m_strManifesto = ConvertUtil.ToString(data["descript"]);
			}

			if(data["prestige"] != null)
			{
				m_oInfo.m_nPrestige = ConvertUtil.ToInt64(data["prestige"]);
			}
		}

		/// <summary>
		/// Walks the medal array and passes each complete id/level pair to setMedalInfo. An entry
		/// missing either key is skipped, and an empty array changes nothing.
		/// </summary>
		void parserMedalInfo(JsonData data)
		{
			if(data == null)
			{
				return;
			}

			int nSize = data.Count;
			for(int i = 0; i < nSize; ++i)
			{
				JsonData node = data[i];
				if(node == null || node[ProtoConsts.kCmdFamilyMedalId] == null
				   || node[ProtoConsts.kCmdFamilyMedalLevel] == null)
				{
					continue;
				}
				
				int nMedalID = ConvertUtil.ToInt32(node[ProtoConsts.kCmdFamilyMedalId]);
				int nMedalLevel = ConvertUtil.ToInt32(node[ProtoConsts.kCmdFamilyMedalLevel]);
				m_oInfo.setMedalInfo(nMedalID, nMedalLevel);
			}
		}

		/// <summary>
		/// Appends manager names and VIP levels to two parallel lists in the same step, and skips
		/// an entry missing either key, so each appended pair shares one index. Reply order is
		/// kept: index 0 is shown as the leader, and 1 and 2 in the vice rows.
		/// </summary>
		void parserManagerInfo(JsonData data)
		{
			if(data == null)
			{
				return;
			}

			int nSize = data.Count;
			for(int i = 0; i < nSize; ++i)
			{
				JsonData node = data[i];
				if(node == null || node[ProtoConsts.kCmdFamilyManagerName] == null
				   || node[ProtoConsts.kCmdFamilyManagerVipLevel] == null)
				{
					continue;
				}
				
				string userName = ConvertUtil.ToString(node[ProtoConsts.kCmdFamilyManagerName]);
				int nVipLevel = ConvertUtil.ToInt32(node[ProtoConsts.kCmdFamilyManagerVipLevel]);
				m_oInfo.m_listShaikhName.Add(userName);
				m_oInfo.m_listShaikhVip.Add(nVipLevel);
			}
		}

		/// <summary>
		/// Full redraw, used only after the info reply; the single-action callbacks call just the
		/// update methods for the fields they change.
		/// </summary>
		void updateUI()
		{
			updateName();
			updateMedal();
			updateID();
			updateLevel();
			updatePrestige();
			updateHonour();
			updateMemberNum();
			updatePrefix();
			updateShaikh();
			updateViceShaikh();
			updateManifesto();
		}

		void updateName()
		{
			if(labName != null)
			{
				labName.text = m_oInfo.getFamilyName();
			}
		}

		/// <summary>
		/// Each slot's sprite name comes from FamilyWidget.getMedalSpriteName(id, state). It is set
		/// both as the UIButton's normal sprite and on the UISprite, so the button's normal state
		/// shows the same icon as the sprite.
		/// </summary>
		void updateMedal()
		{
			if(spriteMedal1 != null)
			{
				MedalInfo info = m_oInfo.m_listMedal[0];
				string spriteName;
				spriteName = FamilyWidget.getMedalSpriteName(info.m_nID, info.m_nState);
				btnMedal1.GetComponent<UIButton>().normalSprite = spriteName;
				spriteMedal1.spriteName = spriteName;
			}

			if(spriteMedal2 != null)
			{
				MedalInfo info = m_oInfo.m_listMedal[1];
				string spriteName;
				spriteName = FamilyWidget.getMedalSpriteName(info.m_nID, info.m_nState);
				btnMedal2.GetComponent<UIButton>().normalSprite = spriteName;
				spriteMedal2.spriteName = spriteName;
			}
		}

		void updateID()
		{
			if(labID != null)
			{
				labID.text = m_oInfo.m_nID.ToString();
			}
		}

		/// <summary>
		/// Level 3, for example, reads L3 and uses the sprite family_level_3.
		/// </summary>
		void updateLevel()
		{
			if(labLevel != null)
			{
				labLevel.text = string.Format("L{0}", m_oInfo.m_nLevel);
			}
			
			if(spriteLevel != null)
			{
				spriteLevel.spriteName = string.Format("family_level_{0}", m_oInfo.m_nLevel);
			}
		}

		void updatePrestige()
		{
			if(labPrestige != null)
			{
				labPrestige.text = m_oInfo.m_nPrestige.ToString();
			}
		}

		void updateHonour()
		{
			if(labHonour != null)
			{
				labHonour.text = m_oInfo.m_nHonour.ToString();
			}
		}

		/// <summary>
		/// Capacity comes from FamilyWidget.getMemberNum for the current level, so with 12 members
		/// and a capacity of 30 the label reads 12/30. The upgrade handler calls this again because
		/// the level it passes changes.
		/// </summary>
		void updateMemberNum()
		{
			int nMax = FamilyWidget.getMemberNum(m_oInfo.m_nLevel);
			string strMemberNum = string.Format("{0}/{1}", m_oInfo.m_nMemberNum, nMax);
			if(labMemberNum != null)
			{
				labMemberNum.text = strMemberNum;
			}
		}

		void updatePrefix()
		{
			if(labPrefix != null)
			{
				labPrefix.text = m_oInfo.m_strPrefix;
			}
		}

		/// <summary>
		/// Index 0 of the manager lists is the leader. When the list is empty nothing is written
		/// and the label keeps its previous text. The VIP level selects the name colour through
		/// getUserNameColor, which is wrapped in NGUI colour markup such as [color]name[-]    VIP5,
		/// where [-] ends the colour.
		/// </summary>
		void updateShaikh()
		{
			if(labShaikh != null && m_oInfo.m_listShaikhName.Count > 0)
			{
				UserInfo user = UserInfo.getInstance();
				
				int nVipLevel = m_oInfo.m_listShaikhVip[0];
				string strVipColor = user.getUserNameColor(nVipLevel);
				
				string name = m_oInfo.m_listShaikhName[0];
				string strShaikh = string.Format("[{0}]{1}[-]    VIP{2}", strVipColor, name, nVipLevel);
				labShaikh.text = strShaikh;
			}
		}

		/// <summary>
		/// Entries 1 and 2 are written only if present, and each vice row's GameObject is active
		/// only when its entry exists. The manifesto block is re-anchored to match: with two or
		/// more entries its top/bottom offsets are -115/-150, otherwise -35/-80, which differ by 80
		/// and 70 units.
		/// </summary>
		void updateViceShaikh()
		{
			int size = m_oInfo.m_listShaikhName.Count;
			UserInfo user = UserInfo.getInstance();
			
			if(labShaikh1 != null && size > 1)
			{	
				int nVipLevel = m_oInfo.m_listShaikhVip[1];
				string strVipColor = user.getUserNameColor(nVipLevel);
				string name = m_oInfo.m_listShaikhName[1];
				string strShaikh = string.Format("[{0}]{1}[-]   VIP{2}", strVipColor, name, nVipLevel);
				labShaikh1.text = strShaikh;
			}
			
			if(labShaikh2 != null && size > 2)
			{
				int nVipLevel = m_oInfo.m_listShaikhVip[2];
				string strVipColor = user.getUserNameColor(nVipLevel);
				string name = m_oInfo.m_listShaikhName[2];
				string strShaikh = string.Format("[{0}]{1}[-]   VIP{2}", strVipColor, name, nVipLevel);
				labShaikh2.text = strShaikh;
			}

			if(shaikh1 != null)
			{
				shaikh1.SetActive(size > 1);
			}

			if(shaikh2 != null)
			{
				shaikh2.SetActive(size > 2);
			}

			if(manifesto != null)
			{
				float topOffset = size > 1 ? -115.0f : -35.0f;
				float bottomOffset = size > 1 ? -150 : -80.0f;
				manifesto.topAnchor.Set(0, topOffset);
				manifesto.bottomAnchor.Set(0, bottomOffset);
			}
		}

		void updateManifesto()
		{
			if(labManifesto != null)
			{
				labManifesto.text = m_oInfo.m_strManifesto;
			}
		}

		/// <summary>
		/// Asks for confirmation first. Only on OK are the quit command (with family id and user
		/// id) sent and the overlay shown; cancelling sends nothing.
		/// </summary>
		void quitFamily()
		{
			string strTips = string.Format("您确定要退出 {0} 家族吗?", m_oInfo.getFamilyName());
			ConfirmWidget.query(strTips, (bool bOK) =>{
				if(bOK)
				{
					System.Collections.Hashtable _params = new System.Collections.Hashtable();
					_params.Add(ProtoConsts.kCmdFamilyId, m_oInfo.m_nID);
					_params.Add(ProtoConsts.kCmdUid, UserInfo.getInstance().getUserId());
					FamilyMineWidget.sendNetworkCmd((int)CmdID.kFamilyQuit, _params);


					if(loadingWidget != null)
					{
						loadingWidget.SetActive(true);
					}
				}
			});
		}

		/// <summary>
		/// The overlay is hidden before the null check, so it comes down even on a malformed reply.
		/// On success the user's local family rows are deleted and a confirmation is shown; neither
		/// m_oInfo nor the panel is changed here.
		/// </summary>
		void quitFamilyCallback(JsonData data)
		{
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}

			if ((null == data) || (null == data[ProtoConsts.kCmdCode]))
			{
				YZDebug.Log("quit family error!");
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data[ProtoConsts.kCmdCode]);
			switch (nResultCode)
			{
				case -(int)ResultCode.kFamilyQuitFailed:
				{
					TipsWidget.showTip("退出家族失败,请稍候重试!");
				}break;
				
				case -(int)ResultCode.kFamilyNotExist:
				{
					TipsWidget.showTip("家族不存在,退出家族失败!");
				}break;
				
				case -(int)ResultCode.kInValidParams:
				{
					TipsWidget.showTip("参数错误,退出家族失败!");
				}break;

				case 1:
				{
					long nRoleID = UserInfo.getInstance().getUserId();
					// The three deletes, all keyed by the user's id, are joined into one string
					// and passed in a single QueryConfig call.
					string sql = string.Format("delete from family_chat where ownid = {0};\r\n", nRoleID);
					sql += string.Format("delete from family_broadcast where ownid = {0};\r\n", nRoleID);
					sql += string.Format("delete from family_apply where ownid = {0};\r\n", nRoleID);
					YZAccessDB.QueryConfig(sql);
					string strTips = string.Format("您己退出 {0} 家族\r\n无论日后路怎么走,彼此老友角色似旧.",
					                               m_oInfo.getFamilyName());
					ConfirmWidget.confirm(strTips);
				}break;
				
				default:break;
			}
		}

		/// <summary>
		/// The dialog returns the entered name, and the request carries user id, family id and that
		/// name. m_oInfo is only changed once the server confirms in modifyFamilyNameCallback.
		/// </summary>
		void modifyFamilyName()
		{
			FamilyModifyNameWidget.showWidget((bool bOk, string strName) =>{
				if(bOk)
				{
					UserInfo user = UserInfo.getInstance();
					System.Collections.Hashtable _params = new System.Collections.Hashtable();
					_params.Add(ProtoConsts.kCmdUid, user.getUserId());
					_params.Add(ProtoConsts.kCmdFamilyId, m_oInfo.m_nID);
					_params.Add(ProtoConsts.kCmdFamilyName, strName);
					FamilyMineWidget.sendNetworkCmd((int)CmdID.kFamilyModifyName, _params);

					if(loadingWidget != null)
					{
						loadingWidget.SetActive(true);
					}
				}
			});
		}

		/// <summary>
		/// Input problems (bad characters, name taken, too long) go to the dialog's own error tip,
		/// so it stays open for another try; a permission failure closes it. Too few yellow
		/// diamonds re-enables the dialog's button and offers the recharge panel. On success the
		/// name stored is the one the server returns, or empty if that key is missing, and the user
		/// record is refreshed from the reply.
		/// </summary>
		void modifyFamilyNameCallback(JsonData data)
		{
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}

			if ((null == data) || (null == data[ProtoConsts.kCmdCode]))
			{
				YZDebug.Log("modify family name error!");
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data[ProtoConsts.kCmdCode]);
			switch (nResultCode)
			{
				case -(int)ResultCode.kNotActiveSystemError:
				{
					TipsWidget.showTip("修改失败,请稍候重试!");
				}break;
				
				case -(int)ResultCode.kInValidParams:
				{
					TipsWidget.showTip("参数错误,修改失败!");
				}break;
				
				case -(int)ResultCode.kInvalidFamilyName:
				{
					FamilyModifyNameWidget.setErrorTips("名字中不能有非法字符!");
				}break;
				
				case -(int)ResultCode.kInSufficientYellowDiamond:
				{
					FamilyModifyNameWidget.enableButton();
					ConfirmWidget.query("抱歉,您的黄钻己不足100黄钻,是否前去充值?",
					                    (bool bOK) =>{
						if(bOK && rechargeMgr != null)
						{
							rechargeMgr.showWidget();
						}
					});
				}break;
				
				case -(int)ResultCode.kFamilyNameUsed:
				{
					FamilyModifyNameWidget.setErrorTips("该家族名字己被占用!");
				}break;
				
				case -(int)ResultCode.kOutOfRange:
				{
					FamilyModifyNameWidget.setErrorTips("家族名字己超出六个字符!");
				}break;
				
				case -(int)ResultCode.kFamilyPermissionError:
				{
					FamilyModifyNameWidget.hideWidget();
					TipsWidget.showTip("您没有修改的权限,修改失败!");
				}break;
				
				case 1:
				{
					FamilyModifyNameWidget.hideWidget();
					string strName = string.Empty;
					if(data[ProtoConsts.kCmdFamilyName] != null)
					{
						strName = ConvertUtil.ToString(data[ProtoConsts.kCmdFamilyName]);
					}

					m_oInfo.m_strName = strName;
					updateName();
					if(data[ProtoConsts.kCmdUser] != null)
					{
						UserInfo userInfo = UserInfo.getInstance();
						userInfo.updateUserInfoByJson(data[ProtoConsts.kCmdUser]);
					}
					TipsWidget.showTip("家族名称己修改!");
				}break;
				
				default:break;
			}
		}

		/// <summary>
		/// The dialog gets the current level and honour. On OK the request is sent under the
		/// full-screen overlay rather than the normal one.
		/// </summary>
		void upgradeFamily()
		{
			FamilyUpgradeWidget.showWidget(m_oInfo.m_nLevel, m_oInfo.m_nHonour, (bool bOK) =>{
				if(bOK)
				{
					UserInfo user = UserInfo.getInstance();
					System.Collections.Hashtable _params = new System.Collections.Hashtable();
					_params.Add(ProtoConsts.kCmdFamilyId, m_oInfo.m_nID);
					_params.Add(ProtoConsts.kCmdUid, user.getUserId());
					FamilyMineWidget.sendNetworkCmd((int)CmdID.kFamilyUpgrade, _params);
					
					if(fullLoadingWidget != null)
					{
						fullLoadingWidget.SetActive(true);
					}
				}
			});
		}

		/// <summary>
		/// Error codes only show tips and leave the dialog as it is. On success the user record and
		/// the family-plane gift count are refreshed from the reply. Honour is replaced by the
		/// returned value, or 0 if absent, and the level is raised locally by one rather than read
		/// from the reply: for example L4 with a returned honour of 800 becomes L5 with 800. The
		/// open dialog is then passed the new level and honour.
		/// </summary>
		void upgradeFamilyCallback(JsonData data)
		{
			if(fullLoadingWidget != null)
			{
				fullLoadingWidget.SetActive(false);
			}

			if ((null == data) || (null == data[ProtoConsts.kCmdCode]))
			{
				YZDebug.Log("upgrade family error!");
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data[ProtoConsts.kCmdCode]);
			switch (nResultCode)
			{
				case -(int)ResultCode.kNotActiveSystemError:
				{
					TipsWidget.showTip("升级失败,请稍候重试!");
				}break;
				
				case -(int)ResultCode.kInValidParams:
				{
					TipsWidget.showTip("参数错误,升级失败!");
				}break;
				
				case -(int)ResultCode.kNoFamilyError:
				{
					TipsWidget.showTip("你还没有家族,升级失败!");
				}break;
				
				case -(int)ResultCode.kInSufficientYellowDiamond:
				{
					ConfirmWidget.query("抱歉,您的黄钻不够,是否前去值?",
					                    (bool bOK) =>{
						if(bOK && rechargeMgr != null)
						{
							rechargeMgr.showWidget();
						}
					});
				}break;
				
				case -(int)ResultCode.kFamilyNotExist:
				{
					TipsWidget.showTip("家族不存在,升级失败!");
				}break;
				
				case -(int)ResultCode.kNotEnoughHonor:
				{
					TipsWidget.showTip("荣誉点不够,升级失败!");
				}break;
				
				case -(int)ResultCode.kMaxFamilyLevel:
				{
					TipsWidget.showTip("您的家族己达到最高级,无法继续升级了!");
				}break;
				
				case -(int)ResultCode.kFamilyPermissionError:
				{
					TipsWidget.showTip("您的权限不够,升级失败!");
				}break;
				
				case 1:
				{
					//user
					if(data[ProtoConsts.kCmdUser] != null)
					{
						UserInfo.getInstance().updateUserInfoByJson(data[ProtoConsts.kCmdUser]);
					}

					//honor
					UserInfo userInfo = UserInfo.getInstance();
					long nHonour = 0;
					if(data[ProtoConsts.kCmdFamilyHonor] != null)
					{
						nHonour = ConvertUtil.ToInt64(data[ProtoConsts.kCmdFamilyHonor]);
					}

					//gift
					AssetsInfo assetsInfo = AssetsInfo.getInstance();
					int nGiftNumber = 0;
					if(data[ProtoConsts.kCmdGiftFamilyPlane] != null)
					{
						nGiftNumber = ConvertUtil.ToInt32(data[ProtoConsts.kCmdGiftFamilyPlane]);
						assetsInfo.setGiftNum((int)af_consts.kGiftIDFamilyPlane, nGiftNumber);
					}
					
					m_oInfo.m_nHonour = nHonour;
					m_oInfo.m_nLevel += 1;
					updateHonour();
					updateLevel();
					updateMemberNum();
					FamilyUpgradeWidget.updateWidget(m_oInfo.m_nLevel, m_oInfo.m_nHonour);

					string strTips = string.Format("您的家族己升级到L{0}", m_oInfo.m_nLevel);
					TipsWidget.showTip(strTips);
				}break;
				
				default:break;
			}
		}

		/// <summary>
		/// The dialog's callback sends every time it is called, with no OK flag and no overlay. The
		/// amount arrives as nNum, and the family id comes from UserInfo rather than m_oInfo.
		/// </summary>
		void donateHonour()
		{
			FamilyDonateWidget.showWidget(m_oInfo.m_nLevel, (int nNum) =>{
				UserInfo user = UserInfo.getInstance();
				System.Collections.Hashtable _params = new System.Collections.Hashtable();
				_params.Add(ProtoConsts.kCmdUid, user.getUserId());
				_params.Add(ProtoConsts.kCmdFamilyDonateNum, nNum);
				_params.Add(ProtoConsts.kCmdFamilyId, user.getFamilyID());
				FamilyMineWidget.sendNetworkCmd((int)CmdID.kFamilyDonate, _params);
			});
		}
		
		/// <summary>
		/// Errors about the donation itself go to the dialog's error tip; lack of gold offers the
		/// shop through showAndSwitchTo(0). On success the amount from the reply is added to the
		/// user's donate total, the user's history total and the family honour. Donating 50 with
		/// totals of 200 and 1000 and a family honour of 3000 gives 250, 1050 and 3050.
		/// </summary>
		void donateHonourCallback(JsonData data)
		{
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
			
			if ((null == data) || (null == data[ProtoConsts.kCmdCode]))
			{
				YZDebug.Log("donate honour error!");
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data[ProtoConsts.kCmdCode]);
			switch (nResultCode)
			{
				case -(int)ResultCode.kNotActiveSystemError:
				{
					TipsWidget.showTip("捐献失败,请稍候重试!");
				}break;
				
				case -(int)ResultCode.kInValidParams:
				{
					TipsWidget.showTip("参数错误,捐献失败!");
				}break;
				
				case -(int)ResultCode.kNoFamilyError:
				{
					FamilyDonateWidget.setErrorTips("你还没有家族,捐献失败!");
				}break;
				
				case -(int)ResultCode.kInSufficientGold:
				{
					ConfirmWidget.query("抱歉,您的金币不够,是否前去商城购买?",
					                    (bool bOK) =>{
						if(bOK && shopWidget != null)
						{
							shopWidget.showAndSwitchTo(0);
						}
					});
				}break;
				
				case -(int)ResultCode.kFamilyNotExist:
				{
					FamilyDonateWidget.setErrorTips("家族不存在,捐献失败!");
				}break;
				
				case -(int)ResultCode.kFamilyTodayDonateLimit:
				{
					FamilyDonateWidget.setErrorTips("今日己达到捐献上限了,捐献失败!");
				}break;
				
				case -(int)ResultCode.kMaxFamilyDonate:
				{
					FamilyDonateWidget.setErrorTips("捐献的点数超出可捐献的次数上限,捐献失败!");
				}break;
				
				case 1:
				{
					FamilyDonateWidget.hideWidget();
					//user
					if(data[ProtoConsts.kCmdUser] != null)
					{
						UserInfo.getInstance().updateUserInfoByJson(data[ProtoConsts.kCmdUser]);
					}
					
					//honor
					int nHonour = 0;
					if(data[ProtoConsts.kCmdFamilyCount] != null)
					{
						nHonour = ConvertUtil.ToInt32(data[ProtoConsts.kCmdFamilyCount]);
					}

					UserInfo userInfo = UserInfo.getInstance();
					int nTotalDonate = userInfo.getDonateHonour() + nHonour;
					userInfo.setDonateHonour(nTotalDonate);
					long nTotalHistory = userInfo.getHistoryHonour() + nHonour;
					userInfo.setHistoryHonour(nTotalHistory);

					m_oInfo.m_nHonour += nHonour;
					updateHonour();
					string strTips = string.Format("你成功为家族捐献了{0}个荣誉点!",nHonour);
					TipsWidget.showTip(strTips);
				}break;
				
				default:break;
			}
		}

		/// <summary>
		/// Same pattern as the rename flow: the new prefix is stored only after the server confirms
		/// it.
		/// </summary>
		void setFamilyPrefix()
		{
			FamilyModifyPrefixWidget.showWidget((bool bOk, string strPrefix) =>{
				if(bOk)
				{
					UserInfo user = UserInfo.getInstance();
					System.Collections.Hashtable _params = new System.Collections.Hashtable();
					_params.Add(ProtoConsts.kCmdUid, user.getUserId());
					_params.Add(ProtoConsts.kCmdFamilyId, m_oInfo.m_nID);
					_params.Add(ProtoConsts.kCmdFamilyPrefix, strPrefix);
					FamilyMineWidget.sendNetworkCmd((int)CmdID.kFamilyModifyPrefix, _params);

					if(loadingWidget != null)
					{
						loadingWidget.SetActive(true);
					}
				}
			});
		}

		/// <summary>
		/// Besides the rename-style errors, a family-level error closes the dialog. On success the
		/// prefix returned by the server, or an empty string, replaces the stored one and only that
		/// label is redrawn.
		/// </summary>
		void setFamilyPrefixCallback(JsonData data)
		{
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
			
			if ((null == data) || (null == data[ProtoConsts.kCmdCode]))
			{
				YZDebug.Log("set family prefix error!");
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data[ProtoConsts.kCmdCode]);
			switch (nResultCode)
			{
				case -(int)ResultCode.kNotActiveSystemError:
				{
					TipsWidget.showTip("修改失败,请稍候重试!");
				}break;
				
				case -(int)ResultCode.kInValidParams:
				{
					TipsWidget.showTip("参数错误,修改失败!");
				}break;
				
				case -(int)ResultCode.kInvalidFamilyName:
				{
					FamilyModifyPrefixWidget.setErrorTips("前缀中不能有非法字符!");
				}break;
				
				case -(int)ResultCode.kFamilyPrefixUsed:
				{
					FamilyModifyPrefixWidget.setErrorTips("该家族前缀己被占用!");
				}break;
				
				case -(int)ResultCode.kFamilyPrefixTooLong:
				{
					FamilyModifyPrefixWidget.setErrorTips("家族前缀己超出六个字符!");
				}break;
				
				case -(int)ResultCode.kFamilyPermissionError:
				{
					FamilyModifyPrefixWidget.hideWidget();
					TipsWidget.showTip("您没有修改的权限,修改失败!");
				}break;
				
				case -(int)ResultCode.kFamilyLevelNotReachability:
				{
					FamilyModifyPrefixWidget.hideWidget();
					TipsWidget.showTip("家族等级不够,还没有开放此功能!");
				}break;
				
				case 1:
				{
					FamilyModifyPrefixWidget.hideWidget();
					string strPrefix = string.Empty;
					if(data[ProtoConsts.kCmdFamilyPrefix] != null)
					{
						strPrefix = ConvertUtil.ToString(data[ProtoConsts.kCmdFamilyPrefix]);
					}

					m_oInfo.m_strPrefix = strPrefix;
					updatePrefix();
					TipsWidget.showTip("家族前缀己修改!");
				}break;
				
				default:break;
			}
		}

		void setFamilyManifesto()
		{
			FamilyModifyManifestoWidget.showWidget((bool bOk, string strManifesto) =>{
				if(bOk)
				{
					UserInfo user = UserInfo.getInstance();
					System.Collections.Hashtable _params = new System.Collections.Hashtable();
					_params.Add(ProtoConsts.kCmdUid, user.getUserId());
					_params.Add(ProtoConsts.kCmdFamilyId, m_oInfo.m_nID);
					_params.Add(ProtoConsts.kCmdFamilyManifesto, strManifesto);
					FamilyMineWidget.sendNetworkCmd((int)CmdID.kFamilyModifyManifesto, _params);

					if(loadingWidget != null)
					{
						loadingWidget.SetActive(true);
					}
				}
			});

			// Called after showWidget, so the dialog just opened is prefilled with the current
			// manifesto.
			FamilyModifyManifestoWidget.setInputValue(m_oInfo.m_strManifesto);
		}
		
		/// <summary>
		/// Same shape as the prefix handler, and the invalid-characters case reuses the
		/// kInvalidFamilyName code. On success the text is read from kCmdFamilyDescript, not from
		/// kCmdFamilyManifesto, the key used in the request.
		/// </summary>
		void setFamilyManifestoCallback(JsonData data)
		{
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
			
			if ((null == data) || (null == data[ProtoConsts.kCmdCode]))
			{
				YZDebug.Log("set family manifesto error!");
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data[ProtoConsts.kCmdCode]);
			switch (nResultCode)
			{
				case -(int)ResultCode.kNotActiveSystemError:
				{
					TipsWidget.showTip("修改失败,请稍候重试!");
				}break;
				
				case -(int)ResultCode.kInValidParams:
				{
					TipsWidget.showTip("参数错误,修改失败!");
				}break;
				
				case -(int)ResultCode.kInvalidFamilyName:
				{
					FamilyModifyManifestoWidget.setErrorTips("宣言中不能有非法字符!");
				}break;
				
				case -(int)ResultCode.kFamilyManifestoTooLong:
				{
					FamilyModifyManifestoWidget.setErrorTips("家族宣言己超出50个字符!");
				}break;
				
				case -(int)ResultCode.kFamilyPermissionError:
				{
					FamilyModifyManifestoWidget.hideWidget();
					TipsWidget.showTip("您没有修改的权限,修改失败!");
				}break;
				
				case 1:
				{
					FamilyModifyManifestoWidget.hideWidget();
					string strManifesto = string.Empty;
					if(data[ProtoConsts.kCmdFamilyDescript] != null)
					{
						strManifesto = ConvertUtil.ToString(data[ProtoConsts.kCmdFamilyDescript]);
					}
					
					m_oInfo.m_strManifesto = strManifesto;
					updateManifesto();
					TipsWidget.showTip("家族宣言己修改!");
				}break;
				
				default:break;
			}
		}

		//处理送礼信息回包，更新数据
		void getGiftInfoCallback(JsonData data)
		{
			// Hides the overlay that the successful info reply left up. Only a reply with code 1
			// and a gifts array goes on to the loop.
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
			
			if ((null == data) || (null == data[ProtoConsts.kCmdCode]) 
			    || (null == data[ProtoConsts.kCmdGifts]))
			{
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data[ProtoConsts.kCmdCode]);
			if(nResultCode != 1)
			{
				return;
			}
			
			// The user id is read once and used in every statement, and the config database
			// connection is fetched once and reused for each query in the loop.
			int nRoleID = UserInfo.getInstance().getUserId();
			SqliteConnection connection = YZAccessDB.getConfigDB();
			JsonData giftList = data[ProtoConsts.kCmdGifts];
			for(int i = 0; i < giftList.Count; ++i)
			{
				JsonData node = giftList[i];
				if(node[ProtoConsts.kCmdGiftID] == null && node[ProtoConsts.kCmdGiftNum] == null)
				{
					continue;
				}
				
				int nGiftID = ConvertUtil.ToInt32(node[ProtoConsts.kCmdGiftID]);
				int nGiftNum = ConvertUtil.ToInt32(node[ProtoConsts.kCmdGiftNum]);
				
				// The gift_num <> condition skips rows that already hold the count; the update
				// does not create a row that does not exist.
				string sql = string.Format("update user_gift set gift_num={0} where uid={1} and gift_id={2} and gift_num <>{0}",
				                           nGiftNum, nRoleID, nGiftID);
				
				YZAccessDB.Query(sql, connection);
			}
		}
    }
}
