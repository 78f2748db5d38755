using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Model;
using GameServerStandIn;

namespace Galmetec.ServerEngine.Client
{
    /// <summary>The server's scoreboards; each answers null when the server refuses.</summary>
    public class ScoreBoardService
    {
        /// <summary>The players who hold that rank, the most wins first.</summary>
        public List<UserProfileDTO> GetScoreboardTopByRank(int rank)
        {
            return UserService.Read<List<UserProfileDTO>>(GameServer.Instance.GetScoreboardTopByRank(rank));
        }
    }
}
