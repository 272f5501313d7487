/*
 * Stand-in for the second ad service, of banners and interstitials: each ad prints a line.
 */
using System;
using UnityEngine;

public class AdmobManager : SingletonMonoBehaviour<AdmobManager>
{
    void Awake()
    {
        if (this != AdmobManager.Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    public void ShowBannerAd() => Console.WriteLine("ad: admob banner");

    public void HideBannerAd() => Console.WriteLine("ad: admob banner hidden");

    public void ShowInterstitialAd() => Console.WriteLine("ad: admob interstitial");
}
