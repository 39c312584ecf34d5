/*
 * Fills a player-profile panel from values that callers push in. Each public setter finds one or
 * more named children under this game object and sets a label text, sprite name, texture or active
 * state. Children are looked up again on every call, except the avatar texture, which Awake caches
 * once. Most setters skip a child that is not found. The setters do not depend on each other and
 * can run in any order after Awake.
 */
using UnityEngine;
using System;

namespace SYNEVAN
{
    public class BaseInfoMgr : MonoBehaviour
    {
        /// <summary>
        /// Both arrays are indexed by the 0 or 1 that setSex derives from its bool, so entry 0 is
        /// the girl icon and text and entry 1 the boy icon and text.
        /// </summary>
        private string[] strSexIcon = {"sex_girl", "sex_boy"};
        private string[] strSexDesc = {"女生", "男生"};
        private Transform texUserIcon;

        #region Unity

        /// <summary>
        /// Caches the avatar child once so setUserIcon need not search for it; if no "user_icon"
        /// child exists, the field stays null and setUserIcon changes nothing.
        /// </summary>
        private void Awake()
        {
            if (texUserIcon == null)
            {
                texUserIcon = findObjectByName("user_icon");
            }
        }

        // Use this for initialization
        private void Start()
        {

        }

        // Update is called once per frame
        private void Update()
        {

        }

        #endregion

        /// <summary>
        /// FindChild accepts slash-separated paths relative to this object, which is how callers
        /// reach nested children such as "vip_bg/become_vip"; it returns null when nothing matches.
        /// </summary>
        private Transform findObjectByName(string strName)
        {
            return gameObject.transform.FindChild(strName);
        }

        public void setGoldCoins(string strGoldCoins)
        {
            Transform obj = findObjectByName("gold_coins");

            if (obj != null)
            {
                // Convert.ToInt64 throws on text that is not an integer and yields 0 for a null
                // string; the number is then formatted by the ToGold extension.
                string strGold = Convert.ToInt64(strGoldCoins).ToGold();
                // Wraps the value in an NGUI color tag closed by "[-]"; crystals and points use
                // the same tag.
                obj.GetComponent<UILabel>().text = "[fff100]" + "" + strGold + "[-]";
            }
        }

        public void setUserIcon(string strTexture, string strDefTexture)
        {
            // With neither a file path nor a resource name there is nothing to load, so the
            // current avatar is kept.
            if (string.IsNullOrEmpty(strTexture) && string.IsNullOrEmpty(strDefTexture))
            {
                return;
            }

            Texture texture = null;

            // The file is used only when the path is set, the file exists and UserInfo reports a
            // size above zero; otherwise the default resource is tried.
            if (!string.IsNullOrEmpty(strTexture) && System.IO.File.Exists(strTexture) && UserInfo.getFileSize(strTexture) > 0)
            {
                // The 2x2 size is only a starting point: LoadImage resizes the texture to the
                // decoded image, and returns false for bytes it cannot read as an image, leaving
                // texture null.
                Texture2D tex = new Texture2D(2, 2);

                if (tex.LoadImage(System.IO.File.ReadAllBytes(strTexture)))
                {
                    texture = tex;
                }
            }

            if (texture == null)
            {
                // Fallback for an absent, empty or undecodable file; if strDefTexture names no
                // resource, Resources.Load returns null and nothing is assigned.
                texture = Resources.Load<Texture>(strDefTexture);
            }

            if (texUserIcon != null && texture != null)
            {
                texUserIcon.GetComponent<UITexture>().mainTexture = texture;
            }
        }

        public void setCrystal(string strCrystal)
        {
            Transform obj = findObjectByName("crystals");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = "[fff100]" + "" + strCrystal + "[-]";
            }
        }

