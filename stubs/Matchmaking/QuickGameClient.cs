// Stand-in for the game's matchmaking client library (the quick game queue). The matchmaking server
// is not here: the host delivers its status messages with ReceiveStatus, which reach the listeners
// while the client is searching.
using System;
using QuickgameData;

namespace QuickgameData
{
    public enum QuickgameStatus
    {
        SEARCHING,
        FAKE_SEARCHING,
        SERVER_FULL
    }
}

namespace MatchmakingClient
{
    public class QuickGameClient
    {
        public static QuickGameClient Instance { get; } = new QuickGameClient();

        public event Action<QuickgameStatus, int> OnStatusUpdate;

        public bool IsSearching { get; private set; }

        public void Search()
        {
            IsSearching = true;
        }

        public void Cancel()
        {
            IsSearching = false;
        }

        public void ReceiveStatus(QuickgameStatus status, int waitTimeInSeconds)
        {
            if (IsSearching)
            {
                OnStatusUpdate?.Invoke(status, waitTimeInSeconds);
            }
        }
    }
}
