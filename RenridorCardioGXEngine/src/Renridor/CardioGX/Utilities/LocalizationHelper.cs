/*
 * Maps a culture position to a culture id and back, where position 0, the empty id, stands for
 * English.
 */
using System;

namespace Renridor.CardioGX.Utilities
{
	public class LocalizationHelper
	{
		private static string[] _cultureIds = new string[] { string.Empty, "de", "fr", "es", "it", "pt" };

		public static string GetCultureId(int culturePosition)
		{
			if (culturePosition < 0 || culturePosition >= _cultureIds.Length)
			{
				return string.Empty;
			}

			return _cultureIds[culturePosition];
		}

		public static int GetCulturePosition(string cultureId)
		{
			// Empty, "en" and "en-EN" map to 0; other ids are matched ignoring case, and unknown
			// ids also fall back to 0.
			if (string.IsNullOrEmpty(cultureId) 
				|| string.Equals(cultureId, "en", StringComparison.CurrentCultureIgnoreCase) 
				|| string.Equals(cultureId, "en-EN", StringComparison.CurrentCultureIgnoreCase))
			{
				return 0;
			}

			for (int i = 1; i < _cultureIds.Length; i++)
			{
				string availableId = _cultureIds[i];

				if (!string.IsNullOrEmpty(availableId) && availableId.Equals(cultureId, StringComparison.CurrentCultureIgnoreCase))
				{
					return i;
				}
			}
			return 0;
		}
	}
}
