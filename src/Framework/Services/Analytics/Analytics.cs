/*
 * Analytics adds TrackEvent to a Provider. AnalyticsProxy passes Start, Destroy and each event to
 * every analytics in its list, in list order, handing all of them the same parameters dictionary.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Analytics
{
	public abstract class Analytics : Provider
	{
		public abstract void TrackEvent(string eventName, Dictionary<string, string> parameters);
	}

	// Hands each event to every analytics in its list.
	public class AnalyticsProxy : Analytics
	{
		private List<Analytics> _analytics;

		public AnalyticsProxy(List<Analytics> analytics)
		{
			// The list is kept by reference, so later changes to it reach the proxy.
			_analytics = analytics;
		}

		public override void Start()
		{
			_analytics.ForEach(analytics => analytics.Start());
		}

		public override void Destroy()
		{
			_analytics.ForEach(analytics => analytics.Destroy());
		}

		public override void TrackEvent(string eventName, Dictionary<string, string> parameters)
		{
			_analytics.ForEach(analytics => analytics.TrackEvent(eventName, parameters));
		}
	}
}
