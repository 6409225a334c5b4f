/*
 * Plays the game's audio through FMOD Studio: one music track at a time, a looping ambience bed,
 * and fire-and-forget sound effects, all placed at the main camera's position. Start builds a
 * playlist with the main theme first, starts the ambience and looks up the Music, SFX and Ambience
 * buses. Update then polls the current music instance and moves to the next playlist entry
 * whenever it stops. The shop and game-over tracks share that same instance, so if one of them
 * reaches STOPPED, the polling loop moves on to the next playlist song.
 */
using System.Collections.Generic;
using FMODUnity;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.Serialization;

public class AudioManager : MonoBehaviour
{
    [SerializeField]
    public EventReference musicMainTheme;

    [SerializeField]
    public EventReference musicUpgradeShop;

    [SerializeField]
    public EventReference musicGameOver;

    /// <summary>
    /// Values stored in scenes or prefabs under the field name "songs" still load into this array.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("songs")]
    public EventReference[] musicSongs;

    [SerializeField]
    public EventReference
        uiClickA,
        uiClickBig,
        uiClickFail,
        uiHighlightA;

    [SerializeField]
    public EventReference wheelStart,
        wheelSpin,
        wheelStop,
        wheelCantSpin,
        curseWheel,
        unCurseWheel;

    [SerializeField]
    public EventReference ambienceA;

    [SerializeField]
    public EventReference
        attackMagical,
        attackPhysicalHitsShield,
        attackPhysicalWhoosh,
        attackMagicalWhoosh,
        attackPhysicalHitsHealth,
        coinSpawn,
        coinSpawnFromAbove,
        coinsSteal,
        medalWinA,
        medalDropA,
        critRespinHeartBeat;

    [SerializeField]
    public EventReference
        enemyAttackMagical,
        enemyAttackPhysicalWhoosh,
        enemyAttackPhysicalHitsHealth,
        enemyAttackPhysicalHitsShield,
        gameOver,
        heal,
        healFailed,
        shieldUp,
        diceRollSuccess,
        skillCheckStop,
        slotSymbolSelect,
        lidEncounterOpen,
        lidEncounterShut,
        lidWheelsOpen,
        lidWheelsShut,
        lidWheelOpen,
        lidWheelShut,
        lidPowerUpsOpen,
        lidPowerUpsShut,
        equipmentButtonSelect,
        equipmentButtonClicked,
        levelSelectButtonHighlight,
        levelSelectButtonClicked,
        levelSelectButtonLocked,
        chipSpawn,
        chipSpawnPay,
        continueButtonAppear,
        continueButtonHighlight,
        continueButtonUnHighlight,
        continueButtonClick,
        enemyDefeat,
        maxHealthIncreased,
        newHighscore,
        powerUpBarAppear,
        powerUpButtonHighlight,
        powerUpButtonUnHighlight,
        powerUpButtonUse,
        powerUpButtonNope,
        scoreTallyUp,
        selectObjectA,
        selectObjectB,
        selectObjectC,
        skillCheckFill,
        skillCheckSpellCast,
        skillCheckSpellCrit,
        skillCheckAim,
        skillCheckAppear,
        arenaDamageCounterTickUp,
        arenaDamageCounterFlames,
        startStopButtonAppear,
        startStopButtonHighlight,
        startStopButtonUnHighlight,
        unlockNewItem,
        unlockSpinnerDisappear,
        skillCheckBlink,
        coinCollect,
        moveToTable,
        moveFromTable,
        lightBulbBlinkLoop,
        lightBulbBlinkOneShot,
        messageDisplayType,
        upgradeShopOptionHighlight,
        upgradeShopOptionUnHighlight,
        upgradeShopOptionBuy,
        upgradeShopOptionNope,
        upgradeShopReroll,
        nudgeWheel,
        nudgeWheelFailed,
        modShopAppear,
        modShopDisappear,
        modDongleHighlight,
        modDongleUnHighlight,
        modDonglesRefundAll,
        modDongleBuy,
        modDongleNope,
        modDongleInstall,
        modDongleUninstall,
        attackDisplayBlink,
        attackDisplayAttackSlide,
        skillCheckCriticalSuccess,
        criticalHit,
        megaCriticalHit,
        poison,
        poisonDisplayAttack,
        mirrorSymbolAppear,
        mirrorCogsSequence,
        encounterBreakStun,
        resetProgress,
        stun,
        titleCardLevelTyping,
        titleCardEncounterTyping,
        titleCardClose,
        tutorialNoteClose,
        tutorialNoteAppear,
        gameWonFanfare,
        revive,
        reviveBuildUp,
        noiseHiss,
        gameWonFireworkExplosion,
        cheatUsed,
        splashScreenPart01, 
        splashScreenPart02, 
        splashScreenPart03,
        splashScreenPart04, 
        splashScreenTypingA, 
        splashScreenTypingB, 
        splashScreenEnd;

