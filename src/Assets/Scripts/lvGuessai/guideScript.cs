/*
 * Runs a first-time tutorial whose progress is kept in the PlayerPrefs key "guide". At 0, steps 1
 * to 3 show on load and clicks advance through them, storing 1 at the end. A click while none of
 * those steps is showing stores 2. popupMgr's callback can reopen the object to show guide4 unless
 * 2 is stored.
 */
using UnityEngine;
using SYNEVAN;

public class guideScript : MonoBehaviour {

    public popupWidgetManager popupMgr;
	public GameObject guide1;
	public GameObject guide2;
	public GameObject guide3;
    public GameObject guide4;
	public GameObject bg;
	
	
	// Use this for initialization
	void Awake () {
		// Set in Awake as well, because the object may deactivate itself below, and Start would
		// then not run.
		popupMgr.callback = onQuickChange;
		int guide = PlayerPrefs.GetInt("guide",0);
		if (guide == 0){
			bg.SetActive(true);
			guide1.SetActive(true);
		}else{
			this.gameObject.SetActive(false);
		}
	}
	
	void Start()
	{
        popupMgr.callback = onQuickChange;
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	public void OnClick(){
		bg.SetActive(true);
		if (guide1.activeSelf == true){
			guide1.SetActive(false);
			guide2.SetActive(true);
		}else if (guide2.activeSelf == true){
			guide2.SetActive(false);
			guide3.SetActive(true);
		}else if (guide3.activeSelf == true){
			guide3.SetActive(false);
            PlayerPrefs.SetInt("guide",1);
			this.gameObject.SetActive(false);
			bg.SetActive(false);
		}
        else
        {
            PlayerPrefs.SetInt("guide", 2);
            this.gameObject.SetActive(false);
            bg.SetActive(false);
        }
	}

    public void onQuickChange(bool show)
    {
        if (show == false)
        {
            return;
        }
        int guide = PlayerPrefs.GetInt("guide", 0);
        if (guide != 2)
        {
            bg.SetActive(true);
            guide4.SetActive(true);
            this.gameObject.SetActive(true);
        }
    }
}
