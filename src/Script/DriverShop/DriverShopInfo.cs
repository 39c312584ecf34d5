using UnityEngine;

namespace SYNEVAN
{
	public class DriverShopInfo
	{
		/// <summary>
		/// 座驾唯一ID
		/// </summary>
		public int m_nDriverID;
		
		/// <summary>
		/// 座驾类型ID
		/// </summary>
		public int m_nDriverSotrID;
		
		/// <summary>
		/// 限时: 为上架天数
		/// 非限时: 为0
		/// </summary>
		public int m_nLimit;
		
		/// <summary>
		/// 座驾剩余数量
		/// </summary>
		public int m_nRemainNum;
		
		/// <summary>
		/// 周期 1 周 2 月 0为限定
		/// </summary>
		public int m_nCycle;
		
		/// <summary>
		/// 座驾售价: 单位, 点
		/// </summary>
		public long m_nPrice;
		
		/// <summary>
		/// 座驾状态
		/// </summary>
		public int m_nState;
	}
}
