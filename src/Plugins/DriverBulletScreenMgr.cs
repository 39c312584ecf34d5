/*
 * Keeps a bounded first-in-first-out queue of driver bullet-screen messages behind a lazily
 * created singleton. Adding a message drops the oldest entry once the queue is full, then asks
 * WidgetMgr to show it. Consumers take messages from the front one at a time under the same lock.
 */
using UnityEngine;
using System.Collections.Generic;

public class DriverBulletScreenMgr
{
    private static object locker = new object();
    private static DriverBulletScreenMgr _instance = null;
    public static DriverBulletScreenMgr getInstance()
    {
        if (_instance == null)
        {
            _instance = new DriverBulletScreenMgr();
        }
        return _instance;
    }

    private List<DriverBulletScreenInfo> driverBulletScreenList = new List<DriverBulletScreenInfo>();
    private int nMaxNum = 100;
    public void addDriverBulletScreen(DriverBulletScreenInfo info)
    {
        lock (locker)
        {
            // With 100 entries already queued, adding another first removes index 0, so the count
            // stays at 100.
            if (driverBulletScreenList.Count >= nMaxNum)
            {
                driverBulletScreenList.RemoveAt(0);
            }
            driverBulletScreenList.Add(info);
            WidgetMgr.getInstance().showDriverBulletScreen();
        }
    }

    public DriverBulletScreenInfo getDriverBulletScreen()
    {
        DriverBulletScreenInfo tmpInfo = null;
        lock (locker)
        {
            if (driverBulletScreenList.Count > 0)
            {
                tmpInfo = driverBulletScreenList[0];
                driverBulletScreenList.RemoveAt(0);
            }
        }
        // Returns null when the queue is empty.
        return tmpInfo;
    }

    public void clearList()
    {
        driverBulletScreenList.Clear();
    }
}
/// <summary>
/// Data for one message: driver type, user id and text, which is empty by default.
/// </summary>
public class DriverBulletScreenInfo
{
    public int nDriverTypeID;
    public long nUID;
    public string strContent = string.Empty;
}
