/*
 * States of the highscore list: downloading, updated, or unable to reach the server.
 */
namespace prirotra
{
    public enum HighscoreStatus
    {
        Downloading,
        Updated,
        ServerConnectionError
    }
}
