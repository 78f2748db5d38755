/*
 * Shows a channeling bar with a skill icon and a countdown in seconds. StartChanneling shows the
 * panel and records the start time, then Update fills the bar each frame until it reaches 1, when
 * it resets the bar and hides the panel. Forced progress counts as time already spent.
 */
using UnityEngine;
using Assets._Debug;

public class ChannelingHUDItem : MonoBehaviour
{
	public dfProgressBar ProgressBar;
	public dfLabel TimeLabel;
	public dfTextureSprite SkillTextureSprite;

	private dfPanel _panelContainer;

	private float _channelingTime;
	private float _forcedProgress;
	private float _progressUnit;
	private float _startTime;
	private bool _calculateProgress;
	private float _finishTime;

	public void Awake()
	{
	    // Show and Hide both depend on this panel from the same GameObject.
	    _panelContainer = GetComponent<dfPanel>();
		Hide();
		DebugManager.Assert(_panelContainer != null, "There is no dfPanel in ChannelingHUDItem prefab!");
	}

	//Start Channeling with forced progress, constucted for time-based skills
	public void StartChanneling(float channelingTime, Skill skill, float forceProgress = 0f)
	{
		// The texture is replaced only for a non-null icon that differs from the current one.
		if(skill != null && skill.Icon != null && (SkillTextureSprite.Texture != skill.Icon))
		{
			SkillTextureSprite.Texture = skill.Icon;
		}

		_forcedProgress = forceProgress;
		_channelingTime = channelingTime;
		Show();
		CalculateProgress();
	}

	private void CalculateProgress()
	{
		_calculateProgress = true;
		_startTime = Time.time ;
		_finishTime = Time.time + _channelingTime; 

		TimeLabel.Text = Mathf.CeilToInt(_channelingTime - _forcedProgress).ToString();
	}

	public void Update()
	{
		if(_calculateProgress)
		{
			if(ProgressBar.Value < 1)
			{
				// With 5 s channeling and 2 s forced, the bar starts at 0.4 and the label at 3.
				ProgressBar.Value = (Time.time - (_startTime - _forcedProgress)) / _channelingTime;
				TimeLabel.Text = Mathf.CeilToInt(_startTime + _channelingTime - _forcedProgress- Time.time).ToString();
			}
			else
			{
				// Without this reset, the next run would fail the below-1 check and hide at once.
				ProgressBar.Value = 0;
				_calculateProgress = false;
				Hide();
			}
		}
	}

	public void StopChanneling()
	{
		_channelingTime = 0f;
		_forcedProgress = 0f;
		ProgressBar.Value = 0;
		Hide();
	}

	//Hide this HUD item panel
	public void Hide()
	{
		_panelContainer.Hide();
	}

	//Show this HUD item panel
	public void Show()
	{
		_panelContainer.Show();
	}
}