    /// <summary>
    /// debugPrints is the master switch; oneShotPrints and loopPrints each enable logging for
    /// PlayEvent or for the looping start/stop methods, and need debugPrints to be on too.
    /// </summary>
    [SerializeField]
    private bool debugPrints, oneShotPrints, loopPrints;

    /// <summary>
    /// The only music handle; the battle playlist, shop and game-over tracks all replace each other
    /// through it.
    /// </summary>
    private EventInstance musicInstance;
    private EventInstance ambienceInstance;
    private EventInstance musicShopInstance;

    private List<EventReference> playlist;
    /// <summary>
    /// Index of the next playlist entry to play, not of the one currently playing.
    /// </summary>
    private int currentSongIndex;

    /// <summary>
    /// These hold nothing usable until Start runs, so the Set*Volume methods only work after Start.
    /// </summary>
    private Bus musicBus, sfxBus, ambienceBus;

    /// <summary>
    /// Start begins the ambience but no music; the playlist loop begins only when some caller first
    /// plays music.
    /// </summary>
    private void Start()
    {
        InitializePlaylist();
        ambienceInstance = PlayLoopingSound(ambienceA, this);
        musicBus = RuntimeManager.GetBus("bus:/Music");
        sfxBus = RuntimeManager.GetBus("bus:/SFX");
        ambienceBus = RuntimeManager.GetBus("bus:/Ambience");
    }

    private void Update()
    {
        CheckIfSongStopped();
    }

    #region Managing the music, plays all of them in a random order

    private void InitializePlaylist()
    {
        playlist = new List<EventReference>(musicSongs);
        playlist.Shuffle(); // Shuffle the list to create a random order
        playlist.Insert(0, musicMainTheme); // Always play that song first.
    }

    /// <summary>
    /// Any music event that ends on its own reaches STOPPED, and the next playlist song follows on
    /// the next frame.
    /// </summary>
    private void CheckIfSongStopped()
    {
        // An instance that was never created is invalid, which keeps the playlist silent until
        // music is started elsewhere.
        if (!musicInstance.isValid())
        {
            return;
        }

        musicInstance.getPlaybackState(out PLAYBACK_STATE playbackState);
        if (playbackState == PLAYBACK_STATE.STOPPED)
        {
            PlayNextSong();
        }
    }

    /// <summary>
    /// For example, with three songs the playlist holds 4 entries; after index 3 plays,
    /// currentSongIndex is 4, so the next call wraps it to 0 and the main theme plays again. The
    /// shuffled order is kept across loops.
    /// </summary>
    public void PlayNextSong()
    {
        if (currentSongIndex >= playlist.Count)
        {
            currentSongIndex = 0;
        }

        EventReference songToPlay = playlist[currentSongIndex];
        currentSongIndex++;

        // The old track fades out and is released while the new one starts at once, so both can be
        // heard briefly.
        if (musicInstance.isValid())
        {
            StopLoopingSound(musicInstance, this);
        }

        musicInstance = RuntimeManager.CreateInstance(songToPlay);
        musicInstance.start();
    }

    public void RestartMusic()
    {
        // Setting the index to Count makes PlayNextSong wrap it to 0, which restarts at the main
        // theme.
        currentSongIndex = playlist.Count; // Jump to the end of the current playlist
        PlayNextSong();
    }
    
    public void PlayShopMusic()
    {
        if (musicInstance.isValid())
        {
            StopLoopingSound(musicInstance, this);
        }

        musicInstance = RuntimeManager.CreateInstance(musicUpgradeShop);
        musicInstance.start();
    }

    public void PlayGameOverMusic()
    {
        if (musicInstance.isValid())
        {
            StopLoopingSound(musicInstance, this);
        }

        musicInstance = RuntimeManager.CreateInstance(musicGameOver);
        musicInstance.start();
    }
    
    /// <summary>
    /// Continues from the stored index, so the battle music picks up with the song after the last
    /// one played rather than restarting.
    /// </summary>
    public void ResumeBattleMusic()
    {
        PlayNextSong();
    }
    #endregion

    #region Playing Events

    /// <summary>
    /// Takes only an event so the call can be wired up in the Inspector; the manager itself is
    /// logged as the source.
    /// </summary>
    public void PlayEventFromInspector(EventReference eventReference)
    {
        PlayEvent(eventReference, this);
    }

