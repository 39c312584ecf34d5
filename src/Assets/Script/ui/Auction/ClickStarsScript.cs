/*
 * A five-star rating picker. Clicking a star's button records how many stars were chosen and
 * redraws the row, and getClickWhichStar returns that count. Start sets the rating to 5 and binds
 * the five click handlers. All five star fields must therefore be assigned and carry UISprite and
 * UIButton components, or Start fails.
 */
using UnityEngine;

public class ClickStarsScript : MonoBehaviour
{
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public GameObject star4;
    public GameObject star5;

    /// <summary>
    /// The current rating, from 1 to 5; only Start and the click handlers set it.
    /// </summary>
    private int iClickWhichStar;

    // Use this for initialization
    void Start()
    {
        // With the full rating as the default, getClickWhichStar returns 5 if no star is ever
        // clicked.
        iClickWhichStar = 5;
        changeStar();
        // EventDelegate finds the handler by method name, so renaming clickStar1 to clickStar5
        // breaks the binding without a compile error.
        EventDelegate event1 = new EventDelegate(this, "clickStar1");
        star1.GetComponent<UIButton>().onClick.Add(event1);

        EventDelegate event2 = new EventDelegate(this, "clickStar2");
        star2.GetComponent<UIButton>().onClick.Add(event2);

        EventDelegate event3 = new EventDelegate(this, "clickStar3");
        star3.GetComponent<UIButton>().onClick.Add(event3);

        EventDelegate event4 = new EventDelegate(this, "clickStar4");
        star4.GetComponent<UIButton>().onClick.Add(event4);

        EventDelegate event5 = new EventDelegate(this, "clickStar5");
        star5.GetComponent<UIButton>().onClick.Add(event5);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Each handler sets the rating to its own star's position, so clicking star 3 after star 5
    /// lowers the rating to 3.
    /// </summary>
    void clickStar1()
    {
        iClickWhichStar = 1;
        changeStar();
    }

    void clickStar2()
    {
        iClickWhichStar = 2;
        changeStar();
    }

    void clickStar3()
    {
        iClickWhichStar = 3;
        changeStar();
    }

    void clickStar4()
    {
        iClickWhichStar = 4;
        changeStar();
    }

    void clickStar5()
    {
        iClickWhichStar = 5;
        changeStar();
    }

    public int getClickWhichStar()
    {
        return iClickWhichStar;
    }

    /// <summary>
    /// Lights stars 1 up to the rating and darkens the rest. For a rating of 3, stars 1 to 3 get
    /// level_skill_light and stars 4 and 5 get level_skill_dark.
    /// </summary>
    void changeStar()
    {
        switch (iClickWhichStar)
        {
            case 1:
                {
                    star1.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star2.GetComponent<UISprite>().spriteName = "level_skill_dark";
                    star3.GetComponent<UISprite>().spriteName = "level_skill_dark";
                    star4.GetComponent<UISprite>().spriteName = "level_skill_dark";
                    star5.GetComponent<UISprite>().spriteName = "level_skill_dark";

                    // The button's normalSprite is set as well because UIButton swaps its sprite
                    // back to normalSprite when it leaves the hover or pressed state. Without
                    // this, the star would revert to its old look after the click.
                    star1.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star2.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    star3.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    star4.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    star5.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    break;
                }
            case 2:
                {
                    star1.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star2.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star3.GetComponent<UISprite>().spriteName = "level_skill_dark";
                    star4.GetComponent<UISprite>().spriteName = "level_skill_dark";
                    star5.GetComponent<UISprite>().spriteName = "level_skill_dark";

                    star1.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star2.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star3.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    star4.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    star5.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    break;
                }
            case 3:
                {
                    star1.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star2.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star3.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star4.GetComponent<UISprite>().spriteName = "level_skill_dark";
                    star5.GetComponent<UISprite>().spriteName = "level_skill_dark";

                    star1.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star2.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star3.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star4.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    star5.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    break;
                }
            case 4:
                {
                    star1.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star2.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star3.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star4.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star5.GetComponent<UISprite>().spriteName = "level_skill_dark";

                    star1.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star2.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star3.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star4.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star5.GetComponent<UIButton>().normalSprite = "level_skill_dark";
                    break;
                }
            case 5:
                {
                    star1.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star2.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star3.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star4.GetComponent<UISprite>().spriteName = "level_skill_light";
                    star5.GetComponent<UISprite>().spriteName = "level_skill_light";

                    star1.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star2.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star3.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star4.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    star5.GetComponent<UIButton>().normalSprite = "level_skill_light";
                    break;
                }
            // Any value outside 1 to 5 leaves the stars as they are.
            default:
                break;
        }
    }
}
