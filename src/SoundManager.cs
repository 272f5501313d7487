/*
 * Keeps every music, effect and voice clip loaded in fixed arrays and plays them through audio
 * sources created on its own GameObject. Awake keeps only the singleton alive across scenes. It
 * then loads each clip into the slot named by a TYPE_ constant, builds one looping music source
 * and pools of 32 effect and 16 voice sources, and calls Init. Init turns saved on/off settings
 * into volumes and pushes them to every source, while the Play and Stop methods only choose clips
 * and sources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
  /// <summary>
  /// Field initializers give 0.8 for music and 1 for effects and voices, while Init instead
  /// silences all three and clears Mute.
  /// </summary>
  public class SoundVolume 
  {
    public bool   Mute  = false;
    public float  BGM   = 0.8f; // BGM音量
    public float  Voice = 1f; // ボイス音量
    public float  SE    = 1f; // 効果星音量

    public SoundVolume() {
      
    }

    public void Init() {
      BGM = 0f; // BGM音量
      Voice = 0f; // ボイス音量
      SE = 0f; // 効果星音量
      Mute = false;
    }
  }
  public   SoundVolume  volume = new SoundVolume();

	/// <summary>
	/// The pool size caps how many effects can sound at once; a request made while all 32 are busy
	/// finds no idle source and is dropped.
	/// </summary>
	private AudioSource[] SEsources	  = new AudioSource[32]; // SE鳴らす用の変数
	/// <summary>
	/// Same pooling for voice clips, at most 16 playing together.
	/// </summary>
	private AudioSource[] VoiceSources  = new AudioSource[16]; // ボイス鳴らす用の変数
	private AudioSource BGMsource = null; // BGM鳴らす用の変数

	/// <summary>
	/// Slots are indexed by the TYPE_ constants below, so each constant must stay under its array
	/// length: 8 for music, 32 for effects, 16 for voices.
	/// </summary>
	private AudioClip[]	BGM				= new AudioClip[8]; // BGM
	private AudioClip[]	SE				= new AudioClip[32]; // SE
	private AudioClip[]	Voice			= new AudioClip[16]; // ボイス

  // BGM
  public const int TYPE_BGM_PLAY            = 0; // ゲーム中
  public const int TYPE_BGM_TITLE           = 1; // タイトルBGM
  public const int TYPE_BGM_RESULT          = 2; // 成績発表場面

  // SE
  public const int TYPE_SE_SCORE            = 1;
  public const int TYPE_SE_MISS             = 2;
  public const int TYPE_SE_GET              = 3;
  public const int TYPE_SE_PRESENT          = 4;
  public const int TYPE_SE_START            = 5;
  public const int TYPE_SE_CLOSE            = 6;
  public const int TYPE_SE_BUTTON           = 7;
  public const int TYPE_SE_FON              = 8;
  public const int TYPE_SE_GET_NEW          = 9;
  public const int TYPE_SE_APP              = 10;
  public const int TYPE_SE_BUTTON2          = 11;
  public const int TYPE_SE_OMIKUJI          = 12;
  public const int TYPE_SE_CHARA_BONUS      = 13;
  public const int TYPE_SE_NOGET            = 14;
  public const int TYPE_SE_CHARA_BONUS2     = 15;
  public const int TYPE_SE_ENEMY            = 16;
  public const int TYPE_SE_ENEMY2           = 17;
  public const int TYPE_SE_TAP              = 19;
  public const int TYPE_SE_TAP2             = 20;
  public const int TYPE_SE_TAP3             = 21;
  public const int TYPE_SE_TAP4             = 22;
  public const int TYPE_SE_TAP5             = 23;
  public const int TYPE_SE_BAT              = 24;
  public const int TYPE_SE_CHARA_BONUS3     = 25;
  public const int TYPE_SE_CHARGE             = 26;
  public const int TYPE_SE_HEAL             = 27;

  // ボイス
  public const int TYPE_VOICE_TITLE         = 0; // いざ、我らのハロウィン城へ。
  public const int TYPE_VOICE_READY         = 1; // 遭遇があるかも...
  public const int TYPE_VOICE_RARE_GET      = 2; // おお！貴重な素材だ！
  public const int TYPE_VOICE_TIMEUP        = 3; // うおおお！
  public const int TYPE_VOICE_SOKOMADE      = 4; // そこまで強くは見えなかったが...
  public const int TYPE_VOICE_RESULT        = 5; // よくぞこの城を探索してくれた。
  public const int TYPE_VOICE_BEST          = 6; // ここまで強くなるとは思わなかったぞ！
  public const int TYPE_VOICE_LEVELUP       = 7; // 更に皆と絆を深めたいというのかッ！
  public const int TYPE_VOICE_OYASUMI       = 8; // では、また。
  public const int TYPE_VOICE_CHARA_GET     = 9; // 強き者が手に入った！
  public const int TYPE_VOICE_GEKIRARE_GET  = 10; // 凄まじい！伝説級だ！
  public const int TYPE_VOICE_TITLE2        = 11; // ここまで愉快なオブジェクトが揃っていると、種を蒔いて散らかしたくなる。
  public const int TYPE_VOICE_TITLE3        = 12; // さあ行こう。箱の城へ。
  public const int TYPE_VOICE_GO            = 13; // 行くぞ！
  public const int TYPE_VOICE_TITLE4        = 14; // 無限の広がりを持つ最深部へ。

  // Use this for initialization
  void Awake () {
    Debug.Log("soundmanager");
    //シーンを跨いでも破棄しない
    if (this != SoundManager.Instance)
    {
      //自分以外のインスタンスが存在したら
      Destroy(this);
      // Destroy(this) removes only this component and leaves the duplicate's GameObject in place;
      // returning skips loading, so only the surviving instance owns audio sources.
      return;
    }

    // Keeps the GameObject and every source added below alive when a new scene loads, so playing
    // music carries on across scenes.
    DontDestroyOnLoad(gameObject);

    // サウンド登録
	  BGM[TYPE_BGM_PLAY]				= Resources.Load("Sound/bgm_play") as AudioClip;
    BGM[TYPE_BGM_TITLE]       = Resources.Load("Sound/bgm_title") as AudioClip;
    BGM[TYPE_BGM_RESULT]       = Resources.Load("Sound/bgm_result") as AudioClip;

    // SE
	  SE[TYPE_SE_SCORE]					= Resources.Load("Sound/se_score") as AudioClip;
	  SE[TYPE_SE_MISS]					= Resources.Load("Sound/se_miss") as AudioClip;
	  SE[TYPE_SE_GET]					  = Resources.Load("Sound/se_get") as AudioClip;
	  SE[TYPE_SE_PRESENT]				= Resources.Load("Sound/se_present") as AudioClip;
	  SE[TYPE_SE_START]					= Resources.Load("Sound/se_start") as AudioClip;
	  SE[TYPE_SE_CLOSE]					= Resources.Load("Sound/se_close") as AudioClip;
	  SE[TYPE_SE_BUTTON]         = Resources.Load("Sound/se_button") as AudioClip;
	  SE[TYPE_SE_FON]            = Resources.Load("Sound/se_fon") as AudioClip;
	  SE[TYPE_SE_GET_NEW]        = Resources.Load("Sound/se_get_new") as AudioClip;
	  SE[TYPE_SE_APP]            = Resources.Load("Sound/se_app") as AudioClip;
	  SE[TYPE_SE_BUTTON2]        = Resources.Load("Sound/se_button2") as AudioClip;
	  SE[TYPE_SE_OMIKUJI]        = Resources.Load("Sound/se_omikuji") as AudioClip;
	  SE[TYPE_SE_CHARA_BONUS]    = Resources.Load("Sound/se_chara_bonus") as AudioClip;
	  SE[TYPE_SE_NOGET]          = Resources.Load("Sound/se_noget") as AudioClip;
	  SE[TYPE_SE_CHARA_BONUS2]   = Resources.Load("Sound/se_chara_bonus2") as AudioClip;
	  SE[TYPE_SE_ENEMY]          = Resources.Load("Sound/se_enemy") as AudioClip;
	  SE[TYPE_SE_ENEMY2]         = Resources.Load("Sound/se_enemy2") as AudioClip;
	  SE[TYPE_SE_TAP]            = Resources.Load("Sound/se_tap") as AudioClip;
	  SE[TYPE_SE_TAP2]           = Resources.Load("Sound/se_tap2") as AudioClip;
	  SE[TYPE_SE_TAP3]           = Resources.Load("Sound/se_tap3") as AudioClip;
	  SE[TYPE_SE_TAP4]           = Resources.Load("Sound/se_tap4") as AudioClip;
	  SE[TYPE_SE_TAP5]           = Resources.Load("Sound/se_tap5") as AudioClip;
	  SE[TYPE_SE_BAT]            = Resources.Load("Sound/SFX_Bat_01") as AudioClip;
	  SE[TYPE_SE_CHARA_BONUS3]   = Resources.Load("Sound/SFX_PickItem_01") as AudioClip;
	  SE[TYPE_SE_CHARGE]         = Resources.Load("Sound/SFX_Charge_02") as AudioClip;
	  SE[TYPE_SE_HEAL]           = Resources.Load("Sound/SFX_PickItem_03") as AudioClip;

    // ボイス
	  Voice[TYPE_VOICE_TITLE]				= Resources.Load("Sound/voice_title") as AudioClip;
	  Voice[TYPE_VOICE_READY]				= Resources.Load("Sound/voice_ready") as AudioClip;
	  Voice[TYPE_VOICE_RARE_GET]		= Resources.Load("Sound/voice_rare_get") as AudioClip;
	  Voice[TYPE_VOICE_TIMEUP]			= Resources.Load("Sound/voice_timeup") as AudioClip;
	  Voice[TYPE_VOICE_SOKOMADE]		= Resources.Load("Sound/voice_sokomade") as AudioClip;
	  Voice[TYPE_VOICE_RESULT]			= Resources.Load("Sound/voice_result") as AudioClip;
	  Voice[TYPE_VOICE_BEST]				= Resources.Load("Sound/voice_best") as AudioClip;
	  Voice[TYPE_VOICE_LEVELUP]			= Resources.Load("Sound/voice_levelup") as AudioClip;
	  Voice[TYPE_VOICE_OYASUMI]			= Resources.Load("Sound/voice_oyasumi") as AudioClip;
	  Voice[TYPE_VOICE_CHARA_GET]   = Resources.Load("Sound/voice_chara_get") as AudioClip;
	  Voice[TYPE_VOICE_GEKIRARE_GET]   = Resources.Load("Sound/voice_gekirare_get") as AudioClip;
	  Voice[TYPE_VOICE_TITLE2]   = Resources.Load("Sound/voice_title2") as AudioClip;
	  Voice[TYPE_VOICE_TITLE3]   = Resources.Load("Sound/voice_title3") as AudioClip;
	  Voice[TYPE_VOICE_GO]   = Resources.Load("Sound/voice_go") as AudioClip;
	  Voice[TYPE_VOICE_TITLE4]   = Resources.Load("Sound/voice_title4") as AudioClip;

	  // Looping makes a track repeat until StopBGM or a different PlayBGM; its volume is assigned
	  // later by Init.
	  BGMsource	      = gameObject.AddComponent<AudioSource>();
    BGMsource.loop  = true;

	  // SEなどの複数sourceを用意しておく
	  for(int i = 0; i < SEsources.Length; i++) {
		  SEsources[i] = gameObject.AddComponent<AudioSource>();
	  }

	  // VOICEなどの複数sourceを用意しておく
	  for(int i = 0; i < VoiceSources.Length; i++) {
		  VoiceSources[i] = gameObject.AddComponent<AudioSource>();
	  }

    // Init must run after the sources exist, because it writes to BGMsource and both pools.
    Init();
  }

  /// <summary>
  /// Each category is decided in three steps: mute true forces 0, otherwise a saved DataBaseManager
  /// value of 0 for BGM, SE or VOICE turns it off, and any other value gives 0.8 for music or 1 for
  /// effects and voices. For example, saved BGM 1 and SE 0 yield music 0.8 and effects 0. Sources
  /// receive volumes only here, so a settings change takes effect when Init is called again.
  /// </summary>
  public void Init(bool mute = false) {
    if (mute) {
      volume.BGM = 0f;
    } else if (DataBaseManager.Instance.getData("BGM") == 0) {
      volume.BGM = 0f;
    } else {
      volume.BGM = 0.8f;
    }

    if (mute) {
      volume.SE = 0f;
    } else if (DataBaseManager.Instance.getData("SE") == 0) {
      volume.SE = 0f;
    } else {
      volume.SE = 1f;
    }
    if (mute) {
      volume.Voice = 0f;
    } else if (DataBaseManager.Instance.getData("VOICE") == 0) {
      volume.Voice = 0f;
    } else {
      volume.Voice = 1f;
    }

    // volume.Mute is not changed by this method; whatever it holds is copied to every source,
    // separately from the volume levels.
    BGMsource.mute = volume.Mute;
    foreach(AudioSource s in SEsources) {
      s.mute = volume.Mute;
    }
    foreach(AudioSource v in VoiceSources) {
      v.mute = volume.Mute;
    }
    BGMsource.volume = volume.BGM;
    foreach(AudioSource s in SEsources) {
      s.volume = volume.SE;
    }
    foreach(AudioSource v in VoiceSources) {
      v.volume = volume.Voice;
    }
  }

  // 指定したBGMを再生する
  public void PlayBGM(int index) {

    if (0 > index || BGM.Length <= index) {
      return;
    }

    // Asking for the clip already assigned returns without restarting, so repeating PlayBGM for
    // the current track keeps it playing from where it is.
    if (BGMsource.clip == BGM[index]) {
      Debug.Log("clip=" + BGMsource.clip + " index=" + index);
      return;
    }

    BGMsource.Stop();
    BGMsource.clip = BGM[index];
    BGMsource.Play();
  }

  // BGMを停止する
  public void StopBGM() {
    BGMsource.Stop();
    // Clearing the clip lets the next PlayBGM with the same index restart the track instead of
    // being skipped by the same-clip check.
    BGMsource.clip = null;
  }

  // 指定したSEを再生する
  public void PlaySE(int index) {
    if(0 > index || SE.Length <= index) {
      return;
    }

    // The first source that is not playing is taken, so a new effect never cuts off one already
    // sounding; if all are busy the request is dropped.
    foreach(AudioSource source in SEsources) {
      if(!source.isPlaying) {
        source.clip = SE[index];
        source.Play();
        return;
      }
    }
  }

  // 指定したSEを再生する
  public void PlaySE(int index, float time) {
    // With time 0 or less the effect starts inside this call, because a coroutine runs up to its
    // first yield immediately.
    StartCoroutine(PlaySECoroutine(index, time));
  }
  IEnumerator PlaySECoroutine(int index, float time) {

    if(0 > index || SE.Length <= index) {
      yield break;
    }

    if (time > 0) {
      yield return new WaitForSeconds(time);
    }

    // The idle source is looked up after the wait, so for PlaySE(TYPE_SE_GET, 0.5f) whichever
    // source is free half a second later is used.
    foreach(AudioSource source in SEsources) {
      if(!source.isPlaying) {
        source.clip = SE[index];
        source.Play();
        yield break;
      }
    }
  }

  // SEを停止する
  public void StopSE() {
    // Delays already started by PlaySE(index, time) keep running and still play when their wait
    // ends.
    foreach(AudioSource source in SEsources) {
      source.Stop();
      source.clip = null;
    }
  }

  // 指定したボイスを再生する
  public void PlayVoice(int index, float time = 0f) {
    // Same delayed scheme as PlaySE(index, time) but over the voice pool; overlapping voices play
    // together until all 16 sources are busy.
    StartCoroutine(PlayVoiceCoroutine(index, time));
  }
  IEnumerator PlayVoiceCoroutine(int index, float time) {
    if(0 > index || Voice.Length <= index) {
      yield break;
    }

    if (time > 0) {
      yield return new WaitForSeconds(time);
    }

    foreach(AudioSource source in VoiceSources) {
      if(!source.isPlaying) {
        source.clip = Voice[index];
        source.Play();
        yield break;
      }
    }
  }

  // ボイスを停止する
  public void StopVoice() {
    // As with StopSE, voices still waiting in PlayVoice coroutines are not cancelled.
    foreach(AudioSource source in VoiceSources) {
      source.Stop();
      source.clip = null;
    }
  }
}
