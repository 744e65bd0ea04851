namespace SBS.Core
{
	public static class FloatExtensions
	{
		// Seconds as "m:ss", or "m:ss.hh" with hundredths; negative values show as zero.
		public static string MillisecondsToTime(this float seconds, bool hundredths)
		{
			int total = (int)(System.Math.Max(seconds, 0.0f) * 100.0f);
			string text = (total / 6000) + ":" + (total / 100 % 60).ToString("00");
			return hundredths ? text + "." + (total % 100).ToString("00") : text;
		}
	}
}
