/*
 * Wraps each sound in a Play or Stop call. Plain Play restarts a source from the top, and
 * StopSource stops only what is playing. The engine and low-gas calls start their source only when
 * it is silent, so calling them every frame keeps one sound going. Stop halts every listed source
 * at once.
 */
using UnityEngine;

/// <summary>
/// One AudioSource per game sound; scripts play and stop them through the static instance.
/// </summary>
public class SoundController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several controllers exist, the last one to wake is used.
    /// </summary>
    public static SoundController instance;

    public GameObject BgSoundsObj;
    public AudioSource sprintAudioSource;

    public AudioSource brake;
    public AudioSource brakeLight;
    public AudioSource buttonClick;
    public AudioSource carBuy;
    public AudioSource checkPoint;
    public AudioSource collision;
    public AudioSource collisionHeavy;
    public AudioSource engine;
    public AudioSource jumpLand;
    public AudioSource lowGas;
    public AudioSource powerPickUp;
    public AudioSource skill;
    public AudioSource takeover;
    public AudioSource turn;
    public AudioSource upgrade;
    public AudioSource fire;

    // Engine pitch at standstill and at full speed.
    public float engineMinPitch = 0.6f;
    /// <summary>
    /// For example, a rate of 0.5 gives a pitch of 0.6 + 0.5 × 1.0 = 1.1.
    /// </summary>
    public float engineMaxPitch = 1.6f;

    void Awake()
    {
        instance = this;
    }

    public void PlayBrake()
    {
        Play(brake);
    }

    public void StopBrake()
    {
        StopSource(brake);
    }

    public void PlayBrakeLight()
    {
        Play(brakeLight);
    }

    public void PlayButtonClick()
    {
        Play(buttonClick);
    }

    public void PlayCarBuy()
    {
        Play(carBuy);
    }

    public void PlayCheckPoint()
    {
        Play(checkPoint);
    }

    public void PlayJumpLand()
    {
        Play(jumpLand);
    }

    public void PlayPowerPickUp()
    {
        Play(powerPickUp);
    }

    public void PlaySprint()
    {
        Play(sprintAudioSource);
    }

    public void StopSprint()
    {
        StopSource(sprintAudioSource);
    }

    public void PlayTakeover()
    {
        Play(takeover);
    }

    public void PlayTurn()
    {
        Play(turn);
    }

    public void PlayUpgrade()
    {
        Play(upgrade);
    }

    public void playFire()
    {
        Play(fire);
    }

    public void PlayCollision(bool heavy)
    {
        Play(heavy ? collisionHeavy : collision);
    }

    /// <summary>
    /// rate is the speed as a share of top speed (0..1); it sets the engine pitch.
    /// </summary>
    public void PlayEngine(float rate)
    {
        // Clamp01 bounds the pitch, so rates below 0 give 0.6 and rates above 1 give 1.6; the
        // pitch is updated even while the engine is already playing.
        engine.pitch = Mathf.Lerp(engineMinPitch, engineMaxPitch, Mathf.Clamp01(rate));
        if (!engine.isPlaying)
        {
            engine.Play();
        }
    }

    /// <summary>
    /// Stops the engine sound only; other sources keep playing.
    /// </summary>
    public void PlayerStop()
    {
        StopSource(engine);
    }

    public void PlayLowGas()
    {
        if (!lowGas.isPlaying)
        {
            lowGas.Play();
        }
    }

    public void StopLowGas()
    {
        StopSource(lowGas);
    }

    /// <summary>
    /// Every skill plays the one skill source.
    /// </summary>
    public void PlaySkill(SkillName name)
    {
        Play(skill);
    }

    public void Stop()
    {
        // All seventeen AudioSource fields; BgSoundsObj is a GameObject and is not in the list.
        AudioSource[] all =
        {
            sprintAudioSource, brake, brakeLight, buttonClick, carBuy, checkPoint, collision,
            collisionHeavy, engine, jumpLand, lowGas, powerPickUp, skill, takeover, turn, upgrade, fire
        };
        foreach (AudioSource source in all)
        {
            StopSource(source);
        }
    }

    /// <summary>
    /// AudioSource.Play on a playing source starts it again from the beginning, so repeated calls
    /// cut the previous sound off.
    /// </summary>
    void Play(AudioSource source)
    {
        source.Play();
    }

    void StopSource(AudioSource source)
    {
        if (source.isPlaying)
        {
            source.Stop();
        }
    }
}
