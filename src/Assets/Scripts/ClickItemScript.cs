using UnityEngine;

public class ClickItemScript : MonoBehaviour
{
	  
	public delegate void On_Clicked_Delegate(string msg);
	public On_Clicked_Delegate on_clicked;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void clicked(){
		if(on_clicked!=null){
			on_clicked(GetComponent<UILabel>().text);	
		}
	}
}
