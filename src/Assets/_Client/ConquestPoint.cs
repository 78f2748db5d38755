using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Client
{
    /// <summary>
    /// A point of the map (a lever) that a team captures by standing at it without its enemies for
    /// maxCaptureTime seconds; it stays the last capturing team's until another team captures it.
    /// </summary>
    public class ConquestPoint : MonoBehaviour
    {
        public float radius = 3f;
        public float maxCaptureTime = 10f;

        private Team _capturingTeam;
        private float _captureTime;

        public event Action<Team, Team> onLastCaptureTeamChange;

        public Team LastCaptureTeam { get; private set; }

        public Vector3 Position
        {
            get { return transform.position; }
        }

        private void Update()
        {
            List<Team> teams = Singleton<EntityManager>.instance.GetEntitiesOfType(EType.Hero)
                .Where(h => h.State != EntityState.Dead && (h.Position - Position).ToVec2XZ().sqrMagnitude <= radius * radius).Select(h => h.EntityTeam).Distinct().ToList();
            if (teams.Count != 1 || teams[0] == LastCaptureTeam)
            {
                _captureTime = 0f;
                return;
            }
            if (teams[0] != _capturingTeam)
            {
                _capturingTeam = teams[0];
                _captureTime = 0f;
            }
            _captureTime += Time.deltaTime;
            if (_captureTime >= maxCaptureTime)
            {
                Team before = LastCaptureTeam;
                LastCaptureTeam = _capturingTeam;
                if (onLastCaptureTeamChange != null)
                {
                    onLastCaptureTeamChange(before, LastCaptureTeam);
                }
            }
        }
    }
}
