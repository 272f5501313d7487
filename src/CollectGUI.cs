/*
 * Builds a collection screen: a scrolling list of character slots, a detail window for one owned
 * character, and a way to pick the active character, which is saved under the "NO" key. Start runs
 * Init, which fills the list, caches the UI objects and hides the detail window before any handler
 * can use them. Taps reach Update, which opens the window for an owned slot or selects the random
 * slot straight away. Next and previous step through no_list, and OnSelect writes the choice back
 * to DataBaseManager. Shared state: database_no is the saved choice, select_no is the character on
 * display, and is_open blocks list taps while the window is up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CollectGUI : MonoBehaviour
{
    private GameObject charactor_prefab;
    private GameObject content;
    private GameObject chara_window;//BG
    private GameObject image_flame;//BG
    private GameObject image_chara;//BG
    private GameObject image_star;//BG
    private RectTransform transform_bar;//BG
    private GameObject button_next;//BG
    private GameObject button_prev;//BG
    private GameObject button_select;//BG
    private GameObject button_title;
    private int database_no;//所有者のゲームデータIndex
    /// <summary>
    /// Number of the character shown in the detail window; it becomes database_no only when
    /// OnSelect runs.
    /// </summary>
    private int select_no;
    private bool is_open = false;
    /// <summary>
    /// Screen position where the current touch began, compared in Update with the position where it
    /// ends.
    /// </summary>
    private Vector2 tap_point;
    private Vector2 cur_tap_point;

    private Text text_comp;
    private Text text_no;
    private Text text_name;
    private Text text_level;
    /// <summary>
    /// Numbers of owned characters in ascending order, filled by Init; slot 0 (random) is never
    /// added, and next/prev browsing moves only through these entries.
    /// </summary>
    private List<int> no_list = new List<int>();

    // Use this for initialization
    void Start()
    {
        Init();
    }

    private void Init()
    {
        //トータルレベル用
        text_comp = GameObject.Find("TextComp").GetComponent<Text>();
        // Shows owned count against the total, for example "12/" followed by MAX_CHARA.
        text_comp.text = DataBaseManager.Instance.getCharaCount().ToString() + "/" + CommonManager.MAX_CHARA.ToString();
        content = GameObject.Find("Content");
        charactor_prefab = Resources.Load("Prefab/Charactor") as GameObject;
        button_title = GameObject.Find("ButtonTitle");

        //BG
        database_no = 0;
        select_no = 0;
        is_open = false;
        int level=0;
        chara_window = GameObject.Find("CharaWindow");
        image_flame = GameObject.Find("ImageFlame");
        image_chara = GameObject.Find("ImageCharaWindow");
        image_star = GameObject.Find("ImageStar");
        // The detail window's character image is set rotating once here, and later calls only swap
        // its sprite.
        CommonManager.Instance.RotateLoop(image_chara, false);
        transform_bar = GameObject.Find("ImageBar").GetComponent<RectTransform>();
        text_no = GameObject.Find("TextNo").GetComponent<Text>();
        text_name = GameObject.Find("TextName").GetComponent<Text>();
        text_level = GameObject.Find("TextLevel").GetComponent<Text>();
        button_next = GameObject.Find("ButtonNext");
        button_prev = GameObject.Find("ButtonPrev");
        button_select = GameObject.Find("ButtonSelect");

        // Hidden until a tap opens it; the objects above must be found first, because
        // GameObject.Find does not return inactive objects.
        chara_window.SetActive(false);
        database_no = DataBaseManager.Instance.getData("NO");
        no_list.Clear();
        //リストを生成
        for (int i = 0; i <= CommonManager.MAX_CHARA; i++)
        {
            GameObject obj_charactor = Instantiate(charactor_prefab);
            // The object is named with its number so that Update can int.Parse the tapped
            // collider's name and OnSelect can find the slot with GameObject.Find.
            obj_charactor.name = i.ToString();
            obj_charactor.GetComponent<RectTransform>().SetParent(content.transform, false);
            if (i == 0)
            {
                //らんだむ
                obj_charactor.transform.FindChild("ImageChara").gameObject.SetActive(false);
                obj_charactor.transform.FindChild("TextRandom").GetComponent<Text>().text = "らんだむ";
                obj_charactor.transform.FindChild("TextNo").GetComponent<Text>().text = string.Empty;
                obj_charactor.transform.FindChild("TextLevel").GetComponent<Text>().text = string.Empty;
            }
            else
            {
                obj_charactor.transform.FindChild("ImageChara").GetComponent<Image>().sprite = CommonManager.Instance.GetSprite(i);
                obj_charactor.transform.FindChild("TextNo").GetComponent<Text>().text = "No." + i.ToString();
                level = (int)DataBaseManager.Instance.getCharaLevel(i);
                // A negative level means the character is not owned; any level of 0 or more counts
                // as owned.
                if (level >= 0)
                {
                    no_list.Add(i);
                    //データベースにキャラクタがあった時
                    if (level == 50)
                    {
                        //カンストの時
                        obj_charactor.transform.FindChild("TextLevel").GetComponent<Text>().text = "Lv.MAX";
                    }
                    else
                    {
                        obj_charactor.transform.FindChild("TextLevel").GetComponent<Text>().text = "Lv." + level.ToString();
                    }
                }
                else
                {
                    //データベースにキャラクタを持っていない時
                    obj_charactor.transform.FindChild("ImageSelect").gameObject.SetActive(false);
                    // Unowned characters are drawn as a half-transparent black silhouette.
                    obj_charactor.transform.FindChild("ImageChara").GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
                    obj_charactor.transform.FindChild("TextLevel").GetComponent<Text>().text = string.Empty;
                }
            }
            // Only the slot whose number matches the saved choice keeps its ImageSelect marker,
            // and this applies to slot 0 as well.
            if(database_no != i)
            {
                //選択中ではないキャラクタ画像を表示しない
                obj_charactor.transform.FindChild("ImageSelect").gameObject.SetActive(false);
                continue;
            }
        }
        // A value of 1 scrolls the list back to the top.
        GameObject.Find("ScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    public void OnTitle()
    {
        if (CommonManager.Instance.IsButton(0.3f))
        {
            return;
        }
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
        CommonManager.Instance.ScaleButton(button_title, 0.2f);
        // The scene load waits in a coroutine so the button's 0.2 s scale animation can play
        // before the fade starts.
        StartCoroutine(Title());
    }

    private IEnumerator Title()
    {
        yield return new WaitForSeconds(0.3f);
        //タイトル画面へ
        FadeManager.Instance.LoadLevel("title", 0.2f);
    }

    public void OnTwitter()
    {
        if (CommonManager.Instance.IsButton(0.2f))
        {
            return;
        }
        // With the window open, the shared character is the one on display; otherwise
        // CommonManager.CHARA is passed.
        if (is_open)
        {
            //キャラクター解放ウィンドウを開いている場合
            CommonManager.Instance.Twitter(select_no);
        }
        else
        {
            //キャラクター未解放ウィンドウを開いている場合
            CommonManager.Instance.Twitter(CommonManager.CHARA);
        }
    }

    public void OnClose()
    {
        if (CommonManager.Instance.IsButton(0.2f))
        {
            return;
        }
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
        CommonManager.Instance.ScaleDown(chara_window, 0.1f, 0);
        // Clearing the flag lets Update open the window again on the next list tap.
        is_open = false;
    }

    public void OnSelect()
    {
        if (CommonManager.Instance.IsButton(0.2f))
        {
            return;
        }
        // Choosing the character that is already active does nothing, including its sound and its
        // save.
        if (database_no == select_no)
        {
            return;
        }
        CommonManager.Instance.ScaleButton(button_select, 0.2f);
        CommonManager.Instance.Jump(image_chara);
        // Moves the marker from the old slot to the new one by looking up the slot objects by
        // name, which works because Init named each slot with its number.
        GameObject.Find(database_no.ToString()).transform.FindChild("ImageSelect").gameObject.SetActive(false);
        GameObject.Find(select_no.ToString()).transform.FindChild("ImageSelect").gameObject.SetActive(true);
        database_no = select_no;
        // The random slot has no detail window to refresh, so the window reload and the effect run
        // only for a real character.
        if (select_no != 0)
        {
            WindowLoad();
            CommonManager.Instance.GetPrefab("Prefab/effect_select", Vector2.zero, 2);
        }
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_GET);
        // Saves the choice, and Init reads this same key back on the next visit.
        DataBaseManager.Instance.setData("NO", database_no);
    }

    private void NextEnable()
    {
        // Hides next at the last entry of no_list and previous at the first entry, so browsing
        // stops at each end instead of wrapping around.
        if (no_list[no_list.Count - 1] == select_no)
        {
            button_next.SetActive(false);
            iTween.Stop(button_next);
        }
        else
        {
            button_next.SetActive(true);
        }

        if (no_list[0] == select_no)
        {
            button_prev.SetActive(false);
            iTween.Stop(button_prev);
        }
        else
        {
            button_prev.SetActive(true);
        }
    }

    public void OnNext()
    {
        if (CommonManager.Instance.IsButton())
        {
            return;
        }
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON2);
        CommonManager.Instance.ScaleButton(button_next, 0.2f);
        // Finds the shown character in no_list and moves to the entry after it; the next button is
        // hidden at the last entry.
        for (int i = 0; i < no_list.Count; i++)
        {
            if (no_list[i] == select_no)
            {
                select_no = no_list[i + 1];
                break;
            }
        }
        StartCoroutine(MoveCoroutine(0));
    }

    public void OnPrev()
    {
        if (CommonManager.Instance.IsButton())
        {
            return;
        }
        CommonManager.Instance.ScaleButton(button_prev, 0.2f);
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON2);
        // Searches from the end down to index 1, so when the first entry is shown there is no
        // match and select_no stays the same.
        for (int i = no_list.Count - 1; i > 0; i--)
        {
            if (no_list[i] == select_no)
            {
                select_no = no_list[i - 1];
                break;
            }
        }
        StartCoroutine(MoveCoroutine(1));
    }

    /// <summary>
    /// Type 0 (next) slides the frame out to the left and back in from the right, and type 1 does
    /// the reverse; each half of the slide takes 0.1 s.
    /// </summary>
    private IEnumerator MoveCoroutine(int type)
    {
        if (type == 0)
        {
            CommonManager.Instance.MoveToX(image_flame, -1200, 0.1f, 0);
            yield return new WaitForSeconds(0.1f);
            CommonManager.Instance.MoveFromToX(image_flame, 1200, 0, 0.1f, 0);
        }
        else
        {
            CommonManager.Instance.MoveToX(image_flame, 1200, 0.1f, 0);
            yield return new WaitForSeconds(0.1f);
            CommonManager.Instance.MoveFromToX(image_flame, -1200, 0, 0.1f, 0);
        }
        // The contents are refreshed after the frame starts sliding back in, so the new character
        // appears during the return.
        WindowLoad();
    }

    private void WindowLoad()
    {
        text_no.text = "No." + select_no.ToString();
        // The whole part of the level is shown as the level number, and the fractional part is the
        // progress bar fill; for example, 12.35 shows "Lv.12" with the bar 35% of 484 wide.
        float level = DataBaseManager.Instance.getCharaLevel(select_no);
        if (level == 50)
        {
            CommonManager.Instance.setBarPercent(transform_bar, 484, 1);
            text_level.text = "Lv.MAX";
        }
        else
        {
            CommonManager.Instance.setBarPercent(transform_bar, 484, level - (int)level);
            text_level.text = "Lv." + ((int)level).ToString();
        }
        text_name.text = CommonManager.Instance.GetName(select_no);
        image_chara.GetComponent<Image>().sprite = CommonManager.Instance.GetSprite(select_no);
        // The star marks the character on display only when it is the active choice.
        image_star.SetActive(database_no == select_no);
        NextEnable();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 0)
            return;
        // Only the first touch is tracked, and its starting point is stored for the check made
        // when the touch ends.
        if (Input.GetTouch(0).phase == TouchPhase.Began)
            tap_point = Input.GetTouch(0).position;
        if (Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            Vector2 tapPoint = Input.GetTouch(0).position;
            // A tap counts only if the finger moved less than 10 pixels on both axes, so scrolling
            // the list does not open the window. Touches in the top fifth of the screen are also
            // ignored: with a height of 1920, any y of 1536 or more is skipped.
            if (Mathf.Abs(tap_point.x - tapPoint.x) >= 10 ||
                Mathf.Abs(tap_point.y - tapPoint.y) >= 10 ||
                tapPoint.y >= Screen.height * 3.2 / 4)
            {
                //タップ座標が離れている
                return;
            }
            Collider2D collider = CommonManager.Instance.getTouchCollider2D(tapPoint.x, tapPoint.y);
            if (collider == null)
            {
                Debug.Log("null");
            }
            else if (collider.tag == "Player")
            {
                if (CommonManager.Instance.IsButton())
                {
                    return;
                }
                // Slot objects are named with their numbers, so the collider's name is its
                // character number.
                int no = int.Parse(collider.name);
                // While the detail window is open, taps on the list are ignored until OnClose
                // clears is_open.
                if (!is_open)
                {
                    //キャラ詳細画面を開いていない時
                    if (collider.name == "0" || DataBaseManager.Instance.getCharaLevel(no) >= 0)
                    {
                        select_no = no;
                        // The random slot is selected at once without opening the window.
                        if (select_no == 0)
                        {
                            //らんだむ
                            OnSelect();
                        }
                        else
                        {
                            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
                            chara_window.SetActive(true);
                            WindowLoad();
                            is_open = true;
                            // The window is shown before WindowLoad fills it in, then scales up
                            // from 0 to full size over 0.4 s.
                            CommonManager.Instance.ScaleFromTo(chara_window, 0, 1, 0.4f, 0);
                            CommonManager.Instance.Jump(collider.transform.FindChild("ImageChara").gameObject);
                        }
                    }
                }
                return;
            }
            else
            {
                Debug.Log("other");
            }
        }
    }
}
