/*
 * Tracks highscore submission, which is either idle or sending.
 */
namespace prirotra
{
    public enum HighscoreSubmitStatus
    {
        Idle,
        Sending
    }
}
