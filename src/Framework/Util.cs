namespace Assets.Scripts.Framework.Util
{
	public static class Util
	{
		// The time now in Unix seconds, on the SDK's clock.
		public static long GetTime()
		{
			return BrasaBex.Lib.Util.GetTime();
		}
	}
}
