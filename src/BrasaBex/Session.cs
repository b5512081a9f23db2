using UnityEngine;
using System;
using System.IO;

using BrasaBex.Lib;

namespace BrasaBex
{
	public class Session
	{
		private const string SESSION_FILE = "ga_session";

		private int m_index;
		private Int64 m_startTime;

		// Counts this launch in the install's session file and starts the session's clock.
		public Session()
		{
			string path = Application.persistentDataPath + "/" + SESSION_FILE;
			if (File.Exists(path))
			{
				int.TryParse(File.ReadAllText(path), out m_index);
			}
			m_index++;
			File.WriteAllText(path, m_index.ToString());
			m_startTime = Util.GetTime();
		}

		// How many launches this install has had, 1 on the first.
		public int GetIndex()
		{
			return m_index;
		}

		// Seconds since this launch's session began.
		public Int64 GetSessionTime()
		{
			return Util.GetTime() - m_startTime;
		}
	}
}
