/*
 * Plugs the BrasaBex SDK in as an Analytics provider. Start initialises GA with this app's id, the
 * game version, PROD mode, the user id and the device identifier. TrackEvent forwards each event
 * to GA unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Analytics.Implementations.BrasaBex
{
	// The join to the BrasaBex SDK.
	public class BrasaBexAdapter : Analytics
	{
		private const string APPLICATION_ID = "blockmerge";

		public override void Start()
		{
			GA.Init(new GAConfig()
				.SetApplicationId(APPLICATION_ID)
				.SetApplicationVersion(Game.APPLICATION_VERSION.ToString())
				.SetMode(GAConfig.PROD)
				.SetUserId(ServiceLocator.GetUser().GetUserId())
				.SetIDFA(SystemInfo.deviceUniqueIdentifier));
		}

		public override void TrackEvent(string eventName, Dictionary<string, string> parameters)
		{
			GA.TrackEvent(eventName, parameters);
		}
	}
}
