/*
 * Keeps a countdown to a shared respawn moment for all heroes in sync over the network and
 * respawns dead heroes each time it runs out. Only the game master runs the timing coroutine and
 * writes the time left into a data bundle. Every client reads the value from that bundle and hears
 * about changes through onRespawnTimeLeftChange, which is wired up in Start.
 */
using Assets.game;
using UnityEngine;
using Assets._Controllable.BasicEntity;
using System.Collections;
using System;
using Assets;
using Assets._Network.Codes;
using System.Collections.Generic;

public class SynchroRespawnQuest : Quest
    {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before Awake runs and after this quest
    /// is destroyed.
    /// </summary>
    public static SynchroRespawnQuest instance;

    private IDataBundle data;

    public float globalRespawnInterval = 10f;
    private float lastTimeLeft = 0f;

    public event Action<float> onRespawnTimeLeftChange;


    void Awake()
        {
        instance = this;
        }

    void OnDestroy()
        {
        instance = null;
        }

    void Start()
    {
        data = BundleManager.NewBundle();
        // Listeners get every change to the bundle value, whether it is written here or arrives
        // from elsewhere, with the value cast to float.
        data.addOnChangeEvent(BundleProperty.GlobalRespawnTimeLeft, OnRespawnTimeLeftChange);
    }

    private void OnRespawnTimeLeftChange(BundleProperty key, object value, Type type)
    {
        if (onRespawnTimeLeftChange != null)
        {
            onRespawnTimeLeftChange((float)value);
        }
    }

    [SerializeField]
public float GlobalRespawnTimeLeft
    {
        get
        {
            return data.getFloat(BundleProperty.GlobalRespawnTimeLeft);
        }

        set
        {
            // On clients that are not the game master the assignment is ignored, and the value
            // comes through the bundle.
            if (NetworkManager.IsGameMaster)
            {
                
                data.setFloat(BundleProperty.GlobalRespawnTimeLeft, value);
                
            }
        }
    }

    protected override void OnStartQuest()
    {
        if (NetworkManager.IsGameMaster)
        {
            StartCoroutine(RespawnCoroutine());
        }
    }
    IEnumerator RespawnCoroutine()
    {
        lastTimeLeft = 0f;
        while (GameStateManager.Current.Type == GameStateType.PlayingGame)
        {
            yield return new WaitForSeconds(0.1f);
            try
            {
                var intervals = GameManager.instance.GameCurrentGuiTime / globalRespawnInterval;
                var afterComma = intervals - Mathf.Floor(intervals);
                // With an interval of 10, a GUI time of 29.95 gives 2.995 intervals, a fraction of
                // 0.995 and 0.05 time left. At 30.05 the time left is 9.95.
                var timeLeft = globalRespawnInterval * (1-afterComma);

                //Check if respawn interval passed
                if (timeLeft > lastTimeLeft)
                {
                    var heroes = EntityManager.instance.GetEntitiesOfType(EType.Hero);
                    foreach (var hero in heroes)
                    {
                        //Skip already respawning or not dead
                        if (hero.State == EntityState.Dead && hero.IsManualRespawning == false)
                        {
                            hero.Controller.Respawn(hero.SpawnPoint);
                            hero.FixedPosition = HeightMap.CalcPositionWithHeight(hero.SpawnPoint);
                        }
                    }

                    // Time left only grows when an interval boundary is crossed, as in 0.05 then
                    // 9.95. Because lastTimeLeft starts at 0, the first tick also counts as a
                    // crossing.
                    GlobalRespawnTimeLeft = 0f;
                }
                else
                {
                    GlobalRespawnTimeLeft = timeLeft;
                }
                lastTimeLeft = timeLeft;
            }
            catch (Exception e)
            {
                // The error is logged and the loop goes on at the next tick.
                Debug.LogError(e);
            }
        }
    }

        public override QuestType QuestType
        {
            get
            {
                return QuestType.SynchroRespawn;
            }
        }
    }
