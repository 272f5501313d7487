/*
 * Runs one play session of a number-tapping game: sixteen PlayerScript slots in a grid, a life
 * gauge that drains every frame, a per-tap score that decays over time, and the hand-off to
 * ranking, saved data and the result scene when the session ends. Start calls Init, which builds
 * the grid and starts ReadyFirst; that coroutine plays the cut-in, then SetReady places the first
 * numbers and the state becomes TYPE_PLAY. From then on Update drains the gauge, decays score_time
 * and routes touches to Tap, whose outcome feeds AddScore, UpdateBar, UpdateExp and the spawning
 * helpers. The round state in count, count_max and score_limit_time is shared by all of these.
 * When the gauge reaches zero, GameOver starts and switches to TYPE_CLEAR, which stops both gauge
 * changes and input.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayGUI : MonoBehaviour
{
    Text text_time = null;

    /// <summary>
    /// TYPE_READY covers the cut-in before play. Update drains the gauge and reads input only in
    /// TYPE_PLAY. OnStop toggles TYPE_STOP for pause. GameOver sets TYPE_CLEAR once, and that state
    /// blocks UpdateBar and any second GameOver.
    /// </summary>
    enum eGameType { TYPE_NONE, TYPE_READY, TYPE_PLAY, TYPE_STOP, TYPE_CLEAR };
    eGameType game_type = eGameType.TYPE_NONE;

    /// <summary>
    /// Full value of one correct tap in the current round. It starts at START_SCORE and grows by
    /// 100 per cleared round. It also sets the grade thresholds in AddScore and the decay speed of
    /// score_time.
    /// </summary>
    float score_limit_time = 0;
    /// <summary>
    /// Value the next correct tap is worth. AddScore and the start of play reset it to
    /// score_limit_time, then Update lowers it by score_limit_time/5 per second down to MIN_SCORE,
    /// so it bottoms out after about five seconds.
    /// </summary>
    float score_time = 0;
	/// <summary>
	/// Seconds left on the miss cooldown. A miss sets it to 1 and Update counts it down; further
	/// misses are ignored while it is above zero, and correct or omikuji taps clear it.
	/// </summary>
	float miss_time = 0;

    int score = 0;
    /// <summary>
    /// Omikuji progress in percent, raised by 5 per collected omikuji. At 100 or more no further
    /// omikuji spawn, because is_present then stays set.
    /// </summary>
    int present = 0;
    /// <summary>
    /// True while an omikuji is on the board, or once present has reached 100; setRandom spawns one
    /// only when this is false.
    /// </summary>
    bool is_present = false;
    /// <summary>
    /// True while a bonus character is on the board; only Update clears it, and only when it awards
    /// that character's bonus.
    /// </summary>
    bool is_chara = false;

    GameObject canvas = null;
    GameObject button_title = null;
    GameObject button_retry = null;
    GameObject button_stop = null;
    Image image_fill;
    Slider slider_script = null;
    GameObject image_cutin = null;
    GameObject image_name = null;

    GameObject image_start = null;
    GameObject image_end = null;
    GameObject image_player_parent = null;
    GameObject image_player = null;
    GameObject image_present = null;

    Text text_score = null;
    Text text_present = null;
    Text text_start = null;
    Text text_end = null;
    Text text_last_no = null;
    Image image_start2 = null;
    Image image_end2 = null;

    GameObject text_timeup = null;

    /// <summary>
    /// Next number the player must tap. SetReady resets it to START_COUNT, and NextCount advances
    /// it after each correct tap below count_max.
    /// </summary>
    int count = 0;
    /// <summary>
    /// Highest number in the current round, and so how many numbers the round has. It is
    /// incremented on each round clear, before SetReady runs again.
    /// </summary>
    int count_max = 1;
    const int START_COUNT = 1;
    const int PLUS_COUNT  = 1;
    /// <summary>
    /// Size of the slot grid built in Init. OnStop and setRandomChara index chara_list up to this
    /// value, so the list must already hold that many entries.
    /// </summary>
    const int MAX_CHARA_COUNT = 16;

    const int START_SCORE = 100;
    const int PLUS_SCORE = 100;
    /// <summary>
    /// Floor for score_time. It is also the divisor for the end-of-game bonus and the base of the
    /// bonus-character spawn odds in setRandom.
    /// </summary>
    const int MIN_SCORE = 10;

    /// <summary>
    /// Experience of the selected character. Init loads it, UpdateExp adds one per correct tap, and
    /// GameOver writes it back.
    /// </summary>
    int exp = 0;
    int level = 0;
    Text text_level = null;
    RectTransform transform_exp = null;

    List<PlayerScript> chara_list = new List<PlayerScript>();
    GameObject player_prefab = null;
    /// <summary>
    /// Bonus character currently being dragged. Tap sets it on a CHARA result, and Update resolves
    /// and clears it on the next mouse-button release.
    /// </summary>
    GameObject chara = null;

    /// <summary>
    /// Codes passed to UpdateBar to choose a gauge change; UpdateBar casts its float argument back
    /// to int to switch on them.
    /// </summary>
    const int GAUGE_ONE_HEAL = 0;
    const int GAUGE_CHARA_HEAL = 1;
    const int GAUGE_HEAL = 2;
    const int GAUGE_MISS = 3;
    const int GAUGE_NORMAL= 4;
    /// <summary>
    /// Gauge fill colours. UpdateBar blends from BAR1 when the gauge is full to BAR2 at half, and
    /// goes past BAR2 below half.
    /// </summary>
    Color BAR1 = new Color(0.0f, 1.0f, 0.0f);
    Color BAR2 = new Color(0.8f, 0.8f, 0.0f);
    Color BAR3 = new Color(0.8f,0.0f,0.0f);

    public void OnPlay()
    {
        // The press is ignored when CommonManager.IsButton returns true; each button handler here
        // opens with this guard, each with its own argument.
        if (CommonManager.Instance.IsButton(0.2f))
        {
            return;
        }
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);

        FadeManager.Instance.LoadLevel("play", 0.2f);
    }

    public void OnTitle()
    {
        if (CommonManager.Instance.IsButton(0.2f))
        {
            return;
        }
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
        FadeManager.Instance.LoadLevel("title", 0.2f);
    }

    /// <summary>
    /// Toggles pause between TYPE_PLAY and TYPE_STOP, and does nothing in any other state. While
    /// paused, Update returns early, so gauge drain, score decay and input all freeze.
    /// </summary>
    public void OnStop()
    {
        if (CommonManager.Instance.IsButton(0.5f))
        {
            return;
        }
        if (game_type == eGameType.TYPE_PLAY)
        {
            for (int i = 0; i < MAX_CHARA_COUNT; ++i)
            {
                if (chara_list[i].getType() == CommonManager.TAP) //キャラ連れてると何もできない
                {
                    return;
                }
            }

            // Hides each occupied slot for the pause. The resume branch below uses the same
            // getType check to find those slots and re-activate them.
            for (int i = 0; i < MAX_CHARA_COUNT; ++i)
            {
                if (chara_list[i].getType() != CommonManager.NONE)
                {
                    chara_list[i].gameObject.SetActive(false);
                }
            }
            game_type = eGameType.TYPE_STOP;
            // The button sprite swaps to the resume image while paused, and back to the pause
            // image on resume.
            button_stop.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Buttons_Next");
            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
            SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_OYASUMI);
        }
        else if (game_type == eGameType.TYPE_STOP)
        {
            game_type = eGameType.TYPE_PLAY;
            button_stop.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Buttons_Pause");
            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
            for (int i = 0; i < MAX_CHARA_COUNT; ++i)
            {
                if (chara_list[i].getType() != CommonManager.NONE)
                {
                    chara_list[i].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// GameOver shows the name dialog and then waits on CommonManager.WaitInputOk before it reads
    /// the entered name.
    /// </summary>
    public void OnNameOk()
    {
        if (CommonManager.Instance.IsButton(0))
        {
            return;
        }
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
        CommonManager.Instance.InputOk();
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Resets all round state, finds the scene objects by name, builds the 16-slot grid and starts
    /// ReadyFirst. Every name passed to GameObject.Find must exist in the scene; otherwise the
    /// GetComponent or SetActive call that follows throws.
    /// </summary>
    public void Init()
    {
        AdfuriManager.Instance.HideBannerAd();
        AdmobManager.Instance.HideBannerAd();

        SoundManager.Instance.StopBGM();
        game_type = eGameType.TYPE_READY;
        count = START_COUNT;
        score = 0;
        present = 0;
        is_present = false;
        is_chara = false;
        chara = null;

        button_title = GameObject.Find("ButtonTitle");
        // The title and retry buttons slide in from off-screen, left and right.
        CommonManager.Instance.MoveFromX(button_title, -1000, 0.3f, 1.5f);
        
        button_retry = GameObject.Find("ButtonRetry");
        CommonManager.Instance.MoveFromX(button_retry, 1000, 0.3f, 1.5f);

        button_stop = GameObject.Find("ButtonStop");
        canvas = GameObject.Find("Canvas");

        chara_list.Clear();
        player_prefab = Resources.Load<GameObject>("Prefab/Player");
        for (int i = 0; i < MAX_CHARA_COUNT; i++)
        {
            GameObject game_object = Instantiate(player_prefab);
            game_object.transform.SetParent(canvas.transform, false);
            // Four columns 266 apart and four rows 260 apart. For example, i = 5 gives column 1,
            // row 1, at (-134, -220).
            game_object.transform.localPosition = new Vector2(-400 + 266 * (i % 4), 40 - 260 * (i / 4));
            // Slots are named "1" to "16". ScoreFx parses this name with int.Parse, so the names
            // must stay numeric.
            game_object.name = (i+1).ToString();
            PlayerScript script = game_object.GetComponent<PlayerScript>();
            chara_list.Add(script);
        }

        score_limit_time = START_SCORE;
        image_fill = GameObject.Find("Fill").GetComponent<Image>();
        slider_script = GameObject.Find("SliderLife").GetComponent<Slider>();
        // ReadyFirst then animates the gauge from 0 to 1 through UpdateGauge.
        slider_script.value = 1;

        image_name = GameObject.Find("ImageName");
        image_name.SetActive(false);

        text_timeup = GameObject.Find("TextTimeup");
        text_timeup.SetActive(false);

        text_score = GameObject.Find("TextScore").GetComponent<Text>();
        text_score.text = 0.ToString();

        text_present = GameObject.Find("TextPresent").GetComponent<Text>();
        text_present.text = 0.ToString() +"%";

        image_start = GameObject.Find("ImageStart");
        text_start = GameObject.Find("TextStart").GetComponent<Text>();
        text_start.text = START_COUNT.ToString();
        image_start2 = GameObject.Find("ImageStart2").GetComponent<Image>();
        image_start2.color = new Color(1, 1, 1, 0);


        image_end2 = GameObject.Find("ImageEnd2").GetComponent<Image>();
        image_end2.color = new Color(1, 1, 1, 0);
        image_end = GameObject.Find("ImageEnd");
        text_end = GameObject.Find("TextEnd").GetComponent<Text>();
        text_end.text = START_COUNT.ToString();

        // A stored number of 0 means no character has been chosen, so a random one is picked and
        // set on CommonManager for the session.
        int no = DataBaseManager.Instance.getData("NO");
        if (no == 0)
        {
            no = DataBaseManager.Instance.getCharaRandom(0);
        }
        CommonManager.Instance.setCharaNo(no);

        image_present = GameObject.Find("ImagePresent");

        image_player_parent = GameObject.Find("ImagePlayerParent");
        CommonManager.Instance.SetX(image_player_parent, -400);
        image_player = GameObject.Find("ImagePlayer");
        image_player.GetComponent<Image>().sprite = CommonManager.Instance.GetSprite(CommonManager.Instance.getCharaNo());
        CommonManager.Instance.RotateLoop(image_player, false);

        transform_exp = GameObject.Find("ImageExpBar").GetComponent<RectTransform>();
        exp = DataBaseManager.Instance.getCharaExp(CommonManager.Instance.getCharaNo());
        // getLevel returns a float whose integer part is the level and whose fraction is the
        // progress toward the next level. For example, 12.4 shows Lv.12 with the bar 40% full; 50
        // and above shows MAX with a full bar.
        float level_f = CommonManager.Instance.getLevel(exp);
        level = (int)level_f;
        text_level = GameObject.Find("TextLevel").GetComponent<Text>();
        if (level >=50)
        {
            CommonManager.Instance.setBarPercent(transform_exp, 190, 1);
            text_level.text = "Lv.MAX";
        }
        else
        {
            CommonManager.Instance.setBarPercent(transform_exp, 190, level_f - level);
            text_level.text ="Lv."+ level.ToString();
        }

        text_last_no = GameObject.Find("TextLastNo").GetComponent<Text>();
        text_last_no.gameObject.SetActive(false);

        // The cut-in image is given the same sprite as the player image.
        image_cutin = GameObject.Find("ImageCutin");
        (image_cutin.transform.FindChild("Image")).GetComponent<Image>().sprite = image_player.GetComponent<Image>().sprite;

        CommonManager.Instance.CharaReset();
        // ReadyFirst switches to TYPE_PLAY only after 1.5 seconds; until then Update ignores all
        // input.
        StartCoroutine(ReadyFirst());
        TextManager.Instance.Init();
    }

    /// <summary>
    /// iTween onUpdate callback that fades the round-number text. iTween calls it by name from the
    /// ValueTo in SetReady, so renaming it breaks the fade.
    /// </summary>
    public void UpdateAlpha(float val)
    {
        text_last_no.color = new Color(1, 1, 1, val);
    }

    /// <summary>
    /// onUpdate callback, called by name, for the flash behind the next-number display in Tap.
    /// </summary>
    public void UpdateImageStart2(float val)
    {
        image_start2.color = new Color(1, 1, 1, val);
    }

    /// <summary>
    /// onUpdate callback, called by name, for the flash behind the target number in SetReady.
    /// </summary>
    public void UpdateImageEnd2(float val)
    {
        image_end2.color = new Color(1, 1, 1, val);
    }

    /// <summary>
    /// Starts a round of count_max numbers. It shows the target, plays the round-start effects,
    /// then one frame later resets count and places numbers 1 to 5 (fewer if count_max is smaller)
    /// at 0.1-second intervals. Tap places later numbers one at a time, so at most five numbers are
    /// showing at once.
    /// </summary>
    IEnumerator SetReady()
    {
        CommonManager.Instance.Shake(Camera.main.gameObject, 0.1f, 0.2f);

        text_last_no.gameObject.SetActive(true);
        text_last_no.color = new Color(1, 1, 1, 1);

        text_last_no.text = count_max.ToString();
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.5f, "to", 0f, "time", 0.2f, "delay", 0.2f, "onUpdate", "UpdateAlpha"));
        CommonManager.Instance.ScaleFromTo(text_last_no.gameObject, 2, 2.7f, 0.4f, 0);
        CommonManager.Instance.GetPrefab("Prefab/effect_last_no", text_last_no.transform.position, 5);

        //ImagePlayer 
        iTween.Stop(image_player);
        CommonManager.Instance.MoveFromToX(image_player_parent, -400, 0, 0.2f, 0);

        //ImageStart
        CommonManager.Instance.ScaleButton(image_start, 0.2f);
        text_start.text = (START_COUNT).ToString();
        CommonManager.Instance.GetPrefab("Prefab/effect_app", new Vector2(image_start.transform.position.x, image_start.transform.position.y - 0.8f), 2f);

        //playerジャンプ
        if (count_max != START_COUNT)
        {
            // Skipped on the first round, while count_max still equals START_COUNT.
            CommonManager.Instance.Jump(image_player);
        }

        //ImageEnd
        CommonManager.Instance.ScaleButton(image_end, 0.2f);
        image_end2.transform.localScale = Vector2.one;
        CommonManager.Instance.ScaleTo(image_end2.gameObject, 1.5f, 0.3f, 0);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.3f, "onUpdate", "UpdateImageEnd2"));

        text_end.text = count_max.ToString();
        yield return null;
        CommonManager.Instance.RotateLoop(image_player, false);
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_FON);
        count = START_COUNT;
        miss_time = 0;
        // For count_max = 3, numbers 1, 2 and 3 are placed and then the loop breaks;
        // setRandomChara would also refuse anything above count_max.
        for (int i = 0; i < 5; ++i)
        {
            yield return new WaitForSeconds(0.1f);
            setRandomChara(i+1);
            if (i+1 >= count_max)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Opening sequence. It fills the gauge from 0 to 1 over one second and runs CutIn alongside.
    /// After 1.5 seconds it starts the first round and switches to TYPE_PLAY with score_time at
    /// full value.
    /// </summary>
    IEnumerator ReadyFirst()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "onUpdate", "UpdateGauge"));
        StartCoroutine(CutIn());

        yield return new WaitForSeconds(1.5f);

        StartCoroutine(SetReady());

        //ゲームStart
        game_type = eGameType.TYPE_PLAY;
        score_time = score_limit_time;

        SoundManager.Instance.PlayBGM(SoundManager.TYPE_BGM_PLAY);
        button_title.SetActive(true);
        button_retry.SetActive(true);
        SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_GO);
    }

    void NextCount()
    {
        count++;
    }

    /// <summary>
    /// Number to place after a correct tap: five above the one just tapped. Tap calls this before
    /// NextCount, which keeps five upcoming numbers on the board.
    /// </summary>
    int getNextCount()
    {
        return count + 5;
    }

    /// <summary>
    /// Called after each correct tap to maybe spawn one omikuji and one bonus character, each only
    /// when none is already out. The GetRandom argument grows with present for the omikuji (present
    /// 0 gives 5, present 50 gives 34). For the character it shrinks as getCharaCount grows (50
    /// gives 15, 100 gives 10).
    /// </summary>
    void setRandom()
    {
        if (!is_present && CommonManager.Instance.GetRandom(1, (int)(present / 1.7f + 5f)))
        {
            is_present = true;
            setRandomChara(CommonManager.OMIKUJI);
        }
        if (!is_chara && CommonManager.Instance.GetRandom(1, (int)(MIN_SCORE + (100 - CommonManager.Instance.getCharaCount()) * MIN_SCORE / 100)) && CommonManager.Instance.getCharaCount() > 0)
        {
            is_chara = true;
            setRandomChara(CommonManager.CHARA);
        }
    }

    /// <summary>
    /// Puts the value next into a random empty slot by retrying random indices, and returns false
    /// only when next is above count_max. After more than 100 tries without finding an empty slot,
    /// it logs and returns true without placing anything.
    /// </summary>
    bool setRandomChara(int next)
    {
        if (next > count_max)
        {
            return false;
        }
        // This local count hides the count field and only counts attempts.
        int count = 0;
        while (true)
        {
            count++;
            int no = Random.Range(0, MAX_CHARA_COUNT);
            if (chara_list[no].getType() == CommonManager.NONE)
            {
                chara_list[no].setData(next);
                return true;
            }
            if (count > 100)
            {
                Debug.Log("100ijou");
                return true;
            }
        }
    }

    public float getScore()
    {
        return score;
    }

	/// <summary>
	/// Shows and schedules a score gain, then resets score_time to full. Type 0 is a normal tap,
	/// graded by how much of score_limit_time is left. Types 1 and up are dragged-character
	/// bonuses. Negative types are the round-clear bonus (-1) and the end-of-game bonus (-2).
	/// </summary>
	public void AddScore(int val, float score_x, float score_y, int type = 0)
	{
        if (type == 0)
        {
            string word = string.Empty;
            Color color = new Color(0.5f, 0.6f, 0.6f);
            // Thresholds are fractions of the full value. With score_limit_time 100 decaying 20
            // per second, Perfect needs above 95 (tapped within 0.25 s), Excellent above 90, Great
            // above 80 and Good above 60 (within 2 s).
            if (score_limit_time * 0.95f < val)
            {
                word = "<size=50>Perfect!</size>\n";
                color = new Color(0.9f, 0.6f, 0.2f);
                SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_TAP5);
            }
            else if (score_limit_time * 0.9f < val)
            {
                word = "<size=50>Excellent!</size>\n";
                color = new Color(0.4f, 0.7f, 0.8f);
                SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_TAP4);
            }
            else if (score_limit_time * 0.8f < val)
            {
                word = "<size=50>Great!</size>\n";
                color = new Color(0.7f, 0.5f, 0.7f);
                SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_TAP3);
            }
            else if (score_limit_time * 0.6f < val)
            {
                word = "<size=50>Good</size>\n";
                color = new Color(0.2f, 0.7f, 0.2f);
                SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_TAP2);
            }
            else
            {
                SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_TAP);
            }

            TextManager.Instance.setText(new Vector2(score_x, score_y), word +val.ToString("0"), 80, color, true, TextManager.eTextType.TYPE_UP);
            StartCoroutine(ScoreCoroutine(val, type));
        }
        else if (type >= 1)//ボーナス
        {
            // The bonus rises by 20% per level and is split into 1 + type/5 equal popups. For
            // example, val 100 at type 5 becomes 200, shown as 2 staggered popups of 100.
            float percent = 1 + type*0.2f;
            val = (int)(val * percent);
            int count = 1 + type / 5;
            val = (int)(val/count);
            for (int i = 1; i <= count; ++i)
            {
                StartCoroutine(ScoreCoroutine(val, type, score_x, score_y, i));
            }
        }
        else
        {
            TextManager.Instance.setText(new Vector2(score_x, score_y), "<size=50>Bonus</size>\n" + "+" + val.ToString("0"), 80, new Color(1,0.5f,0.5f), true, TextManager.eTextType.TYPE_UP2);
            StartCoroutine(ScoreCoroutine(val, type));
            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_APP);
            if (type == -1)
            {
                GameObject ins = CommonManager.Instance.GetPrefab("Prefab/Recovery Cure", new Vector2(2, 4.5f), 2f);
                ins.transform.rotation = Quaternion.Euler(22, -2, 180);
            }
        }
        // Every gain, bonuses included, restarts the decay of the next tap's value.
        score_time = score_limit_time;
	}

    /// <summary>
    /// Adds val to score and refreshes the score text after 0.7 seconds. When delay is above 0, it
    /// first waits delay/10 - 0.1 seconds and shows a popup. Popup 1 appears at x, even popups 0.5
    /// to 0.7 to the right, other odd ones 0.5 to 0.7 to the left, each up to 0.5 higher.
    /// </summary>
    IEnumerator ScoreCoroutine(int val, int type, float x = 0,float y=0,int delay = -1) //delayはバウンス数
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay / 10f - 0.1f);
            float score_x = x + Random.Range(-0.7f, -0.5f);
            if (delay == 1)
            {
                score_x = x;
            }
            else if (delay % 2 == 0)
            {
                score_x = x + Random.Range(0.5f, 0.7f);
            }
            float score_y = y + Random.Range(0, 0.5f);
            TextManager.Instance.setText(new Vector2(score_x, score_y), "<size=50>Bonus</size>\n" + val.ToString("0"), 80, Color.yellow, false, TextManager.eTextType.TYPE_UP);
            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CHARA_BONUS2);
            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CHARA_BONUS3);
        }
        if (type <= -1)
        {
            score += val; //バーがへるのでスコアも足す
        }
        yield return new WaitForSeconds(0.7f);
        // Gains of type 0 and above land only after the wait, so the score text updates 0.7
        // seconds after the popup.
        if (type > -1)
        {
            score += val;
        }
        SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_SCORE);
        CommonManager.Instance.ScaleFromTo(text_score.gameObject, 0.8f, 1.0f, 0.2f, 0);
        text_score.text = score.ToString();
    }

    /// <summary>
    /// Handles a touch on a slot. PlayerScript.Tap classifies it against the current count, and
    /// each result drives score, gauge and spawning; any other result does nothing.
    /// </summary>
    public void Tap(GameObject obj, float x, float y)
    {
        switch ( obj.GetComponent<PlayerScript>().Tap(count))
        {
            case CommonManager.MISS:
                // The one-second cooldown makes rapid repeated misses cost one penalty: a 0.7
                // gauge drop and one shake.
                if (miss_time <= 0)
                {
                    miss_time = 1;
                    CommonManager.Instance.Shake(Camera.main.gameObject, 0.2f, 0.4f);
                    UpdateBar(GAUGE_MISS);
                    CommonManager.Instance.GetPrefab("Prefab/effect_miss", new Vector2(obj.transform.position.x, obj.transform.position.y + 0.5f), 2f);
                    SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_MISS);
                }
                break;

            case CommonManager.OMIKUJI:
                CommonManager.Instance.GetPrefab("Prefab/effect_ray", new Vector2(obj.transform.position.x, obj.transform.position.y + 0.5f), 2f);
                CommonManager.Instance.GetPrefab("Prefab/effect_chara", new Vector2(obj.transform.position.x, obj.transform.position.y + 0.5f), 2f);
                SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CHARA_BONUS);
                StartCoroutine(MoveOmikuji(obj));
                UpdateBar(GAUGE_CHARA_HEAL);
                miss_time = 0;
                break;

            case CommonManager.CHARA: //キャラ

                // The drag starts here; Update resolves the bonus on mouse release.
                chara = obj;
                obj.GetComponent<PlayerScript>().setPosition(x,y);
                break;

            case CommonManager.ENEMY: //正解
                UpdateExp();
                CommonManager.Instance.GetPrefab("Prefab/effect_chara", new Vector2(obj.transform.position.x, obj.transform.position.y + 0.5f), 2f);
                AddScore((int)score_time, obj.transform.position.x, obj.transform.position.y + 0.5f);
                // Runs before NextCount, so tapping 1 places 6. setRandomChara refuses the number
                // when it is above count_max.
                setRandomChara(getNextCount());
                CommonManager.Instance.ScaleButton(image_player, 0.1f);
                // Moves the player marker by progress. For example, count 2 with count_max 4 gives
                // 2/3 * 900 = 600.
                CommonManager.Instance.MoveToX(image_player_parent, (float)count / (float)(count_max -1) * 900, 0.2f, 0,false);
                // Shows the next number to tap.
                text_start.text = (count + 1).ToString();
                CommonManager.Instance.ScaleButton(text_start.gameObject, 0.2f);
                image_start2.transform.localScale = Vector2.one;
                CommonManager.Instance.ScaleTo(image_start2.gameObject, 1.2f, 0.3f, 0);
                iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.3f, "onUpdate", "UpdateImageStart2"));

                if (count == count_max) //次へ進む
                {
                    // Round-clear bonus: the full value plus level/50 of it. For example, 200 at
                    // level 25 gives 200 + 100 = 300. The round then grows by one number, and each
                    // tap is worth 100 more.
                    AddScore((int)score_limit_time + (int)(score_limit_time * level / 50), image_end.transform.position.x, image_end.transform.position.y, -1);
                    count_max++;
                    StartCoroutine(SetReady());
                    score_limit_time += 100;
                    UpdateBar(GAUGE_HEAL);
                }
                else
                {
                    UpdateBar(GAUGE_ONE_HEAL);
                    NextCount();
                }
                miss_time = 0;
                setRandom();
                // The slot's numeric name picks the effect angle in ScoreFx.
                ScoreFx(int.Parse(obj.name));
                break;
        }
    }

    /// <summary>
    /// Spawns the recovery effect at a fixed point and tilts it by slot number, with one rotation
    /// per cell of Init's 4x4 layout. Numbers outside 1 to 16 leave the rotation as spawned.
    /// </summary>
    void ScoreFx(int no)
    {
        GameObject no_ins = CommonManager.Instance.GetPrefab("Prefab/Recovery Cure", new Vector2(2, 4.5f), 2f);
        switch (no)
        {
            case 1:
                no_ins.transform.rotation = Quaternion.Euler(0, 0, 130);
                break;
            case 2:
                no_ins.transform.rotation = Quaternion.Euler(0, 0, 150);
                break;
            case 3:
                no_ins.transform.rotation = Quaternion.Euler(5, 0, 165);
                break;
            case 4:
                no_ins.transform.rotation = Quaternion.Euler(10, 0, 180);
                break;
            case 5:
                no_ins.transform.rotation = Quaternion.Euler(10, 0, 130);
                break;
            case 6:
                no_ins.transform.rotation = Quaternion.Euler(-10, 0, 150);
                break;
            case 7:
                no_ins.transform.rotation = Quaternion.Euler(-5, 0, 165);
                break;
            case 8:
                no_ins.transform.rotation = Quaternion.Euler(0, 0, 180);
                break;
            case 9:
                no_ins.transform.rotation = Quaternion.Euler(-20, 0, 130);
                break;
            case 10:
                no_ins.transform.rotation = Quaternion.Euler(-15, 0, 150);
                break;
            case 11:
                no_ins.transform.rotation = Quaternion.Euler(-10, 0, 165);
                break;
            case 12:
                no_ins.transform.rotation = Quaternion.Euler(-10, 0, 180);
                break;
            case 13:
                no_ins.transform.rotation = Quaternion.Euler(-30, 0, 130);
                break;
            case 14:
                no_ins.transform.rotation = Quaternion.Euler(-25, 0, 150);
                break;
            case 15:
                no_ins.transform.rotation = Quaternion.Euler(-20, 0, 165);
                break;
            case 16:
                no_ins.transform.rotation = Quaternion.Euler(-20, 0, 180);
                break;
        }
    }

    /// <summary>
    /// Animates a collected omikuji. It jumps at the slot's position for 0.7 seconds; then present
    /// rises by 5 and the prize shrinks and flies to (-190, 780). Below 100, is_present is cleared
    /// so setRandom can spawn another; so 20 collections end omikuji spawning.
    /// </summary>
    IEnumerator MoveOmikuji(GameObject obj)
    {
        GameObject ins = CommonManager.Instance.GetPrefab("Prefab/Omikuji", obj.transform.localPosition, 1.2f);
        ins.transform.SetParent(canvas.transform, false);

        CommonManager.Instance.Jump(ins);

        yield return new WaitForSeconds(0.7f);
        iTween.Stop(ins);

        present += 5;
        text_present.text = present.ToString() + "%";
        CommonManager.Instance.ScaleFromTo(text_present.gameObject, 0.2f, 1.0f, 0.2f, 0);

        if (present >= 100)
        {
            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_GET);
        }
        else
        {
            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_OMIKUJI);
            is_present = false;
        }
        CommonManager.Instance.ScaleTo(ins, 0.5f, 0.1f, 0);
        CommonManager.Instance.MoveToXY(ins, -190, 780, 0.1f, 0);
        yield return new WaitForSeconds(0.15f);
        iTween.Stop(ins);
    }

    /// <summary>
    /// Adds one experience point per correct tap until level 50. It announces a level-up when the
    /// integer part of getLevel rises and redraws the bar from the fractional part. The level it
    /// updates feeds the round-clear and end-of-game bonuses.
    /// </summary>
    void UpdateExp()
    {
        float pre_level = CommonManager.Instance.getLevel(exp);
        if (pre_level >= 50)
        {
            return;
        }
        exp++;
        
        float new_level = CommonManager.Instance.getLevel(exp);
        if ((int)pre_level < (int)new_level)
        {
            text_level.text = "Lv." + ((int)new_level).ToString();
            level = (int)new_level;

            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_GET);
            SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_LEVELUP);

            CommonManager.Instance.GetPrefab("Prefab/effect_levelup2", new Vector2(image_player.transform.position.x, image_player.transform.position.y + 0.5f), 2f);
        }
        if (new_level >= 50)
        {
            CommonManager.Instance.setBarPercent(transform_exp, 190, 1);
            text_level.text = "Lv.MAX";
        }
        else
        {
            CommonManager.Instance.setBarPercent(transform_exp, 190, new_level - (int)new_level);
        }
    }

    /// <summary>
    /// iTween onUpdate callback, called by name from ReadyFirst, that fills the gauge at the start.
    /// </summary>
    public void UpdateGauge(float val)
    {
        slider_script.value = val;
    }

    /// <summary>
    /// Applies one gauge change chosen by the GAUGE_ code in val, then recolours the fill. If the
    /// gauge is at or below zero, it starts GameOver. Once GameOver has set TYPE_CLEAR it returns
    /// at once, which also stops it from starting GameOver a second time.
    /// </summary>
    void UpdateBar(float val)
    {
        if (game_type == eGameType.TYPE_CLEAR)
        {
            return;
        }
        float per;
        switch ((int)val)
        {
            case GAUGE_ONE_HEAL:
                // Heals grow when the gauge is low. At value 0.4, per is 0.6, so this adds 0.04 +
                // 0.008 = 0.048.
                per = 1 - slider_script.value;
                slider_script.value += 0.04f + 0.04f * per/3;
                // Effects are placed along the bar, with x running from -2.2 when empty to 2.6
                // when full.
                CommonManager.Instance.GetPrefab("Prefab/effect_one_heal", new Vector2(-2.2f + slider_script.value * 4.8f, 2.1f), 2);
                break;
            case GAUGE_CHARA_HEAL:
                per = 1 - slider_script.value;
                slider_script.value += 0.08f + 0.08f * per /2;
                CommonManager.Instance.GetPrefab("Prefab/effect_one_heal", new Vector2(-2.2f + slider_script.value * 4.8f, 2.1f), 2);
                CommonManager.Instance.GetPrefab("Prefab/effect_chara_heal", new Vector2(-2.2f + slider_script.value * 4.8f, 2.1f), 2);
                break;
            case GAUGE_HEAL:
                per = 1 - slider_script.value;
                // Round-clear heal. At value 0.4 it adds 0.12 + 0.072 = 0.192.
                slider_script.value += 0.12f + 0.12f*per;
                CommonManager.Instance.GetPrefab("Prefab/effect_one_heal",new Vector2(-2.2f + slider_script.value * 4.8f, 2.1f), 2);
                CommonManager.Instance.GetPrefab("Prefab/effect_heal", new Vector2(-2.2f + slider_script.value * 4.8f, 2.1f), 2);
                SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_HEAL);
                break;
            case GAUGE_MISS:
                // A miss takes 0.7 off, so a single miss at about 0.7 or below ends the game.
                slider_script.value += -0.7f;
                CommonManager.Instance.GetPrefab("Prefab/effect_gauge_miss", new Vector2(-2.2f + slider_script.value * 4.8f, 2.1f), 2);
                break;
            case GAUGE_NORMAL:
                // Per-frame drain that speeds up with round size and with a fuller gauge. With
                // count_max 10 and a full gauge it is (70 + 30) * 1.2 / 1000 = 0.12 per second.
                slider_script.value += -Time.deltaTime * (70 + count_max * 3) * (0.7f + slider_script.value / 2) / 1000f;
                break;
        }
        if (slider_script.value <= 0) //ゲームオーバー
        {
            StartCoroutine(GameOver());
        }
        image_fill.color = BAR1 + (BAR2 - BAR1) * (2 - slider_script.value * 2);
    }

    /// <summary>
    /// Brings the cut-in panel to the front, slides it in, holds it 1.5 seconds, slides it out to x
    /// -1200 and hides it. For characters numbered above MAX_NORMAL_CHARA, the image is raised to y
    /// 120.
    /// </summary>
    IEnumerator CutIn()
    {
        image_cutin.transform.SetAsLastSibling();
        SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_READY);
        CommonManager.Instance.ScaleFromTo(GameObject.Find("TextReady"), 0.5f, 1, 0.5f, 0.1f);
        if (CommonManager.Instance.getCharaNo() > CommonManager.MAX_NORMAL_CHARA)
        {
            (image_cutin.transform.FindChild("Image")).transform.localPosition = new Vector2(0, 120);
        }
  
        CommonManager.Instance.MoveToX(image_cutin, 0, 0.5f, 0,false);
        yield return new WaitForSeconds(1.5f);
        CommonManager.Instance.MoveToX(image_cutin, -1200, 0.4f, 0,false);
        yield return new WaitForSeconds(0.4f);
        image_cutin.SetActive(false);
    }

    /// <summary>
    /// Ends the session once. It switches to TYPE_CLEAR, disables the title and retry buttons,
    /// flings the board away and awards an end-of-game bonus. Then it stores the results on
    /// CommonManager, may ask for a name, sends the ranking, saves experience and loads the result
    /// scene.
    /// </summary>
    IEnumerator GameOver()
    {
        if (game_type == eGameType.TYPE_CLEAR)
        {
            yield break;
        }
        RankingManager.Instance.SighUp(DataBaseManager.Instance.getString("NAME"));

        button_title.GetComponent<Button>().interactable = false;
        button_retry.GetComponent<Button>().interactable = false;

        SoundManager.Instance.StopBGM();
        iTween.Stop(image_player);
        game_type = eGameType.TYPE_CLEAR;
        text_timeup.SetActive(true);

        // miss_time above 0.9 means a miss penalty ended the game within the last 0.1 seconds.
        // That case gets its own banner text and voice instead of the time-up voice.
        if (miss_time > 0.9f)
        {
            text_timeup.GetComponent<Text>().text = "そこまで！";
            SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_SOKOMADE);
        }
        else
        {
            SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_TIMEUP);
        }

        CommonManager.Instance.MoveRightToLeft(text_timeup,3, 0);

        int move_x = 0;
        int move_y = 0;
        for (int i = 0; i < chara_list.Count; ++i)
        {
            if (chara_list[i].getType() == CommonManager.NONE)
            {
                continue;
            }
            if (chara_list[i].getCount() == count) //次のはじかない
            {
                continue;
            }
            // Retries until x is ±5 or y is ±7, so each flung slot ends up outside the central
            // box.
            do
            {
                move_x = Random.Range(-5, 6);
                move_y = Random.Range(-7, 8);
            } while (-4 <= move_x && move_x <= 4 && -6 <= move_y && move_y <= 6);
            iTween.MoveTo(chara_list[i].gameObject, iTween.Hash("position", new Vector3(move_x, move_y, 0), "time", 2f));
            chara_list[i].gameObject.GetComponent<RectTransform>().pivot = new Vector2(0.5f,0.5f);
            iTween.RotateTo(chara_list[i].gameObject, iTween.Hash("z", 900, "time", 2f));
        }
        yield return new WaitForSeconds(1f);
        // End-of-game bonus: a tenth of the score plus level/50 of that tenth, using integer
        // arithmetic. Score 5000 at level 25 gives 500 + 250 = 750.
        if (score > 0)
        {
            CommonManager.Instance.Jump(image_player);
            AddScore(score/MIN_SCORE + score/MIN_SCORE * level / 50, image_player.transform.position.x, image_player.transform.position.y +0.5f,-2);
        }

        yield return new WaitForSeconds(0.1f);
        CommonManager.Instance.setScore(score);
        CommonManager.Instance.setPresent(present);
        CommonManager.Instance.setCount(count);
        // The name prompt appears only on the first play (PLAYCOUNT 1 or less) while the stored
        // name is still the default placeholder. An empty entry falls back to that same
        // placeholder.
        if (DataBaseManager.Instance.getData("PLAYCOUNT") <= 1 && DataBaseManager.Instance.getString("NAME") == "名無し")
        {
            yield return new WaitForSeconds(1.5f);

            image_name.SetActive(true);
            image_name.transform.SetAsLastSibling();
            CommonManager.Instance.MoveToY(image_name, -100, 0.5f, 0, 0);
            yield return StartCoroutine(CommonManager.Instance.WaitInputOk());

            CommonManager.Instance.MoveToY(image_name, 1920, 0.5f, 0, 2);
            string name = GameObject.Find("InputFieldName").GetComponent<InputField>().text;
            if (name == string.Empty)
            {
                name = "名無し";
            }
            DataBaseManager.Instance.setData("NAME", name);
            yield return new WaitForSeconds(0.1f);
            RankingManager.Instance.ChangeName(name);
            yield return new WaitForSeconds(0.3f);
        }
        // The score is sent only after the optional name step has finished.
        RankingManager.Instance.SendRanking(RankingManager.RankingType.Ranking, score);
        yield return new WaitForSeconds(2f);
        // Saves the character's experience by overwriting it with the value built up during this
        // session.
        DataBaseManager.Instance.setCharaExpOverWrite(CommonManager.Instance.getCharaNo(), exp);
        yield return new WaitForSeconds(0.5f);
                
        SceneManager.LoadScene("result");
    }

    /// <summary>
    /// Does work only in TYPE_PLAY. It drains the gauge, decays score_time, counts down the miss
    /// cooldown and routes each newly begun touch on a collider tagged Player to Tap. On mouse
    /// release, it resolves a dragged bonus character.
    /// </summary>
    void Update()
    {
        if (game_type == eGameType.TYPE_STOP)
        {
            return;
        }
        if (game_type == eGameType.TYPE_PLAY)
        {
            UpdateBar(GAUGE_NORMAL); //通常

            // With score_limit_time 100, score_time falls by 20 per second and stops at MIN_SCORE.
            score_time -= Time.deltaTime * score_limit_time / 5;
            score_time = Mathf.Max(score_time, MIN_SCORE);
            if (miss_time > 0)
            {
                miss_time -= Time.deltaTime;
                miss_time = Mathf.Max(miss_time, 0);
            }
        }
        else
        {
            return;
        }
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].phase == TouchPhase.Began)
            {
                float x = Input.touches[i].position.x;
                float y = Input.touches[i].position.y;
                // Touches that hit no collider are skipped.
                Collider2D collider = CommonManager.Instance.getTouchCollider2D(x,y);
                if (collider == null)
                {
                    Debug.Log("null");
                    continue;
                }
                if (collider.tag == "Player")
                {
                    Tap(collider.gameObject, x,y);
                }
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            float x = Input.mousePosition.x;
            float y = Input.mousePosition.y;
            if (chara != null)
            {
                // getLevel on the release point gives the bonus level, and 0 or less awards
                // nothing. chara is cleared either way, so the next release does not check it
                // again.
                int bonus = chara.GetComponent<PlayerScript>().getLevel(x,y);
                if (bonus > 0)
                {
                    SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CHARA_BONUS);
                    AddScore((int)score_limit_time, chara.transform.position.x, chara.transform.position.y + 0.5f,bonus);
                    UpdateBar(GAUGE_CHARA_HEAL);
                    is_chara = false;
                    ScoreFx(int.Parse(chara.name));
                }
                chara = null;
            }
        }
    }
      
}
