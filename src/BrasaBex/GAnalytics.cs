/*
 * Puts together a SceneAdapter GameObject configured with the mode, a Session that counts
 * launches, and a Buffer named ga_buffer, then records the launch. Each Track call builds one
 * event with EventFactory from the session, type, parameters, name, amount and config, and passes
 * it to the buffer's Send. In DEBUG mode each call also logs its type and name.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BrasaBex
{
	// Joins the SDK's parts: the scene adapter, the session and the buffer that sends the events.
	public class GAnalytics
	{
		private const string BUFFER_FILE = "ga_buffer";

		private GAConfig m_config;
		private SceneAdapter m_adapter;
		private Session m_session;
		private Buffer m_buffer;

		public GAnalytics(GAConfig config)
		{
			m_config = config;
			m_adapter = new GameObject("BrasaBex").AddComponent<SceneAdapter>().Configurate(config.Mode);
			m_session = new Session();
			m_buffer = new Buffer(BUFFER_FILE, config, m_adapter);
			m_adapter.AddListeners(OnPause, OnApplicationQuit);

			// The session has already counted this launch, so the index is 1 only when no earlier
			// count was read. INSTALL then goes to the buffer ahead of LOGIN.
			if (m_session.GetIndex() == 1)
			{
				Track(EventType.INSTALL, null, null, 0);
			}
			Track(EventType.LOGIN, null, null, 0);
		}

		public void TrackEvent(string eventName, Dictionary<string, string> parameters)
		{
			Track(EventType.EVENT, parameters, eventName, 0);
		}

		public void TrackRevenue(int amount, Dictionary<string, string> parameters)
		{
			Track(EventType.REVENUE, parameters, null, amount);
		}

		private void Track(EventType type, Dictionary<string, string> parameters, string eventName, int amount)
		{
			if (m_config.Mode == Mode.DEBUG)
			{
				Debug.Log("[GA, Analytics] Tracking " + type + " " + eventName);
			}
			m_buffer.Send(EventFactory.CreateEvent(m_session, type, parameters, eventName, amount, m_config));
		}

		// A pause persists the buffer, a resume sends what it holds.
		private void OnPause(bool paused)
		{
			if (paused)
			{
				m_buffer.Persist();
			}
			else
			{
				m_buffer.KickQueue();
			}
		}

		private void OnApplicationQuit()
		{
			m_buffer.Persist();
		}
	}
}
