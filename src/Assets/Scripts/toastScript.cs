using UnityEngine;

public class toastScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void toast(string msg) 
    {
        CancelInvoke("hidden");
        GetComponent<UILabel>().text = msg;
        gameObject.SetActive(true);
        Invoke("hidden",4f);
    }

    public void hidden() 
    {
        gameObject.SetActive(false);
    }

}
