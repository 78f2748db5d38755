/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using Assets._Controller.Dispatcher;

using Assets._Controllable.BasicEntity;
using Assets._Controllable;
using Assets._HUD.RoomManager;

namespace Assets._Controller
{
    class GlobalController : MonoBehaviour
    {
    }
}
