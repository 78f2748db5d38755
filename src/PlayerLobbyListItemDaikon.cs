/*
 * A lobby slot row that shows one player's name, avatar and ready state for a team slot. Init must
 * run first, since it stores team and slot and captures the avatar's starting texture, which Clear
 * later restores. Select fills the row from a PlayerInfo and highlights it when that player is the
 * local one. Clear empties the row and picks placeholder text from the room state. A PlayerID of
 * -1 marks the slot as holding no player.
 */
using Assets._Manager;
using UnityEngine;
using Assets._Client;
using Assets._Network;

using _GUI._Daikon.Core;

using Assets._Controllable;

public class PlayerLobbyListItemDaikon : UIElement
{
    private bool isActive;
    private bool isSelected;
    private bool isReady;

    public dfLabel labelPlayerName;
    public dfTextureSprite avatar;

    public dfSprite selectedCharBlood;
    public dfSprite BG;

    public dfSprite lockedBG;
    
    private string playerName;
    private int playerSlot;

    private Team playerTeam;
    private HeroInitValues playerHero;

    private Texture2D textureDefault;

    public void Init(Team team, int slot)
    {
        playerTeam = team;
        playerSlot = slot;
        // Captured once here; Clear puts this texture back after PlayerHero has replaced it with a
        // hero icon.
        textureDefault = avatar.Texture as Texture2D;
        selectedCharBlood.IsVisible = false;
        BG.IsVisible = true;
        
    }

    public int PlayerSlot
    {
        get
        {
            return playerSlot;
        }
    }

    public int PlayerID
    {
        get
        {
            return playerID;
        }
        set
        {
            playerID = value;
        }
    }

    public string PlayerName
    {
        get
        {
            return playerName;
        }
        set
        {
            playerName = value;
            labelPlayerName.Text = value;
        }
    }

    public Team PlayerTeam
    {
        get
        {
            return playerTeam;
        }
    }

    public HeroInitValues PlayerHero
    {
        get
        {
            return playerHero;
        }
        set
        {
            playerHero = value;
            avatar.Texture = GUIManager.GetEntityIcon(playerHero.lobbyDataPackage);
        }
    }

    public Texture2D Avatar
    {
        get
        {
            return avatar.Texture as Texture2D;
        }
        set
        {
            avatar.Texture = value;
        }
    }

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
        }
    }

    public bool IsReady
    {
        get
        {
            return isReady;
        }
        set
        {
            isReady = value;
            // The locked background doubles as the ready marker, so its visibility follows this
            // flag exactly.
            if (isReady)
                lockedBG.IsVisible = true;
            else
                lockedBG.IsVisible = false;
        }
    }

    /// <summary>
    /// -1 means no player; Select overwrites it with the player's ID and Clear resets it.
    /// </summary>
    private int playerID = -1;

    
    public void Select(PlayerInfo player)
    {
        PlayerID = player.ID;
        PlayerName = player.Name;
        // Player names are drawn with the English font variant, whereas Clear switches to the
        // current language's font for its localized placeholder text.
        labelPlayerName.Font = LanguageManager.GetFontForLanguage(labelPlayerName.Font, labelPlayerName.Atlas.name, dfLanguageCode.EN);
        // Only the local player's own row swaps the plain background for the highlight sprite;
        // every other row, and any row while there is no local player, keeps the plain one.
        if (NetworkManager.instance.LocalPlayer != null && NetworkManager.instance.LocalPlayer.ID == playerID)
        {
            selectedCharBlood.IsVisible = true;
            BG.IsVisible = false;
        }
        else
        {
            selectedCharBlood.IsVisible = false;
            BG.IsVisible = true;
        }
        IsSelected = true;
    }

    public void Clear(Room room)
    {
        PlayerID = -1;
        if (room != null)
        {
            // Placeholder order: no room gives the empty-slot text; in co-op the East team is
            // labeled as a bot; otherwise a bot-held slot shows that bot's name, and anything else
            // shows the connecting text.
            if (room.IsCoop && PlayerTeam == Team.East)
            {
                PlayerName = "<Bot>";
            }
            else if (RoomLobbyLogic.IsSlotOccupiedByBot(PlayerTeam, playerSlot))
            {
                PlayerName = RoomLobbyLogic.GetBotNameForTeamAndSlot(PlayerTeam, playerSlot);
            }
            else
            {
                PlayerName = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CONNECTING);
            }
        }
        else
        {
            PlayerName = LanguageManager.GetLocalizedString(LocalizationKey.EMPTY_SLOT);
        }
        labelPlayerName.Font = LanguageManager.GetFontForLanguage(labelPlayerName.Font, labelPlayerName.Atlas.name, labelPlayerName.languageManager.CurrentLanguage);
        selectedCharBlood.IsVisible = false;
        BG.IsVisible = true;

        avatar.Texture = textureDefault;
        IsSelected = false;
        IsReady = false;
    }
}
