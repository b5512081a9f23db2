using System;

namespace BrasaBex.Lib
{
	public static class Util
	{
		// The time now in Unix seconds.
		public static Int64 GetTime()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}
}
