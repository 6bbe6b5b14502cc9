using UnityEngine;
using System.Text;


namespace Fenrivel.Facebook
{
	/// <summary>
	/// Immutable leaderboard entry. Each change is made by cloning with one field replaced.
	/// </summary>
	public struct FBScoreObj
	{
		/// <summary>
		/// Score of this record...
		/// </summary>
		private int _score;
		public  int m_score
		{
			get { return _score; }
		}
		
		/// <summary>
		/// Ranking of this record...
		/// </summary>
		private int _rank;
		public  int m_rank
		{
			get { return _rank; }
		}
		
		/// <summary>
		/// Facebook ID of this user...
		/// </summary>
		private string _userID;
		public  string m_userID
		{
			get { return _userID; }
		}
		
		/// <summary>
		/// Facebook userName of this user...
		/// </summary>
		private string _userName;
		public  string m_userName
		{
			get { return _userName; }
		}
		
		public  string m_userAsciiName
		{
			// A round trip through ASCII turns characters outside ASCII into '?'. A null user name
			// throws here.
			get { return Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(_userName)); }
		}
 
		/// <summary>
		/// The 2D texture of this user's picture...
		/// </summary>
		private Texture2D _profilePicture;
		public  Texture2D m_profilePicture
		{
			get { return _profilePicture; }
		}
	
		/// <summary>
		/// Inputs are stored as given, without validation; the texture is shared by reference, not
		/// copied.
		/// </summary>
		public FBScoreObj( int score, int rank, string userID, string userName, Texture2D profilePicture )
		{
			_rank = rank;
			_score = score;
			_userID = userID;
			_userName = userName;
			_profilePicture = profilePicture;
		}
		
		/// <summary>
		/// Clone a new instance of this Facebook Score Object with a new userName from this...
		/// </summary>
		/// <param name="userName">
		/// A <see cref="System.String"/>
		/// </param>
		/// <returns>
		/// A <see cref="FBScoreObj"/>
		/// </returns>
		public FBScoreObj CloneWithNewUserName( string userName )
		{
			return new FBScoreObj( _score, _rank, _userID, userName, _profilePicture );
		}

		/// <summary>
		/// Clone a new instance of this Facebook Score Object with a new profile picture from this...
		/// </summary>
		/// <param name="newProfilePicture">
		/// A <see cref="Texture2D"/>
		/// </param>
		/// <returns>
		/// A <see cref="FBScoreObj"/>
		/// </returns>
		public FBScoreObj CloneWithNewProfilePicture( Texture2D newProfilePicture )
		{
			return new FBScoreObj( _score, _rank, _userID, _userName, newProfilePicture );
		}
		
		/// <summary>
		/// Clone a new instance of this Facebook Score Object with a new score overriding this score...
		/// </summary>
		/// <param name="newScore">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <returns>
		/// A <see cref="FBScoreObj"/>
		/// </returns>
		public FBScoreObj CloneWithNewScore( int newScore )
		{
			return new FBScoreObj( newScore, _rank, _userID, _userName, _profilePicture );
		}
		
		/// <summary>
		/// Clone a new instance of this Facebook Score Object with a new rank overriding this rank...
		/// </summary>
		/// <param name="newRank">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <returns>
		/// A <see cref="FBScoreObj"/>
		/// </returns>
		public FBScoreObj CloneWithNewRank( int newRank )
		{
			return new FBScoreObj( _score, newRank, _userID, _userName, _profilePicture );
		}
	}
}
