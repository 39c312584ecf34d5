/*
 * Backs one row of the gift list. It keeps either a friend record or a driver shop record, along
 * with the object passed with the shop record. It also reads and writes the text of three NGUI
 * labels and the state of one toggle. The name and cost getters read the label text back, so a row
 * reports whatever was last shown. The toggle value marks the row as chosen, and its enabled flag
 * decides whether the player can still change that choice.
 */
using UnityEngine;
using SYNEVAN;

public class GiveItemScript : MonoBehaviour {
	public GameObject goToggle;
	public GameObject goFriendName;
	public GameObject goDriverName;
	public GameObject goDriverCost;

	FriendItem friendItem;
	DriverShopInfo driverShopInfo;
	GameObject eventListener;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetDriverShopInfo(DriverShopInfo driverShopInfo, GameObject listener){
		this.driverShopInfo = driverShopInfo;
		this.eventListener = listener;
	}

	public DriverShopInfo GetDriverShopInfo(){
		return driverShopInfo;
	}

	public void SetFriendItem(FriendItem friendItem){
		this.friendItem = friendItem;
	}

	public FriendItem GetFriendItem(){
		return friendItem;
	}

	public void SetFriendName(string name){
		goFriendName.GetComponent<UILabel> ().text = name;
	}

	public string GetFriendName(){
		return goFriendName.GetComponent<UILabel> ().text;
	}

	public void SetDriverName(string name){
		goDriverName.GetComponent<UILabel> ().text = name;
	}

	public string  GetDriverName(){
		return goDriverName.GetComponent<UILabel> ().text;
	}

	public void SetDriverCost(string cost){
		goDriverCost.GetComponent<UILabel> ().text = cost;
	}

	public string GetDriverCost(){
		return goDriverCost.GetComponent<UILabel> ().text;
	}

	public void SetToggleValue(bool b){
		goToggle.GetComponent<UIToggle> ().value = b;
	}

	public bool GetToggleValue(){
		return goToggle.GetComponent<UIToggle> ().value;
	}

	public void SetToggleEnable(bool b){
		goToggle.GetComponent<UIToggle> ().enabled = b;
	}
}
