using Assets._Manager;
using UnityEngine;

/// <summary>
/// The on-screen joystick: held in a direction it walks the local hero that way, released it
/// stops him. It sends nothing while disabled or while the input manager is off.
/// </summary>
public class Joystick
{
	private bool _pressed;

	public bool IsEnabled { get; private set; } = true;

	public void Enable()
	{
		IsEnabled = true;
	}

	public void Disable()
	{
		Release();
		IsEnabled = false;
	}

	public void Move(Vector2 direction)
	{
		if (IsEnabled && InputManager.instance.enabled)
		{
			_pressed = true;
			PlayerManager.InputDispatcher.MoveJoystick(direction, true);
		}
	}

	public void Release()
	{
		if (_pressed)
		{
			_pressed = false;
			PlayerManager.InputDispatcher.MoveJoystick(Vector2.zero, false);
		}
	}
}
