/*
 * Awake hooks the search button. Start subscribes to the chat client's contact, invitation and
 * profile events, then builds a row for each current contact and fills the invitation list, so
 * contacts known before the panel opened also get rows. OnDestroy removes the same four handlers.
 * Friend rows are added and removed one contact at a time, while the invitation list is rebuilt
 * whole on every change. Profiles that arrive later are matched to existing rows by user name.
 */
using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Core;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Friends
{
    /// <summary>
    /// The friends panel: a row per friend (presence, level, avatar), a row per invitation to
    /// answer, and the search for a player by name, whose rows offer the invitation. The rows are
    /// made from their templates and follow the chat client.
    /// </summary>
    public class UIFriendsMenu : UIElement
    {
        public dfScrollPanel FriendsList;
        public dfScrollPanel InvitationsList;
        public dfScrollPanel SearchResults;
        public dfTextbox SearchTextbox;
        public dfButton SearchButton;

        /// <summary>
        /// Templates copied into the lists; AddRow activates each copy, so the templates themselves
        /// may stay inactive.
        /// </summary>
        public FriendsActivity FriendItemPrefab;
        public BecomeFriendInvitationListItem InvitationItemPrefab;
        public FriendSearchAcceptListItem SearchItemPrefab;

        protected override void Awake()
        {
            base.Awake();
            SearchButton.Click += OnSearchClick;
        }

        protected override void Start()
        {
            base.Start();
            XmppClient client = PersistentSingleton<XmppClient>.instance;
            client.OnAddContact += OnAddContact;
            client.OnRemoveContact += OnRemoveContact;
            client.onInvitationsChange += ShowInvitations;
            client.OnUserProfilesSetup += OnUserProfilesSetup;
            // Contacts already present are replayed through the add handler, so they get the same
            // rows as contacts added later.
            foreach (XmppContact contact in client.Contacts.Values)
            {
                OnAddContact(contact);
            }
            ShowInvitations();
        }

        /// <summary>
        /// Adds a copy of the template's game object to list, activates it, and returns its
        /// component of type T.
        /// </summary>
        private static T AddRow<T>(T prefab, dfControl list) where T : Component
        {
            T row = list.AddPrefab(prefab.gameObject).GetComponent<T>();
            row.gameObject.SetActive(true);
            return row;
        }

        private void OnAddContact(XmppContact contact)
        {
            FriendsActivity row = AddRow(FriendItemPrefab, FriendsList);
            row.Setup(contact, null, FriendsList);
            // The profile may still be missing; OnUserProfilesSetup fills the row once it arrives.
            if (contact.UserProfileDTO != null)
            {
                row.OnUserProfileSetup(contact.UserProfileDTO);
            }
        }

        private void OnRemoveContact(XmppContact contact)
        {
            // Every row with that user name is removed, so duplicate rows for one contact all go.
            foreach (FriendsActivity row in FriendsList.GetComponentsInChildren<FriendsActivity>().Where(r => r.Username == contact.Name))
            {
                FriendsList.RemoveControl(row.MainControl, true);
            }
        }

        private void ShowInvitations()
        {
            // Rebuilt from the client's current invitations on every change, so rows never
            // duplicate or outlive their invitation.
            InvitationsList.Clear();
            foreach (XmppContact contact in PersistentSingleton<XmppClient>.instance.Invitations)
            {
                BecomeFriendInvitationListItem row = AddRow(InvitationItemPrefab, InvitationsList);
                row.Setup(contact);
                if (contact.UserProfileDTO != null)
                {
                    row.OnUserProfileSetup(contact.UserProfileDTO);
                }
            }
        }

        private void OnUserProfilesSetup(List<XmppContact> contacts)
        {
            // Contacts that still have no profile are skipped.
            foreach (XmppContact contact in contacts.Where(c => c.UserProfileDTO != null))
            {
                // Matched by name in both lists, since a contact may have a friend row, an
                // invitation row, or both.
                foreach (FriendsActivity row in FriendsList.GetComponentsInChildren<FriendsActivity>().Where(r => r.Username == contact.Name))
                {
                    row.OnUserProfileSetup(contact.UserProfileDTO);
                }
                foreach (BecomeFriendInvitationListItem row in InvitationsList.GetComponentsInChildren<BecomeFriendInvitationListItem>().Where(r => r.Username == contact.Name))
                {
                    row.OnUserProfileSetup(contact.UserProfileDTO);
                }
            }
        }

        /// <summary>Looks the name up on the game server; the player found (not the player himself) gets a row.</summary>
        private void OnSearchClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Trimmed, so a name made only of spaces starts no search.
            string username = SearchTextbox.Text.Trim();
            if (username.IsEmptyOrNull())
            {
                return;
            }
            ServiceManager manager = PersistentSingleton<ServiceManager>.instance;
            // Each answer clears the old results before adding its own, so the list shows one
            // answer at a time.
            manager.Optimal(() => manager.UserService.GetUserProfilesByNames(new List<string> { username }), (result, t) =>
            {
                SearchResults.Clear();
                // A result that is not a list of profiles counts as empty; the player's own name
                // is filtered out.
                foreach (UserProfileDTO profile in (result as List<UserProfileDTO> ?? new List<UserProfileDTO>()).Where(p => p.Username != PlayerAccount.PlayerName))
                {
                    AddRow(SearchItemPrefab, SearchResults).Setup(profile, SearchResults);
                }
            }, null);
        }

        private void OnDestroy()
        {
            XmppClient client = PersistentSingleton<XmppClient>.instance;
            // The client instance can be null here, so it is checked before unsubscribing.
            if (client != null)
            {
                client.OnAddContact -= OnAddContact;
                client.OnRemoveContact -= OnRemoveContact;
                client.onInvitationsChange -= ShowInvitations;
                client.OnUserProfilesSetup -= OnUserProfilesSetup;
            }
        }
    }
}
