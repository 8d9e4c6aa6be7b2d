/*
 * Plays game sound effects in response to gameplay events. It subscribes in Start to static Pigeon
 * and Jumper events and to events on the player and spawner singletons, and removes the same
 * handlers in OnDestroy. Jump and land events from both sources share one audio source each.
 */
using System;
using Assets.Game.Scripts.Entities;
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    [SerializeField] private AudioSource coughtPigeonsAS;
    [SerializeField] private AudioSource jumpAS;
    [SerializeField] private AudioSource landAS;
    [SerializeField] private AudioSource levelUpAS;
    [SerializeField] private AudioSource bossLevelAS;
    [SerializeField] private AudioSource[] pigeonRoamAS;
    [SerializeField] private float pitchIncrement = 0.12f;
    

    private void Start()
    {
        Pigeon.RoamSound += PlayRoamSound;
        PigeonSpawner.instance.LevelChanged += PlayLevelUpSound;
        Player.instance.CaughtPigeons += PlayFlySound;

        Player.instance.Jumped += PlayJumpSound;
        Player.instance.Landed += PlayLandSound;

        Jumper.Jumped += PlayJumpSound;
        // Jumper.Landed carries no argument, unlike the player's float-carrying Landed, so it
        // needs its own handler that plays the same source.
        Jumper.Landed += PlayBossLandSound;
    }

    private void Awake()
    {
    }

    private void PlayJumpSound()
    {
        jumpAS.Play();
    }

    private void PlayBossLandSound()
    {
        landAS.Play();
    }

    private void PlayLandSound(float f)
    {
        landAS.Play();
    }

    private void PlayRoamSound()
    {
        // Random.Range with integers excludes the upper bound, so this picks an index from 0 to
        // Length-1.
        var index = UnityEngine.Random.Range(0, pigeonRoamAS.Length);
        // The pitch is changed even when that source is already playing, so it bends the sound in
        // progress.
        pigeonRoamAS[index].pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        // A source that is already playing is left running instead of restarting, so rapid roam
        // events don't stutter.
        if (!pigeonRoamAS[index].isPlaying)
            pigeonRoamAS[index].Play();
    }

    private void PlayFlySound(Collider[] piges)
    {
        coughtPigeonsAS.Play();
    }

    private void PlayLevelUpSound(int l, int nothing)
    {
        levelUpAS.Play();
    }

    private void OnDestroy()
    {
        Player.instance.Jumped -= PlayJumpSound;
        Player.instance.Landed -= PlayLandSound;
        Player.instance.CaughtPigeons -= PlayFlySound;
        Pigeon.RoamSound -= PlayRoamSound;

        Jumper.Jumped -= PlayJumpSound;
        Jumper.Landed -= PlayBossLandSound;

        // The spawner may no longer exist during teardown, so its unsubscription is guarded.
        if (PigeonSpawner.instance != null)
            PigeonSpawner.instance.LevelChanged -= PlayLevelUpSound;
    }
    
}
