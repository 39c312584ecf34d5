using UnityEngine;

/// <summary>
/// description:让PublicMessage中的Item能够扩展
/// </summary>
public class MyMessageItemScript : MonoBehaviour
{
    public delegate void On_GetButton_clicked(long id);
    public delegate void On_DelButton_clicked(string localId, MyMessageItemScript item);
    public long sysId;
    private string localId;   //本地系统DB数据库内存储身份标识
    public GameObject delBtn;
    public GameObject getBtn;
    public UIWidget propWdg;
    public UIAtlas commAtlas;
    public On_GetButton_clicked getClicked_Callback;
    public On_DelButton_clicked delClicked_Callback;
    private bool hasGift = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Click_Get_Reward()
    {
        if (getClicked_Callback != null)
        {
            getClicked_Callback(sysId);
        }

        Click_Del_Message();
    }

    public void Click_Del_Message()
    {
        if (delClicked_Callback != null)
        {
            delClicked_Callback(sysId.ToString(), this);
        }
    }

    public void setData(SYNEVAN.MyMessageItem item)
    {
        LitJson.JsonData data = null;
        try
        {
            if(!string.IsNullOrEmpty(item.m_gift))
            {
                string s = item.m_gift.Replace("\\", string.Empty);
                data = LitJson.JsonMapper.ToObject(s);
            }
        }
        catch(System.Exception e)
        {
            YZDebug.Log(e.ToString());
        }

        sysId = item.m_nMessageID;
        bool bState = (data != null) && item.m_state == 1;
        updateState(bState);
        GetComponent<UILabel>().text = item.m_strMessage;

        if(data != null)
        {
            hasGift = true;
            propWdg.bottomAnchor.Set(0f, -130f);
            setProps(data);
        }
    }

    public void updateState(bool showGet)
    {
        getBtn.SetActive(showGet);
        delBtn.SetActive(!showGet);
    }


    /// <summary>
    /// type头文件属性
    //	LT_Gold				= 1, //金币
    //	LT_Score			= 2, //积分
    //	LT_Crystal			= 3, //水晶
    //	LT_Charm			= 4, //魅力
    //	LT_Driver			= 5, //引擎
    //	LT_Props			= 6, //道具
    /// </summary>
    private void setProps(LitJson.JsonData giftData)
    {
        int nLen = giftData.Count;
        for (int i = 0; i < nLen && i < 4; i++)
        {
            LitJson.JsonData item = giftData[i];
            int type = ConvertUtil.ToInt32(item["type"]);
            switch (type)
            {
                case 1:
                    addGold(i);
                    break;
                case 2:
                    addScore(i);
                    break;
                case 3:
                    addCrystal(i);
                    break;
                case 4:
                    addCharm(i);
                    break;
                case 5:
                    addDriver(i, item);
                    break;
                case 6:
                    addProps(i, item);
                    break;
            }
        }
    }

    private void addGold(int i)
    {
        UISprite back = NGUITools.AddSprite(propWdg.gameObject, commAtlas, "border_shadow");
        back.type = UIBasicSprite.Type.Sliced;
        back.depth = 10;
        back.SetDimensions(110, 110);
        int position = 55 + i * 20 + i * 110;  //55 --> 32 + 23        
        back.transform.localPosition = new Vector3(position, -55, 0);

        UISprite mid = NGUITools.AddSprite(back.gameObject, commAtlas, "moregold");
        mid.SetDimensions(112, 92);
        back.depth = 11;
    }

    private void addScore(int i)
    {
        UISprite back = NGUITools.AddSprite(propWdg.gameObject, commAtlas, "border_shadow");
        back.type = UIBasicSprite.Type.Sliced;
        back.depth = 10;
        back.SetDimensions(110, 110);
        int position = 55 + i * 20 + i * 110;  //55 --> 32 + 23        
        back.transform.localPosition = new Vector3(position, -55, 0);

        UILabel mid = NGUITools.AddWidget<UILabel>(back.gameObject);
        mid.bitmapFont = GetComponent<UILabel>().bitmapFont;
        mid.fontSize = 40;
        mid.depth = 100;
        mid.text = "积分";
    }

    private void addCrystal(int i)
    {
        UISprite back = NGUITools.AddSprite(propWdg.gameObject, commAtlas, "border_shadow");
        back.type = UIBasicSprite.Type.Sliced;
        back.depth = 10;
        back.SetDimensions(110, 110);
        int position = 55 + i * 20 + i * 110;  //55 --> 32 + 23        
        back.transform.localPosition = new Vector3(position, -55, 0);

        UISprite mid = NGUITools.AddSprite(back.gameObject, commAtlas, "recharge2");
        mid.SetDimensions(120, 105);
        back.depth = 11;
    }

    private void addCharm(int i)
    {
        UISprite back = NGUITools.AddSprite(propWdg.gameObject, commAtlas, "border_shadow");
        back.type = UIBasicSprite.Type.Sliced;
        back.depth = 10;
        back.SetDimensions(110, 110);
        int position = 55 + i * 20 + i * 110;  //55 --> 32 + 23        
        back.transform.localPosition = new Vector3(position, -55, 0);

        //魅力是一个字（汉字），使用label替代
        UILabel mid = NGUITools.AddWidget<UILabel>(back.gameObject);
        mid.bitmapFont = GetComponent<UILabel>().bitmapFont;
        mid.fontSize = 40;
        mid.depth = 100;
        mid.text = "魅力";
    }

    private void addDriver(int i, LitJson.JsonData item)
    {
        int id = ConvertUtil.ToInt32(item["resid"]);
        UISprite back = NGUITools.AddSprite(propWdg.gameObject, commAtlas, "driver_bg" + SYNEVAN.DriverInfo.getInstance().GetDriverLevel(id));
        back.depth = 1;
        back.SetDimensions(110, 110);
        int position = 55 + i * 20 + i * 110;  //55 --> 32 + 23        
        back.transform.localPosition = new Vector3(position, -55, 0);

        UISprite mid = NGUITools.AddSprite(back.gameObject, commAtlas, "driver" + id);
        int height = (int)(120f / mid.width * mid.height);
        mid.SetDimensions(120, height);
    }

    private void addProps(int i, LitJson.JsonData item)
    {
        int id = ConvertUtil.ToInt32(item["resid"]);
        UISprite mid = NGUITools.AddSprite(propWdg.gameObject, commAtlas, "props" + id);
        mid.SetDimensions(110, 110);
        int position = 55 + i * 20 + i * 110;  //55 --> 32 + 23        
        mid.transform.localPosition = new Vector3(position, -55, 0);
    }

    /// <summary>
    /// 获取该条Item的高度
    /// </summary>
    public int getHeight()
    {
        UILabel label = transform.GetComponent<UILabel>();
        int height = label.height + 55;
        if(hasGift)
        {
            height += 120;
        }

        return height;
    }
}
