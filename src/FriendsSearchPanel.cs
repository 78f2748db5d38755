/*
 * Empty component: Start and Update have no body, so it does nothing.
 */
using Assets._GUI._Daikon.Menu.Friends;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

public class FriendsSearchPanel : MonoBehaviour
{
    void Start()
    {
    }
    void Update()
    {

    }
}
