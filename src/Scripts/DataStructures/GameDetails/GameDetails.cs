/*
 * A ScriptableObject asset that holds the game's version flags, store, privacy and credits links,
 * share texts and language settings. Its small methods write to the log or open a link with
 * Application.OpenURL. RateTheGame and OpenGamePage only log.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GameDetails
{
	[CreateAssetMenu(fileName = "GameDetails", menuName = "GameDetails", order = 0)]
	public class GameDetails : ScriptableObject
	{
		[Header("Version")]
		public bool isProVersion;
		public string packageName;
		public int gameVersionNumber;
		public int gameVersionName;

		[Header("Links")]
		public string appleStoreLink;
		public string steamStoreLink;
		public string gplayMoreGamesLink;

		[Header("Privacy")]
		public string googlePlayPrivacyLink;
		public string appleStorePrivacyLink;
		public string steamStorePrivacyLink;
		public string proVersionPrivacyLink;

		[Header("Share")]
		public ScriptableText googlePlayShareText;
		public ScriptableText appleStoreShareText;
		public ScriptableText steamShareText;

		[Header("Language")]
		public bool useSystemLanguageOnFirstEntry = true;
		public SystemLanguage predefinedLanguage;
		
		[Header("Misc")]
		public string creditsLink;
		
		public void RateTheGame(bool fromSettings)
		{
			Debug.Log($"RATE THE GAME");
		}

		public void MoreGames()
		{
			Debug.Log($"MORE GAMES");
			// Opens whatever string the asset holds, so the link has to be filled in on the asset
			// in the inspector.
			Application.OpenURL(gplayMoreGamesLink);
		}

		private void OpenGamePage()
		{
			Debug.Log("OPEN GAME PAGE");
		}

		public void OpenPrivacy()
		{
		}
		
		public void OpenCreditsLink()
		{
			// Like MoreGames, this passes the field through unchanged, so its value on the asset
			// decides what opens.
			Application.OpenURL(creditsLink);
		}

		public void ShareGame()
		{
		}
	}
}
