/*
 * Shows the end-of-round result panel. show() reads the result JSON, fills up to five player slots
 * starting from the winner, and picks the win or lose title and sound for the local user. When the
 * data carries exit=1, only the fourth button is shown, the match panel gets the same data, and
 * onHidden() then leaves the game.
 */
using UnityEngine;
using LitJson;
using System.Collections;

public class WinWidgetScript : MonoBehaviour {
	
	public GameObject win_title;
	public GameObject lose_title;
	public winUserScript[] users;
	public UILabel expGold;
	public GameMusicScript musicMgr;
	public Transform[] btns;	
	bool exit = false;	
	public GameScript game;
	public MatchWinWidgetScript matchWinMgr;

    public GameObject goldMine;

	void Start () {
	}
	
	void Update () {
	}
    void OnEnable()
    {
        if (goldMine != null)
        {
            // The gold mine entry is visible only when the user's Days count is 0. This is
            // rechecked each time the panel is enabled.
            goldMine.SetActive(SYNEVAN.UserInfo.getInstance().Days == 0);
        }
    }
    public void hidden()
    {
        gameObject.SetActive(false);
    }

	public void show(JsonData data, ArrayList showCardList)
	{
		int win = ConvertUtil.ToInt32(data ["win"]);
		JsonData players = data ["users"];

		int length = players.Count;
		int slen = 5;
		int showIdx = 0;
		transform.gameObject.SetActive(true);
		exit = ConvertUtil.ToInt32(data["exit"]) == 1;
		if(exit){
			btns[0].gameObject.SetActive(false);
			btns[1].gameObject.SetActive(false);
			btns[2].gameObject.SetActive(false);
			btns[3].gameObject.SetActive(true);
			
			matchWinMgr.showIt(data);
		}
		
		bool iswin = false;
		int myuid = SYNEVAN.UserInfo.getInstance().getUserId();
		// Position of the winner in the users array. The slot loop below starts listing players
		// from here.
		int diffenceIdx = 0;
		for(int n=0;n<length;n++){
			int uuid = ConvertUtil.ToInt32(players[n]["uuid"]);
			if(uuid == win){
				break;
			}
			diffenceIdx++;
		}
		
		// Walks the players as a ring starting at the winner, wrapping to index 0 after the last
		// entry. With 3 players and the winner at index 1, the slots get players 1, 2 and 0, and
		// slots 3 and 4 are hidden further down.
		for(int i=diffenceIdx;i<slen && showIdx<length;i++){
			JsonData sp = players[i];
			int uuid = ConvertUtil.ToInt32(sp["uuid"]);
			users[showIdx].setUserInfo(sp,showCardList, uuid == win);
			if(!iswin)iswin = uuid == myuid;
			showIdx++;
			if(i == length - 1){
				i= -1;
			}
		}
		// The titles and sound appear only when the local user is among the listed players.
		// Otherwise both titles stay off.
		if(iswin){
			if(win == myuid){
				win_title.SetActive(true);
				lose_title.SetActive(false);
				musicMgr.win();
			} else {
				win_title.SetActive(false);
				lose_title.SetActive(true);
				musicMgr.lose();
			}
		} else {
			win_title.SetActive(false);
			lose_title.SetActive(false);
		}
		for(; showIdx < slen; showIdx++){
			users[showIdx].hidden();
		}

		long gold = ConvertUtil.ToInt64 (data ["expGold"]);
        expGold.text = gold > 0 ? "喜金+" + gold.ToGold() : string.Empty;
	}

	public void hiddenReplaceBtn()
	{
		btns[2].gameObject.SetActive(false);
		btns [0].localPosition = new Vector3 (-160, 0, 0);
		btns [1].localPosition = new Vector3 (160, 0, 0);
	}

	public void onHidden(){
		
		if(exit)
		{
			game.exitGame();
		}
	}

	public void reset(){
		
		matchWinMgr.reset();
		
		gameObject.SetActive(false);
	}

	public void showGoldmine(){
		if(game != null){
			PlayerPrefs.SetInt(string.Format("start_show_goldmine_{0}", SYNEVAN.UserInfo.getInstance().getUserId()), 1);
			game.doExitRoom();
		}
	}
}
