/*
 * Holds string pairs in memory and writes them as one JSON object to db.json. HSProvider and
 * UserProvider read and write their values through ServiceLocator.GetDB. Start loads the file if
 * it exists and Set changes memory only. Flush, which Destroy calls, writes everything back.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Framework.Services
{
	// A key-value store kept in a file under the persistent data path.
	public class FilePersistence : Provider
	{
		private const string FILE_NAME = "db.json";

		private Dictionary<string, string> _values = new Dictionary<string, string>();

		private string FilePath
		{
			get { return Application.persistentDataPath + "/" + FILE_NAME; }
		}

		public override void Start()
		{
			if (File.Exists(FilePath))
			{
				_values = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath));
			}
		}

		public override void Destroy()
		{
			Flush();
		}

		public string Get(string key)
		{
			string value;
			// A missing key gives null, which UserProvider reads as no id made yet.
			return _values.TryGetValue(key, out value) ? value : null;
		}

		public void Set(string key, string value)
		{
			_values[key] = value;
		}

		public void Flush()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(_values));
		}
	}
}

namespace Assets.Scripts.Framework.Services.HiScore
{
	// Keeps the high score in the DB.
	public class HSProvider : Provider
	{
		private const string KEY = "highscore";

		public long GetHighScore()
		{
			long score;
			// TryParse leaves 0 when the key is missing or not a number, so a fresh install shows
			// 0.
			long.TryParse(ServiceLocator.GetDB().Get(KEY), out score);
			return score;
		}

		public void NewScore(long score)
		{
			// Overwrites with no comparison, so the stored value is whatever was last passed.
			ServiceLocator.GetDB().Set(KEY, score.ToString());
		}
	}
}

namespace Assets.Scripts.Framework.Services.UserService
{
	// A unique user id, made once and kept in the DB.
	public class UserProvider : Provider
	{
		private const string KEY = "user_id";

		public override void Start()
		{
			// This needs DB started and loaded first; later launches keep the id read back from
			// db.json.
			if (ServiceLocator.GetDB().Get(KEY) == null)
			{
				ServiceLocator.GetDB().Set(KEY, System.Guid.NewGuid().ToString());
			}
		}

		public string GetUserId()
		{
			return ServiceLocator.GetDB().Get(KEY);
		}
	}
}
