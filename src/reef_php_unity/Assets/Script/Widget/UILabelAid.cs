/*
 * Measures how much space a piece of text needs within a width limit. It does this by writing the
 * text into a hidden NGUI label and reading the label's resulting size. The single instance
 * registers itself in Awake, and the static getLabelSize routes calls to it; it returns zero when
 * no instance exists yet.
 */
using UnityEngine;

namespace SYNEVAN
{
    /**
	 * 一个辅助类,用来计算text在指定宽度下的需要的宽高
	 * */
    public class UILabelAid : MonoBehaviour
    {
        private UILabel label = null;
        private bool bInitControl = false;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }


        /** 
		 * 单例模式
		 * */
        static UILabelAid _instance = null;

        private void initControl()
        {
            label = Extends.findComponent<UILabel>(transform, "Label");
        }

        void Awake()
        {
            _instance = transform.GetComponent<UILabelAid>();
        }

        /** 静态函数获取label空间的宽度以指定宽度排列时的高度
		 * @param nMaxWidth			削减宽度
		 * @param nMaxLine			当字符超过换行数量时		
		 * @param strText			字符内容
		 * */
        static public Vector2 getLabelSize(int nMaxWidth, int nMaxLine, int nSpaceY, string strText)
        {
            if (_instance != null)
            {
                // The argument order differs from the public signature: text comes first, and
                // spacing comes before the line limit.
                return _instance.clacTextSize(strText, nMaxWidth, nSpaceY, nMaxLine);
            }

            return Vector2.zero;
        }

        /**
		 * 计算文本在指定宽度下的文本高度
		 * */
        private Vector2 clacTextSize(string strText, int nMaxWidth, int nSpaceY, int nMaxLine)
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            if (string.IsNullOrEmpty(strText) || nMaxWidth == 0 || label == null)
            {
                return Vector2.zero;
            }

            label.text = strText;
            // MakePixelPerfect resizes the label to fit its content, so the width and height below
            // are those of a single unwrapped line.
            label.MakePixelPerfect();

            //小于指定的宽就按实际返回
            if (label.width <= nMaxWidth)
            {
                return new Vector2(label.width, label.height + nSpaceY);
            }

            //长度大于指定的宽时则按指定宽为单位计算行数
            int nCount = label.width / nMaxWidth;
            if (label.width % nMaxWidth > 0)
            {
                nCount++;
            }

            nCount = Mathf.Clamp(nCount, 1, nMaxLine);

            return new Vector2(nMaxWidth, nCount * (label.height + nSpaceY));
        }
    }
}
