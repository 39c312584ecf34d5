/*
 * Drives the hall scene while it is enabled: it shows or hides the red-packet button from
 * RedPacketMgr's switch, and turns network message 120 into bullet-screen entries for
 * DriverBulletScreenMgr. OnEnable must run initControl before addListener and initData, because
 * both use the button that initControl looks up. OnDisable removes the listeners and clears the
 * bullet-screen list.
 */
using UnityEngine;

/// <summary>
/// 大厅场景脚本
/// </summary>
public class HallScene : MonoBehaviour {
    // 控件初始化标识
    private bool m_bInitControl = false;
    
    // 监听器初始化标识
    private bool m_bInitListener = false;

    // 红包开关按钮
    private UIButton m_btnRedPacket = null;

    void OnEnable () 
    {
        initControl();
        addListener();

        initData();
	}

    void OnDisable()
    {
        removeListener();

        DriverBulletScreenMgr.getInstance().clearList();
    }

    /// <summary>
    /// 控件初始化
    /// </summary>
    private void initControl()
    {
        // The lookup runs only on the first enable; later enables reuse the cached button.
        if( m_bInitControl )
        {
            return;
        }

        m_bInitControl = true;

        m_btnRedPacket = this.transform.findComponent<UIButton>( "right/btnRedPacket" );
    }

    /// <summary>
    /// 添加监听器
    /// </summary>
    private void addListener()
    {
        // Stops the network delegate from being registered twice. removeListener clears the flag,
        // so the next enable registers it again.
        if( m_bInitListener )
        {
            return;
        }

        m_bInitListener = true;

        NetworkMgr.addNetworkDelegate( 120, bulletScreenCallback );

        // Assigning onClick replaces any handler already on the button instead of adding another.
        UIEventListener.Get( m_btnRedPacket.gameObject ).onClick = onClickRedPacket;
    }

    /// <summary>
    /// 移除监听器
    /// </summary>
    private void removeListener()
    {
        if( !m_bInitListener )
        {
            return;
        }

        m_bInitListener = false;

        NetworkMgr.removeNetworkDelegate( 120, bulletScreenCallback );

        UIEventListener.Get( m_btnRedPacket.gameObject ).onClick = null;
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void initData()
    {
        // Checked again on every enable, so the button follows the current switch value; only 1
        // shows it.
        m_btnRedPacket.gameObject.SetActive( RedPacketMgr.getInstance().m_nSwitch == 1 );
    }

    /// <summary>
    /// 弹幕返回响应
    /// </summary>
    private void bulletScreenCallback( LitJson.JsonData data )
    {
        // Returns before reading the fields, so a reply with no code never reaches getData.
        if( data == null || data[ "code" ] == null )
        {
            YZDebug.Log( "PushListener's bulletScreenCallback's data is null or code is null" );
            return;
        }

        int nResult = data.getData<int>( "code" );
        switch( nResult )
        {
            // Only message types 1 and 2 are queued. Other types with code 1 are dropped. The val
            // field becomes nDriverTypeID.
            case 1:
                string strContent = data.getData<string>( "msg" );
                long nUID = data.getData<long>( "uid" );
                int nMessageType = data.getData<int>( "type" );
                int nMessageVal = data.getData<int>( "val" );

                // 增加了系统提示弹幕
                if( nMessageType == 1 || nMessageType == 2 )
                {
                    DriverBulletScreenInfo info = new DriverBulletScreenInfo();
                    info.nDriverTypeID = nMessageVal;
                    info.nUID = nUID;
                    info.strContent = strContent;
                    DriverBulletScreenMgr.getInstance().addDriverBulletScreen( info );
                }
                break;
            default:
                // Any code other than 1 is logged as its error text from InfoMgr.
                YZDebug.Log( InfoMgr.getInstance().getErrorInfo( nResult ) );
                break;
        }
    }

    /// <summary>
    /// 点击红包按钮回调
    /// </summary>
    private void onClickRedPacket( UnityEngine.GameObject go )
    {
        WidgetMgr.getInstance().showRedPacketWidget();
    }
}
