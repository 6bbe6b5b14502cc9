/*
 * Checks that LocalScore keeps only a higher high score and reads a hand-edited one as zero. It
 * also checks that the signed-out menu shows a kept score across two host launches.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Fenrivel.Tests
{
	public class LocalScoreTests : World
	{
		[Fact]
		public void OnlyAHigherScoreIsKeptAndAHandEditedOneReadsAsZero()
		{
			new LocalScore().SetLocalHighScore(120);
			// 80 is lower than 120, so nothing changes.
			new LocalScore().SetLocalHighScore(80);

			LocalScore next = new LocalScore();
			Assert.Equal(120, next.GetLocalHighScore());
			next.SetLocalHighScore(200);
			// Raising the score keeps the previous best as the old high score.
			Assert.Equal(120, next.GetOldLocalHighScore());

			// Writing the pref directly, without LocalScore, makes the value read as 0.
			PlayerPrefs.SetInt("localScore", 999);
			Assert.Equal(0, new LocalScore().GetLocalHighScore());
		}

		[Fact]
		public void AHighScoreKeptByTheGameShowsInTheSignedOutMenuAtEachOfTwoStarts()
		{
			new LocalScore().SetLocalHighScore(480);
			// The host runs on the same data folder as the in-process engine, so it sees the score
			// saved here.
			string data = UnityEngine.Internal.Engine.DataPath;

			Assert.Contains("_scoreLabel \"480\"", HostProcess.Run(data, MainMenu.Enter.Concat(new[] { "show" }).ToArray()));
			Assert.Contains("_scoreLabel \"480\"", HostProcess.Run(data, "run 4", "tap EnterGameButton", "run 2", "show"));
		}
	}
}
