/*
 * Runs the result screen after a play. It counts the play, shows the score, best score and ranking
 * rank, and offers a present draw whose chance is the present percentage read from CommonManager.
 * Start calls Init, which finds every UI object by name, starts count-up tweens and random bonus
 * offers, then starts the LevelUp coroutine that reveals the buttons and shows either a review
 * panel or an interstitial ad. The is_get and is_review flags block several buttons while a prize
 * or the review panel is open, and is_levelup decides what a finished rewarded movie grants.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ResultGUI : MonoBehaviour {

	GameObject image_present;
	GameObject image_charactor;
	GameObject image_chara;
    GameObject image_review;
    GameObject image_review_chara;
    GameObject image_review_chara2;
    GameObject image_setumei1;
    GameObject image_setumei2;
    GameObject image_movie_prev;
	GameObject image_line;
	GameObject image_exp;
    RectTransform transform_exp;
	GameObject button_present;
	GameObject button_movie;
	GameObject button_twitter_plus;
    GameObject button_review;
    GameObject button_ranking;
    GameObject button_twitter;
    GameObject button_title;
    GameObject button_retry;

	Text text_best;
	Text text_high_score;
	Text text_score;
	Text text_rank;
	Text text_get;
	Text text_new;
	Text text_present;
	Text text_level;

	/// <summary>
	/// Present percentage from 0 to 100; bonuses add to it with a cap of 100, and Present compares
	/// it against 100 before drawing.
	/// </summary>
	int present;
	int chara_no;
	/// <summary>
	/// Character number drawn by Present; OnClosePresent resets it to 0, so OnTwitterGet then
	/// passes 0 just like OnTwitter.
	/// </summary>
	int get_no;
	/// <summary>
	/// True from a successful draw until OnClosePresent; while set, OnReview, OnRanking, OnTwitter
	/// and OnTwitterPlus do nothing.
	/// </summary>
	bool is_get;
    /// <summary>
    /// True while the review panel opened by LevelUp is up; each of the three review handlers
    /// clears it.
    /// </summary>
    bool is_review;
    /// <summary>
    /// Chooses what a finished rewarded movie grants: a level for the current character when true,
    /// +60 present when false.
    /// </summary>
    bool is_levelup;

	private const int AD_TIMING = 3;


	public void OnReview() {

		if ( is_get || is_review ) return;
        if( CommonManager.Instance.IsButton(0.2f) ) return;

        SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_BUTTON );
        CommonManager.Instance.Review();
	}

	public void OnRanking() {

        if( CommonManager.Instance.IsButton(0.2f) ) return;
        if ( is_get || is_review ) return;
		
        SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_BUTTON );
        RankingManager.Instance.ShowRanking();
	}

	public void OnPlay() {

        if( CommonManager.Instance.IsButton(0.2f) ) return;
		
        SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_BUTTON );
        
        FadeManager.Instance.LoadLevel( "play", 0.2f );
	}

	public void OnTitle() {

        if( CommonManager.Instance.IsButton(0.2f) ) return;

        SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_CLOSE );
		FadeManager.Instance.LoadLevel( "title", 0.2f );
	}

	/// <summary>
	/// StartCoroutine runs Present up to its first wait at once, so the present button is already
	/// hidden when this returns. The 3.5 argument to IsButton is longer than the roughly three
	/// seconds of waits in Present.
	/// </summary>
	public void OnPresent() {
		if( CommonManager.Instance.IsButton(3.5f) ) return;

		StartCoroutine( Present() );
		if( ! is_levelup ) {
			button_movie.SetActive( false );
		}
		button_twitter_plus.SetActive( false );
	}

	public void OnMovie(){

		if( CommonManager.Instance.IsButton(1f) ) return;

		// The preview shows for one second before the movie plays; MovieRewardCallback hides it on
		// FAILED, NOFILL or a finished movie, while NONE and FULLSCHEDULE leave it visible.
		image_movie_prev.SetActive( true );

		CommonManager.Instance.ScaleFromTo( image_movie_prev, 0f, 1f, 0.4f );

		StartCoroutine( MovieCoroutine() );
	}

	private IEnumerator MovieCoroutine() {
		yield return new WaitForSeconds( 1f );

		AdfuriManager.Instance.playMovieReward();

	}

	//アニーメーションの報酬でコールバック
	private void MovieRewardCallback( System.Collections.ArrayList vars ) {
		// vars carries the movie status as an int, followed by a message and an amount as strings.
		int status = ( int )vars [0];
		string message = ( string )vars [1];
		string amount = ( string )vars [2];

		switch( ( AdfurikunMovieRewardUtility.ADF_MovieStatus )status ){
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.NONE:

			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.FAILED:
			image_movie_prev.SetActive( false );
			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.FINISH:

			//報酬+60%
			if( is_levelup ) {
				// Level-up reward: a character at -1 (not stored) or at 50 gains nothing, though
				// the buttons still close; otherwise the level rises by one with effects, and
				// UpdateLevel redraws the bar and level text.
				float level = DataBaseManager.Instance.getCharaLevel( CommonManager.Instance.getCharaNo() );
				if( level == -1 ) {
				}else if( level < 50 ) {
					DataBaseManager.Instance.setCharaLevel( CommonManager.Instance.getCharaNo(), ( int )level + 1 );
					SoundManager.Instance.PlayVoice( SoundManager.TYPE_VOICE_LEVELUP, 0.3f );
					SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_GET );
					CommonManager.Instance.GetPrefab( "Prefab/effect_levelup", new Vector2( image_chara.transform.position.x, image_chara.transform.position.y + 0.5f ), 2f );
					CommonManager.Instance.GetPrefab( "Prefab/effect_sing", new Vector2( image_chara.transform.position.x, image_chara.transform.position.y + 0.5f ), 3f );
					CommonManager.Instance.Jump( image_chara );
					UpdateLevel();
				}
				button_movie.SetActive( false );
				image_movie_prev.SetActive( false );
			}else {
				// Present bonus with a cap: present 30 becomes 90, while present 70 becomes 130
				// and is cut to 100.
				present += 60;
				if( present > 100 ){
					present = 100;
				}
				CommonManager.Instance.GetPrefab( "Prefab/effect_ray", new Vector2( button_present.transform.position.x, button_present.transform.position.y + 0.5f ), 2f );

				// The tween starts from the stored present in CommonManager, not from the field,
				// and calls UpdatePresent with each interpolated value.
				iTween.ValueTo ( gameObject, iTween.Hash ( "from", CommonManager.Instance.getPresent(), "to", present, 
			                                           "time", 0.2f, "onUpdate", "UpdatePresent" ) );

				button_movie.SetActive( false );
				image_movie_prev.SetActive( false );

				SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_PRESENT );
			}

			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.FULLSCHEDULE:

			break;
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.NOFILL:
			image_movie_prev.SetActive( false );
			break;
		default :
			// Unknown statuses return early and skip the log below.
			return;
		}

		Debug.Log( "MovieRewardCallback" );
	}


	public void OnTwitterPlus() {
		if( CommonManager.Instance.IsButton(0.2f) ) return;
        if ( is_get || is_review ) return;

		// Same cap as the movie reward but +40: present 80 becomes 120 and is cut to 100. The
		// bonus is applied before CommonManager.Twitter is called.
		present += 40;
		if( present > 100 ){
			present = 100;
		}
		CommonManager.Instance.GetPrefab( "Prefab/effect_ray", new Vector2( button_present.transform.position.x, button_present.transform.position.y + 0.5f ), 2f );
		
		iTween.ValueTo ( gameObject, iTween.Hash ( "from", CommonManager.Instance.getPresent(), "to", present, 
		                                          "time", 0.2f, "onUpdate", "UpdatePresent" ) );
		
		button_twitter_plus.SetActive( false );

		SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_PRESENT );
		CommonManager.Instance.Twitter( CommonManager.OMIKUJI );

	}

	public void OnTwitter() {
        if( CommonManager.Instance.IsButton(0.2f) ) return;
        if ( is_get || is_review ) return;
		
		CommonManager.Instance.Twitter( 0 );
	}

	public void OnTwitterGet() {
		if( CommonManager.Instance.IsButton(0.2f) ) return;

		CommonManager.Instance.Twitter( get_no );
	}

	/// <summary>
	/// Plays a timed reveal: about 2.1 seconds of scaling, shaking and spinning, then the draw,
	/// then either a prize card or a miss effect after another 0.8 seconds.
	/// </summary>
	private IEnumerator Present() {

		SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_FON );
		button_present.SetActive( false );
		image_present.SetActive( true );

		CommonManager.Instance.ScaleFromTo( image_present, 0f, 0.5f, 0.5f );
		yield return new WaitForSeconds( 0.2f );

		CommonManager.Instance.GetPrefab( "Prefab/effect_bat", image_present.transform.position, 3f );
		SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_BAT );
		yield return new WaitForSeconds( 0.6f );

		CommonManager.Instance.Shake( image_present, 0.1f, 1f );
		yield return new WaitForSeconds( 1f );
		CommonManager.Instance.RotateZ( image_present, 0f, 360 * 3, 0.6f );
		CommonManager.Instance.GetPrefab( "Prefab/effect_charge", image_present.transform.position, 2f );
		SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_CHARGE );
		yield return new WaitForSeconds( 0.3f );
		CommonManager.Instance.ScaleDown( image_present, 0.5f, 0f );

		// A present of 100 or more always wins, because the || skips GetRandom; below that,
		// GetRandom receives present + 4 and 100, so present 30 passes 34 and 100.
		if( present >= 100 || CommonManager.Instance.GetRandom( present + 4, 100 ) ){

			//ガチャ(レアが出づらくなる)
			do {
				// Draws with GetRandomRange(1, MAX_CHARA, 0); a rare number above MAX_NORMAL_CHARA
				// is drawn again whenever GetRandom(2, 3) returns true, so rare results survive
				// less often than a single draw would give them.
				get_no = CommonManager.Instance.GetRandomRange( 1, CommonManager.MAX_CHARA, 0 );
			} while( get_no > CommonManager.MAX_NORMAL_CHARA && CommonManager.Instance.GetRandom( 2, 3 ) );

			// A level of -1 marks an unowned character, which is inserted; owned ones below 50
			// gain a level, and level 50 stays as it is.
			float level = DataBaseManager.Instance.getCharaLevel( get_no );
			if( level == -1 ) {
				DataBaseManager.Instance.insertChara( get_no );
			}else if( level < 50 ) {
				DataBaseManager.Instance.setCharaLevel( get_no, ( int )level + 1 );
			}

			yield return new WaitForSeconds( 0.8f );
			SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_GET );
			CommonManager.Instance.ScaleFromTo( image_present, 0f, 1f, 0.5f );
			CommonManager.Instance.RotateY( image_present, 180f, 0f, 0.3f );
			// The card back named ImageUra is hidden with a 0.15 argument while RotateY turns the
			// card over.
			CommonManager.Instance.SetActive( GameObject.Find( "ImageUra" ), false, 0.15f );
			CommonManager.Instance.ScaleLoop( text_new.gameObject, 1.1f );
			
			image_present.transform.FindChild( "TextNo" ).GetComponent<Text>().text = "No." + get_no.ToString();

            yield return new WaitForSeconds( 0.1f );
			CommonManager.Instance.GetPrefab( "Prefab/effect_light_magic", image_present.transform.position, 3f );
			image_charactor.GetComponent<Image>().sprite = CommonManager.Instance.GetSprite( get_no );
			text_get.text = CommonManager.Instance.GetName( get_no );
			CommonManager.Instance.Jump( image_charactor );
			CommonManager.Instance.RotateLoop( image_charactor, false );
			CommonManager.Instance.GetPrefab( "Prefab/effect_sing", new Vector2( image_charactor.transform.position.x, image_charactor.transform.position.y + 0.5f ), 3f );
			
			// The banner uses the level read before the update: -1 shows a new or rare label, 12
			// shows Lv.13 after the local increment, and 50 shows Lv.MAX.
			if( level == -1 ) {
				
				SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_GET_NEW );
				if( get_no > CommonManager.MAX_NORMAL_CHARA ) {
					text_new.text = "レア！";
					SoundManager.Instance.PlayVoice( SoundManager.TYPE_VOICE_RARE_GET );
				}else {
					text_new.text = "NEW!";
					SoundManager.Instance.PlayVoice( SoundManager.TYPE_VOICE_CHARA_GET );
				}
			}else {
				if( level < 50 ) {
					level ++;
					text_new.color = new Color( 0.6f, 0.6f, 1f );
					text_new.text = "Lv." + ( int )level;
					SoundManager.Instance.PlayVoice( SoundManager.TYPE_VOICE_LEVELUP, 0.3f );
					yield return new WaitForSeconds( 0.1f );
					CommonManager.Instance.GetPrefab( "Prefab/effect_levelup", image_present.transform.position, 2f );
				}else {
					text_new.color = new Color( 0.6f, 0.6f, 1f );
					text_new.text = "Lv.MAX";
				}
			}

			// Blocks the other buttons until OnClosePresent; a miss leaves is_get false.
			is_get = true;
		}else {
			yield return new WaitForSeconds( 0.8f );
			image_present.SetActive( false );
			SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_MISS );
			SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_NOGET );
			CommonManager.Instance.GetPrefab( "Prefab/effect_noget", image_charactor.transform.position, 3f );
		}
	}
	
	public void OnClosePresent() {
		if( CommonManager.Instance.IsButton(0.2f) ) return;

		SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_CLOSE );
		
		// Clearing get_no makes a later OnTwitterGet pass 0; the card is moved off to y 1920
		// rather than deactivated.
		get_no = 0;
		
		CommonManager.Instance.MoveToY( image_present, 1920, 0.5f, 0f, 2 );
		is_get = false;
	}

    /// <summary>
    /// Each review handler clears is_review and calls InputOk; LevelUp waits for that through
    /// WaitInputOk before it moves the panel away.
    /// </summary>
    public void OnReviewOk() {
        if ( CommonManager.Instance.IsButton(0.2f) ) return;

        is_review = false;
        SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_BUTTON );
        CommonManager.Instance.InputOk();

        CommonManager.Instance.Review();
    }

    public void OnReviewNG() {
        if ( CommonManager.Instance.IsButton(0.2f) ) return;

        is_review = false;
        SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_CLOSE );
        CommonManager.Instance.InputOk();
        
        // Storing REVIEW as 1 makes LevelUp's review condition false on later results; OK and
        // Later store nothing, so the panel can show again on a later best score.
        DataBaseManager.Instance.setData( "REVIEW", 1 );
    }

    public void OnReviewLater() {
        if ( CommonManager.Instance.IsButton(0.2f) ) return;

        is_review = false;
        SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_CLOSE );
        CommonManager.Instance.InputOk();
    }

    private void UpdateBest( int best ){
		text_best.text = best.ToString();
	}

	private void UpdateScore( int score ){
		text_score.text = score.ToString();
	}

	/// <summary>
	/// Target of the present tweens, showing values such as 45%.
	/// </summary>
	private void UpdatePresent( int val ){
		text_present.text = val.ToString() + "%";
	}

	/// <summary>
	/// Must run before any handler, since it fills the GameObject and Text fields through
	/// GameObject.Find; Start calls it once.
	/// </summary>
	public void Init() {
 		int play_count = DataBaseManager.Instance.getData( "PLAYCOUNT" );
        // The count is raised and stored first, so the very first result screen sees 1; LevelUp
        // uses it for review and ad timing.
        play_count ++;
        
        DataBaseManager.Instance.setData( "PLAYCOUNT", play_count );
        
        AdfuriManager.Instance.ShowBannerAd();
		AdmobManager.Instance.ShowBannerAd();
        
        int localBest = DataBaseManager.Instance.getData( "BEST" );
        int score = CommonManager.Instance.getScore();
        bool is_best = false;

		text_high_score = GameObject.Find( "TextHighScore" ).GetComponent<Text>();
        text_best = GameObject.Find( "TextBest" ).GetComponent<Text>();
        text_best.text = localBest.ToString();
        
        // Only a strictly higher score counts as best; BEST is stored at once, while the text
        // counts up from the old best after a one-second delay.
        if( score > localBest ) {
            is_best = true;
	        text_high_score.text = "更新!";
	        CommonManager.Instance.ScaleLoop( text_high_score.gameObject, 1.1f );

            iTween.ValueTo ( gameObject, iTween.Hash ( "from", localBest, "to", score, 
			                                           "time", 0.5f, "delay", 1f, "onUpdate", "UpdateBest" ) );

            DataBaseManager.Instance.setData( "BEST", score );
            
            SoundManager.Instance.PlayVoice( SoundManager.TYPE_VOICE_BEST );
		}else {
			SoundManager.Instance.PlayVoice( SoundManager.TYPE_VOICE_RESULT );
		}
        
		text_score = GameObject.Find( "TextScore" ).GetComponent<Text>();
		text_score.text = "0";
		iTween.ValueTo ( gameObject, iTween.Hash ( "from", 0, "to", score, 
		                                           "time", 0.5f, "delay", 1f, "onUpdate", "UpdateScore" ) );
        
        text_rank = GameObject.Find( "TextRank" ).GetComponent<Text>();
        int local_rank = DataBaseManager.Instance.getData( "RANK" );
        // The rank text joins the stored rank and the current rank from RankingManager: stored 5
        // and current 3 gives (5位→3位) and saves 3; stored 0 and current 3 gives (NEW→3位); a
        // current rank of 0 or less adds and saves nothing.
        int rank = RankingManager.Instance.MyRankList[RankingManager.RankingType.Ranking];
        CommonManager.Instance.setRank( rank );
        text_rank.text = string.Empty;
        if( local_rank <= 0 ) {
            text_rank.text += "(NEW";
        }else {
            text_rank.text += "(" + local_rank.ToString() + "位";
        }
        if( rank > 0 && local_rank != rank ) {
            text_rank.text += "→" + rank.ToString() + "位";
            DataBaseManager.Instance.setData( "RANK", rank );
        }
        text_rank.text += ")";

		image_present = GameObject.Find( "ImagePresent" );
		image_charactor = GameObject.Find( "ImageCharactor" );
		text_get = GameObject.Find( "TextGet" ).GetComponent<Text>();
        text_new = GameObject.Find( "TextNew" ).GetComponent<Text>();
        text_level = GameObject.Find( "TextLevel" ).GetComponent<Text>();
		image_line = GameObject.Find( "ImageLine" );
		// Parks the line at x 1000 until LevelUp moves it from 1200 to 0.
		CommonManager.Instance.SetX( image_line, 1000f );

		image_exp = GameObject.Find( "ImageExp" );
        transform_exp = GameObject.Find( "ImageBar" ).GetComponent<RectTransform>();

        // The card stays hidden until Present activates it.
        image_present.SetActive( false );
		button_present = GameObject.Find( "ButtonPresent" );
		present = CommonManager.Instance.getPresent();
		text_present = button_present.transform.FindChild( "Text" ).GetComponent<Text>();
		text_present.text = "0%";
		button_movie = GameObject.Find( "ButtonMovie" );
		button_twitter_plus = GameObject.Find( "ButtonTwitterPlus" );
		image_chara = GameObject.Find( "ImageChara" );
		chara_no = CommonManager.Instance.getCharaNo();
		image_chara.GetComponent<Image>().sprite = CommonManager.Instance.GetSprite( chara_no );
		// キャラクター画面外へ
		CommonManager.Instance.MoveFromX( image_chara, -1000f, 0.5f );
		
		CommonManager.Instance.RotateLoop( image_chara );
		
		CommonManager.Instance.MoveFromX( image_exp, -1000f, 0.5f );

        image_review_chara = GameObject.Find( "ImageReviewChara" );
        image_review_chara2 = GameObject.Find( "ImageReviewChara2" );
        image_setumei1 = GameObject.Find( "ImageSetumei1" );
        image_setumei2 = GameObject.Find( "ImageSetumei2" );
        
		image_movie_prev = GameObject.Find( "ImageMoviePrev" );
		image_movie_prev.SetActive( false );

        image_review = GameObject.Find( "ImageReview" );
        image_review.SetActive( false );

        // All three present-related buttons start inactive; the branch below turns on only the
        // ones offered this time.
        button_present.SetActive( false );
		button_movie.SetActive( false );
		button_twitter_plus.SetActive( false );

		button_review = GameObject.Find( "ButtonReview" );
        button_ranking = GameObject.Find( "ButtonRanking" );
        button_twitter = GameObject.Find( "ButtonTwitter" );
		button_title = GameObject.Find( "ButtonTitle" );
		button_retry = GameObject.Find( "ButtonRetry" );

		// Zero scale hides these buttons until LevelUp scales them to 1 with delays from 0.5 to
		// 0.8 seconds.
		button_review.transform.localScale = Vector3.zero;
        button_ranking.transform.localScale = Vector3.zero;
        button_twitter.transform.localScale = Vector3.zero;
		button_title.transform.localScale = Vector3.zero;
		button_retry.transform.localScale = Vector3.zero;

		//プレゼントガチャ取得
		if( present == 0 ) {}else {
            
            button_present.SetActive( true );
            
            // Below 100 there is room for a bonus: after GetRandom(1, 2) passes, the movie bonus,
            // the Twitter bonus and a level-up movie are tried in that order, each with its own
            // check. Labels show the bonus left before the cap: present 30 shows +60% and +40%,
            // present 70 shows +30% on both.
            if( present < 100 ) {

                if( CommonManager.Instance.GetRandom( 1, 2 ) ) {
                    if( CommonManager.Instance.GetRandom( 2, 3 ) ) {
                        //プレゼント報酬ムービー出現
				        AdfuriManager.Instance.setMovieRewardSrcObject( gameObject );
				        button_movie.SetActive( true );

				        CommonManager.Instance.RotateLoop( button_movie );
				        CommonManager.Instance.MoveFromX( button_movie, 1000f, 0.5f, 1f );
				        button_movie.transform.FindChild( "Text" ).GetComponent<Text>().text = "+" + Mathf.Min( 100 - present, 60 ) + "%";
                    }else if( CommonManager.Instance.GetRandom( 2, 3 ) ) {
                        //プレゼントツイッター出現
                        button_twitter_plus.SetActive( true );
                        CommonManager.Instance.RotateLoop( button_twitter_plus );
                        CommonManager.Instance.MoveFromX( button_twitter_plus, 1000f, 0.5f, 1f );
                        button_twitter_plus.transform.FindChild( "Text" ).GetComponent<Text>().text = "+" + Mathf.Min( 100 - present, 40 ) + "%";
                    }else if( DataBaseManager.Instance.getCharaLevel( CommonManager.Instance.getCharaNo() ) < 50 ) {
                        //レベルアップ
				        AdfuriManager.Instance.setMovieRewardSrcObject( gameObject );
                        // Switches the later movie reward from present to a level for the current
                        // character; offered only below level 50.
                        is_levelup = true;
				        button_movie.SetActive( true );

				        CommonManager.Instance.RotateLoop( button_movie );
				        CommonManager.Instance.MoveFromX( button_movie, 1000f, 0.5f, 1f );
				        button_movie.transform.FindChild( "Text" ).GetComponent<Text>().text = "LvUP";
                    }
                }

            }else {
                //レベルアップ
                if( CommonManager.Instance.GetRandom( 1, 2 ) && DataBaseManager.Instance.getCharaLevel( CommonManager.Instance.getCharaNo() ) < 50 ) {

				    // At 100 the draw already wins, so only the level-up movie can be offered.
				    AdfuriManager.Instance.setMovieRewardSrcObject( gameObject );
                    is_levelup = true;
				    button_movie.SetActive( true );

				    CommonManager.Instance.RotateLoop( button_movie );
				    CommonManager.Instance.MoveFromX( button_movie, 1000f, 0.5f, 1f );
				    button_movie.transform.FindChild( "Text" ).GetComponent<Text>().text = "LvUP";

                }
            }


            // The present button drops in from a local y of 1200 with a bounce after 0.5 seconds
            // while its percentage counts up from 0.
            iTween.MoveFrom( button_present, iTween.Hash( "y", 1200, "islocal", true, "time", 1f, "delay", 0.5f, "EaseType", iTween.EaseType.easeOutBounce ) );

            iTween.ValueTo ( gameObject, iTween.Hash ( "from", 0, "to", present, 
			                                          "time", 0.5f, "onUpdate", "UpdatePresent" ) );


		}

        // This runs whether or not present is 0.
        CommonManager.Instance.ScaleLoop( button_present, 1.1f );

        // Started last because LevelUp uses image_line, the buttons and the review objects found
        // above.
        StartCoroutine( LevelUp( is_best, play_count ) );

		SoundManager.Instance.PlayBGM( SoundManager.TYPE_BGM_RESULT );
	}

    //レベルアップ
    private void UpdateLevel() {
			
        // Experience becomes a float level whose whole part is the level and whose fraction fills
        // the bar: 12.4 shows Lv.12 and passes 240 and 0.4 to setBarPercent; 50 or more gives a
        // full bar and Lv.MAX.
        int chara_exp = DataBaseManager.Instance.getCharaExp( chara_no );
		float level = CommonManager.Instance.getLevel( chara_exp );
        int local_level = ( int )level;
        if( local_level >= 50 ) {
            CommonManager.Instance.setBarPercent( transform_exp, 240, 1.0f );
            text_level.text = "Lv.MAX";
        }else {
		    CommonManager.Instance.setBarPercent( transform_exp, 240, level - local_level );
		    text_level.text = "Lv." + local_level.ToString();
        }
	}

    /// <summary>
    /// Sequences the end of the screen: level bar, line slide, button pop-ins, then either the
    /// review panel or an interstitial ad.
    /// </summary>
    private IEnumerator LevelUp( bool is_best, int play_count ) {
			
        UpdateLevel();
        yield return new WaitForSeconds( 0.4f );

		CommonManager.Instance.MoveFromToX( image_line, 1200, 0f, 0.3f );
        
        CommonManager.Instance.ScaleFromTo( button_review, 0f, 1f, 0.2f, 0.5f );
        CommonManager.Instance.ScaleFromTo( button_ranking, 0f, 1f, 0.2f, 0.6f );
        CommonManager.Instance.ScaleFromTo( button_twitter, 0f, 1f, 0.2f, 0.7f );
		CommonManager.Instance.ScaleFromTo( button_title, 0f, 1f, 0.2f, 0.8f );
		CommonManager.Instance.ScaleFromTo( button_retry, 0f, 1f, 0.2f, 0.8f );
		
        //レビュー表示
        if( is_best && play_count > 5 && DataBaseManager.Instance.getData( "REVIEW" ) == 0 ) {
            is_review = true;
            
            image_review.SetActive( true );
            CommonManager.Instance.MoveToY( image_review, -100f, 0.5f, 0f, 0 );
            
            CommonManager.Instance.RotateLoop( image_review_chara, false );
            CommonManager.Instance.RotateLoop( image_review_chara2, true );
		    CommonManager.Instance.ScaleFromTo( image_setumei1, 0f, 1f, 0.4f, 0.5f );
		    CommonManager.Instance.ScaleFromTo( image_setumei2, 0f, 1f, 0.4f, 1.5f );

            // Waits here until a review handler calls InputOk, so the panel leaves only after an
            // answer.
            yield return StartCoroutine( CommonManager.Instance.WaitInputOk() );

            CommonManager.Instance.MoveToY( image_review, 1920f, 0.5f, 0f, 2 );
        }else {
            // Interstitials come every three plays, alternating managers: counts 6, 12, 18 use
            // AdmobManager and 3, 9, 15 use AdfuriManager; other counts and review rounds show
            // none.
            if( play_count % 6 == 0 ) {
                yield return new WaitForSeconds( 0.8f );
                AdmobManager.Instance.ShowInterstitialAd();
            }else if( ( play_count - 3 ) % 6 == 0 ) {
                yield return new WaitForSeconds( 0.8f );
                AdfuriManager.Instance.ShowInterstitial();
            }
        }
	}

	void Start () {

		Init();

	}

	void Update () {

		if( CommonManager.Instance.IsButton( 0f ) ) return;

		// タップ処理
		for( int i = 0; i < Input.touchCount; i ++ ) {
			if( Input.touches[i].phase == TouchPhase.Began ) {
				float touch_x = Input.touches[i].position.x;
				float touch_y = Input.touches[i].position.y;
				// Each new touch is resolved to a 2D collider, and only one tagged Player reacts.
				Collider2D touch = CommonManager.Instance.getTouchCollider2D( touch_x, touch_y );
				if( touch == null ) {
					//何もタッチしていない
					Debug.Log( "null" );
				}else {
					//タッチされたオブジェクト
					if( touch.tag == "Player" ) {

						// This return leaves Update entirely, skipping the remaining touches and
						// the Z key check for this frame.
						if( CommonManager.Instance.IsButton( 1 ) ) return;

						CommonManager.Instance.Jump( image_chara );
						SoundManager.Instance.PlaySE( SoundManager.TYPE_SE_GET );
						CommonManager.Instance.GetPrefab( "Prefab/effect_sing", new Vector2( image_chara.transform.position.x, image_chara.transform.position.y + 0.5f ), 3f );

					}
				}
			}
		}

		// The Z key fires OnPresent while the present button is shown, as a tap on it would.
		if( Input.GetKey( KeyCode.Z ) && button_present.activeSelf ) {
			// Holding Z keeps the key test true every frame, but OnPresent hides button_present at
			// once, so the draw starts only once.
			OnPresent();
		}
	}
}
