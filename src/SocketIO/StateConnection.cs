namespace SocketIO
{
    /// <summary>
    /// What SocketClient.Update has to do next on the main thread; each state runs once, then the
    /// client goes back to StandBy.
    /// </summary>
    public enum StateConnection
    {
        StandBy,
        FriendNotFound,
        OpponentQuit,
        ChangeLevel,
        GetPickedCard,
        GetPickedPiece
    }
}
