/*
 * Runs a panel where the player opens one box to reveal a lottery reward. show stores the server
 * data and its lid. A box click either shows an empty result at once or sends request 3015 with
 * the lid and room id, and openBox passes the reply's reward to showReward. showReward fills the
 * driver, prop, gold and crystal displays, flips the chosen box open, and animates the reward in
 * or shows the no-reward panel. Later, hiddenIt hands the stored data to callback and hides the
 * panel.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;

public class lotteryScript : MonoBehaviour {

	public CallBack_lottery_Hide_Delegate callback;
	public Transform reward;
	public GameScript game;
	public UISprite sp_driver;
	public UISprite sp_prop;
	public UILabel lbl_gold;
	public UILabel lbl_crystal;
	public GameObject noReward;
	/// <summary>
	/// Set by the first box click and cleared only by show, so one box opens per round.
	/// </summary>
	bool choosed = false;
	private JsonData jData = null;
	public GameDataReciver net;
	/// <summary>
	/// Box opened last round; show flips it closed again, and openBox ignores replies while it is
	/// null.
	/// </summary>
	private GameObject choose;
	
	private string lid = string.Empty;

	void Awake()
	{
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void show(JsonData data) {
        choosed = false;
        // Stays "0" if reading lid throws, as it does for show(null) from test.
        lid = "0";
        try
        {
            lid = ConvertUtil.ToString(data["lid"]);
        }
        catch (Exception e)
        {
            YZDebug.Log(e.ToString());
        }

        if (choose != null)
        {
            UISprite sp = choose.transform.FindChild("close").GetComponent<UISprite>();
            sp.spriteName = "box_close";
            // Adds back the 2 that showReward took off when opening, so depth stays steady across
            // rounds.
            sp.depth += 2;
        }
        gameObject.SetActive(true);
        jData = data;
    }

	public void click_open_callback(GameObject o){
		if (choosed) {
			return;		
		}
		choosed = true;
		choose = o;
        // Empty only if the converter returned an empty string; then no request goes out and the
        // empty result shows at once.
        if (string.IsNullOrEmpty(lid))
        {
            showReward(o, 0, 0, 0, 0);
        }
        else
        {
            System.Collections.Hashtable data = new System.Collections.Hashtable();
            data.Add("lid", lid);
            data.Add("rid", game.RoomId);
            net.send(3015, data);
        }
		
	}
	
	public void openBox(JsonData data){
		if (choose == null)
			return;
		if(data["reward"] != null){
			JsonData reward = data["reward"];
			// A zero in any field means no reward of that kind; all zeros lead to the no-reward
			// panel.
			int driverid = ConvertUtil.ToInt32(reward["driverid"]);
			int crystal = ConvertUtil.ToInt32(reward["crystal"]);
			int propid = ConvertUtil.ToInt32(reward["propid"]);
			long gold = ConvertUtil.ToInt64(reward["gold"]);
			showReward(choose,driverid, crystal, gold, propid);
		}else{
			showReward(choose,0, 0, 0, 0);
		}
		
	}

	public void showReward(GameObject btn, int driverid, int crystal, long gold, int propid){
		bool bHasReward = false;
		if (driverid != 0) {
			sp_driver.spriteName = "driver" + driverid;
			sp_driver.MakePixelPerfect();
			// Enlarges the native size by 1.8, e.g. 100x80 becomes 180x144.
			sp_driver.SetDimensions((int)(sp_driver.width * 1.8), (int)(sp_driver.height * 1.8));
			sp_driver.transform.GetChild(0).GetComponent<UILabel>().text = SYNEVAN.DriverInfo.getInstance().getDriverColorName(driverid).Replace("『", string.Empty).Replace("』", string.Empty);
			sp_driver.gameObject.SetActive(true);
			bHasReward = true;
		} else {
			sp_driver.gameObject.SetActive (false);
		}
		if (propid != 0) {
			sp_prop.spriteName = "props" + propid;
			sp_prop.transform.GetChild(0).GetComponent<UILabel>().text = SYNEVAN.AssetsInfo.getInstance().getPropName(propid);
			sp_prop.gameObject.SetActive(true);
			// 更新道具数量
			SYNEVAN.AssetsInfo.getInstance().incrPropNum(propid, 1);
			bHasReward = true;
		} else {
			sp_prop.gameObject.SetActive (false);
		}
		if (gold != 0) {
			lbl_gold.text = "金币+" + gold ;
			lbl_gold.gameObject.SetActive(true);
			bHasReward = true;
		} else {
			lbl_gold.gameObject.SetActive(false);
		}
		if (crystal != 0) {
			lbl_crystal.text = "黄钻+" + crystal;
			lbl_crystal.gameObject.SetActive(true);
			bHasReward = true;
		} else {
			lbl_crystal.gameObject.SetActive(false);
		}

		UISprite closeBtn = btn.transform.FindChild ("close").GetComponent<UISprite>();
		closeBtn.spriteName = "box_open";
		closeBtn.depth -= 2;
		if (bHasReward) {
			Vector3 startBtnPos = btn.transform.localPosition;
			// The reward starts 100 units above the box at zero scale and grows back to its saved
			// scale at the origin over 0.5 s.
			reward.localPosition = new Vector3(startBtnPos.x, startBtnPos.y + 100f, 0f);
			Vector3 endScale = reward.localScale;
			reward.localScale = new Vector3(0, 0, 0);
			TweenPosition tp = TweenPosition.Begin(reward.gameObject , 0.5f , new Vector3(0f, 0f, 0f));
			TweenScale ts= TweenScale.Begin(reward.gameObject , 0.5f , endScale);
			// Hiding waits for the end of the move tween, so a reward shows for about 2 s in all.
			tp.SetOnFinished(new EventDelegate.Callback(this.tweenShowIt));
			reward.gameObject.SetActive(true);
			tp.PlayForward();
			ts.PlayForward();
		} else {
			noReward.SetActive(true);
			Invoke ("hiddenIt",1.5f);
		}
	}

	public void tweenShowIt(){
		Invoke ("hiddenIt",1.5f);
	}
	public void hiddenIt () {
		onHide ();
		reward.gameObject.SetActive (false);
		noReward.gameObject.SetActive (false);
		gameObject.SetActive (false);
	}

	public void onHide(){
		if (jData != null && callback != null) {
			callback (jData);		
		}
		// Clearing jData makes callback fire at most once per show.
		jData = null;
	}
	
	public void test(){
		show (null);
	}
	
	public void reset(){
		gameObject.SetActive(false);
	}

	public delegate void CallBack_lottery_Hide_Delegate(JsonData data);
}
