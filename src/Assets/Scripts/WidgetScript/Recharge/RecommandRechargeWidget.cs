using UnityEngine;

/// <summary>
/// 推荐充值界面，出现在商城界面之外，用于钱不够时推荐的充值
/// </summary>
public class RecommandRechargeWidget : MonoBehaviour
{
    //提示内容
    public GameObject labDesc;
    //充值控件
    public GameObject rechargeWiddget;
    private string m_strDesc;
    // Use this for initialization
    void Start()
    {
    }
    void Awake()
    {
        if (labDesc == null || rechargeWiddget == null)
        {
            Debug.LogError("there are some object not to set");
        }
    }
    void OnEnable()
    {
        if (labDesc != null && !string.IsNullOrEmpty(m_strDesc))
        {
            labDesc.GetComponent<UILabel>().text = m_strDesc;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 获取/设置显示的消息文本
    /// </summary>
    /// <param name="strDesc"></param>
    public void setDesc(string strDesc)
    {
        m_strDesc = strDesc;
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public void cancle()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 充钻
    /// </summary>
    public void recharge()
    {
        gameObject.SetActive(false);
        if (rechargeWiddget != null)
        {
            rechargeWiddget.SetActive(true);
        }
    }
}
