/*
 * Holds the limits for sending a red packet (an on/off value, a gold range, a count range and a
 * default value) in one shared instance. Callers reach it through getInstance and then read or
 * write the values through the properties.
 */
using LitJson;
using SYNEVAN;

/// <summary>
/// 发红包参数管理器
/// </summary>
public class RedPacketMgr
{
    int   _nDefaultValue;
    int   _nSwitch;
    long  _nMinGold;
    long  _nMaxGold;
    int   _nMinNum;
    int   _nMaxNum;
    
    #region private

    /// <summary>
    /// Created on the first getInstance call. Every later call returns this same object, so a value
    /// set anywhere is the value every other reader sees.
    /// </summary>
    private static RedPacketMgr _instance = null;

    #endregion

    #region public

    public static RedPacketMgr getInstance()
    {
        if (_instance == null)
        {
            _instance = new RedPacketMgr();
        }

        return _instance;
    }
    
    public int m_nDefaultValue 
    {
        get 
        {
            return _nDefaultValue;
        }
    }

    public int m_nSwitch 
    {
        get 
        { 
            return _nSwitch; 
        }
        set 
        {
            if (value != _nSwitch)
            {
                _nSwitch = value;
            }
        }
    }

    /// <summary>
    /// Min and max gold are stored independently, and no setter compares one with the other; the
    /// same holds for the min and max counts.
    /// </summary>
    public long m_nMinGold
    {
        get 
        { 
            return _nMinGold; 
        }
        set 
        {
            if (value != _nMinGold)
            {
                _nMinGold = value;
            }
        }
    }

    public long m_nMaxGold
    {
        get 
        { 
            return _nMaxGold; 
        }
        set 
        {
            if (value != _nMaxGold)
            {
                _nMaxGold = value;
            }
        }
    }

    public int m_nMinNum
    {
        get 
        { 
            return _nMinNum; 
        }
        set 
        {
            if (value != _nMinNum)
            {
                _nMinNum = value;
            }
        }
    }

    public int m_nMaxNum
    {
        get 
        { 
            return _nMaxNum; 
        }
        set 
        {
            if (value != _nMaxNum)
            {
                _nMaxNum = value;
            }
        }
    }

    #endregion
}
