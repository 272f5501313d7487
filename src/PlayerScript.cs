/*
 * Runs one board card: setData turns an empty card into a charm, arrow or numbered card, and Tap
 * checks a tap against the number the caller expects. For arrow cards, setPosition records where a
 * drag starts and getLevel judges where it ends. A good flick sends a sprite copy flying; a bad
 * one shakes the card. Once a card is spent, TapCoroutine marks it as TAP so later taps are
 * ignored, animates it out, and after one second calls Init to leave it empty for the next
 * setData. setPosition must come before getLevel, or getLevel does nothing and returns 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerScript : MonoBehaviour {
    private int type = (int)E_CARD.NONE;    //カードタイプ
    private int chara_no = 0;               //キャラない番号（方向）
    /// <summary>
    /// Holds the raw value given to setData for every card type; only numbered cards compare it in
    /// Tap.
    /// </summary>
    private int count = 0;                  //描画上のカウント
    private int dir = (int)E_DIR.NONE;      //方向
    private Image image_chara;              //キャラ用
    private Text text_count;                //アラベスクカウント用
    private Text text_dir;                  //方向カウント用
    /// <summary>
    /// Saved in Awake so setData can put the arrow text back after MoveLoop has moved it.
    /// </summary>
    private Vector2 text_dir_pos;           //ステート保存用
    private Vector2 start_pos;              //タッチ位置取得
    /// <summary>
    /// Set by setPosition and cleared by getLevel, so each drag is judged only once.
    /// </summary>
    private bool is_flick = false;          //スライド中管理用
    /// <summary>
    /// Returned by getLevel on a correct flick; Init sets it to 1 and arrow cards take it from
    /// getChara.
    /// </summary>
    private int level;
    private GameObject effect_light;           //投げ終わり燈るエフェクト
//-----------------------------------------------------------------------------------------
    //生成時の初期化
    private void Awake() {
        // Children are found by name, and Init needs image_chara, so these lookups must run first.
        image_chara = this.gameObject.GetComponent<Image>();
        text_count = this.gameObject.transform.FindChild("TextCount").GetComponent<Text>();
        text_dir = this.gameObject.transform.FindChild("TextDir").GetComponent<Text>();
        text_dir_pos = text_dir.transform.localPosition;
        effect_light = this.gameObject.transform.FindChild("effect_light").gameObject;
        effect_light.SetActive(false);
        Init();
    }

    //差替え用の初期化メソッド
    public void Init() {
        // Empties the card; the image object stays hidden until setData shows it again.
        type                    = 0;
        chara_no                = 0;
        count                   = 0;
        dir                     = 0;
        is_flick                = false;
        image_chara.gameObject.SetActive(false);
        level                   = 1;
    }

    //タイプ取得
    public int getType() {
        return type;
    }

    public int getCount() {
        return count;
    }

    //カード移動
    public void setPosition(float x, float y) {
        start_pos = new Vector2(x, y);
        is_flick = true;
    }
    //跳ね返って戻ってくるレベル
    public int getLevel(float x, float y) {
        // The larger axis of the drag decides the direction, and it must pass 30 units. Example:
        // start (100,100), end (150,110) gives x_length 50 and y_length 10, so the drag is
        // horizontal and 50 > 30 means right; if dir is RIGHT the result is level. Equal axes,
        // short drags and wrong directions all give 0 and take the failure branch.
        int rt = 0;
        if(!is_flick) return rt;    //フリックしてないなら処理しない
        is_flick = false;
        float x_length = x - start_pos.x;
        float y_length = y - start_pos.y;
        if(Mathf.Abs(y_length) < Mathf.Abs(x_length)){
            if (30 < x_length) {
                if (dir == (int)E_DIR.RIGHT) rt = level;
            } else if (-30 > x_length) {
                if (dir == (int)E_DIR.LEFT) rt = level;
            }            
        } else if(Mathf.Abs(x_length) < Mathf.Abs(y_length)) {
            if(30 < y_length) {
                if(dir == (int)E_DIR.UP) rt = level;
            } else if(-30 > y_length) {
                if(dir == (int)E_DIR.DOWN) rt = level;
            }
        }

        if (rt > 0) {
            //フリックした時は遠くに跳ね返って行く
            GameObject obj;
            // The flying copy is a separate object 0.75 above the card and uses the card's sprite,
            // so the card itself can vanish at once.
            obj = CommonManager.Instance.GetPrefab("Prefab/Chara", new Vector2(this.transform.position.x,0.75f + this.transform.position.y));
            obj.GetComponent<SpriteRenderer>().sprite = this.GetComponent<Image>().sprite;

            //EdgeTrailを入れ込む為の処理
            SpriteRenderer SR = obj.GetComponent<SpriteRenderer>();
            Container container = obj.GetComponent<Container>();
            // Passes the copy's own configured trail settings plus its SpriteRenderer to
            // Container.Init.
            container.Init(container._trailLength, container._spawnRate, SR, container._effectDuration, container._desiredAlpha);

            // The copy moves 0.5 in the flicked direction over 0.3.
            switch (dir) {
                case (int)E_DIR.UP:
                    CommonManager.Instance.MoveToY(obj, obj.transform.position.y + 0.5f, 0.3f);
                    break;
                case (int)E_DIR.LEFT:
                    CommonManager.Instance.MoveToX(obj, obj.transform.position.x - 0.5f, 0.3f);
                    break;
                case (int)E_DIR.DOWN:
                    CommonManager.Instance.MoveToY(obj, obj.transform.position.y - 0.5f, 0.3f);
                    break;
                case (int)E_DIR.RIGHT:
                    CommonManager.Instance.MoveToX(obj, obj.transform.position.x + 0.5f, 0.3f);
                    break;
                default:
                    break;
            }

            //判定通ったら四角を消す
            StartCoroutine(TapCoroutine(false));

        } else {
            //フリックしたが失敗なら元に戻る
            SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
            // On failure the card stays in play, but is_flick is already cleared, so a new
            // setPosition is needed before the next judgment.
            CommonManager.Instance.Shake(this.gameObject,0.1f,0.2f);
        }
        return rt;
    }

    //データセット作成
    public void setData(int value) {
        count = value;                              //説明用処理分岐に使用するのでキープ
        // TapCoroutine(false) disables the Image component, so a reused card needs it switched
        // back on.
        if (!image_chara.enabled) {
            image_chara.enabled = true;
        }

        if (value == (int)E_SET.OHUDA) {
            //陰陽符
            type = (int)E_CARD.OHUDA;
            text_count.text = string.Empty;        //文字クリア
            text_dir.text   = string.Empty;        //文字クリア
            image_chara.sprite = Resources.Load<Sprite>("Image/ohuda");
            effect_light.SetActive(true);
        } else if(value == (int)E_SET.DIR) {
            //方向指定カード
            type = (int)E_CARD.DIR;
            // Only the four E_DIR cases below get an arrow and a colour; any other value leaves
            // text_dir as it was.
            dir = CommonManager.Instance.GetRandomRange(1, 4);
            text_count.text = string.Empty;
            // MoveLoop shifts text_dir, so its saved position is restored before it loops again.
            text_dir.transform.localPosition = text_dir_pos;
            switch (dir) {
                case (int)E_DIR.UP:
                text_dir.text = "↑";
                    text_dir.color = new Color(1f, 0.7f, 0.5f);
                    break;
                case (int)E_DIR.LEFT:
                    text_dir.text = "←";
                    text_dir.color = new Color(0.6f, 0.8f, 1f);
                    break;
                case (int)E_DIR.DOWN:
                    text_dir.text = "↓";
                    text_dir.color = new Color(1f, 1f, 0.2f);
                    break;
                case (int)E_DIR.RIGHT:
                    text_dir.text = "→";
                    text_dir.color = new Color(0.4f, 1f, 0f);
                    break;
                default:
                    break;
            }
            CommonManager.Instance.MoveLoop(text_dir.gameObject,dir);
            var chara = CommonManager.Instance.getChara();
            chara_no = chara.Key;
            image_chara.sprite = CommonManager.Instance.GetSprite(chara_no);
            level = chara.Value;
        } else {
            //アラベスクカード
            type = (int)E_CARD.ARA;
            text_count.text = count.ToString();
            text_dir.text = string.Empty;
            // Colours alternate in blocks of ten: counts 1–10 give 0 and pink, and 11–20 give 1
            // and blue. For example, count 15 gives 14/10 = 1, and 1 % 2 = 1, so blue.
            if ((count - 1) / 10 % 2 == 0) {
                image_chara.sprite = CommonManager.Instance.GetSprite((int)E_CARD.PINK);
            } else {
                image_chara.sprite = CommonManager.Instance.GetSprite((int)E_CARD.BLUE);
            }
        }

        image_chara.gameObject.SetActive(true);
        // Resets the alpha that UpdateAlpha faded to 0.
        image_chara.color = Color.white;

        CommonManager.Instance.ScaleFromTo(this.gameObject, 0.2f, 1f,0.3f,0f);
    }

    //ジャンプ
    public void Jump() {
        CommonManager.Instance.Jump(this.gameObject);
    }

    //タッチ（UIなのでタッチはUIのみ。それ以外はスライドで取得）
    public int Tap(int value) {
        // Returns E_CARD or E_RETURN codes, so the caller must tell them apart. Spent cards (TAP)
        // return E_RETURN.NONE. A wrong number returns E_RETURN.MISS and leaves the card
        // unchanged. Arrow cards are only reported here; their flick is judged in getLevel.
        // Unknown types return 0.
        switch (type) {
            case (int)E_CARD.NONE:
            case (int)E_CARD.TAP:
                return (int)E_RETURN.NONE;
            case (int)E_CARD.ARA:
                //正解
                if (count == value) {
                    StartCoroutine(TapCoroutine());
                    return (int)E_CARD.ARA;
                } else {
                    //はずれ（遠ざかる）
                    return (int)E_RETURN.MISS;
                }
            case (int)E_CARD.DIR:
                //フリックじゃないならそのままはじく
                return (int)E_CARD.DIR;
            case (int)E_CARD.OHUDA:
                effect_light.SetActive(false);
                StartCoroutine(TapCoroutine(false));
                return (int)E_CARD.OHUDA;
            default:
                break;
        }
        return 0;
    }

    //消える
    private IEnumerator TapCoroutine(bool jump = true) {
        // Switching to TAP first makes Tap ignore the card during the one-second exit.
        type = (int)E_CARD.TAP;
        text_count.text = string.Empty;        //文字クリア
        text_dir.text = string.Empty;        //文字クリア

        if (jump) {
            //ジャンプアニメ            
            CommonManager.Instance.Jump(this.gameObject);

            //フェードアウト
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.2f, "delay", 0.5f, "onUpdate", "UpdateAlpha"));
        } else {
            //消えるだけ
            image_chara.enabled = false;
        }

        // The one-second wait covers the 0.5 delay plus the 0.2 fade before Init empties the card.
        yield return new WaitForSeconds(1f);
        Init();        //リセット
    }

    /// <summary>
    /// Called by name through iTween's onUpdate, so renaming it stops the fade.
    /// </summary>
    public void UpdateAlpha(float val) {
        image_chara.color = new Color(1f, 1f, 1f, val);
    }



}
