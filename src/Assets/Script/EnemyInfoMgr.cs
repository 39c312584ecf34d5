/*
 * Fills in one enemy row from an EnemyItem and passes clicks on it to a listener object by name,
 * using SendMessage. The avatar first shows a default texture picked by sex, and a download task
 * is queued when an icon URL is given. The row destroys itself only when a delete notice carries
 * its own enemy id.
 */
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
public class EnemyInfoMgr : MonoBehaviour {
	public UITexture texIcon;
	public UILabel labName;
	public UILabel labState;
	public UIButton btnJoinGame;
	public GameObject eventListener;
	public UILabel laMoney;


	private EnemyItem m_oItemInfo;
	private string m_strDefTexture;
	#region Use this for initialization
	private void Start () {
		// EventDelegate finds the method by its name string, so renaming viewEnemyInfo or
		// joinEnemyGame breaks the binding.
		EventDelegate oEvent = new EventDelegate(this,"viewEnemyInfo");
		transform.GetComponent<UIButton>().onClick.Add(oEvent);
		EventDelegate delegateJoinEvent = new EventDelegate(this,"joinEnemyGame");
		btnJoinGame.onClick.Add(delegateJoinEvent);
	}
	#endregion
	public void setEnemyInfo ( EnemyItem item, GameObject listener ) {
		// A null item leaves the row unchanged and still hidden or visible as it was.
		if ( item == null ) {
			return;
		}
		m_oItemInfo = item;


		string strIconUrl = item.m_strIconUrl;
		m_strDefTexture = string.Format("common/user_{0}",item.m_nSex);
		if ( texIcon != null ) {
			texIcon.mainTexture = Resources.Load<Texture>(m_strDefTexture);
		}
		if ( !string.IsNullOrEmpty( strIconUrl ) ) {
			//此处需要下载头像
			downloadEnemyTexture( item.m_nEnemyID.ToString(), strIconUrl);
		}

		if ( labName != null ) {
			labName.text = item.m_strName;
		}
		if ( labState != null ){
			labState.text = m_oItemInfo.getState();
		}
		if ( btnJoinGame != null ) {
			// The join button shows only when the enemy state equals 2.
			btnJoinGame.gameObject.SetActive( m_oItemInfo.m_nState == 2 );
		}
		if(laMoney != null){

			laMoney.text = item.m_nEMoney.ToGold();
		}
		eventListener = listener;
		gameObject.SetActive(true);
	}

	public void viewEnemyInfo () {
		if ( eventListener!= null ) {
			eventListener.SendMessage("showEnemyInfo",m_oItemInfo,SendMessageOptions.DontRequireReceiver);
		}
	}

	public void joinEnemyGame () {
		if ( eventListener!= null ) {
			eventListener.SendMessage("joinEnemyGame",m_oItemInfo.m_nEnemyID,SendMessageOptions.DontRequireReceiver);
		}
	}

	public void deleteEnemy () {
		if ( eventListener != null ) {
			eventListener.SendMessage("confirmDeleteEnemy",m_oItemInfo,SendMessageOptions.DontRequireReceiver);
		}
	}

	private void deleteEnemyFinished ( long nEnemyID ) {
		// The notice can reach every row, so any row whose id differs ignores it.
		if ( m_oItemInfo.m_nEnemyID != nEnemyID ) {
			return;
		}
		// Destroy waits until the end of the frame, so the message below still goes out.
		GameObject.Destroy(gameObject);
		if ( eventListener != null ) {
			eventListener.SendMessage("flushEnemyList",true,SendMessageOptions.DontRequireReceiver);
		}
	}

	private void downloadEnemyTexture ( string strUID,string strIconUrl ) {
		
		string strFilePath = Constant.getFaceDir();
		string strFileName = UserInfo.getUrlFileName( strIconUrl );
		// With no file name the row keeps its default texture.
		if ( string.IsNullOrEmpty( strFileName ) ) {
			return;
		}
		string strSavedPath = string.Format("{0}user_{1}.png",strFilePath,strFileName);
		UserTexture userTex = texIcon.GetComponent<UserTexture>();
		// The key given here is the same one used as m_strResKey below.
		userTex.setWaitForUpdate( true , strFileName);
		DownloadTask taskInfo = new DownloadTask();
		taskInfo.m_strUrl = strIconUrl;
		taskInfo.m_strResPath = strSavedPath;
		taskInfo.m_strResName = string.Format("common/user_{0}",strFileName);
		taskInfo.m_strResKey = strFileName;
		DownloadMgr.getInstance().addTask(taskInfo);
	}
	
	
	
}
}
