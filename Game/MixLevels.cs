/*
 * Forwards an effects level to the master mixer's exposed "Sfxvol" parameter.
 */
using UnityEngine;
using UnityEngine.Audio;
public class Mixlevels : MonoBehaviour
{
    public AudioMixer mastermixer;

    public void SetSfxLvl(float Sfxlvl)
    {
        mastermixer.SetFloat("Sfxvol", Sfxlvl);
    }
}
