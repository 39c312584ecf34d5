/*
 * Shows the end-of-match ranking, one row per entry of the "wins" array, in order. Each row gets
 * gold, name and avatar. Row 0 also gets the crystal and score gains, and it picks the win or lose
 * title by whether the local player is first. The local player's row is tinted, and their best
 * rank is saved to UserInfo. Rows beyond the list are hidden up to the fifth. test feeds a sample
 * record through showIt.
 */
using UnityEngine;
using SYNEVAN;
using LitJson;

public class MatchWinWidgetScript : MonoBehaviour
{

    public Transform[] lines;
    public GameObject winTitle;
    public GameObject loseTitle;
    private string[] lineSprites;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void showIt(LitJson.JsonData data)
    {
        // Without "wins" nothing changes, and the widget keeps its current visibility.
        if (data["wins"] != null)
        {
            LitJson.JsonData wins = data["wins"];
            int count = wins.Count;
            int i = 0;
            gameObject.SetActive(true);
            for (; i < count; i++)
            {
                LitJson.JsonData win = wins[i];
                int uuid = ConvertUtil.ToInt32(win["u"]);
                if (uuid == UserInfo.getInstance().getUserId())
                {
                    // 保持用户最高的排名记录
                    if (!((UserInfo.getInstance().getGameRankNumber() != 0) && ((i + 1) >= UserInfo.getInstance().getGameRankNumber())))
                    {
                        UserInfo.getInstance().setGameRankNumber(i + 1);
                    }
                }
                Transform line = lines[i];
                line.gameObject.SetActive(true);
                bool myself = uuid == UserInfo.getInstance().getUserId();
                UISprite lineSprite = line.GetComponent<UISprite>();
                // Each row's original sprite is cached the first time the row is used, so a row
                // tinted "red_bg" for the local player is restored when another player holds that
                // row later.
                if (lineSprites == null)
                {
                    lineSprites = new string[lines.Length];
                }
                if (lineSprites[i] == null)
                {
                    lineSprites[i] = lineSprite.spriteName;
                }
                lineSprite.spriteName = myself ? "red_bg" : lineSprites[i];
                if (i == 0)
                {
                    winTitle.SetActive(myself);
                    loseTitle.SetActive(!myself);
                    line.FindChild("crystal").GetComponent<UILabel>().text = "+" + ConvertUtil.ToString(data["crystal"]);
                    line.FindChild("score").GetComponent<UILabel>().text = "+" + ConvertUtil.ToString(data["score"]);
                }
                line.FindChild("gold").GetComponent<UILabel>().text = ConvertUtil.ToString(win["g"]);
                line.FindChild("name").GetComponent<UILabel>().text = ConvertUtil.ToString(win["n"]);
                imageLoader loader = line.FindChild("icon").GetComponent<imageLoader>();
                if (loader != null)
                {
                    loader.load(ConvertUtil.ToString(win["i"]), ConvertUtil.ToInt32(win["s"]));
                }
            }
            // Continues from the first unused index and hides rows up to index 4.
            for (; i < 5; i++)
            {
                lines[i].gameObject.SetActive(false);
            }
        }
    }

    public void test()
    {
        string match_end2 = "{\"wg\":99900,\"users\":[{\"sex\":1,\"nickname\":\"[ffffff]player1[-]\",\"bets\":1100,\"img\":null,\"uuid\":100338,\"cards\":[36,0,37]},{\"sex\":0,\"nickname\":\"[008000]10080[-]\",\"bets\":-1100,\"img\":\"http://images.example/face/avatar_a.jpeg\",\"uuid\":10080,\"cards\":[46,11,12]}],\"bloty\":1,\"score\":5,\"code\":1,\"win\":100338,\"crystal\":4,\"s_gp\":true,\"exit\":1,\"lid\":252,\"win_cid\":10005,\"uuid\":10080,\"gold\":0,\"expGold\":0,\"winBets\":2200,\"wins\":[{\"g\":99900,\"i\":\"\",\"n\":\"[ffffff]player1[-]\",\"s\":\"1\",\"u\":100338},{\"g\":100,\"i\":\"http://images.example/face/avatar_b.jpeg\",\"n\":\"[ffffff]10082[-]\",\"s\":\"0\",\"u\":10082},{\"g\":0,\"i\":\"http://images.example/face/avatar_c.jpeg\",\"n\":\"[ffffff]10083[-]\",\"s\":\"0\",\"u\":10083},{\"g\":0,\"i\":\"http://images.example/face/avatar_a.jpeg\",\"n\":\"[008000]10080[-]\",\"s\":\"0\",\"u\":10080}]}";
        showIt(JsonMapper.ToObject(match_end2));
    }

    public void reset()
    {
        gameObject.SetActive(false);
    }

}
