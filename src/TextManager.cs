/*
 * Shows short-lived floating texts on a canvas. A single instance survives scene loads; Init finds
 * the canvas, and setText creates a text prefab, styles it and animates it with iTween by
 * eTextType. Init must run before any setText call.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextManager : SingletonMonoBehaviour<TextManager>
{
  GameObject  text_prefab;
  GameObject  canvas;

  /// <summary>
  /// テキストの振る舞いのタイプ
  /// </summary>
  public enum eTextType:int{
    TYPE_NONE,
    TYPE_UP,  // ぽこぽこ浮かび上がる
    TYPE_UP2, // ぽこぽこ浮かび上がる（画面中央）
    TYPE_MAX
  }

	// Use this for initialization
	void Awake () {
    if (this != TextManager.Instance) {
      Destroy(this);
      return;
    }

    DontDestroyOnLoad(gameObject);
  }

  public void Init() {
    // GameObject.Find returns null when no active object has this name, and setText would then
    // fail at SetParent.
    canvas = GameObject.Find("CanvasFW");
  }

  // テキストを表示する
  public void setText(Vector2 pos, string jap_text, int font_size, Color color, bool out_line, eTextType type) {

    GameObject text_object = CommonManager.Instance.GetPrefab("Prefab/Text", pos, 3f);
    text_object.transform.localScale = Vector2.one;
    // Parenting with worldPositionStays false keeps the unit local scale set above; the text is
    // then placed at pos in world space.
    text_object.transform.SetParent(canvas.transform, false);
    Debug.Log("pos=" + pos);
    text_object.transform.position = pos;
    Text param = text_object.GetComponent<Text>();
    param.text = jap_text;
    param.fontSize = font_size;
    param.color = color;

    // out_line false gives a grey outline and true a white one; the prefab needs an Outline
    // component.
    if (!out_line) {
      text_object.GetComponent<Outline>().effectColor  = new Color(0.4f, 0.4f, 0.4f);
    } else {
      text_object.GetComponent<Outline>().effectColor  = new Color(1f, 1f, 1f);
    }

    // TYPE_NONE and TYPE_MAX match no case, so the text stays at pos unanimated.
    switch(type) {
      case eTextType.TYPE_UP:
        {
          CommonManager.Instance.ScaleFromTo(text_object, 0.5f, 1f, 0.5f, 0f);
          // Target height is read after positioning, so for pos.y 1 the text rises to 1.7 over 0.7
          // seconds, then shrinks to zero within 0.03 seconds.
          iTween.MoveTo(text_object, iTween.Hash("y", text_object.transform.position.y + 0.7f, "time", 0.7f));
          iTween.ScaleTo(text_object, iTween.Hash("x", 0f, "y", 0f, "time", 0.03f, "delay", 0.7f, "isLocal", true, "EaseType", iTween.EaseType.linear));
        }
        break;
      case eTextType.TYPE_UP2:
        {
          CommonManager.Instance.ScaleFromTo(text_object, 0.5f, 1f, 0.5f, 0f);
          iTween.MoveTo(text_object, iTween.Hash("y", text_object.transform.position.y + 0.7f, "time", 0.6f));
          // After rising for 0.6 seconds the text flies to world point (2.3, 4.5) over 0.2
          // seconds, and the shrink at 0.7 seconds happens mid-flight.
          iTween.MoveTo(text_object, iTween.Hash("x", 2.3f, "y", 4.5f, "time", 0.2f, "delay", 0.6f));
          iTween.ScaleTo(text_object, iTween.Hash("x", 0f, "y", 0f, "time", 0.03f, "delay", 0.7f, "isLocal", true, "EaseType", iTween.EaseType.linear));
        }
        break;
    }

  }
}
