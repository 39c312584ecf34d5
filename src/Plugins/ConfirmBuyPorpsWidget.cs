/*
 * Confirmation popup for buying a shop item in a chosen quantity. showConfirmWidget must run
 * first: it stores the item and the listener, sets the count to 1, refreshes and shows the object.
 * numberAdd, numberMinus and numberChange change m_nNum and each ends in updateUI, which redraws
 * the buttons, count, total cost and icon from m_nNum and the stored item. ok passes the widget
 * itself to the listener, which then reads getNum, getResID and getPropsID back from it.
 */
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
	public class ConfirmBuyPorpsWidget : AbstractNetCallback
	{
		private int m_nNum;
		private PropsShopItem m_oItemInfo ;

		public UIInput labelNum;
		public UILabel labelTitle;
		public UIButton btnMinus;
		public UIButton btnAdd;
		public UISprite propsIcon;
		public UIButton btnOk;
		private GameObject eventListener ;
		
		public override void netError ()
		{

		}

		public void connectCallback (bool succees, Erro_Socket error, string exception)
		{
			
		}
		
		public void disconnectCallback (bool succees, Erro_Socket error, string exception)
		{
			
		}

        private void updateUI()
        {
            if (btnMinus != null)
            {
                // Minus is disabled at zero and plus at 9999, which bounds the count the buttons
                // can reach.
                btnMinus.isEnabled =  (m_nNum > 0) ;
            }
            if( btnAdd != null )
            {
                btnAdd.isEnabled =  (m_nNum < 9999) ;
            }

            if (labelNum != null)
            {
                labelNum.value = m_nNum.ToString();
            }

            if (labelTitle != null)
            {
                // The total is count times unit price; for example, 3 items at 20 each give 60.
                string tips = string.Format("共需耗费 {0} 黄钻", m_nNum * m_oItemInfo.m_nPrice );
                labelTitle.text = tips;
            }

            if (propsIcon != null)
            {
                propsIcon.spriteName = m_oItemInfo.spriteIcon.spriteName ;
            }

            if (btnOk != null)
            {
                btnOk.isEnabled =  ( m_nNum > 0 ) ;
            }
        }

        public void showConfirmWidget(PropsShopItem item , GameObject listener )
        {
            m_nNum = 1;
            m_oItemInfo = item ;

            eventListener = listener ;

            updateUI();
			gameObject.SetActive (true);
        }

        public void numberAdd()
        {
			if( m_nNum > 9999 )
			{
				return ;
			}
			m_nNum += 1 ;
			updateUI();
        }

        public void numberMinus()
        {
			m_nNum -= 1 ;
			updateUI();
        }

		/// <summary>
		/// Reads the typed text back into m_nNum. Empty text becomes 0 and a negative parse is
		/// clamped to 0. Otherwise the parsed number is written back, so the field shows its
		/// normalized form.
		/// </summary>
		private void numberChange()
		{
			string numText = labelNum.value ;
			if( string.IsNullOrEmpty(numText))
			{
				labelNum.value = "0";
				m_nNum = 0 ;
				updateUI();
				return ;
			}

			int num = ConvertUtil.ToInt32(numText);
			if( num < 0 )
			{
				labelNum.value = "0";
				num = 0 ;
				m_nNum = num ;
				updateUI();
				return ;
			}

			labelNum.value = num.ToString() ;
			m_nNum = num ;
			updateUI();

		}

        public int getNum()
        {
            return m_nNum;
        }

		public int getResID()
		{
			return m_oItemInfo.m_nResID ;
		}

		public int getPropsID()
		{
			return m_oItemInfo.m_nPropsID ;
		}

        public void ok()
        {
			if( eventListener != null )
			{
				// Sends this widget rather than the count, so the receiver queries it. A listener
				// without executePurchaseProbs ignores the message because of DontRequireReceiver.
				eventListener.SendMessage("executePurchaseProbs" , this , SendMessageOptions.DontRequireReceiver );
			}
        }
	}
}