        public void setPoints(string strPoints)
        {
            Transform obj = findObjectByName("points");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = "[fff100]" + "" + strPoints + "[-]";
            }
        }

        public void setNickName(string strNickName)
        {
            Transform obj = findObjectByName("nick_name");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = strNickName;
            }
        }

        public void setSex(bool bBoy)
        {
            // Convert.ToInt16 maps false to 0 and true to 1, so setSex(true) picks "sex_boy" and
            // "男生".
            int nSex = Convert.ToInt16(bBoy);

            Transform obj = findObjectByName("sex_icon");

            if (obj != null)
            {
                obj.GetComponent<UISprite>().spriteName = strSexIcon[nSex];
            }

            obj = findObjectByName("sex_value");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = strSexDesc[nSex];
            }
        }

        public void setComment(string strComment)
        {
            Transform obj = findObjectByName("commentV");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = strComment;
            }
        }

        public void setContact(string strContact)
        {
            Transform obj = findObjectByName("contactV");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = strContact;
            }
        }

        public void setAddr(string strAddr)
        {
            Transform obj = findObjectByName("addrV");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = strAddr;
            }
        }

        public void setGameLevel(int nLevel)
        {
            Transform obj = findObjectByName("game_leveV");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = "L" + nLevel;
            }

            obj = findObjectByName("game_level_icon");

            if (obj != null)
            {
                obj.GetComponent<GameLevel>().setGameLevel(nLevel);
            }
        }

        public void setSkillLevel(int nLevel)
        {
            Transform obj = findObjectByName("skill_levelV");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = "L" + nLevel;
            }

            obj = findObjectByName("skill_level_icon");

            if (obj != null)
            {
                obj.GetComponent<SkillLevel>().setSkillLevel(nLevel);
            }
        }

        public void setwealthLevel(int nLevel, string strWealthName)
        {
            Transform obj = findObjectByName("wealth_levelV");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = "L" + nLevel;
            }

            obj = findObjectByName("wealth_level_name");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = strWealthName;
            }
        }

        public void setRecord(string strRecordString)
        {
            Transform obj = findObjectByName("game_recordV");

            if (obj != null)
            {
                obj.GetComponent<UILabel>().text = strRecordString;
            }
        }

        public void setUserLevel(int nLevel)
        {
            // Any level above zero counts as VIP: the become-VIP child is hidden and the
            // privilege, level sprite and level title children are shown; zero or below does the
            // reverse.
            bool bActivity = nLevel > 0;

            // 非VIP
            Transform obj = findObjectByName("vip_bg/become_vip");

            if (obj != null)
            {
                obj.gameObject.SetActive(!bActivity);
            }

            obj = findObjectByName("vip_bg/vip_priviage");

            if (obj != null)
            {
                obj.gameObject.SetActive(bActivity);
            }

            // VIP
            obj = findObjectByName("vip_bg/vip_levelV");
            // Level 3 gives "level_vip3"; at level 0 the name is still set, but the sprite is
            // hidden by bActivity.
            string iconName = string.Format("level_vip{0}", nLevel);

            if (obj != null)
            {
                obj.GetComponent<UISprite>().spriteName = iconName;
                obj.gameObject.SetActive(bActivity);
            }

            obj = findObjectByName("vip_bg/vip_levelT");

            if (obj != null)
            {
                obj.gameObject.SetActive(bActivity);
            }
        }

        public void setMaxCard(int[] maxCard)
        {
            // Reads exactly the first three entries, so maxCard must hold at least three; entry i
            // goes to child "max_cardV/card{i+1}".
            for (int i = 0; i < 3; i++)
            {
                string path = string.Format("max_cardV/card{0}", i + 1);
                string cardIcon = "poker";

                // Values 0 to 51 name a card sprite, e.g. 13 gives "poker_13"; any other value,
                // such as -1, keeps the plain "poker" sprite.
                if (maxCard[i] >= 0 &&
                    maxCard[i] < 52)         // 正常牌
                {
                    cardIcon = string.Format("poker_{0}", maxCard[i]);
                }

                Transform obj = findObjectByName(path);

                if (obj != null)
                {
                    obj.GetComponent<UISprite>().spriteName = cardIcon;
                }
            }
        }

        public void setDriver(int driverid)
        {
            Transform blank = findObjectByName("driver_info/blank");
            Transform driver = findObjectByName("driver_info/driver_bg");

            // Driver ID 0 means no driver, so the blank placeholder is shown in place of the
            // driver panel.
            if (driverid == 0)
            {
                driver.gameObject.SetActive(false);
                blank.gameObject.SetActive(true);
            }
            else
            {
                // The 『 and 』 brackets are stripped from DriverInfo's colored name; the
                // background, portrait and type sprites are built from the level, ID and type,
                // e.g. ID 7 gives portrait "driver7".
                findObjectByName("driver_info/driver_bg/name").GetComponent<UILabel>().text = DriverInfo.getInstance().getDriverColorName(driverid).Replace("『", string.Empty).Replace("』", string.Empty);
                driver.GetComponent<UISprite>().spriteName = "driver_bg" + DriverInfo.getInstance().GetDriverLevel(driverid);
                findObjectByName("driver_info/driver_bg/driver").GetComponent<UISprite>().spriteName = "driver" + driverid;
                findObjectByName("driver_info/driver_bg/type").GetComponent<UISprite>().spriteName = "type" + DriverInfo.getInstance().GetDriverType(driverid);

                driver.gameObject.SetActive(true);
                blank.gameObject.SetActive(false);
            }
        }

        public void setUid(string uid)
        {
            Transform obj = findObjectByName("uidV");
            obj.GetComponent<UILabel>().text = uid;
        }
    }
}