    public void PlayEvent(EventReference eventReference, MonoBehaviour triggeringObject, float delay = 0f)
    {
        if (eventReference.IsNull)
        {
            Debug.LogWarning("Attempted to play a null EventReference.");
            return;
        }

        // The path is looked up on every call, even when logging is off.
        string eventPath = GetEventPath(eventReference);
        if (debugPrints && oneShotPrints)
        {
            Debug.Log($"Playing {eventPath} from {triggeringObject.name}", triggeringObject.gameObject);
        }

        if (delay > 0f)
        {
            // Camera.main is read when the delayed call runs, so the sound plays where the camera
            // is at that time.
            Timing.InvokeDelayed(() =>
            {
                RuntimeManager.PlayOneShot(eventReference, Camera.main.transform.position);
            }, delay);
        }
        else
        {
            RuntimeManager.PlayOneShot(eventReference, Camera.main.transform.position);
        }
    }

    /// <summary>
    /// Returns the started instance; the caller keeps it and passes it to StopLoopingSound. For a
    /// null reference it returns the default handle, which is invalid.
    /// </summary>
    public EventInstance PlayLoopingSound(EventReference eventReference, MonoBehaviour triggeringObject, float volumeScale = 1f)
    {
        // Every instance of this event that already exists is stopped immediately and released,
        // including ones started by other callers. As a result, each event has at most one playing
        // instance created through this method.
        if (RuntimeManager.StudioSystem.getEventByID(eventReference.Guid, out EventDescription eventDescription) == FMOD.RESULT.OK)
        {
            eventDescription.getInstanceList(out EventInstance[] instances);
            if (instances != null && instances.Length > 0)
            {
                foreach (var instance in instances)
                {
                    if (instance.isValid())
                    {
                        instance.stop(STOP_MODE.IMMEDIATE);
                        instance.release();
                    }
                }
            }
        }

        if (eventReference.IsNull)
        {
            Debug.LogWarning("Attempted to play a null EventReference.");
            return default;
        }

        string eventPath = GetEventPath(eventReference);
        if (debugPrints && loopPrints)
        {
            Debug.Log($"Starting looping sound {eventPath} from {triggeringObject.name}", triggeringObject.gameObject);
        }

        EventInstance eventInstance = RuntimeManager.CreateInstance(eventReference);

        // The sound is placed at the camera, not at triggeringObject; the object only decides
        // whether a position is set at all.
        if (triggeringObject != null)
        {
            Vector3 position = Camera.main.transform.position;
            {
                eventInstance.set3DAttributes(position.To3DAttributes());
            }
        }

        // The scale multiplies the instance's current volume: a volume of 1 with volumeScale 0.5
        // gives 0.5.
        eventInstance.getVolume(out float originalVolume);
        eventInstance.setVolume(originalVolume * volumeScale);

        eventInstance.start();
        return eventInstance;

    }

    /// <summary>
    /// Does nothing for an invalid handle, such as the default one returned for a null reference.
    /// </summary>
    public void StopLoopingSound(EventInstance loopingEventInstance, MonoBehaviour triggeringObject)
    {
        if (loopingEventInstance.isValid())
        {
            loopingEventInstance.getDescription(out EventDescription eventDescription);
            eventDescription.getPath(out string eventPath);

            if (debugPrints && loopPrints)
            {
                Debug.Log($"Stopping looping sound {eventPath} from {triggeringObject.name}", triggeringObject.gameObject);
            }

            // ALLOWFADEOUT lets the event play its fade-out. Release then lets FMOD free the
            // instance once it has stopped, so the caller's handle should not be reused
            // afterwards.
            loopingEventInstance.stop(STOP_MODE.ALLOWFADEOUT);
            loopingEventInstance.release();
        }
    }
    #endregion

    #region Bus Volume

    /// <summary>
    /// Bus volume is a linear gain applied on top of the mixer level set in FMOD Studio; it affects
    /// every event routed to that bus.
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        musicBus.setVolume(volume);
    }

    public void SetSFXVolume(float volume)
    {
        sfxBus.setVolume(volume);
    }

    public void SetAmbienceVolume(float volume)
    {
        ambienceBus.setVolume(volume);
    }
    #endregion
    
    /// <summary>
    /// Used only for log messages; a null reference gets a fixed placeholder text instead of a
    /// lookup.
    /// </summary>
    private string GetEventPath(EventReference eventReference)
    {
        if (eventReference.IsNull) return "Null EventReference";
        RuntimeManager.StudioSystem.getEventByID(eventReference.Guid, out EventDescription eventDescription);
        eventDescription.getPath(out string eventPath);
        return eventPath;
    }
}
