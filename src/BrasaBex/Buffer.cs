/*
 * Queues analytics events in memory and sends them one at a time, oldest first, through
 * HTTPAdapter, removing each only after the server confirms it. A flag keeps at most one request
 * in flight. Success pops the head and chains to the next event, while failure only clears the
 * flag, so the same head is retried on the next Send or KickQueue. The queue outlives a restart
 * because it is written as one JSON line per event to an encrypted file and read back in the
 * constructor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Security.Cryptography;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BrasaBex
{
    public class Buffer
    {
		private string m_filename;

      	private List<Event> m_buffer = new List<Event>();

        private bool m_isInProgress = false;

        private SceneAdapter m_adapter;
        private GAConfig m_config;

        public Buffer(string bufferFile, GAConfig config, SceneAdapter adapter)
        {
            // The persistent data path keeps the file across app launches.
            m_filename = Application.persistentDataPath + "/" + bufferFile;
			m_adapter = adapter;
      		m_config = config;
      
      		// Loading comes before the first send so events left from an earlier run go out ahead
      		// of new ones.
      		LoadFromFile();
      		SendFirstInQueue();
        }
		
		/// <summary>
		/// Load and write use the same key and IV, so a file written here can be read back only
		/// with this pair.
		/// </summary>
		private static readonly string encryptionkey = "YOUR_32_CHARACTER_ENCRYPTION_KEY";
		private static readonly byte[] encryptioniv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    

        public void Send(Event anEvent)
        {
          	m_buffer.Add(anEvent);
			SendFirstInQueue();	
        }

		public void Persist()
		{
			WriteToFile();
		}

  		public void KickQueue()
  		{
    		SendFirstInQueue();
  		}

		private void SendFirstInQueue()
		{
			// The flag blocks a second request while one is pending. An empty queue makes this a
			// no-op.
			if (!m_isInProgress && m_buffer.Count > 0)
			{
				m_isInProgress = true;
				HTTPAdapter.SendEvent(m_adapter, m_config, m_buffer[0], OnSuccess, OnFailure);
			}
		}

		private void OnSuccess()
		{
			// The head is removed only here, so a failed send leaves the event at index 0 for the
			// next attempt.
			m_buffer.RemoveAt(0);
			m_isInProgress = false;
			SendFirstInQueue();
		}

		private void OnFailure()
		{
			// Nothing is resent here. The event waits for the next Send or KickQueue call.
			m_isInProgress = false;
		}

		private void LoadFromFile()
		{
			EncryptedLocalReader reader = null;
            try
            {
				reader = new EncryptedLocalReader(m_filename, encryptionkey, encryptioniv);
				String data = reader.ReadLine();
				// ReadLine returns null at end of file, which ends the loop.
				while (data != null)
				{
					Event anEvent = JsonConvert.DeserializeObject<Event>(data);
					m_buffer.Add(anEvent);
					data = reader.ReadLine();
				}

            }
            catch (Exception e)
            {
                // Events parsed before the error stay in the buffer. A missing or unreadable file
                // leaves the buffer as it was.
                Debug.LogError("[GA, Buffer] Failed to load from buffer: " + e);
            }
            finally
            {
				if (reader != null)
				{
					reader.Close();
				}
            }
		}

        private void WriteToFile()
        {
            EncryptedLocalWriter writer = new EncryptedLocalWriter(m_filename, encryptionkey, encryptioniv);
            for (int i = 0; i < m_buffer.Count; ++i)
            {
                // The head is written even while its send is in flight, so a pending event is kept
                // if the app stops before the reply arrives.
                writer.WriteLine(JsonConvert.SerializeObject(m_buffer[i]));
            }
            writer.Close();
        }
	}
}
