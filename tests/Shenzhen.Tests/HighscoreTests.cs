using System;
using prirotra;
using Xunit;

namespace Shenzhen.Tests
{
	public class HighscoreTests
	{
		[Fact]
		public void ScoresAreSubmittedAndServedBestFirstAndOfflineShowsAnError()
		{
			var highscore = new Highscore(null, "Shenzhen", 1, "http://highscores.example/") { FetchCount = 100 };
			Action pump = () => highscore.Update(null);
			string me = Profile.GetName(0);
			Assert.Equal(0, highscore.StatPersonalBest.Score);
			Assert.Empty(highscore.StatHighscoreList);

			using (var services = new Services())
			{
				// The personal best changes at once, while the request is still sending, and takes
				// the profile's name and the given mode.
				highscore.SubmitScore(1500, TimeSpan.FromSeconds(90), 2);
				Assert.Equal(HighscoreSubmitStatus.Sending, highscore.SubmitStatus);
				Assert.Equal((1500, 2, me), (highscore.StatPersonalBest.Score, highscore.StatPersonalBest.Mode, highscore.StatPersonalBest.Name));
				// 900 does not replace the best of 1500; 4200 does.
				highscore.SubmitScore(900, TimeSpan.FromSeconds(30), 1);
				highscore.SubmitScore(4200, TimeSpan.FromSeconds(60), 1);
				Assert.Equal(4200, highscore.StatPersonalBest.Score);
				Services.WaitFor(() => highscore.SubmitStatus == HighscoreSubmitStatus.Idle && highscore.Status == HighscoreStatus.Updated && highscore.StatHighscoreList.Count == 3, pump);

				Assert.Equal(new[] { 4200, 1500, 900 }, highscore.StatHighscoreList.ConvertAll(e => e.Score));
				Assert.Equal(new[] { 1, 2, 1 }, highscore.StatHighscoreList.ConvertAll(e => e.Mode));
				Assert.All(highscore.StatHighscoreList, e => Assert.Equal(me, e.Name));
				// Three games were played in 90 + 30 + 60 = 180 seconds, ranked first of three
				// entries.
				Assert.Equal((3, TimeSpan.FromSeconds(180), 1, 3), (highscore.StatGamesPlayed, highscore.StatTimePlayed, highscore.StatRank, highscore.StatEntries));
				// The submit request carries the score, the duration in whole seconds and the mode
				// as query fields.
				Assert.Contains(services.StandIn.Requests, r => r.StartsWith("highscores.example/submit.php?game=Shenzhen&version=1&name=") && r.EndsWith("&score=1500&duration=90&mode=2"));

				// Scores are kept per game name, so a different game gets an empty list.
				var otherGame = new Highscore(null, "Other", 1, "http://highscores.example/");
				otherGame.Refresh();
				Services.WaitFor(() => otherGame.Status == HighscoreStatus.Updated, () => otherGame.Update(null));
				Assert.Empty(otherGame.StatHighscoreList);
			}

			using (new Services(up: false))
			{
				highscore.Refresh();
				Assert.Equal("Downloading highscores...", highscore.Message);
				Services.WaitFor(() => highscore.Status == HighscoreStatus.ServerConnectionError, pump);
				// A submit while offline still finishes and goes back to Idle.
				highscore.SubmitScore(100, TimeSpan.FromSeconds(5), 1);
				Services.WaitFor(() => highscore.SubmitStatus == HighscoreSubmitStatus.Idle, pump);
			}
			Assert.Equal(HighscoreStatus.ServerConnectionError, highscore.Status);
			Assert.Equal("Could not connect to the highscore server", highscore.Message);
			// The failed refresh leaves the earlier list and personal best in place.
			Assert.Equal(3, highscore.StatHighscoreList.Count);
			Assert.Equal(4200, highscore.StatPersonalBest.Score);
		}
	}
}
