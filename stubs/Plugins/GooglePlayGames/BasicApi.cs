// Stand-in for the Google Play Games plugin's GooglePlayGames.BasicApi types that GoogleManager.cs uses:
// CommonStatusCodes, DataSource, PlayGamesClientConfiguration(.Builder) and Achievement.
namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		Success = 0,
		SignInRequired = 4,
	}

	public enum DataSource
	{
		ReadCacheOrNetwork,
		ReadNetworkOnly,
	}

	public struct PlayGamesClientConfiguration
	{
		bool mEnableSavedGames;

		PlayGamesClientConfiguration(Builder builder)
		{
			mEnableSavedGames = builder.HasEnableSaveGames();
		}

		internal bool SavedGamesEnabled { get { return mEnableSavedGames; } }

		public class Builder
		{
			bool mEnableSaveGames = false;

			public Builder EnableSavedGames()
			{
				mEnableSaveGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(this);
			}

			internal bool HasEnableSaveGames()
			{
				return mEnableSaveGames;
			}
		}
	}

	/// <summary>
	/// Only four of the plugin's Achievement fields are kept here; the plugin's class also carries
	/// an id, name, description and total steps.
	/// </summary>
	public class Achievement
	{
		public bool IsIncremental { get; internal set; }
		public bool IsRevealed { get; internal set; }
		public bool IsUnlocked { get; internal set; }
		public int CurrentSteps { get; internal set; }
	}
}
