/*
 * Fills one leaderboard row from a profile: avatar texture, name, position label, win count, and a
 * highlight background that shows only for the local player. The rank menu calls Setup on each
 * pooled row it reuses.
 */
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

public class TopRankListItem : MonoBehaviour {

	public dfTextureSprite Icon;
	public dfLabel Name;
	public dfLabel RankNumber;
	public dfLabel TotalWinsLabel;
	public dfSprite LocalPlayerBackground;
	private dfControl _mainControl;

	public void Awake ()
	{
	    _mainControl = GetComponent<dfControl>();	    
	}

	public void Setup(UserProfileDTO userProfileDTO, int position, bool isLocalPlayer)
	{		
		Icon.Texture = AvatarManager.instance.GetAvatarByName(userProfileDTO.Avatar).Texture;
		Name.Text = userProfileDTO.Username;
		// A position of zero or less shows a question mark; position 3 shows "3.".
		RankNumber.Text = position <= 0 ? " ? " : position + ".";
		TotalWinsLabel.Text = userProfileDTO.TotalWins.ToString();

		// Hiding and then showing leaves the row visible, because the rank menu hides every row
		// before it refills the list.
		_mainControl.Hide();
		_mainControl.Show();

		if (isLocalPlayer)
		{
			LocalPlayerBackground.Show();
		}
		else
		{
			LocalPlayerBackground.Hide();
		}
	}
}
