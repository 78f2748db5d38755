/*
 * Keeps a list of movers that is created in Start and walked once per frame, though the loop body
 * is empty and ScheduleUpdate does nothing with the mover it is given.
 */
using UnityEngine;
using System.Collections.Generic;

using Assets._Controllable.BasicEntity;

namespace Assets._Manager
{
    class AvoidanceManager : Singleton<AvoidanceManager>
    {
        List<IMoverControllable> moverList;

        void Start()
        {
            // Update walks this list each frame, so it has to exist before the first Update.
            moverList = new List<IMoverControllable>();
            Debug.LogError("IT is used?");
        }

        void Update()
        {
            foreach (IMoverControllable mover in moverList)
            {
            }
        }

        public void ScheduleUpdate(IMoverControllable mover)
        { 
        }
    }
}
