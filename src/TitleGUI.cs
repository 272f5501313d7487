/*
 * Runs the title screen: Start looks up scene objects by name, restores saved sound and name
 * settings, picks the shown characters and plays the intro animation, and after that the button
 * handlers and Update respond to input. Handlers share a guard through CommonManager.IsButton,
 * plus the flags is_option, is_tutorial_open and is_get, which Update reads to block character
 * taps while an overlay is open. Play and collect both hide the menu and hand off to LoadPlay,
 * which changes scene. The daily present coroutine draws a character, stores it or levels it up in
 * DataBaseManager, and shows the result until OnClosePresent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TitleGUI : MonoBehaviour
{
	private GameObject group_title;
	private GameObject button_start;
	private GameObject button_collect;
	private GameObject button_option;
	private GameObject button_ranking;
	private GameObject button_tutorial;
	private GameObject button_twitter;
	private GameObject button_movie;
	private GameObject button_se_on;
	private GameObject button_se_off;
	private GameObject button_bgm_on;
	private GameObject button_bgm_off;
	private GameObject button_voice_on;
	private GameObject button_voice_off;
	private GameObject button_title;
	private GameObject button_present;
	private GameObject image_present;
	private GameObject image_charactor;
	private GameObject image_line;
	private Text text_get;
	private Text text_new;
	private GameObject image_tutorial_chara;
	private GameObject image_setumei;
	private GameObject text_tutorial1;
	private GameObject text_tutorial2;
	private GameObject text_tutorial3;
	private GameObject image_chara1;
	private GameObject image_chara2;
	private GameObject image_logo;
	private GameObject image_tutorial;
	private InputField text_name;
	private GameObject image_alpha;
	/// <summary>
	/// Character number drawn by the last Present run; OnTwitterGet shares this number, while
	/// OnTwitter passes the fixed ENEMY value.
	/// </summary>
	private int get_no;
	/// <summary>
	/// Set only on the first-play path of OnPlay and cleared only by Init; while set, closing the
	/// tutorial continues straight into OnPlay.
	/// </summary>
	private bool is_tutorial = false;
	/// <summary>
	/// The three flags below are read by Update, which ignores character taps while any of them is
	/// true.
	/// </summary>
	private bool is_tutorial_open = false;
	private bool is_option = false;
	private bool is_get = false;
	
	public void OnTwitter()
	{
		// Every handler returns early while CommonManager.IsButton reports true; the number passed
		// differs by action: 0.2 for light buttons, 0.5 for scene changes, 3.5 for the present.
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
		CommonManager.Instance.Twitter(CommonManager.ENEMY);
	}
	
	public void OnTwitterGet()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
		CommonManager.Instance.Twitter(get_no);
	}

	public void OnReview()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
		CommonManager.Instance.Review();
	}

	public void OnRanking()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
		RankingManager.Instance.ShowRanking();
	}

	public void OnPlay()
	{
		if (CommonManager.Instance.IsButton(0.5f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_START);
		int playCount = DataBaseManager.Instance.getData("PLAYCOUNT");
		// PLAYCOUNT is stored as 1 before the tutorial opens, so the OnPlay call made from
		// OnTutorialClose takes the else branch and loads the play scene.
		if (playCount <= 0)
		{
			// 初プレイ
			DataBaseManager.Instance.setData("PLAYCOUNT", 1);


			is_tutorial = true;
			Tutorial();

		}
		else
		{
			CommonManager.Instance.ScaleDown(button_collect, 0.4f, 0.0f);
			CommonManager.Instance.ScaleDown(button_movie, 0.4f, 0.0f);
			// The start button's pulse tween is stopped first so it does not fight the 1.1
			// scale-up, which marks the chosen button while the others shrink.
			iTween.Stop(button_start);
			CommonManager.Instance.ScaleTo(button_start, 1.1f, 0.4f, 0.0f);
			CommonManager.Instance.ScaleDown(button_option, 0.4f, 0.0f);
			CommonManager.Instance.ScaleDown(button_ranking, 0.4f, 0.0f);
			CommonManager.Instance.ScaleDown(button_tutorial, 0.4f, 0.0f);
			CommonManager.Instance.ScaleDown(button_twitter, 0.4f, 0.0f);
			StartCoroutine(LoadPlay(0));

		}
	}
	
	/// <summary>
	/// Plays the exit animation in two 0.3 second steps and then fades to the scene picked by type:
	/// 0 loads play and 1 loads collect.
	/// </summary>
	private IEnumerator LoadPlay(int type)
	{
		yield return new WaitForSeconds(0.3f);
		CommonManager.Instance.MoveToY(image_logo, 1920.0f, 0.5f, 0.0f, 0);
		CommonManager.Instance.MoveToX(image_chara1, -1200.0f, 0.5f, 0.0f, false);
		CommonManager.Instance.MoveToX(image_chara2, 1200.0f, 0.5f, 0.0f, false);
		iTween.Stop(button_start);
		CommonManager.Instance.ScaleDown(button_start, 0.4f, 0.0f);
		
		CommonManager.Instance.ScaleDown(button_collect, 0.4f, 0.0f);
		CommonManager.Instance.ScaleDown(button_movie, 0.4f, 0.0f);
		CommonManager.Instance.ScaleDown(button_present, 0.4f, 0.0f);
		CommonManager.Instance.MoveToX(image_line, 1200.0f, 0.3f, 0.0f, false);
		yield return new WaitForSeconds(0.3f);
		
		// Any other type value only runs the exit animation and leaves the scene unchanged.
		switch (type)
		{
		case 0:
			FadeManager.Instance.LoadLevel("play", 0.2f);
			break;
		case 1:
			FadeManager.Instance.LoadLevel("collect", 0.2f);
			break;
		}
	}
	
	public void OnCollect()
	{
		if (CommonManager.Instance.IsButton(0.5f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_START);
		CommonManager.Instance.ScaleTo(button_collect, 1.1f, 0.4f, 0.0f);
		iTween.Stop(button_start);
		CommonManager.Instance.ScaleDown(button_start, 0.4f, 0.0f);
		CommonManager.Instance.ScaleDown(button_movie, 0.4f, 0.0f);
		CommonManager.Instance.ScaleDown(button_option, 0.4f, 0.0f);
		CommonManager.Instance.ScaleDown(button_ranking, 0.4f, 0.0f);
		CommonManager.Instance.ScaleDown(button_tutorial, 0.4f, 0.0f);
		CommonManager.Instance.ScaleDown(button_twitter, 0.4f, 0.0f);
		StartCoroutine(LoadPlay(1));
	}
	
	/// <summary>
	/// iTween calls this by name through the onUpdate key in OnOption and OnTitle; val is the
	/// overlay alpha, for example 0.5 gives a half-transparent black layer.
	/// </summary>
	public void UpdateAlpha(float val) 
	{
        image_alpha.GetComponent<Image>().color = new Color(0, 0, 0, val);
    }

	public void OnOption()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
		CommonManager.Instance.ScaleButton(button_option, 0.2f);
		// The title group slides off to x 1200 while the overlay fades from 0 to 0.5; OnTitle
		// reverses both steps.
		CommonManager.Instance.MoveToX(group_title, 1200.0f, 0.5f, 0.0f, false);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 0.5f, "time", 0.5f, "onUpdate", "UpdateAlpha"));
		is_option = true;
	}
	
	public void OnTitle()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
		CommonManager.Instance.ScaleButton(button_title, 0.2f);
		CommonManager.Instance.MoveToX(group_title, 0.0f, 0.5f, 0.0f, false);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.5f, "to", 0.0f, "time", 0.5f, "onUpdate", "UpdateAlpha"));
		is_option = false;
	}
	
	/// <summary>
	/// val 0 means the "on" button and stores SE as 1, any other value stores 0; the chosen button
	/// is drawn at full alpha and the other at half alpha.
	/// </summary>
	public void OnSe(int val)
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		if (val == 0)
		{
			SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
			CommonManager.Instance.ScaleButton(button_se_on, 0.2f);
			button_se_on.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			button_se_off.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			DataBaseManager.Instance.setData("SE", 1);
		}
		else
		{
			CommonManager.Instance.ScaleButton(button_se_off, 0.2f);
			button_se_off.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			button_se_on.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			DataBaseManager.Instance.setData("SE", 0);
		}
		// SoundManager.Init(false) runs after the stored value changes, so the sound system reads
		// the new setting.
		SoundManager.Instance.Init(false);
	}
	
	/// <summary>
	/// Follows the same pattern as OnSe for the BGM key: val 0 stores 1, any other value stores 0.
	/// </summary>
	public void OnBgm(int val)
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		if (val == 0)
		{
			SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
			CommonManager.Instance.ScaleButton(button_bgm_on, 0.2f);
			button_bgm_on.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			button_bgm_off.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			DataBaseManager.Instance.setData("BGM", 1);
		}
		else
		{
			SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
			CommonManager.Instance.ScaleButton(button_bgm_off, 0.2f);
			button_bgm_off.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			button_bgm_on.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			DataBaseManager.Instance.setData("BGM", 0);
		}
		SoundManager.Instance.Init(false);
	}
	
	public void OnName()
	{
		string name = text_name.text;
		// An empty field is replaced with a default name, which is also written back into the
		// field so the screen matches what is saved and sent to ranking.
		if (name == string.Empty)
		{
			name = "名無し";
			text_name.text = "名無し";
		}
		DataBaseManager.Instance.setData("NAME", name);
		RankingManager.Instance.ChangeName(name);
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
	}

	/// <summary>
	/// Follows the same pattern as OnSe and OnBgm for the VOICE key.
	/// </summary>
	public void OnVoice(int val)
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		if (val == 0)
		{
			SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
			CommonManager.Instance.ScaleButton(button_voice_on, 0.2f);
			button_voice_on.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			button_voice_off.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			DataBaseManager.Instance.setData("VOICE", 1);
		}
		else
		{
			SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
			CommonManager.Instance.ScaleButton(button_voice_off, 0.2f);
			button_voice_off.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			button_voice_on.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			DataBaseManager.Instance.setData("VOICE", 0);
		}
		SoundManager.Instance.Init(false);
	}
	
	public void OnDeveloper()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		CommonManager.Instance.Developer();
	}
	
	public void OnFollow()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		CommonManager.Instance.Follow();
	}

	public void OnPresent()
	{
		// The 3.5 second guard is longer than the other buttons' guards and matches roughly the
		// length of the opening animation in Present.
		if (CommonManager.Instance.IsButton(3.5f))
			return;
		StartCoroutine(Present());
	}

	public void OnClosePresent()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
		// Restarts the start button pulse, which TitleMove skips while the present button is
		// showing.
		CommonManager.Instance.MoveToY(image_present, 1920.0f, 0.5f, 0.0f, 2);
		CommonManager.Instance.ScaleLoop(button_start, 1.05f);
		is_get = false;
	}
	
	private IEnumerator Present()
	{
		// yyyyMMdd parsed as an int gives an eight-digit number whose numeric order is the date
		// order, so Init can compare it with PLAYDATE using <.
		int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
		DataBaseManager.Instance.setData("PLAYDATE", today);
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_FON);
		button_present.SetActive(false);
		image_present.SetActive(true);
		CommonManager.Instance.ScaleFromTo(image_present, 0.0f, 0.5f, 0.5f, 0.0f);
		yield return new WaitForSeconds(0.2f);
		CommonManager.Instance.GetPrefab("Prefab/effect_bat", image_present.transform.position, 3.0f);
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BAT);
		yield return new WaitForSeconds(0.6f);
		CommonManager.Instance.Shake(image_present, 0.1f, 1.0f);
		yield return new WaitForSeconds(1.0f);
		CommonManager.Instance.RotateZ(image_present, 0, 1080, 0.6f);
		CommonManager.Instance.GetPrefab("Prefab/effect_charge", image_present.transform.position, 2.0f);
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CHARGE);
		yield return new WaitForSeconds(0.3f);
		CommonManager.Instance.ScaleDown(image_present, 0.5f, 0.0f);
		// Draws from 1 to MAX_CHARA; a draw above MAX_NORMAL_CHARA is drawn again whenever
		// GetRandom(2, 3) is true, so rare numbers come up less often than with a single uniform
		// draw.
		do {
			get_no = CommonManager.Instance.GetRandomRange(1, CommonManager.MAX_CHARA);
		} while (get_no > CommonManager.MAX_NORMAL_CHARA && CommonManager.Instance.GetRandom(2, 3));


		// A level of -1 means the character is not owned yet and gets inserted; a level below 50
		// is raised by one; at 50 nothing is stored.
		float chara_level = DataBaseManager.Instance.getCharaLevel(get_no);
		if (chara_level == -1.0f) {
			DataBaseManager.Instance.insertChara(get_no);
		}
		else if (chara_level < 50.0f) {
			DataBaseManager.Instance.setCharaLevel(get_no, (int)(chara_level + 1.0f));
		}
		
		yield return new WaitForSeconds(0.8f);
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_GET);
		CommonManager.Instance.ScaleFromTo(image_present, 0.0f, 1.0f, 0.5f, 0.0f);
		CommonManager.Instance.RotateY(image_present, 180, 0.0f, 0.3f);
		// GameObject.Find only returns active objects; this lookup works because image_present was
		// activated at the start of the coroutine.
		CommonManager.Instance.SetActive(GameObject.Find("ImageUra"), false, 0.15f);
		CommonManager.Instance.ScaleLoop(text_new.gameObject, 1.1f);
		image_present.transform.FindChild("TextNo").GetComponent<Text>().text = "No." + get_no.ToString();
		yield return new WaitForSeconds(0.1f);
		CommonManager.Instance.GetPrefab("Prefab/effect_light_magic", image_present.transform.position, 3.0f);
		image_charactor.GetComponent<Image>().sprite = CommonManager.Instance.GetSprite(get_no);
		text_get.text = CommonManager.Instance.GetName(get_no);
		CommonManager.Instance.Jump(image_charactor);
		CommonManager.Instance.RotateLoop(image_charactor, false);
		CommonManager.Instance.GetPrefab("Prefab/effect_sing", new Vector2(image_charactor.transform.position.x, image_charactor.transform.position.y + 0.5f), 3.0f);

		// Branches on the level read before the database update, so the labels match what was
		// stored above.
		if (chara_level == -1.0f) {
			SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_GET_NEW);
			//新規Lv1取得
			if (get_no > CommonManager.MAX_NORMAL_CHARA) {
					//レア
					text_new.text = "レア！";
					SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_RARE_GET, 0.0f);
			}
			else {
				text_new.text = "NEW!";
				SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_CHARA_GET, 0.0f);
			}
			
		}	
		else if (chara_level < 50.0f) {
			// Mirrors the stored increment for display: a level read as 7 is saved as 8 and shown
			// as "Lv.8".
			chara_level++;
			text_new.color = new Color(0.6f, 0.6f, 1.0f);
			text_new.text = "Lv." + ((int)chara_level).ToString();
			SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_LEVELUP, 0.3f);
			yield return new WaitForSeconds(0.1f);
			CommonManager.Instance.GetPrefab("Prefab/effect_levelup", image_present.transform.position, 2.0f);
		}
		else {
			text_new.color = new Color(0.6f, 0.6f, 1.0f);
			text_new.text = "Lv.MAX";
		}
		// Stays true until OnClosePresent, which keeps Update from handling character taps while
		// the result is on screen.
		is_get = true;
	}

	public void OnMovie()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		AdfuriManager.Instance.playMovieReward();
	}

	/// <summary>
	/// Private and never called inside this class; TitleMove hands this GameObject to AdfuriManager
	/// as the movie reward source. vars holds the status as an int, then two strings.
	/// </summary>
	private void MovieRewardCallback(ArrayList vars)
	{
		AdfurikunMovieRewardUtility.ADF_MovieStatus status = (AdfurikunMovieRewardUtility.ADF_MovieStatus)(int)vars[0];
		string code = (string)vars[1];
		string msg = (string)vars[2];
		
		switch(status) {
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.START:
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.FINISH:
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.CLOSE:
				// The character number comes from Init's setCharaNo, so the reward raises the
				// level of the character shown as image_chara1, and only while it is below 50.
				float level = DataBaseManager.Instance.getCharaLevel(CommonManager.Instance.getCharaNo());
				if (level == -1)
				{
				}
				else if (level < 50)	{
					DataBaseManager.Instance.setCharaLevel(CommonManager.Instance.getCharaNo(), (int)(level + 1.0f));
					SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_LEVELUP, 0.3f);
					SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_GET);
					CommonManager.Instance.GetPrefab("Prefab/effect_levelup", new Vector2(image_chara1.transform.position.x, image_chara1.transform.position.y + 0.5f), 2.0f);
					CommonManager.Instance.GetPrefab("Prefab/effect_sing", new Vector2(image_chara1.transform.position.x, image_chara1.transform.position.y + 0.5f), 3.0f);
					CommonManager.Instance.Jump(image_chara1);
					// TitleMove shows the movie button only while CommonManager.getMovie() is
					// false.
					CommonManager.Instance.setMovie();
				}
				else {
				}

			// The movie button is hidden after every CLOSE report, whatever the level was.
			button_movie.SetActive(false);
			
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.ERROR:
			break;
		default:
			// Statuses not listed above return here, so the log line below is skipped.
			return;
		}
		Debug.Log("MovieRewardCallback");
	}


	public void OnTutorial()
	{
		if (CommonManager.Instance.IsButton(0.2f))
			return;
		CommonManager.Instance.ScaleButton(button_tutorial, 0.2f);
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_BUTTON);
		Tutorial();
	}
	
	/// <summary>
	/// Stops running tweens before the text parts scale in one second apart (delays 0.2, 1.2, 2.2,
	/// 3.2), so reopening the tutorial replays the sequence from scratch.
	/// </summary>
	private void Tutorial()
	{
		is_tutorial_open = true;
		CommonManager.Instance.MoveToX(image_tutorial, 0.0f, 0.5f, 0.0f, false);
		CommonManager.Instance.RotateLoop(image_tutorial_chara, false);
		iTween.Stop(image_setumei);
		iTween.Stop(text_tutorial1);
		iTween.Stop(text_tutorial2);
		iTween.Stop(text_tutorial3);
		CommonManager.Instance.ScaleFromTo(image_setumei, 0.0f, 1.0f, 0.4f, 0.2f);
		CommonManager.Instance.ScaleFromTo(text_tutorial1, 0.0f, 1.0f, 0.4f, 1.2f);
		CommonManager.Instance.ScaleFromTo(text_tutorial2, 0.0f, 1.0f, 0.4f, 2.2f);
		CommonManager.Instance.ScaleFromTo(text_tutorial3, 0.0f, 1.0f, 0.4f, 3.2f);
	}
	
	public void OnTutorialClose()
	{
		if (CommonManager.Instance.IsButton(0.0f))
			return;
		SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_CLOSE);
		CommonManager.Instance.MoveToX(image_tutorial, 1200.0f, 0.5f, 0.0f, false);
		is_tutorial_open = false;
		// Only on the first-play path does closing the tutorial go on into the game.
		if (is_tutorial) {
			OnPlay();
		}
	}

	/// <summary>
	/// Clears stored data and reloads the title scene, so Init runs again on the reset values.
	/// </summary>
	public void OnReset()
	{
		DataBaseManager.Instance.reset();
		Application.LoadLevel("title");
	}

	/// <summary>
	/// Called once from Start. Each lookup uses GameObject.Find, which only sees active objects, so
	/// every object has to be found before anything here deactivates it.
	/// </summary>
	private void Init()
	{
		is_tutorial = false;
		is_tutorial_open = false;
		is_option = false;
		is_get = false;
		AdfuriManager.Instance.ShowBannerAd();
		AdmobManager.Instance.ShowBannerAd();
		group_title = GameObject.Find("GroupTitle");
		button_start = GameObject.Find("ButtonStart");
		button_collect = GameObject.Find("ButtonCollect");
		button_option = GameObject.Find("ButtonOption");
		button_ranking = GameObject.Find("ButtonRanking");
		button_tutorial = GameObject.Find("ButtonTutorial");
		button_twitter = GameObject.Find("ButtonTwitter");
		button_movie = GameObject.Find("ButtonMovie");
		image_line = GameObject.Find("ImageLine");
		button_se_on = GameObject.Find("ButtonSEOn");
		button_se_off = GameObject.Find("ButtonSEOff");
		button_bgm_on = GameObject.Find("ButtonBGMOn");
		button_bgm_off = GameObject.Find("ButtonBGMOff");
		button_voice_on = GameObject.Find("ButtonVoiceOn");
		button_voice_off = GameObject.Find("ButtonVoiceOff");
		button_title = GameObject.Find("ButtonTitle");
		text_name = GameObject.Find("InputFieldName").GetComponent<InputField>();
		// A stored 0 dims the "on" button and any other value dims the "off" button, so the bright
		// button shows the current setting.
		if (DataBaseManager.Instance.getData("SE") == 0)
		{
			button_se_on.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		}
		else
		{
			button_se_off.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		}
		if (DataBaseManager.Instance.getData("BGM") == 0)
		{
			button_bgm_on.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		}
		else
		{
			button_bgm_off.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		}
		if (DataBaseManager.Instance.getData("VOICE") == 0)
		{
			button_voice_on.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		}
		else
		{
			button_voice_off.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		}
		text_name.text = DataBaseManager.Instance.getString("NAME");
		image_alpha = GameObject.Find("ImageAlpha");
		button_present = GameObject.Find("ButtonPresent");
		// Uses the same eight-digit date form that Present writes to PLAYDATE.
		int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
		// If PLAYDATE is before today, the present is offered. Otherwise the present is hidden,
		// and TitleMove has the start button pulse once it has scaled in.
		if (DataBaseManager.Instance.getData("PLAYDATE") < today)
		{
			iTween.MoveFrom(button_present, iTween.Hash("y", 1200, "islocal", true, "time", 1.0f, "delay", 1.0f, "EaseType", iTween.EaseType.easeOutBounce));
			CommonManager.Instance.ScaleLoop(button_present, 1.1f);
		}
		else
		{
			button_present.SetActive(false);
		}
		image_present = GameObject.Find("ImagePresent");
		image_charactor = GameObject.Find("ImageCharactor");
		text_get = GameObject.Find("TextGet").GetComponent<Text>();
		text_new = GameObject.Find("TextNew").GetComponent<Text>();
		// Hidden only after its reference has been kept, because GameObject.Find cannot locate it
		// once it is inactive.
		image_present.SetActive(false);
		image_logo = GameObject.Find("ImageLogo");
		image_tutorial = GameObject.Find("ImageTutorial");
		image_tutorial_chara = GameObject.Find("ImageTutorialChara");
		image_setumei = GameObject.Find("ImageSetumei");
		text_tutorial1 = GameObject.Find("TextTutorial1");
		text_tutorial2 = GameObject.Find("TextTutorial2");
		text_tutorial3 = GameObject.Find("TextTutorial3");
		image_chara1 = GameObject.Find("ImageChara1");
		int no = DataBaseManager.Instance.getData("NO");
		// NO of 0 means no saved choice, so a random owned character is used as the first one.
		if (no == 0) {
			no = DataBaseManager.Instance.getCharaRandom(0);//初期キャラランダム
		}
		image_chara1.GetComponent<Image>().sprite = CommonManager.Instance.GetSprite(no);
		CommonManager.Instance.setCharaNo(no);
		image_chara2 = GameObject.Find("ImageChara2");
		no = DataBaseManager.Instance.getCharaRandom(no);
		// getCharaRandom returning 0 leaves no second character, so image_chara2 is hidden.
		if (no == 0) {
			image_chara2.SetActive(false);
		}
		else {
			image_chara2.GetComponent<Image>().sprite = CommonManager.Instance.GetSprite(no);
		}

		//喋る
		switch (UnityEngine.Random.Range(0, 4)) {
		case 0:
			SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_TITLE, 0.0f);
			break;
		case 1:
			SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_TITLE2, 0.0f);
			break;
		case 2:
			SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_TITLE3, 0.0f);
			break;
		case 3:
			SoundManager.Instance.PlayVoice(SoundManager.TYPE_VOICE_TITLE4, 0.0f);
			break;
		}
		// When GetRandom(1, 2) is true, the rain effect is turned off for this visit.
		if (CommonManager.Instance.GetRandom(1, 2)) {
			GameObject.Find("effect_rain").SetActive(false);	
		}
		SoundManager.Instance.PlayBGM(SoundManager.TYPE_BGM_TITLE);
		TitleMove();

	}

	private IEnumerator StartLoop()
	{
		yield return new WaitForSeconds(0.8f);
		CommonManager.Instance.ScaleLoop(button_start, 1.05f);
	}

	private void TitleMove()
	{
		// Called only for its effect; the result is discarded, and the same 0.8 matches the length
		// of the intro below.
		CommonManager.Instance.IsButton(0.8f);
		CommonManager.Instance.MoveFromX(button_collect, -1000.0f, 0.5f, 0.3f);

		// The movie button appears only when GetRandom(1, 3) is true, the current character is
		// below level 50, and no movie has been recorded through setMovie.
		if (CommonManager.Instance.GetRandom(1, 3) 
			&& DataBaseManager.Instance.getCharaLevel(CommonManager.Instance.getCharaNo()) < 50.0f 
			&& ! CommonManager.Instance.getMovie()) {
			AdfuriManager.Instance.setMovieRewardSrcObject(gameObject);
			CommonManager.Instance.MoveFromX(button_movie, 1000.0f, 0.5f, 0.3f);
			CommonManager.Instance.RotateLoop(button_movie, false);
		} else {
			button_movie.SetActive(false);
		}

		CommonManager.Instance.ScaleFromTo(button_start, 0.0f, 1.0f, 0.4f, 0.4f);
		// While the present button is showing, the pulse waits for OnClosePresent to start it.
		if (! button_present.activeSelf) {
			StartCoroutine(StartLoop());
		}
		CommonManager.Instance.ScaleFromTo(button_twitter, 0.0f, 1.0f, 0.4f, 0.4f);
		CommonManager.Instance.ScaleFromTo(button_ranking, 0.0f, 1.0f, 0.4f, 0.5f);
		CommonManager.Instance.ScaleFromTo(button_tutorial, 0.0f, 1.0f, 0.4f, 0.6f);
		CommonManager.Instance.ScaleFromTo(button_option, 0.0f, 1.0f, 0.4f, 0.7f);
		CommonManager.Instance.MoveFromToX(image_line, 1200.0f, 0.0f, 0.3f, 0.0f);
		CommonManager.Instance.MoveFromY(image_logo, 1920.0f, 0.5f, 0.6f);
		CommonManager.Instance.MoveFromX(image_chara1, -1200.0f, 0.5f, 0.6f);
		CommonManager.Instance.MoveFromX(image_chara2, 1200.0f, 0.5f, 0.6f);
		CommonManager.Instance.RotateLoop(image_chara1, false);
		CommonManager.Instance.RotateLoop(image_chara2, true);
	}

	private void Start()
	{
		Init();
	}

	private void Update()
	{
		// While IsButton reports true, keys and touches are both ignored for this frame.
		if (CommonManager.Instance.IsButton(0.0f))
			return;

		// Escape backs out of options when they are open and quits the app otherwise.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			if (is_option) {
				OnTitle();
			}
			else {
				Application.Quit();
			}
		}
		// Z and X are keyboard shortcuts for OnPlay and OnCollect and go through the same guards.
		if (Input.GetKeyUp(KeyCode.Z)) {
			OnPlay();
		}
		if (Input.GetKeyUp(KeyCode.X)) {
			OnCollect();
		}
		// Overlays block character taps, but the keys above are still handled.
		if (is_option || is_tutorial_open || is_get)
			return ;
		for (int i = 0; i < Input.touchCount; i++) {
			if (Input.touches [i].phase == TouchPhase.Began) {
				float x = Input.touches [i].position.x;
				float y = Input.touches [i].position.y;
				Collider2D col = CommonManager.Instance.getTouchCollider2D(x, y);
				if (col == null) {
					Debug.Log ("null");
				}
				else if (col.tag == "Player") {
					// Returning here leaves the whole Update, so any other touches that began in
					// the same frame are not processed.
					if (CommonManager.Instance.IsButton(1.0f))
						return;
					CommonManager.Instance.Jump(col.gameObject);
					SoundManager.Instance.PlaySE(SoundManager.TYPE_SE_GET);
					CommonManager.Instance.GetPrefab("Prefab/effect_select", new Vector2(col.transform.position.x, col.transform.position.y + 0.5f), 3.0f);
				}
			}
		}
	}
}
