/*
 * Fills one row of a family ranking list and forwards its button clicks. The owning widget calls
 * setItemInfo with a FamilyRankInfo and its own GameObject. The row reads rankType from whichever
 * of FamilyRankWidget, FamilyRecruitWidget or FamilyBidWidget that object carries, then fills one
 * of three label layouts (types 1 and 2, 3, or 4). Clicks bound in Start are sent back to that
 * object by SendMessage as showFamilyIntroWidget, quitFamilyNoP or showFamilyInfo. Because of
 * DontRequireReceiver, a listener lacking a method simply ignores the message.
 */
using UnityEngine;

namespace SYNEVAN
{
		public class FamilyRankItem : MonoBehaviour
		{
				/// <summary>
				/// Both set by setItemInfo and read later by the click handlers.
				/// </summary>
				private FamilyRankInfo familyRankInfo;
				private GameObject eventListener;
		
				public UILabel labRank;
				public UILabel labFamilyName;
				public UILabel labReputation;
				public UILabel labPatriarchName;
				public UILabel labMemberNum;
				public UISprite sprRank;
				public UILabel labFamilyLevel;
				public UILabel labManifesto;
				
				public UIButton btnApply;
				public UIButton btnOut;
				public UIButton btnWaitAgree;

				public UIButton btnShowFamilyInfo;
		
				void Start ()
				{
						if (btnApply != null) {
								// NGUI's EventDelegate binds by method name, so renaming
								// applyFamily, outOfFamily or showFamilyInfo means changing these
								// strings too.
								EventDelegate onClick = new EventDelegate (this, "applyFamily");
								btnApply.onClick.Add (onClick);
						}

						if (btnOut != null) {
								EventDelegate onClick = new EventDelegate (this, "outOfFamily");
								btnOut.onClick.Add (onClick);
						}

						if (btnShowFamilyInfo != null) {
								EventDelegate onClick = new EventDelegate (this, "showFamilyInfo");
								btnShowFamilyInfo.onClick.Add (onClick);
						}
				}
		
				public void setItemInfo (FamilyRankInfo info, GameObject listener)
				{
						familyRankInfo = info;
						eventListener = listener;
						// Stays 0 if the listener carries none of the three widgets; then no label
						// is filled, but the row is still activated.
						int flag = 0;

						if (eventListener.transform.GetComponent<FamilyRankWidget>() != null) {
							flag = eventListener.transform.GetComponent<FamilyRankWidget>().rankType;
						}
						else if (eventListener.transform.GetComponent<FamilyRecruitWidget>() != null) {
							flag = eventListener.transform.GetComponent<FamilyRecruitWidget>().rankType;
						}
						else if (eventListener.transform.GetComponent<FamilyBidWidget>() != null) {
							flag = eventListener.transform.GetComponent<FamilyBidWidget>().rankType;
						}

						// 1等级榜 2财富榜
						if (flag == 1 || flag == 2) {
							if (labRank != null && sprRank != null) {
								// Ranks 1 to 3 use a sprite and higher ranks use the label. For
								// example, iRank 2 shows sprite "rank2", and iRank 7 shows the
								// text "7". A rank of 0 or below changes neither.
								if (familyRankInfo.iRank > 3) {
									labRank.gameObject.SetActive (true);
									sprRank.gameObject.SetActive (false);
									labRank.text = familyRankInfo.iRank.ToString ();
								} else if (familyRankInfo.iRank > 0) {
									labRank.gameObject.SetActive (false);
									sprRank.gameObject.SetActive (true);
									sprRank.spriteName = string.Format ("rank{0}", familyRankInfo.iRank);
								}
							}
				
							if (labFamilyName != null) {
								// NGUI colour markup: "[rrggbb]text[-]" tints the name with the
								// colour FamilyWidget.getNameColor gives for the family level.
								labFamilyName.text = string.Format ("[{0}]{1}[-]", FamilyWidget.getNameColor (familyRankInfo.iFamilyLevel), familyRankInfo.sFamilyName);
							}
				
							if (labReputation != null) {
								labReputation.text = familyRankInfo.iReputation.ToString ();
							}
				
							if (labPatriarchName != null) {
								if (string.IsNullOrEmpty (familyRankInfo.sPatriarchNameColor)) {
									labPatriarchName.text = familyRankInfo.sPatriarchName;
								}
								else {
									labPatriarchName.text = string.Format ("[{0}]{1}[-]", familyRankInfo.sPatriarchNameColor, familyRankInfo.sPatriarchName);
								}
							}
				
							if (labMemberNum != null) {
								// "\\" is one backslash, so 12 real members of a 30 size shows as
								// "12\30".
								labMemberNum.text = familyRankInfo.iRealSize.ToString () + "\\" + familyRankInfo.iSize.ToString ();
							}
						}
						else if (flag == 3) {
							if (labRank != null) {
								labRank.text = familyRankInfo.iRank.ToString ();
							}
							
							if (labFamilyName != null) {
								labFamilyName.text = string.Format ("[{0}]{1}[-]", FamilyWidget.getNameColor (familyRankInfo.iFamilyLevel), familyRankInfo.sFamilyName);
							}
				
							if (labFamilyLevel != null) {
								labFamilyLevel.text = "L" + familyRankInfo.iFamilyLevel.ToString ();
							}
				
							if (labPatriarchName != null) {
								if (string.IsNullOrEmpty (familyRankInfo.sPatriarchNameColor)) {
									labPatriarchName.text = "[000000]族长：[-]" + familyRankInfo.sPatriarchName;
								}
								else {
									labPatriarchName.text = string.Format ("[000000]族长：[-][{0}]{1}[-]", familyRankInfo.sPatriarchNameColor, familyRankInfo.sPatriarchName);
								}
							}
							
							if (labMemberNum != null) {
								labMemberNum.text = string.Format ("成员：{0}\\{1}", familyRankInfo.iRealSize.ToString (), familyRankInfo.iSize.ToString ());
							}
				
							if (labManifesto != null) {
								// The prefix means the string is never empty, so the width is
								// always measured.
								string manifesto = string.Format ("宣言：{0}", familyRankInfo.sManifesto);
								bool bTooltips = false;

								if (!string.IsNullOrEmpty (manifesto)) {
									int maxWidth = 820;
									// Measures the text as a single line against 820; reaching
									// that width is treated as overflow, and the child "Label"
									// tooltip is shown.
									Vector2 size = UILabelAid.getLabelSize (maxWidth, 1, 0, manifesto);
									bTooltips = (size.x >= maxWidth);
								}
								
								labManifesto.text = manifesto;

								GameObject labTooltips = Extends.findGameObject (labManifesto.transform, "Label");

								if (labTooltips != null) {
									labTooltips.SetActive (bTooltips);
								}
							}
							
							// Only layout 3 carries the apply, quit and waiting buttons, driven by
							// the family the user has applied to.
							updateBtn (familyRankInfo.applyFId);
						}
						else if (flag == 4) {
							if (labRank != null) {
								labRank.text = familyRankInfo.iRank.ToString ();
							}
							
							if (labFamilyName != null) {
							 	labFamilyName.text = string.Format ("[{0}]{1}[-]", FamilyWidget.getNameColor (familyRankInfo.iFamilyLevel), familyRankInfo.sFamilyName);
							}

							if (labFamilyLevel) {
								labFamilyLevel.text = "L" + familyRankInfo.iFamilyLevel.ToString ();
							}
							
							if (labPatriarchName != null) {
								if (string.IsNullOrEmpty (familyRankInfo.sPatriarchNameColor)) {
									labPatriarchName.text = familyRankInfo.sPatriarchName;
								}
								else {
									// Layout 4 has the same fields as layout 3 without the
									// prefixes, and it has no manifesto or buttons.
									labPatriarchName.text = string.Format ("[-][{0}]{1}[-]", familyRankInfo.sPatriarchNameColor, familyRankInfo.sPatriarchName);
								}
							}

							if (labMemberNum != null) {
								labMemberNum.text = string.Format ("{0}\\{1}", familyRankInfo.iRealSize.ToString (), familyRankInfo.iSize.ToString ());
							}
						}

						// Activating last means a cloned template appears only after it is filled.
						gameObject.SetActive (true);
				}
		
