/*
 * Heart constants and a max-heart bonus kept in PlayerPrefs; HEART_MAX reads the bonus on each
 * access and AddMaxHeart raises it.
 */
using UnityEngine;

namespace Constant
{
    public struct Heart
    {
		public const int HEART_COST = 1000;
        public const int HEART_REFILL = 5;

        public static int HEART_MAX { get { return 10 + PlayerPrefs.GetInt(KEY_MAX_HEART, 0); } }
		private const string KEY_MAX_HEART = "max heart";
		public const string NOTIFICATION = "HEART NOTIFICATION";
		
		public static void AddMaxHeart()
		{
			// The bonus is capped at 5, so HEART_MAX climbs from 10 to at most 15; once at 5,
			// further calls save 5 again.
			PlayerPrefs.SetInt(KEY_MAX_HEART, Mathf.Min(PlayerPrefs.GetInt(KEY_MAX_HEART, 0) + 1, 5));
			PlayerPrefs.Save();
		}
	}
}
