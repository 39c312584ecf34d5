/*
 * Fills the user detail panel from the UserInfo singleton. Each enable fills it once. While
 * enabled, Update checks UserInfo every frame, and when a refresh is flagged it rebuilds the panel
 * and then clears the flag. initBaseInfo copies profile, currency, level and id values into the
 * BaseInfoMgr on listRight's "base_info" child, and initWalletInfo looks up the WalletInfoMgr on
 * "wallet_info".
 */
using UnityEngine;

namespace SYNEVAN
{
	public class UserDetailMgr : MonoBehaviour
	{
		public GameObject	listRight = null;

		// Use this for initialization
		void Start()
		{
		
		}

		void OnEnable()
		{
			initBaseInfo();
			initWalletInfo();
		}
		
		// Update is called once per frame
		void Update()
		{
			UserInfo userInfo = UserInfo.getInstance();
			if(userInfo.isNeedUpdateUserDetailInfo() )
			{
				updateUserDetailInfo();
				// Cleared only after the refresh, so each flagged request rebuilds the panel once
				// instead of every frame.
				userInfo.finishedUpdateUserDetailInfo();
			}
		}

		void updateUserDetailInfo()
		{
			initBaseInfo();
			initWalletInfo();
		}

		void initBaseInfo()
		{
		
			// Without listRight assigned, nothing is filled and no error is logged.
			if( listRight != null )
			{
				BaseInfoMgr	baseInfo = listRight.transform.FindChild("base_info").GetComponent<BaseInfoMgr>();
				UserInfo	userInfo = UserInfo.getInstance();
				
				if( baseInfo != null )
				{
					baseInfo.setNickName( userInfo.getNickNameWithColor() );
					// Gold shows the carried amount, and numeric values are turned into strings
					// here before being passed on.
					baseInfo.setGoldCoins( userInfo.getGoldCoinsCarry().ToString() );
					baseInfo.setCrystal( userInfo.getCrystals().ToString() );
					baseInfo.setPoints( userInfo.getPoints().ToString() );
					baseInfo.setSex( userInfo.isBoy() );
					baseInfo.setUserIcon( userInfo.getUserTexture() , userInfo.getDefTexture() );
					baseInfo.setComment( userInfo.getComment() );
					baseInfo.setContact( userInfo.getContact() );
					baseInfo.setAddr( userInfo.getAddress() );
					baseInfo.setGameLevel( userInfo.getGameLevel() );
					baseInfo.setSkillLevel( userInfo.getSkillLevel() );
					baseInfo.setwealthLevel( userInfo.getWealthLevel() ,userInfo.getWealthLevelName());
					baseInfo.setRecord( userInfo.getRecordString() );
					baseInfo.setMaxCard( userInfo.getMaxCard() );
					baseInfo.setUserLevel(userInfo.getUserLevel());

					baseInfo.setDriver(userInfo.getCurrentDriver());
					baseInfo.setUid(userInfo.getUserId().ToString());
				}
			}
		}

		void initWalletInfo()
		{
			if( listRight != null )
			{
				WalletInfoMgr	walletInfo = listRight.transform.FindChild("wallet_info").GetComponent<WalletInfoMgr>();
				UserInfo		userInfo = UserInfo.getInstance();
			}
		}
	}
}