				/// <summary>
				/// Shows at most one of three buttons, and only when all three are assigned. The
				/// checks run in order: a pending application to this family shows waiting; no
				/// family and no pending application shows apply; the user's own family with a
				/// status other than kFamilyStatusShaikh shows quit; anything else shows none. For
				/// example, a user with family 0 and iApplyFid 0 sees apply on every row.
				/// </summary>
				public void updateBtn (long iApplyFid)
				{
						if (btnApply != null && btnOut != null && btnWaitAgree != null) {
										if (iApplyFid == familyRankInfo.iFamilyID) {
												btnWaitAgree.gameObject.SetActive (true);
												btnApply.gameObject.SetActive (false);
												btnOut.gameObject.SetActive (false);
										} else if (UserInfo.getInstance().getFamilyID() == 0 && iApplyFid == 0) {
												btnWaitAgree.gameObject.SetActive (false);
												btnApply.gameObject.SetActive (true);
												btnOut.gameObject.SetActive (false);
										} else if (UserInfo.getInstance ().getFamilyID () == familyRankInfo.iFamilyID && UserInfo.getInstance ().getFamilyStatus() != (int)af_consts.kFamilyStatusShaikh) {
												btnWaitAgree.gameObject.SetActive (false);
												btnApply.gameObject.SetActive (false);
												btnOut.gameObject.SetActive (true);
										} else {
												btnWaitAgree.gameObject.SetActive (false);
												btnApply.gameObject.SetActive (false);
												btnOut.gameObject.SetActive (false);
										}
								
						}
				}
		
				/**
     * 加入家族
     */
				private void applyFamily ()
				{
						if (eventListener != null) {
								eventListener.SendMessage ("showFamilyIntroWidget", familyRankInfo.iFamilyID, SendMessageOptions.DontRequireReceiver);
						}
				}
		
				/**
     * 退出家族
     */
				private void outOfFamily ()
				{
						string strTips = string.Format ("您确定要退出 [{0}]{1}[-]家族 吗?", familyRankInfo.sPatriarchNameColor, familyRankInfo.sFamilyName);
			
						// The listener is told to quit only after the user confirms.
						ConfirmWidget.query (strTips, delegate(bool bOk) {
								if (bOk && eventListener != null) {
										eventListener.SendMessage ("quitFamilyNoP",  SendMessageOptions.DontRequireReceiver);
								}
						});
				}

				private void showFamilyInfo()
				{
						if (eventListener != null) {
							// The row's family id goes as the message argument; FamilyRankWidget
							// handles it by requesting that family's details.
							eventListener.SendMessage("showFamilyInfo", familyRankInfo.iFamilyID,  SendMessageOptions.DontRequireReceiver);
						}
				}		
		}
}
