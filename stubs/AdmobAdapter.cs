// Stand-in for the AdMob ad service, which can't be had here: it shows no ads, it logs the banner shown or
// hidden and the interstitial shown.
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Advertising
{
	public class AdmobAdapter : Provider
	{
		public void ShowBanner()
		{
			Debug.Log("[Admob] Banner shown.");
		}

		public void HideBanner()
		{
			Debug.Log("[Admob] Banner hidden.");
		}

		public void ShowInterstitial()
		{
			Debug.Log("[Admob] Interstitial shown.");
		}
	}
}
