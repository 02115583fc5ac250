// Stand-in for the Google Play Games plugin's saved games API (GooglePlayGames.BasicApi.SavedGame) as
// GoogleManager.cs calls it. Saved games are files under Application.persistentDataPath/googleplay/<account>/saves/.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success = 1,
		TimeoutError = -1,
		InternalError = -2,
		AuthenticationError = -3,
		BadInputError = -4,
	}

	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime = 1,
		UseOriginal = 2,
		UseUnmerged = 3,
	}

	/// <summary>
	/// Only IsOpen, Filename and TotalTimePlayed are declared; the plugin's metadata also gives a
	/// description and a last-modified time.
	/// </summary>
	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		TimeSpan TotalTimePlayed { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		readonly string mNewDescription;
		readonly TimeSpan? mNewPlayedTime;

		SavedGameMetadataUpdate(Builder builder)
		{
			mNewDescription = builder.mNewDescription;
			mNewPlayedTime = builder.mNewPlayedTime;
		}

		internal string UpdatedDescription { get { return mNewDescription; } }
		internal TimeSpan? UpdatedPlayedTime { get { return mNewPlayedTime; } }

		public struct Builder
		{
			internal string mNewDescription;
			internal TimeSpan? mNewPlayedTime;

			public Builder WithUpdatedDescription(string description)
			{
				mNewDescription = description;
				return this;
			}

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				mNewPlayedTime = newPlayedTime;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate(this);
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}
}
