using UnityEngine;

public class itemTapedScript : MonoBehaviour {

	public CallBack_click_Delegate callback;
	public long gold;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void onClicked(GameObject o){
		callback (gold);
	}
	
	public delegate void CallBack_click_Delegate(long gold);
}
