/*
 * Shows a quick-recharge popup whose labels are filled from the first row of the quick_recharge
 * table each time it is enabled. Child widgets are looked up and the button listener is attached
 * only once. Clicking the button hides the popup and runs the callback passed to
 * showQuickRechargeWidget.
 */
using UnityEngine;

public class QuickRechargeWidget : MonoBehaviour {
	
	private GameObject btnRecharge;
	private UILabel labTitle;
	private UILabel labDriver;
	private UILabel labGold;
	
	private bool bInitControl;

	private System.Action callback;

	// Use this for initialization
	void Start () {
		
	}
	void initControl(){
		// Stops a second listener from being attached on later enables.
		if(bInitControl)
			return;
		bInitControl = true;
		
		btnRecharge = Extends.findGameObject (transform, "btnRecharge");
		labTitle = Extends.findComponent<UILabel> (transform, "labTitle");
		
		labDriver = Extends.findComponent<UILabel> (transform, "driver/labDriver");
		
		labGold = Extends.findComponent<UILabel> (transform, "gold/labGold");
		
		if (btnRecharge != null) {
			UIEventListener.Get (btnRecharge).onClick = delegate {
				gameObject.SetActive(false);
				if(callback != null)
					callback();
			};
		}
	}

	public void showQuickRechargeWidget(System.Action callback){
		// OnEnable runs during SetActive before the callback is stored; this works because the
		// callback is only read on click.
		gameObject.SetActive (true);
		this.callback = callback;
	}
	
	void OnEnable(){
		initControl ();
		
		initUI ();
		
	}
	
	void initUI () {
		// Column order must match the reads below: need as int, get as long, then two strings.
		string sql = "select need,get,free_driver,free_gold from quick_recharge limit 1";
		
		YZAccessDB.QueryTask (sql, 
		                      delegate(Mono.Data.Sqlite.SqliteDataReader sdr) {
			if(sdr!=null){
				if(sdr.Read()){
					// A read or format failure is only logged, leaving the labels as they were.
					try{
						int need = sdr.GetInt32(0);
						long get = sdr.GetInt64(1);
						string driver = sdr.GetString(2);
						string gold = sdr.GetString(3);
						
						if(labTitle != null){
							// Bracketed hex codes set NGUI label colors and [-] ends each color.
							labTitle.text = string.Format("[4f2c0c]充值[ff0000]{0}[-]元获得[ff0000]{1}[-]金币,首次充值赠送以下奖励[-]",need,get.addUnit());
						}
						
						if(labDriver != null){
							labDriver.text = string.Format("[4f2c0c]{0}[-]",driver);
						}
						
						if(labGold != null){
							labGold.text = string.Format("[4f2c0c]{0}[-]",gold);
						}
					}catch(System.Exception e){
						YZDebug.Log(e.ToString());
					}
				}
			}
		});
	}

	void Update () {
		
	}
}
