/*
 * Holds game-wide state and helpers in one instance that survives scene loads. One scene sets
 * values such as score, rank, present, win type, the current character number and counters, and
 * another reads them. It keeps a name table and a sprite lookup indexed by character number, and
 * an experience table built in Awake that getLevel and getLevelToExp convert through. Most other
 * methods wrap iTween calls in a local-space parameter hash, so callers can move, scale, rotate,
 * shake or loop a GameObject in one line. Sharing goes through TwitterSS, which builds text for
 * each code, captures the screen when needed and passes both to SocialConnector.Share. Update
 * counts down the button lock shared with IsButton and NotButton, sends Escape back to the title
 * scene, and spawns a pooled tap effect for each new touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonManager : SingletonMonoBehaviour<CommonManager>
{
	/// <summary>
	/// The negative values act as special subjects in TwitterSS and GetSprite and stay apart from
	/// character numbers, which start at 1 because GetName reads index no - 1.
	/// </summary>
	public const int ENEMY = -3;
	public const int CHARA = -2;
	public const int OMIKUJI = -1;
	public const int NONE = 0;
	/// <summary>
	/// MISS and TAP equal DOWN and RIGHT in value, so a switch that mixes the two groups cannot
	/// tell them apart.
	/// </summary>
	public const int MISS = 3;
	public const int TAP = 4;
	public const int UP = 1;
	public const int LEFT = 2;
	public const int DOWN = 3;
	public const int RIGHT = 4;
	private Sprite[] sprites;
	private Sprite[] sprites_yukkuri;
	private Sprite sprite_enemy1;
	private Sprite sprite_enemy2;
	/// <summary>
	/// Seconds left in the button lock: IsButton reports busy while it is above zero, and Update
	/// counts it down to exactly zero.
	/// </summary>
	private float is_button = 0;
	private int win_type = 0;
	private int score = 0;
	private int rank = 0;//ランキング
	private int present = 0;//スクショプレゼント
	private int chara_no = 0;//記録したキャラNO
	/// <summary>
	/// Display names in character-number order, with normal characters 1 to 61 followed by the
	/// second set, 62 to 100, as filled by Init.
	/// </summary>
	private List<string> name_list = new List<string>();
    /// <summary>
    /// Cumulative experience per level, built in Awake; entry i is the total needed to reach level
    /// i + 2.
    /// </summary>
    private List<int> exp_list = new List<int>();//レベル別途
	private int count = 0;
	public const int MAX_LEVEL = 50;
    public const int MAX_NORMAL_CHARA = 61;
    public const int MAX_YUKKURI_CHARA = 39;
    /// <summary>
    /// 100, which is GetSprite's upper bound and the length name_list reaches after Init.
    /// </summary>
    public const int MAX_CHARA = MAX_NORMAL_CHARA + MAX_YUKKURI_CHARA;
	private const int MAX_MOVIE = 1;
	/// <summary>
	/// getMovie turns true once setMovie has been called MAX_MOVIE times, that is, after the first
	/// call.
	/// </summary>
	private int movie_count = 0;
	private const string URL_DEV_IOS = "https://dev-ios.example/";
	private const string URL_DEV_ANDROID = "https://dev-android.example/";
	private const string URL = "http://app.example/";//レビュー用iOS
	private const string URL_FOLLOW = "https://twitter.com/intent/follow?screen_name=sample_dev";

    public void Awake()
    {

		// Init also runs on a duplicate instance, before that instance is removed below.
		Init ();
        ///おなじゲームオブジェクトがあったら削除
        if (this != CommonManager.Instance)
        {
            // Removes only this component from a duplicate and returns, leaving the singleton's
            // table and settings untouched.
            GameObject.Destroy(this);
            return;
        }
        exp_list.Clear();
        //レベル50まで
        int total_exp = 0;
        for (int level = 0; level < MAX_LEVEL; level++)
        {
            // Each step adds (level + 2) squared, that is 4, 9, 16 and so on, giving totals of 4,
            // 13, 29 and 54; the last of the 50 entries is 45525.
            total_exp += (level + 2) * (level + 2);
            exp_list.Add(total_exp);
            Debug.Log("i=" + level + " total=" + total_exp);
        }
        // Keeps the singleton's GameObject across scene loads so the shared state above persists.
        DontDestroyOnLoad(this.gameObject);
    }
    /// <summary>
    /// 公式
    /// </summary>
	public void Developer()
	{
        string url = URL_DEV_ANDROID;
		Application.OpenURL(url);
    }
    public void Twitter(int val)
    {
		// For every share except OMIKUJI, objects tagged TAP are deactivated first so they are
		// absent from the screenshot; nothing here reactivates them.
		if (val != OMIKUJI) {
			GameObject[] gameObjects = GameObject.FindGameObjectsWithTag ("TAP");
			for (int i = 0; i < gameObjects.Length; i++) {
				gameObjects [i].SetActive (false);
			}
		}
        StartCoroutine(TwitterSS(val));
    }
    public void Follow()
    {
        string url = URL_FOLLOW;
        Application.OpenURL(url);
    }
    private string getKeyWord()
    {
        string[] list = { "アプリ", "スマホ", "app", "indiegame", "indiedev","gamedev","indiegamedev", "ゲーム", "game", "tap", "タップ", "Android", "iPhone", "Androidゲーム", "スマホゲーム", "東方project", "東方ゲーム", "無料", "無料ゲーム", "無料アプリ", "フリーゲーム", "カジュアルゲーム", "暇つぶし", "暇潰し", "脳トレ", "数字", "早押し", "反射神経", "unity", "unity2d", "madewithunity" };
        // Picks one hashtag uniformly from the fixed list; for example, index 2 gives "#app".
        int num = Random.Range(0, list.Length);
        string key ="#"+ list[num];
        return key;
    }
    /// <summary>
    /// ツイッター呟く
    /// </summary>
    /// <returns>The ss.</returns>
    /// <param name="val">Value.</param>
    private IEnumerator TwitterSS(int val)
    {
        // Waits one frame so objects hidden by Twitter are no longer drawn when the capture is
        // taken.
        yield return null;
        string text = string.Empty;
        string url = string.Empty;
        string texture_url = string.Empty;
        // The link and hashtags are the same in every case; only text varies.
        url = "\n\n【Android/iOS】" + URL + "\n" + "#東方 " + getKeyWord();
        text += "【東方おばけ叩き】";
        // val picks the message: 0 is the score, OMIKUJI, CHARA and ENEMY are fixed messages, and
        // any other value is treated as a character number for GetName.
        switch (val)
        {
            case 0://スコア+スクショ
                text += "\n" + score.ToString() + "点ゲット！";
                // A rank of 0 means none has been set, so the position is added only when setRank
                // stored a positive value.
                if (rank > 0)
                {
                    text += "現在" + rank.ToString() + "位！";
                }
                // CaptureScreenshot writes at the end of the frame, so the half-second wait lets
                // ss.png exist under persistentDataPath before its path is shared.
                Application.CaptureScreenshot("ss.png");
                yield return new WaitForSeconds(0.5f);
                texture_url = Application.persistentDataPath + "/ss.png";
                SocialConnector.Share(text, url, texture_url);
                break;
            case OMIKUJI://おみくじ
                text += "\n連打乱打の爽快脳トレナンバータッチ！\nチルノ「アタイみたいな天才はかかってらっしゃい！」";
                SocialConnector.Share(text, url);                 
                break;
            case CHARA://キャラが集まりました
                // Counts the characters recorded in the database, not the in-memory chara_list.
                text += "\n"+"「"+DataBaseManager.Instance.getCharaCount().ToString() + "」キャラ集まったよ！";
			Application.CaptureScreenshot("ss.png");
			yield return new WaitForSeconds (0.5f);
			texture_url = Application.persistentDataPath + "/ss.png";
                SocialConnector.Share(text, url, texture_url);
                break;
            case ENEMY://お化けが現れた！
			text +="\n連打乱打の爽快脳トレナンバータッチ！\nチルノ「アタイみたいな天才はかかってらっしゃい！」";
			Application.CaptureScreenshot("ss.png");
			yield return new WaitForSeconds (0.5f);
			texture_url = Application.persistentDataPath + "/ss.png";
                SocialConnector.Share(text,url,texture_url);
                break;
		 default://キャラゲットだよ！
                // val must be 1 to 100 here, since GetName reads name_list[val - 1].
                text += "\n"+"「"+CommonManager.Instance.GetName(val) + "」ゲット！";
			Application.CaptureScreenshot("ss.png");
			yield return new WaitForSeconds(0.5f);
			texture_url = Application.persistentDataPath + "/ss.png";
                SocialConnector.Share(text, url, texture_url);
                break;
        }
    }
    public void Review()
    {
        // Records the review flag in the Main table before opening URL.
        DataBaseManager.Instance.setData("REVIEW", 1);
        Application.OpenURL(URL);
    }
    public void Ranking()
    {
        RankingManager.Instance.ShowRanking();
    }
    public void CharaReset()
    {
        // Refills chara_list from the database, skipping the character set by setCharaNo, so call
        // setCharaNo first to exclude the current one.
        DataBaseManager.Instance.getCharaList(chara_list);
    }
    /// <summary>
    /// キャラリストからランダムで一個返す
    /// </summary>
    /// <returns>The chara.</returns>
    public KeyValuePair<int, int> getChara()
    {
        // Returns a uniformly random (number, level) pair; CharaReset must have added at least one
        // entry, since an empty list leaves index 0 out of range.
        return chara_list[Random.Range(0, chara_list.Count)];
    }
    public int getCharaCount()
    {
        return chara_list.Count;
    }
    /// <summary>
    /// Pairs of character number and whole level, refilled by CharaReset.
    /// </summary>
    List<KeyValuePair<int, int>> chara_list = new List<KeyValuePair<int, int>>();
    /// <summary>
    /// レベルから経験値を取得
    /// </summary>
    /// <returns>The level to exp.</returns>
    /// <param name="level">Level.</param>
    public int getLevelToExp(int level)
    {
        // Inverse of getLevel: level must be 2 to 51 to index the table. For example, level 3
        // gives exp_list[1] = 13, and getLevel(13) returns 3.
        return exp_list[level - 2];
    }
    /// <summary>
    /// 総経験値からレベルを取得
    /// </summary>
    /// <returns>The level.</returns>
    /// <param name="total_exp">Exp.</param>
    public float getLevel(int total_exp)
    {
        // Level starts at 1 and gains one for each threshold already reached; the fraction is
        // progress toward the next threshold.
        float level = 1;
        for (int i = 0; i < exp_list.Count; i++)
        {
            if (total_exp < exp_list[i])
            {
                // Below the first threshold there is no previous entry, so progress is measured
                // from 0; for example, a total of 2 gives 1 + 2/4 = 1.5.
                if (level == 1)
                {
                    level += (float)total_exp / (float)exp_list[i];
                }
                else
                {
                    // Progress between the two thresholds around total_exp; for example, a total
                    // of 8 between 4 and 13 gives 2 + 4/9, about 2.44.
                    level += ((float)total_exp - (float)exp_list[i - 1]) / ((float)exp_list[i] - (float)exp_list[i - 1]);
                }
                break;
            }
            level++;
        }
        // Totals at or above the last threshold (45525) end the loop at 51, and anything above 50
        // is reduced to exactly 50.
        if (level > 50)
        {
            level = 50;
        }
        return level;
    }
    public void setRank(int val)
    {
        rank = val;
    }
    public void setLevel(int no)
    {
    }
    /// <summary>
    /// バーを設定
    /// </summary>
    /// <param name="transform_bar">Transform bar.</param>
    /// <param name="max_size">Max size.</param>
    /// <param name="val">Value.</param>
    public void setBar(RectTransform transform_bar, int max_size, float val)
    {
        // Grows the width by val and caps it at max_size while keeping the height; for example,
        // width 80, val 30 and max 100 give 100. A negative val shrinks it.
        transform_bar.sizeDelta = new Vector2(Mathf.Min(max_size, transform_bar.sizeDelta.x + val), transform_bar.sizeDelta.y);
    }
    public void setBarPercent(RectTransform transform_bar, int max_size, float val)
    {
        // val is a fraction of max_size, so 200 × 0.25 gives a width of 50; the value is not
        // clamped.
        transform_bar.sizeDelta = new Vector2(max_size * val, transform_bar.sizeDelta.y);
    }
    private void Init()
    {
        // GetSprite searches these by name, so the resource folders must hold the tohosd_ and
        // tohoyk_ names it builds.
        sprites = Resources.LoadAll<Sprite>("Image/tohosd");
        string[] chara_list = {"博麗 霊夢", "霧雨 魔理沙", "ルーミア", "大妖精", "チルノ", "紅 美鈴", "小悪魔", "パチュリー・ノーレッジ", "十六夜 咲夜", "レミリア・スカーレット", "フランドール・スカーレット", "レティ・ホワイトロック", "橙", "アリス・マーガトロイド", "リリーホワイト", "リリカ・プリズムリバー", "メルラン・プリズムリバー", "ルナサ・プリズムリバー", "魂魄 妖夢", "西行寺 幽々子", "八雲 藍", "八雲 紫", "リグル・ナイトバグ", "ミスティア・ローレライ", "因幡 てゐ", "鈴仙・Ｕ・イナバ", "八意 永琳", "蓬莱山 輝夜", "上白沢 慧音", "藤原 妹紅", "伊吹 萃香", "メディスン・メランコリー", "射命丸 文", "風見 幽香", "小野塚 小町", "四季映姫・ヤマザナドゥ", "秋 静葉", "秋 穣子", "鍵山 雛", "河城 にとり", "犬走 椛", "東風谷 早苗", "八坂 神奈子", "洩矢 諏訪子", "永江 衣玖", "比那名居 天子", "キスメ", "黒谷 ヤマメ", "水橋 パルスィ", "星熊 勇儀", "古明地 さとり", "火焔猫 燐", "霊烏路 空", "古明地 こいし", "ナズーリン", "多々良 小傘", "雲居 一輪＆雲山", "村紗 水蜜", "寅丸 星", "聖 白蓮", "封獣 ぬえ"};
        // Cleared first so a repeated Init does not append a second copy; normal names go in first
        // so each sits at index number - 1.
        name_list.Clear();
        for (int i = 0; i < chara_list.Length; i++)
        {
            name_list.Add(chara_list[i]);
        }
        sprites_yukkuri = Resources.LoadAll<Sprite>("Image/tohoyk");
        string[] chara_list2 = {
            "ゆっくりれいむ",
            "ゆっくりまりさ",
            "ゆっくりこあくま",
            "ゆっくりれみりあ",
            "ゆっくりふらん",
            "ゆっくりれてぃ",
            "ゆっくりありす",
            "ゆっくりりりか",
            "ゆっくりめるらん",
            "ゆっくりるなさ",
            "ゆっくりようむ",
            "ゆっくりけーね",
            "ゆっくりけーね2",
            "ゆっくりめでぃすん",
            "ゆっくりあや",
            "ゆっくりゆうか",
            "ゆっくりしずは",
            "ゆっくりみのりこ",
            "ゆっくりにとり",
            "ゆっくりさなえ",
            "ゆっくりいく",
            "ゆっくりきすめ",
            "ゆっくりやまめ",
            "ゆっくりぱるすぃ",
            "ゆっくりこいし",
            "ゆっくりいちりん",
            "ゆっくりむらさ",
            "ゆっくりぬえ",
            "ゆっくりはたて",
            "ゆっくりせいが",
            "ゆっくりとじこ",
            "ゆっくりふと",
            "ゆっくりみこ",
            "ゆっくりまみぞう",
            "ゆっくりこーりん",
            "ゆっくりさにー",
            "ゆっくりるなちゃ",
            "ゆっくりすたー",
            "ゆっくりかせん"
        };
        for (int i = 0; i < chara_list2.Length; i++)
        {
            name_list.Add(chara_list2[i]);
        }
        // GetSprite returns sprite_enemy1 for OMIKUJI and sprite_enemy2 for CHARA.
        sprite_enemy1 = Resources.Load<Sprite>("Image/enemy1");
        sprite_enemy2 = Resources.Load<Sprite>("Image/enemy2");//おばけ
        // Resets the per-run state; rank is not reset here and keeps whatever setRank last stored.
        is_button = 0.0f;
        score = 0;
        present = 0;
        win_type = 0;
        chara_no = 0;
        count = 0;
        movie_count = 0;
    }
    public void setMovie()
    {
        movie_count++;
    }
    public bool getMovie()
    {
        return movie_count >= MAX_MOVIE;
    }
    public void setCount(int val)
    {
        count = val;
    }
    public int getCount()
    {
        return count;
    }
    public void setScore(int val)
    {
        score = val;
    }
    public int getScore()
    {
        return score;
    }
    public void setPresent(int val)
    {
        present = val;
    }
    public int getPresent()
    {
        return present;
    }
    public void setWinType(int val)
    {
        win_type = val;
    }
    public int getWinType()
    {
        return win_type;
    }
    public void setCharaNo(int val)
    {
        chara_no = val;
    }
    public int getCharaNo()
    {
        return chara_no;
    }
    /// <summary>
    /// ボタンが押されていないかチェック
    /// </summary>
    /// <returns><c>true</c> if this instance is button the specified val; otherwise, <c>false</c>.</returns>
    /// <param name="val">Value.</param>
    public bool IsButton(float val = 0.0f)
    {
        // While the lock runs, report busy without changing it; otherwise start a new lock of val
        // seconds and report free. With the default 0 nothing is locked, so a later call also
        // succeeds.
        if (is_button > 0.0f)
        {
            return true;
        }
        is_button = val;
        return false;
    }
    /// <summary>
    /// ボタン押下状態を解除
    /// </summary>
    public void NotButton()
    {
        // Ends the lock at once instead of waiting for Update to count it down.
        is_button = 0.0f;
    }
    /// <summary>
    /// Xの設定
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="x">The x coordinate.</param>
    public void SetX(GameObject obj, float x)
    {
        // Assigning a Vector2 sets the local z to 0.
        obj.transform.localPosition = new Vector2(x, obj.transform.localPosition.y);
    }
    /// <summary>
    /// Yの設定
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="y">The y coordinate.</param>
    public void SetY(GameObject obj, float y)
    {
        obj.transform.localPosition = new Vector2(obj.transform.localPosition.x, y);
    }
    public void SetXY(GameObject obj, float x, float y)
    {
        obj.transform.localPosition = new Vector2(x, y);
    }
    public void MoveToX(GameObject obj, float to_x, float time, float delay = 0.0f, bool linear = false)
    {
        // Targets local x only. The delay is added only when nonzero and linear easing only on
        // request; otherwise iTween's default ease applies.
        Hashtable hash = new Hashtable();
        hash.Add("x", to_x);
        hash.Add("time", time);
        hash.Add("isLocal", true);
        if (delay != 0.0f)
        {
            hash.Add("delay", delay);
        }
        if (linear)
        {
            hash.Add("EaseType", iTween.EaseType.linear);
        }
        iTween.MoveTo(obj, hash);
    }
    /// <summary>
    /// x移動（スタート地点を指定できる）
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="from_x">From x.</param>
    /// <param name="to_x">To x.</param>
    /// <param name="time">Time.</param>
    /// <param name="delay">Delay.</param>
    public void MoveFromToX(GameObject obj, float from_x, float to_x, float time, float delay = 0.0f)
    {
        // Places the object at from_x before the tween, so the move begins there even when a delay
        // is set.
        SetX(obj, from_x);
        MoveToX(obj, to_x, time, delay);
    }
    /// <summary>
    /// x移動（到着地点は現在位置）
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="from_x">From x.</param>
    /// <param name="time">Time.</param>
    /// <param name="delay">Delay.</param>
    public void MoveFromX(GameObject obj, float from_x, float time, float delay = 0.0f)
    {
        // The target is read before SetX moves the object, so it slides from from_x back to where
        // it was; for example, at x 0 with from_x -500 it enters from the left.
        float to_x = obj.transform.localPosition.x;
        SetX(obj, from_x);
        MoveToX(obj, to_x, time, delay);
    }
    /// <summary>
    /// y移動（スタート地点を指定できる）
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="from_y">From y.</param>
    /// <param name="to_y">To y.</param>
    /// <param name="time">Time.</param>
    /// <param name="delay">Delay.</param>
    public void MoveFromToY(GameObject obj, float from_y, float to_y, float time, float delay = 0.0f)
    {
        SetY(obj, from_y);
        MoveToY(obj, to_y, time, delay);
    }
    /// <summary>
    /// y移動（到着地点は現在位置）
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="from_y">From y.</param>
    /// <param name="time">Time.</param>
    /// <param name="delay">Delay.</param>
    public void MoveFromY(GameObject obj, float from_y, float time, float delay = 0.0f)
    {
        // Same as MoveFromX on y, with the default ease since no ease is passed on.
        float to_y = obj.transform.localPosition.y;
        SetY(obj, from_y);
        MoveToY(obj, to_y, time, delay);
    }
    /// <summary>
    /// y移動
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="to_y">The y coordinate.</param>
    /// <param name="time">Time.</param>
    /// <param name="delay">Delay.</param>
    public void MoveToY(GameObject obj, float to_y, float time, float delay = 0.0f,int ease=0)
    {
        Hashtable hash = new Hashtable();
        hash.Add("y", to_y);
        hash.Add("time", time);
        hash.Add("isLocal", true);
        if (delay != 0.0f)
        {
            hash.Add("delay", delay);
        }
        // An ease of 1 is linear, 2 is easeInOutBack, and any other value keeps iTween's default.
        if (ease==1)
        {
            hash.Add("EaseType", iTween.EaseType.linear);
        }
        else if (ease==2)
        {
            hash.Add("EaseType", iTween.EaseType.easeInOutBack);
        }
        iTween.MoveTo(obj, hash);
    }
    public void MoveToXY(GameObject obj, float to_x,float to_y, float time, float delay = 0.0f)
    {
        Hashtable hash = new Hashtable();
        hash.Add("x", to_x);
        hash.Add("y", to_y);
        hash.Add("time", time);
        hash.Add("isLocal", true);
        if (delay != 0.0f)
        {
            hash.Add("delay", delay);
        }
        iTween.MoveTo(obj, hash);
    }
    /// <summary>
    /// 右から左に移動
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="time">Time.</param>
    /// <param name="delay">Delay.</param>
    public void MoveRightToLeft(GameObject obj, float time, float delay = 0.0f)
    {
		// After delay, the first move enters over time / 3.5. The second waits two thirds of time
		// more and leaves to x = -1200 in the last third.
		CommonManager.Instance.MoveToX (obj, 0.0f, time / 3.5f, delay);
		// Example: with time 3 and delay 0, it enters between 0 and about 0.86 s, waits, then
		// leaves between 2 s and 3 s, so the whole run ends at delay + time.
		CommonManager.Instance.MoveToX (obj, -1200.0f, time / 3.0f, delay + time * 2.0f / 3.0f);
    }
    public void ScaleTo(GameObject obj, float to_scale, float time, float delay = 0.0f)
    {
        // Scales x and y alike with easeOutBack, so the object briefly overshoots to_scale before
        // settling.
        iTween.ScaleTo(obj, iTween.Hash("x", to_scale, "y", to_scale, "time", time, "delay", delay, "isLocal", true, "EaseType", iTween.EaseType.easeOutBack));
    }
    /// <summary>
    /// 拡大
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="from_scale">From scale.</param>
    /// <param name="to_scale">To scale.</param>
    /// <param name="time">Time.</param>
    /// <param name="delay">Delay.</param>
    public void ScaleFromTo(GameObject obj, float from_scale, float to_scale, float time, float delay = 0.0f)
    {
        // Sets the start scale at once, so the object shows from_scale during any delay.
        obj.transform.localScale = new Vector2(from_scale, from_scale);
        ScaleTo(obj, to_scale, time, delay);
    }
    /// <summary>
    /// 縮小して消す
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="time">Time.</param>
    /// <param name="delay">Delay.</param>
    public void ScaleDown(GameObject obj, float time, float delay = 0.0f)
    {
        iTween.ScaleTo(obj, iTween.Hash("x", 0.0f, "y", 0.0f, "time", time, "delay", delay, "isLocal", true));
    }
    /// <summary>
    /// ボタンを押した時の挙動
    /// </summary>
    /// <param name="obj">Object.</param>
    public void ScaleButton(GameObject obj, float time = 0.2f)
    {
        // Two chained tweens: the object grows to 1.1 over time, then, delayed by time, settles
        // back to 1.0 over 0.1 s; with the default of 0.2 a press takes 0.3 s.
        CommonManager.Instance.ScaleTo(obj, 1.1f, time, 0.0f);
        CommonManager.Instance.ScaleTo(obj, 1.0f, 0.1f, time);
    }
    /// <summary>
    /// オブジェクトをガタガタさせる
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="val">Value.</param>
    /// <param name="time">Time.</param>
    public void Shake(GameObject obj, float val, float time)
    {
        iTween.ShakePosition(obj, iTween.Hash("x", val, "y", val, "time", time));
    }
    /// <summary>
    /// y回転
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="from_rotate">From rotate.</param>
    /// <param name="to_rotate">To rotate.</param>
    /// <param name="time">Time.</param>
    public void RotateY(GameObject obj, float from_rotate, float to_rotate, float time)
    {
        // Snaps to from_rotate before tweening so the turn always starts there; any x and z
        // rotation is replaced by 0.
        obj.transform.rotation = Quaternion.Euler(0, from_rotate, 0);
        iTween.RotateTo(obj, iTween.Hash("y", to_rotate, "time", time, "isLocal", true, "EaseType", iTween.EaseType.linear));
    }
    /// <summary>
    /// z回転
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="from_rotate">From rotate.</param>
    /// <param name="to_rotate">To rotate.</param>
    /// <param name="time">Time.</param>
    public void RotateZ(GameObject obj, float from_rotate, float to_rotate, float time)
    {
        // Resets x and y rotation to 0 and starts from from_rotate about z.
        obj.transform.rotation = Quaternion.Euler(0, 0, from_rotate);
        iTween.RotateTo(obj, iTween.Hash("z", to_rotate, "time", time, "isLocal", true, "EaseType", iTween.EaseType.linear));
    }
    /// <summary>
    /// 指定時間後にActive設定する
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="active">If set to <c>true</c> active.</param>
    /// <param name="time">Time.</param>
    public void SetActive(GameObject obj, bool active, float time)
    {
        // Runs as a coroutine on this persistent manager, so the caller need not stay active for
        // the delay.
        StartCoroutine(SetActiveCoroutine(obj, active, time));
    }
    private IEnumerator SetActiveCoroutine(GameObject obj, bool active, float time)
    {
        yield return new WaitForSeconds(time);
        // Stops any running tweens on obj first so they do not keep acting on it after the switch.
        iTween.Stop(obj);
        obj.SetActive(active);
    }
    /// <summary>
    /// ローカルポジションを設定
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public void SetLocalPosition(GameObject obj, float x, float y)
    {
        obj.transform.localPosition = new Vector2(x, y);
    }
    public void SetLocalPositionPlusX(GameObject obj, float x)
    {
        // Offsets the current local x; for example, 100 plus 20 gives 120.
        SetLocalPosition(obj, obj.transform.localPosition.x + x, obj.transform.localPosition.y);
    }
    public void SetLocalPositionPlusY(GameObject obj, float y)
    {
        SetLocalPosition(obj, obj.transform.localPosition.x, obj.transform.localPosition.y + y);
    }
    /// <summary>
    /// オブジェクトをジャンプさせる
    /// </summary>
    /// <param name="obj">Object.</param>
    public void Jump(GameObject obj)
    {
        // The base height is read once so the fall returns exactly there. The object squashes to
        // 1.2 by 0.8 from 0 to 0.2 s, rises 40 from 0.2 to 0.7 s and falls from 0.7 to 0.9 s,
        // while its scale returns to 1 between 0.2 and 0.4 s.
        float y = obj.transform.localPosition.y;
        iTween.ScaleTo(obj, iTween.Hash("y", 0.8f, "x", 1.2f, "time", 0.2, "isLocal", true, "EaseType", iTween.EaseType.easeOutBack));
        MoveToY(obj, y + 40f, 0.5f, 0.2f);
        MoveToY(obj, y, 0.2f, 0.7f);
        iTween.ScaleTo(obj, iTween.Hash("y", 1.0f, "x", 1.0f, "time", 0.2f, "delay", 0.2f, "isLocal", true, "EaseType", iTween.EaseType.easeOutBack));
    }
    /// <summary>
    /// オブジェクトをループで拡大縮小する
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="val">Value.</param>
    public void ScaleLoop(GameObject obj, float val = 1.1f)
    {
        // Ping-pongs between the current scale and val every 0.6 s and repeats until stopped, for
        // example by the iTween.Stop in SetActiveCoroutine.
        iTween.ScaleTo(obj, iTween.Hash("x", val, "y", val, "time", 0.6f, "isLocal", true, "LoopType", iTween.LoopType.pingPong));
    }
    /// <summary>
    /// オブジェクトをループで回転する
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="re">If set to <c>true</c> re.</param>
    public void RotateLoop(GameObject obj, bool re = false)
    {
        // re chooses the starting side: the object snaps to one side at ±4° and ping-pongs to the
        // other over 2 s.
        if (re)
        {
            obj.transform.localRotation = Quaternion.Euler(0, 0, 4.0f);
            iTween.RotateTo(obj, iTween.Hash("z", -4, "time", 2.0f, "isLocal", true, "EaseType", iTween.EaseType.linear, "LoopType", iTween.LoopType.pingPong));
        }
        else
        {
            obj.transform.localRotation = Quaternion.Euler(0, 0, -4.0f);
            iTween.RotateTo(obj, iTween.Hash("z", 4, "time", 2.0f, "isLocal", true, "EaseType", iTween.EaseType.linear, "LoopType", iTween.LoopType.pingPong));
        }
    }
    /// <summary>
    /// オブジェクトをループで移動する
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="dir">Dir.</param>
    /// <param name="val">Value.</param>
    public void MoveLoop(GameObject obj, int dir = 1, float val = 0.4f)
    {
        int x = 0;
        int y = 0;
        // Each direction first places the object at a fixed start, then loops 30 units: UP goes
        // from y 100 to 70, LEFT from x -30 to 0, DOWN from y 50 to 80 and RIGHT from x 30 to 0.
        // Any other value keeps both offsets at 0.
        switch (dir)
        {
            case UP:
                SetY(obj, 100);
                y = -30;
                break;
            case LEFT:
                SetX(obj, -30);
                x = 30;
                break;
            case DOWN:
                SetY(obj, 50);
                y = 30;
                break;
            case RIGHT:
                SetX(obj, 30);
                x = -30;
                break;
        }
        iTween.MoveTo(obj, iTween.Hash("x", obj.transform.localPosition.x + x, "y", obj.transform.localPosition.y + y, "time", val, "isLocal", true, "loopType", iTween.LoopType.pingPong));
    }
    /// <summary>
    /// ランダム（num/all）
    /// </summary>
    /// <returns><c>true</c> if this instance get random the specified num all; otherwise, <c>false</c>.</returns>
    /// <param name="num">Number.</param>
    /// <param name="all">All.</param>
    public bool GetRandom(int num, int all)
    {
        // The integer Random.Range excludes all, giving 0 to all - 1, so the chance is num in all;
        // for example, (1, 3) is true only on 0. A num of all or more is always true, and 0 or
        // less is never true.
        if (Random.Range(0, all) <= num-1)
            return true;
        return false;
    }
    /// <summary>
    /// ランダム（-）
    /// </summary>
    /// <returns>The random range.</returns>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    /// <param name="not">Not.</param>
    public int GetRandomRange(int start, int end, int not = -1)
    {
        int ret = start;
        // When not lies inside the inclusive range, draw one fewer value and shift those at or
        // above not up by one. For example, (1, 5, 3) draws 1 to 4 and turns 3 and 4 into 4 and 5,
        // giving 1, 2, 4 or 5 uniformly.
        if (start <= not && not <= end)
        {
            ret = Random.Range(start, end);
            if (ret >= not)
            {
                ret++;
            }
        }
        else
        {
            // Otherwise the end is inclusive, hence end + 1; with the default not of -1 this
            // branch runs unless the range contains -1.
            ret = Random.Range(start, end+1);
        }
        return ret;
    }
    /// <summary>
    /// タッチした位置の2Dコライダーを返す
    /// </summary>
    /// <returns>The touch collider2 d.</returns>
    /// <param name="touch_x">Touch x.</param>
    /// <param name="touch_y">Touch y.</param>
    public Collider2D getTouchCollider2D(float touch_x, float touch_y)
    {
        // Converts the screen point through the main camera and returns a collider overlapping
        // that world point, or null if there is none.
        var p1 = Camera.main.ScreenToWorldPoint(new Vector2(touch_x, touch_y));
        return Physics2D.OverlapPoint(p1);
    }
    /// <summary>
    /// スプライトを取得する
    /// </summary>
    /// <returns>The sprite.</returns>
    /// <param name="no">No.</param>
    public Sprite GetSprite(int no)
    {
        // OMIKUJI and CHARA are tested before the range checks, which would otherwise catch them
        // because they are below MAX_NORMAL_CHARA.
        if (no == OMIKUJI)
        {
            return sprite_enemy1;
        }
        else if (no == CHARA)
        {
            return sprite_enemy2;
        }
        else if (no <= MAX_NORMAL_CHARA)
        {
            // Normal numbers map to sprite names offset by 2, so no 1 gives "tohosd_3"; Array.Find
            // yields null when no sprite has that name.
            return System.Array.Find(sprites, (Sprite sprite) => sprite.name.Equals("tohosd_" + (no + 2).ToString()));
        }
        else if(no <= MAX_CHARA)
        {
            // Numbers 62 to 100 map to tohoyk_0 through tohoyk_38.
            return System.Array.Find(sprites_yukkuri, (Sprite sprite) => sprite.name.Equals("tohoyk_" + (no - MAX_NORMAL_CHARA - 1).ToString()));
        }
        return null;
    }
    /// <summary>
    /// 名前を取得
    /// </summary>
    /// <returns>The name.</returns>
    /// <param name="no">No.</param>
    public string GetName(int no)
    {
        // Numbers are 1-based: no 1 is the first normal name and 62 the first of the second set.
        return name_list[no - 1];
    }
    /// <summary>
    /// プレハブ取得
    /// </summary>
    /// <returns>The prefab.</returns>
    /// <param name="prefabPath">Prefab path.</param>
    /// <param name="position">Position.</param>
    /// <param name="del_time">Del time.</param>
    public GameObject GetPrefab(string prefabPath, Vector3 position, float del_time = 0.0f)
    {
        // Takes an instance from the pool at position with no rotation. A nonzero del_time
        // schedules its return to the pool, while 0 leaves the release to the caller.
        var go = PrefabPoolManager.Instance.GetPrefab(prefabPath, position, Quaternion.identity);
        if (del_time != 0.0f)
        {
            StartCoroutine(ReleasePrefabCoroutine(go, del_time));
        }
        return go;
    }
    /// <summary>
    /// プレハブ削除
    /// </summary>
    /// <param name="ins">Instance.</param>
    /// <param name="del_time">Del time.</param>
    public void ReleasePrefab(GameObject ins, float del_time = 0.0f)
    {
        StartCoroutine(ReleasePrefabCoroutine(ins, del_time));
    }
    private IEnumerator ReleasePrefabCoroutine(GameObject ins, float del_time = 0.0f)
    {
        yield return new WaitForSeconds(del_time);
        PrefabPoolManager.Instance.ReleasePrefab(ins);
    }
    /// <summary>
    /// Set by InputOk and cleared by WaitInputOk after it resumes, so each wait needs a fresh
    /// InputOk.
    /// </summary>
    private bool is_input_ok = false;
    public IEnumerator WaitInputOk()
    {
        // Checks once per frame until InputOk is called, then holds a further 0.5 s before
        // clearing the flag.
        while (!is_input_ok)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        is_input_ok = false;
    }
    public void InputOk()
    {
        is_input_ok = true;
    }
    void Update()
    {
        // While locked, Update only counts down, and the Escape check below runs only once the
        // lock has reached 0.
        if (is_button > 0.0f)
        {
            is_button -= Time.deltaTime;
            if (is_button < 0.0f)
            {
                is_button = 0.0f;
            }
        }
        else if (Input.GetKey (KeyCode.Escape)) {
			// Outside the title scene, Escape locks input for 1 s so that holding the key triggers
			// one load, then fades to the title over 0.2 s; on the title it does nothing.
			if (Application.loadedLevelName != "title") {
	            is_button = 1.0f;
	            FadeManager.Instance.LoadLevel("title", 0.2f);//ゲーム終了はだめげ
			}
        }
        //クリックエフェクト
        for (int i = 0; i < Input.touchCount; i++)
        {
            // Only touches that began this frame spawn the tap effect, which is placed at z 0 and
            // returned to the pool after 2 s.
            if (Input.touches[i].phase == TouchPhase.Began)
            {
                var p1 = Camera.main.ScreenToWorldPoint(Input.touches[i].position);
                GetPrefab("Prefab/effect_tap", new Vector3(p1.x, p1.y, 0), 2.0f);
            }
        }
    }
}
