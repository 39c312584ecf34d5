/*
 * Popup that starts a game in the primary room through the JoinGame component on
 * "islandRoot/islandTexture", or hides itself when "mash" is clicked. OnEnable finds the controls
 * once, guarded by m_bInitControl, and then wires the click handlers. OnDisable clears the
 * handlers and resets m_bInitListener so the next enable wires them again.
 */
using UnityEngine;

public class LittleHelperWidget : MonoBehaviour
{
    private SYNEVAN.JoinGame m_oJoinGame;
    private UIButton m_btnStartGame;
    private GameObject m_goMash;
    private bool m_bInitControl;
    private bool m_bInitListener;

    void initControl()
    {
        if (m_bInitControl)
        {
            return;
        }
        m_bInitControl = true;
        // The lookup uses an absolute scene path, so GameObject.Find returns null when that object
        // is absent or inactive, and the GetComponent call then throws.
        m_oJoinGame = GameObject.Find("islandRoot/islandTexture").GetComponent<SYNEVAN.JoinGame>();
        m_btnStartGame = Extends.findComponent<UIButton>(transform,"btnStartGame");
        m_goMash = Extends.findGameObject(transform, "mash");
    }
    void addListener()
    {
        if (m_bInitListener)
        {
            return;
        }
        m_bInitListener = true;
        // Assigning onClick instead of adding to it replaces any handler already on these objects.
        UIEventListener.Get(m_btnStartGame.gameObject).onClick = enterPrimaryRoom;
        UIEventListener.Get(m_goMash).onClick = close;
    }
    void removeListener()
    {
        m_bInitListener = false;
        UIEventListener.Get(m_btnStartGame.gameObject).onClick = null;
        UIEventListener.Get(m_goMash).onClick = null;
    }
    void enterPrimaryRoom(GameObject go)
    {
        m_oJoinGame.joinPrimaryRoom();
    }
    void close(GameObject go)
    {
        // Deactivating the widget runs OnDisable, which clears both click handlers.
        gameObject.SetActive(false);
    }

	void OnEnable () {
        initControl();
        addListener();
	}

    void OnDisable()
    {
        removeListener();
    }
}
