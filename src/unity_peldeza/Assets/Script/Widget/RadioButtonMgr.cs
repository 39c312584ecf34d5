using UnityEngine;
using System.Collections;

public class RadioButtonMgr : YZSocket.AbstractNetCallback
{
	/// <summary>
	/// The select methods set this to 1, 2 or 5; 1 is the starting value.
	/// </summary>
	public int giftIndex = 1;
	
	int nShowInputTip;

	// Use this for initialization
	void Start ()
	{
		initNetWork();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// confirmAddFriend sets the flag. The tip is shown on the next frame and the flag is
		// reset, so it appears once per confirm.
		if( nShowInputTip == 1 )
		{
			SYNEVAN.TipsWidget.showTip("请输入要添加的用户ID");	
			nShowInputTip = 0;
		}
	}
	
	/// <summary>
	/// 选中接受鲜花
	/// </summary>
	public void selectFlower()
	{
		giftIndex = 1;
	}
	
	/// <summary>
	/// 选中接受跑车
	/// </summary>
	public void selectCar()
	{
		giftIndex = 2;	
	}
	
	/// <summary>
	/// 选中接受游艇
	/// </summary>
	public void selectShip()
	{
		giftIndex = 5;	
	}
	
	/// <summary>
	/// 接受选中的礼物类型
	/// </summary>
	/// <returns>
	/// The gift index.
	/// </returns>
	public int getGiftIndex()
	{
		return giftIndex;
	}
	
	/// <summary>
	/// 确定添加好友
	/// </summary>
	public void confirmAddFriend()
	{
		string friendId = null;
		int fuid = 0;
		// The friend id is read from the UIInput on a direct child named "friendId".
		Transform friendIdTransform = transform.FindChild("friendId");
		if( friendIdTransform != null )
		{
			friendId = friendIdTransform.GetComponent<UIInput>().value;
			
			if (string.IsNullOrEmpty(friendId))
			{
				nShowInputTip = 1;
			}
			else
			{
				fuid = int.Parse(friendId);
			}
		}
		
		// giftid stays 0 only when no RadioButtonMgr is found on this transform.
		int giftid = 0;
		RadioButtonMgr rbm = transform.GetComponent<RadioButtonMgr>();
		if( rbm != null )
		{
			giftid = rbm.getGiftIndex();	
		}
		
		// The request always carries the current user's id, the friend id and the chosen gift id.
		Hashtable ht = new Hashtable();
		ht.Add("uid", SYNEVAN.UserInfo.getInstance().getUserId());
		ht.Add("fuid", fuid);
		ht.Add("giftid", giftid);
			
		sclient.send(2002, ht);
	}

	public override void netError ()
	{
		Debug.LogError("occur network error");
	}
}
