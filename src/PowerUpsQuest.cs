/*
 * Spawns power-up activators at random places during a match. On wake it may replace the activator
 * set with one set up for the loaded map's game mode. At start, activators and places are sorted
 * by name so indexes agree on every client. The game master hides all activators and keeps
 * enabling free ones at free places while the game is playing, publishing each chosen index
 * through a shared bundle. Other clients only hide theirs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Online.__Quest;
using Assets._Controller.Dispatcher;
using Assets._Network;
using Assets._Network.Codes;
using Assets.maps;
using Assets._Controllable._Initializer;
using Assets.gui;

public class PowerUpsQuest : Quest
{
	public override QuestType QuestType
	{
		get { return QuestType.PowerUps; }
	}

	public EntityActivator[] activatorsToRandomEnable;
	public List<Transform> activatorPlaces;
	public Transform[] activatorPlacesAddtitional;

	public int spawnsPerInterval = 2;
	public float spawnInterval = 20;

	public SpecialModeData[] specialModesData;

	private IDataBundle data;

	/// <summary>
	/// If several entries match the mode, each one in turn hides the current set and shows its own,
	/// so the last match is what stays.
	/// </summary>
	private void Awake()
	{
		if (specialModesData != null && specialModesData.Length > 0)
		{
			foreach (SpecialModeData gameModeData in specialModesData)
			{
				if (gameModeData.gameMode == MapManager.instance.LastLoadedMap.gameMode)
				{
					foreach (EntityActivator entityActivator in activatorsToRandomEnable)
					{
						entityActivator.gameObject.SetActive(false);
					}

					foreach (EntityActivator entityActivator in gameModeData.activatorsToReplace)
					{
						entityActivator.gameObject.SetActive(true);
					}

					activatorsToRandomEnable = gameModeData.activatorsToReplace;

				}
			}
		}
	}

	[Serializable]
	public class SpecialModeData
	{
		public GameMode gameMode;

		public EntityActivator[] activatorsToReplace;
	}

	private void Start()
	{
		data = BundleManager.NewBundle(BundleType.Tutorial_PowerUp);
		data.addOnChangeEvent(BundleProperty.ActivatorChange, OnActivatorChange);
	}

	[SerializeField]
	public int ActivatorChange
	{
		get
		{
			return data.getInt(BundleProperty.ActivatorChange, 0);
		}

		set
		{
			// Only the game master writes the shared value; on other clients the setter does
			// nothing.
			if (NetworkManager.IsGameMaster)
			{
				data.setInt(BundleProperty.ActivatorChange, value);
			}
		}
	}

	protected override void OnStartQuest()
	{
		Array.Sort(activatorsToRandomEnable, ActivatorCompare);

		if (MapManager.instance.LastLoadedMap.gameMode == GameMode.DeathMatch)
		{
			activatorPlaces.AddRange(activatorPlacesAddtitional);
		}

		activatorPlaces.Sort(ActivatorPlacesCompare);

		if (NetworkManager.IsGameMaster)
		{
			usedTransforms = new Dictionary<Transform, EntityActivator>();
			StartCoroutine(ActivatorCoroutine());
		}
		else
		{
			StartCoroutine(DisableActivatorCoroutine());
		}
	}

	private int ActivatorCompare(EntityActivator x, EntityActivator y)
	{
		return x.name.CompareTo(y.name);
	}

	private int ActivatorPlacesCompare(Transform x, Transform y)
	{
		return x.name.CompareTo(y.name);
	}

	private IEnumerator ActivatorCoroutine()
	{
		// Checks once a second until the map has finished initializing. With no PreInitializer
		// present it goes on at once.
		while (PreInitializer.instance != null && !PreInitializer.instance.LastMapInitialized)
		{
			yield return new WaitForSeconds(1.0f);
		}

		foreach (EntityActivator activator in activatorsToRandomEnable)
		{
			activator.Controller.Entity.Active = false;
		}

		yield return new WaitForSeconds(1.0f);

		// With the defaults this spawns 2 activators every 20 seconds until the game state stops
		// being PlayingGame.
		while (GameStateManager.Current.Type == GameStateType.PlayingGame)
		{
			for (int i = 0; i < spawnsPerInterval; i++)
			{
				Spawn();
			}

			yield return new WaitForSeconds(spawnInterval);
		}


	}

	private IEnumerator DisableActivatorCoroutine()
	{
		while (PreInitializer.instance != null && !PreInitializer.instance.LastMapInitialized)
		{
			yield return new WaitForSeconds(1.0f);
		}

		foreach (EntityActivator activator in activatorsToRandomEnable)
		{
			activator.Controller.Entity.Active = false;
		}

	}

	private Dictionary<Transform, EntityActivator> usedTransforms;

	private void Spawn()
	{
		try
		{

			Transform activatorTransform = null;
			// The place search starts at a random index and wraps: with 5 places and i = 3 it
			// checks 3, 4, 0, 1, 2. It takes the first place that was never used or whose last
			// activator is inactive.
			int i = UnityEngine.Random.Range(0, activatorPlaces.Count);
			for (int j = 0; j < activatorPlaces.Count; j++)
			{
				Transform transform = activatorPlaces[(j + i) % activatorPlaces.Count];

				EntityActivator lastActivator = null;
				if (usedTransforms.TryGetValue(transform, out lastActivator))
				{
					if (!lastActivator.Active)
					{
						activatorTransform = transform;
						break;
					}
				}
				else
				{
					activatorTransform = transform;
					break;
				}
			}

			// When every place is taken, nothing spawns this round.
			if (activatorTransform == null) return;

			int k = UnityEngine.Random.Range(0, activatorsToRandomEnable.Length);

			EntityActivator activator = null;
			// Searches upward from the random index k, then downward from k - 1, so an inactive
			// activator is found if any exists.
			for (int j = k; j < activatorsToRandomEnable.Length; j++)
			{
				if (!activatorsToRandomEnable[j].Active)
				{
					activator = activatorsToRandomEnable[j];
					k = j;
					break;
				}
			}

			if (activator == null)
			{
				for (int j = k - 1; j >= 0; j--)
				{
					if (!activatorsToRandomEnable[j].Active)
					{
						activator = activatorsToRandomEnable[j];
						k = j;
						break;
					}
				}
			}


			if (activator)
			{
				activator.Controller.Entity.Active = true;
				activator.Controller.Entity.FixedPosition = activatorTransform.position;

				// Recording the activator lets a later Spawn reuse this place once that activator
				// becomes inactive.
				usedTransforms[activatorTransform] = activator;
			}

			ActivatorChange = k;
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
	}

	private void OnActivatorChange(BundleProperty key, object value, Type type)
	{
		// The value is the index the game master wrote. It points at the same activator here
		// because both sides sorted the array by name.
		int index = (int)value;
		EntityActivator activator = activatorsToRandomEnable[index];
		activator.UpdateQTree(true);
	}
}
