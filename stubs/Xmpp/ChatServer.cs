// Stand-in for the chat (XMPP) server that the game's chat client logs in to, in memory: each user's
// roster (friends both ways), the friend invitations waiting for an answer, each user's presence
// and the time of its last change (last activity). Changes are pushed at once to the users logged in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace XmppStandIn
{
    public enum Presence
    {
        Offline,
        Online,
        Playing
    }

    /// <summary>What the server pushes to a logged-in user.</summary>
    public interface IChatListener
    {
        void OnPresence(string user, Presence presence);

        void OnRosterAdd(string user, Presence presence);

        /// <summary>The user left the roster, or refused the invitation sent to it.</summary>
        void OnRosterRemove(string user);

        void OnSubscribe(string user);
    }

    public class ChatServer
    {
        public static ChatServer Instance = new ChatServer();

        private readonly List<string> _users = new List<string>();
        private readonly Dictionary<string, HashSet<string>> _rosters = new Dictionary<string, HashSet<string>>();
        private readonly List<KeyValuePair<string, string>> _requests = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, Presence> _presence = new Dictionary<string, Presence>();
        private readonly Dictionary<string, DateTime> _lastActivity = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, IChatListener> _sessions = new Dictionary<string, IChatListener>();

        public static void Reset()
        {
            Instance = new ChatServer();
        }

        /// <summary>The user's number on this server, given when the name is first met.</summary>
        public int GetId(string user)
        {
            if (!_users.Contains(user))
            {
                _users.Add(user);
            }
            return _users.IndexOf(user) + 1;
        }

        /// <summary>Logs the user in (a listener takes what is pushed to it); the user is online.</summary>
        public void Login(string user, IChatListener listener)
        {
            _sessions[user] = listener;
            SetPresence(user, Presence.Online);
        }

        public void Logout(string user)
        {
            _sessions.Remove(user);
            SetPresence(user, Presence.Offline);
        }

        /// <summary>Sets the user's presence and last activity, and tells its friends.</summary>
        public void SetPresence(string user, Presence presence)
        {
            GetId(user);
            _presence[user] = presence;
            _lastActivity[user] = DateTime.UtcNow;
            foreach (string friend in Roster(user))
            {
                Push(friend, listener => listener.OnPresence(user, presence));
            }
        }

        public Presence GetPresence(string user)
        {
            Presence presence;
            return _presence.TryGetValue(user, out presence) ? presence : Presence.Offline;
        }

        /// <summary>When the user's presence last changed; null if never seen.</summary>
        public DateTime? GetLastActivity(string user)
        {
            DateTime time;
            return _lastActivity.TryGetValue(user, out time) ? time : (DateTime?)null;
        }

        public List<string> Roster(string user)
        {
            HashSet<string> roster;
            return _rosters.TryGetValue(user, out roster) ? roster.ToList() : new List<string>();
        }

        /// <summary>The invitations waiting for the user's answer.</summary>
        public List<string> Requests(string user)
        {
            return _requests.Where(r => r.Value == user).Select(r => r.Key).ToList();
        }

        /// <summary>The invitations the user sent that wait for an answer.</summary>
        public List<string> SentRequests(string user)
        {
            return _requests.Where(r => r.Key == user).Select(r => r.Value).ToList();
        }

        /// <summary>An invitation to become friends; a second one, or one to a friend, is ignored.</summary>
        public void Subscribe(string from, string to)
        {
            var request = new KeyValuePair<string, string>(from, to);
            if (from == to || Roster(from).Contains(to) || _requests.Contains(request))
            {
                return;
            }
            GetId(to);
            _requests.Add(request);
            Push(to, listener => listener.OnSubscribe(from));
        }

        /// <summary>The user accepts the invitation: both become friends.</summary>
        public void Approve(string user, string from)
        {
            if (!_requests.Remove(new KeyValuePair<string, string>(from, user)))
            {
                return;
            }
            AddToRoster(user, from);
            AddToRoster(from, user);
            Push(user, listener => listener.OnRosterAdd(from, GetPresence(from)));
            Push(from, listener => listener.OnRosterAdd(user, GetPresence(user)));
        }

        /// <summary>The user refuses the invitation; its sender learns it.</summary>
        public void Deny(string user, string from)
        {
            if (_requests.Remove(new KeyValuePair<string, string>(from, user)))
            {
                Push(from, listener => listener.OnRosterRemove(user));
            }
        }

        /// <summary>Ends the friendship both ways.</summary>
        public void Remove(string user, string friend)
        {
            if (!Roster(user).Contains(friend))
            {
                return;
            }
            _rosters[user].Remove(friend);
            _rosters[friend].Remove(user);
            Push(user, listener => listener.OnRosterRemove(friend));
            Push(friend, listener => listener.OnRosterRemove(user));
        }

        private void AddToRoster(string user, string friend)
        {
            if (!_rosters.ContainsKey(user))
            {
                _rosters[user] = new HashSet<string>();
            }
            _rosters[user].Add(friend);
        }

        private void Push(string user, Action<IChatListener> push)
        {
            IChatListener listener;
            if (_sessions.TryGetValue(user, out listener))
            {
                push(listener);
            }
        }
    }
}
