/*
 * Deals three cards to each given player by moving cards from this deck onto the spot each player
 * computes, then hides the deck and fires a one-shot callback with the stored JSON data. sendCard
 * saves the callback and data, hands each player its cards and calls moveTo per card with
 * staggered delays. It then schedules sendCardEnd with Invoke to fire after the last tween. In
 * pause mode cards are placed at once and sendCardEnd fires with no delay.
 */
using UnityEngine;

public class PlayPokerScript : MonoBehaviour {

	CardAnimScript.CallBack_anim_Delegate callback;
	LitJson.JsonData data;
	//所有扑克牌
	public GameObject allCards;
	//牌库
	public Transform[] cards;
	//声音
	public GameMusicScript musicMgr;

	void Start () {
	
	}
	
	void Update () {
	
	}

	//开始发牌
	public void sendCard(GameUserScript[] sendUser,LitJson.JsonData data,CardAnimScript.CallBack_anim_Delegate cb,bool isPause){
		callback = cb;
		this.data = data;
		gameObject.SetActive (true);

		int count = sendUser.Length;
		//发牌最初高度
		float defaultHeight = transform.localPosition.y;
		//发牌动作持续时间
		float time = 0.27f;
		// Per-card tween time shrinks as players grow: 5 gives 0.225, 4 gives 0.25, 3 gives 0.275,
		// any other count keeps 0.27.
		if (count == 5) { //5人斗牛
			time = 0.225f;
		}else if(count == 4){
			time = 0.25f;
		}else if(count == 3){
			time = 0.275f;
		}
		//发牌的最后一张牌动画等待
		float anim = 0;
		//把牌移动到各玩家的位置
		for (int i = 0; i < count; i++) {
			//把当前牌移动到容器的位置

			Transform go = sendUser[i].user_cards.transform;
			//每人的牌顺序是下，上，中
			Transform card1 = cards[i];
			// Cards are taken round by round, so with 4 players player 1 gets cards[1], cards[5]
			// and cards[9]; cards must hold at least 3 times count entries.
			Transform card2 = cards[i+count];
			Transform card3 = cards[i+2*count];

			//初始化牌
			sendUser[i].setCards(new Transform[]{card3,card2,card1});

			Vector3[] poss = sendUser[i].getCardPosition(defaultHeight);

			moveTo (card1.gameObject,poss [0],go.gameObject,time,time*i,isPause);
			moveTo (card2.gameObject,poss [1],go.gameObject,time,time*(i+count),isPause);

			// Only the last player's value survives the loop, e.g. 4 players at 0.25: 0.25*11 =
			// 2.75 start, plus 0.25 = 3.0 when the final card lands.
			anim = time*(i+2*count);
			moveTo (card3.gameObject,poss [2],go.gameObject,time,anim,isPause);
			anim += time;
		}
		if (isPause) {
			//暂停状态情况下，不需要延时
			anim = 0.0f;
		}

		Invoke ("sendCardEnd", anim);

	}
	//移动到对应的父类
	public void moveTo(GameObject o,Vector3 pos,GameObject toParent,float time,float delay,bool isPause){
		//位移，缩放形变 旋转
		float rotation = o.GetComponent<Transform> ().localRotation.z ;

		// Keeps only the sign of the current z tilt and shrinks it to a near-zero value, so every
		// card ends almost flat.
		if (rotation < 0.0f) {
			rotation = -0.001f;

		} else {
			rotation = 0.001f;

		}
	
		Quaternion q = new Quaternion (0, 0, rotation, 1);
		//因为画布默认比例问题，但想显示效果更大，通过1.1f强制变大看着好一点
		Vector3 v = new Vector3 (1.1f, 1.1f);
		// Reparenting first makes pos a local position relative to the deck.
		o.transform.parent = this.transform;
		if (isPause) {
			o.transform.localPosition = pos;
			o.transform.localRotation = q;
			o.transform.localScale = v;
			return;
		}
		TweenPosition tp = TweenPosition.Begin (o, time, pos);
		tp.delay = delay;
		TweenRotation tr = TweenRotation.Begin (o, time, q);
		tr.delay = delay;
		TweenScale ts = TweenScale.Begin (o, time, v);
		ts.delay = delay;
		tp.PlayForward ();
		tr.PlayForward();
		ts.PlayForward ();

		// One deal sound is scheduled per card, timed to when its tween starts.
		Invoke ("sendCardMusic", delay);


	}
	/// <summary>
	/// 发牌声音
	/// </summary>
	public void sendCardMusic(){
		musicMgr.poker ();
	}

	/// <summary>
	/// 动画播放完毕 移动回自己的添加的物体上
	/// </summary>
	public void moveEnd(){
		UITweener tp = UITweener.current;
		//动画结束的
		GameObject go = tp.gameObject;
		go.transform.parent = this.transform;
	}
	/// <summary>
	/// 发牌结束，隐藏所有待发的牌
	/// </summary>
	public void sendCardEnd(){
		allCards.SetActive (false);
		doCB ();
	}

	private void doCB(){
		if (callback != null) {
			// Fields are cleared before the call, so a sendCard started from inside the callback
			// keeps its own callback and data.
			CardAnimScript.CallBack_anim_Delegate item = callback;
			LitJson.JsonData data = this.data;
			this.data = null;
			callback = null;
			item(data);
		}
	}
}
