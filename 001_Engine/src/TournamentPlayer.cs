namespace Engine
{
    /// <summary>
    /// A general type that can refer to the user or a simulated player.
    /// </summary>
    public class TournamentPlayer
    {
        string name;
        string facebookId;
        string gameId;

        public TournamentPlayer()
        { }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string FacebookId
        {
            get { return facebookId; }
            set { facebookId = value; }
        }
        public string GameId
        {
            get { return gameId; }
            set { gameId = value; }
        }
    }
}
