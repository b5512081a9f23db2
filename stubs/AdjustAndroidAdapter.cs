// Stand-in for Adjust's Android attribution, which can't be had here: it logs each event it is given.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.Services.Analytics;
using UnityEngine;

namespace com.brataren.analytics
{
	public class AdjustAndroidAdapter : Analytics
	{
		public override void TrackEvent(string eventName, Dictionary<string, string> parameters)
		{
			Debug.Log("[Adjust] " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
		}
	}
}
