/*
 * Plays the hit sound for a peg or bucket, using the special clip when PachinkoBonusView reports a
 * multiplier hit. PlaySound looks first in the downloaded bundle, then in the machine's own Audio
 * folder, then in the shared Audio folder. It returns 0 when no clip is found, and otherwise
 * returns what SlotsAudioManager.Play returns.
 */
using UnityEngine;

public class PachinkoHitSound : MonoBehaviour
{
    public string MachineName;
    public string AudioFileName;
    public string SpecialAudioFileName;

    public void Hit(bool special = false)
    {
        if (special)
        {
            PlaySound(SpecialAudioFileName);
        }
        else
        {
            PlaySound(AudioFileName);
        }
    }

    // play a sound, preferring one from the downloadable content bundle first
    public float PlaySound(string sound, float vol = 1, float startOffset=0.0f)
    {
        // from the bundle
        if (SlotLoader.LatestLoader != null && SlotLoader.LatestLoader.Bundle.Contains(sound))
        {
            return SlotsAudioManager.Instance.Play(
                SlotLoader.LatestLoader.Bundle.LoadAsset(sound) as AudioClip,
                vol,
                startOffset);
        }

        // from machine
        AudioClip a = Resources.Load(MachineName + "Audio/" + sound) as AudioClip;
        if (a == null)
        {
            // from bonus game
            a = Resources.Load("Audio/" + sound) as AudioClip;
        }

        if (a == null)
        {
            return 0;
        }

        return SlotsAudioManager.Instance.Play(a, vol, startOffset);
    }
}
