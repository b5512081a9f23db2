/*
 * Builds an Event from a session, type and config. It stamps the current time and both ids, maps
 * the type to a one-letter code, and records the session index and time. It then adds
 * type-specific details and the caller's payload merged with the config's payload additions.
 */
using System;
using System.Collections.Generic;

using BrasaBex;
using BrasaBex.Lib;

namespace BrasaBex
{
	public static class EventFactory
	{
		public static Event CreateEvent(Session session, EventType type, Dictionary<string, string> payload, string eventName, int amount, GAConfig config)
		{
			Event anEvent = new Event();
			anEvent.t = Util.GetTime();
			anEvent.u = config.UserUniqueId;
			anEvent.a = config.ApplicationId;
			anEvent.e = GetEventTypeName(type);
			anEvent.s = GetSessionDetails(session);
			anEvent.d = GetEventDetails(type, eventName, amount, config);
            // The additions are written into the caller's own dictionary, and that same object is
            // then stored in p.
            AddPayloadAdditions(config, payload);
			anEvent.p = payload;
			return anEvent;
		}

        private static void AddPayloadAdditions(GAConfig config, Dictionary<string, string> payload)
        {
           if(payload != null)
            {
                foreach(var entry in config.PayloadAdditions)
                {
                    // Each delegate is called now, so the value reflects the moment of event
                    // creation. Dictionary.Add throws if the payload already has that key. A null
                    // payload skips the additions and leaves p null.
                    payload.Add(entry.Key, entry.Value());
                }
            }
        }

		private static Dictionary<String, String> GetEventDetails(EventType type, string eventName, int amount, GAConfig config)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			
			// An unlisted type would leave the dictionary empty, but GetEventTypeName above throws
			// for such a type first.
			switch(type)
			{
			case EventType.EVENT:
				dict.Add("ev", eventName);
				break;

			case EventType.INSTALL:
				dict.Add("idfa_gaid", config.IDFA);
				dict.Add("device", config.Device);
				dict.Add("os", config.OS);
				dict.Add("app_version", config.ApplicationVersion);
				dict.Add("tz", config.Timezone);
				break;

			case EventType.LOGIN:
				dict.Add("app_version", config.ApplicationVersion);
				dict.Add("sdk_version", config.SDKVersion);
				break;

			case EventType.REVENUE:
				// For example, TrackRevenue(399) is stored as "399".
				dict.Add("amount", amount.ToString());
				break;
			}
			return dict;
		}

		private static Dictionary<String, String> GetSessionDetails (Session session)
		{
			return new Dictionary<String, String> {{"i", session.GetIndex().ToString()}, {"st", session.GetSessionTime().ToString()}};
		}
		
		private static String GetEventTypeName (EventType type)
		{
			switch(type)
			{	
			case EventType.EVENT:
				return "c";
			case EventType.INSTALL:
				return "i";
			case EventType.LOGIN:
				return "l";
			case EventType.REVENUE:
				return "r";
			default:
				throw new NotImplementedException ("Event type not implemented.");
			}
		}
	}
}
