/*
 * Prompt that shows one of two fixed messages and can open the recharge widget. showQueryWidget
 * stores the message type and activates the object, and OnEnable then copies the matching strDesc
 * entry into the "desc" label. ok closes the prompt and opens rechargeWidget, while cancle only
 * closes it.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class QueryRechargeWidget : MonoBehaviour
	{
		public const int Query_Gold_Recharge	 = 0;
		public const int Query_Crystal_Recharge = 1;
		
		/// <summary>
		/// Highest valid query type, so strDesc needs Query_Max_Count + 1 entries, indexed by
		/// Query_Gold_Recharge (0) and Query_Crystal_Recharge (1).
		/// </summary>
		private int Query_Max_Count = 1;
		private int m_nQueryType = Query_Crystal_Recharge;
		private string[] strDesc = new string[]{"您的金币不足，立即充值？","您的黄钻不足，立即充值？"};
		public GameObject	rechargeWidget = null;
		
		private Transform labDesc = null;
		// Use this for initialization
		void Start()
		{
		
		}

		void Awake()
		{
			if( labDesc == null )
				labDesc = transform.FindChild("desc");

			if( rechargeWidget == null )
				Debug.LogError("the recharge widget is null");
		}

		void OnEnable()
		{
			if(labDesc != null)
			{
				labDesc.GetComponent< UILabel >().text = strDesc[m_nQueryType];
			}
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}

		public void showQueryWidget(int QueryType)
		{
			// Types such as -1 or 2 are ignored, leaving the stored type and the widget's active
			// state unchanged.
			if(QueryType < 0 || QueryType > Query_Max_Count)
			{
				return;
			}

			m_nQueryType = QueryType;

			// If the object is already active, OnEnable does not run again, so the label keeps the
			// earlier message.
			gameObject.SetActive(true);
		}

		public void cancle()
		{
			gameObject.SetActive(false);
		}

		public void ok()
		{
			gameObject.SetActive(false);
			if( rechargeWidget != null )
			{
				rechargeWidget.SetActive(true);
			}
		}
	}
}
