/*
 * Stand-in for the ad service of banners, interstitials and rewarded movies: each ad prints a line.
 * A rewarded movie plays at once and reports START, FINISH and CLOSE to the object set for it.
 */
using System;
using System.Collections;
using UnityEngine;

public class AdfuriManager : SingletonMonoBehaviour<AdfuriManager>
{
    private GameObject movie_reward_src;

    void Awake()
    {
        if (this != AdfuriManager.Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    public void ShowBannerAd() => Console.WriteLine("ad: banner");

    public void HideBannerAd() => Console.WriteLine("ad: banner hidden");

    public void ShowInterstitial() => Console.WriteLine("ad: interstitial");

    public void setMovieRewardSrcObject(GameObject obj)
    {
        movie_reward_src = obj;
    }

    public void playMovieReward()
    {
        Console.WriteLine("ad: rewarded movie");
        if (movie_reward_src == null)
        {
            return;
        }
        foreach (AdfurikunMovieRewardUtility.ADF_MovieStatus status in new[] {
            AdfurikunMovieRewardUtility.ADF_MovieStatus.START,
            AdfurikunMovieRewardUtility.ADF_MovieStatus.FINISH,
            AdfurikunMovieRewardUtility.ADF_MovieStatus.CLOSE })
        {
            movie_reward_src.SendMessage("MovieRewardCallback", new ArrayList { (int)status, string.Empty, string.Empty });
        }
    }
}

public class AdfurikunMovieRewardUtility
{
    public enum ADF_MovieStatus
    {
        NONE,
        START,
        FINISH,
        CLOSE,
        ERROR,
        FAILED,
        FULLSCHEDULE,
        NOFILL,
    }
}
