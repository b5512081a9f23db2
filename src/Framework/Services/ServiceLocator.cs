/*
 * Keeps one Provider per Service in a static dictionary. Boot replaces the dictionary and starts
 * each provider, and Destroy ends them in reverse. Each typed getter casts its service's entry, so
 * it throws KeyNotFoundException when that service wasn't booted and InvalidCastException when the
 * entry is another type.
 */
using Assets.Scripts.Framework.Services.Advertising;
using Assets.Scripts.Framework.Services.Analytics;
using Assets.Scripts.Framework.Services.UserService;
using Assets.Scripts.Framework.Services.HiScore;

using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Framework.Services
{
	public enum Service
	{
		DB,
		Settings,
		Audio,
		Notification,
		Advertising,
		User,
		HighScore,
		Analytics
	}

	// The base of every service: started when booted, ended when the locator is destroyed.
	public abstract class Provider
	{
		public virtual void Start()
		{
		}

		public virtual void Destroy()
		{
		}
	}

	public static class ServiceLocator
	{
		private static Dictionary<Service, Provider> _providers = new Dictionary<Service, Provider>();

		// Keeps the providers and starts each in the given order.
		public static void Boot(Dictionary<Service, Provider> providers)
		{
			// Start runs in the dictionary's enumeration order, so UserProvider and HSProvider,
			// which read the DB, need DB started ahead of them.
			_providers = providers;
			foreach (Provider provider in providers.Values)
			{
				provider.Start();
			}
		}

		// Ends each provider, the ones started last first.
		public static void Destroy()
		{
			// The same order reversed: if DB was booted first, its Destroy flushes db.json after
			// every other provider has ended.
			foreach (Provider provider in _providers.Values.Reverse())
			{
				provider.Destroy();
			}
		}

		public static FilePersistence GetDB()
		{
			return (FilePersistence)_providers[Service.DB];
		}

		public static AdmobAdapter GetAdvertising()
		{
			return (AdmobAdapter)_providers[Service.Advertising];
		}

		public static UserProvider GetUser()
		{
			return (UserProvider)_providers[Service.User];
		}

		public static HSProvider GetHighScore()
		{
			return (HSProvider)_providers[Service.HighScore];
		}

		public static AnalyticsProxy GetAnalytics()
		{
			return (AnalyticsProxy)_providers[Service.Analytics];
		}
	}

	public class SettingsProvider : Provider
	{
	}

	public class NotificationProvider : Provider
	{
	}
}

namespace Assets.Scripts.Framework.Services.AudioService
{
	public class AudioProvider : Provider
	{
	}
}
