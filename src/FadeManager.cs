/*
 * Fades to black, loads a scene and fades back, using a full-screen black overlay under the
 * persistent FadeManager. LoadLevel starts the Fade coroutine unless a fade is running. is_fading
 * clears as soon as the load is requested, so a LoadLevel during the fade-in starts a new fade;
 * the older coroutine then stops and leaves the overlay to it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// シーン切り替え: 黒い全画面のImageで暗くしてから読み込み、明るく戻す
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
	private Image image_fade;
	private bool is_fading = false;

	void Awake()
	{
		///おなじゲームオブジェクトがあったら削除
		if (this != FadeManager.Instance)
		{
			GameObject.Destroy(this);
			return;
		}
		///シーン切り替えで削除しない
		DontDestroyOnLoad(this.gameObject);
		GameObject fade = new GameObject("ImageFade");
		fade.transform.SetParent(this.transform, false);
		///画面全体を覆い、各シーンのCanvasより手前に描く
		Canvas canvas = fade.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		canvas.sortingOrder = 100;
		image_fade = fade.AddComponent<Image>();
		fade.SetActive(false);
	}

	/// <summary>
	/// interval秒で暗くしてシーンを読み込み、interval秒で明るくする
	/// </summary>
	public void LoadLevel(string scene, float interval)
	{
		// A second call while the screen darkens would load a scene twice.
		if (is_fading)
		{
			return;
		}
		StartCoroutine(Fade(scene, interval));
	}

	private IEnumerator Fade(string scene, float interval)
	{
		is_fading = true;
		image_fade.gameObject.SetActive(true);
		// Alpha climbs as time over interval: with interval 0.5, after one 0.1 s frame the alpha
		// is 0.2. An interval of 0 skips the loop and goes straight to full black.
		for (float time = 0; time < interval; time += Time.deltaTime)
		{
			image_fade.color = new Color(0, 0, 0, time / interval);
			yield return null;
		}
		image_fade.color = Color.black;
		SceneManager.LoadScene(scene);
		is_fading = false;
		yield return null;
		// A fade started meanwhile takes the image over.
		for (float time = interval; time > 0 && !is_fading; time -= Time.deltaTime)
		{
			image_fade.color = new Color(0, 0, 0, time / interval);
			yield return null;
		}
		if (!is_fading)
		{
			image_fade.gameObject.SetActive(false);
		}
	}
}
