/*
 * Holds one enemy entry's display data and turns its numeric state into a status text.
 */
namespace SYNEVAN
{
public class EnemyItem
{
	public long m_nEnemyID = 0;
	public string m_strName;
	public string m_strIconUrl;
	public int m_nState = 0;
	public string m_strRoomName;
	public int m_nPlayerNum = 0;
	public int m_nSex = 0;
	public long m_nEMoney = 0;

	public EnemyItem ()
	{
	}

	/// <summary>
	/// 0 gives offline and 1 gives online. Any other value gives the room name plus player count,
	/// for example "Hall (3人)".
	/// </summary>
	public string getState () {
		string strState = string.Empty;
		if ( m_nState == 0 ) {
			strState = "离线";
		} else if ( m_nState == 1 ) {
			strState = "在线";
		}else {
			strState = string.Format("{0} ({1}人)",m_strRoomName, m_nPlayerNum);
		}
		return strState;
	}
}
}
