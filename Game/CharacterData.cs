using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's look and voice: tint colour, body and arm sprites, blink timing, and named eye,
/// mouth and voice sets. Expressions (<see cref="ExpressionData"/>) name the eye and mouth they
/// use, and those names are looked up here.
/// </summary>
public class CharacterData : ScriptableObject
{
    [Tooltip("The character's colour, used to tint arms, particles, prompts and score displays")]
    public Color Colour = Color.white;

    [Tooltip("The sprite of the character's body")]
    public Sprite BaseSprite;

    [Tooltip("The sprite of the character's merge arm")]
    public Sprite MergeArmSprite;

    [Tooltip("The sprite of the character's thumbs up arm")]
    public Sprite ThumbsUpArmSprite;

    [Tooltip("The sprite shown over the eyes while blinking")]
    public Sprite EyeBlinkSprite;

    [Tooltip("The ribbon shown on the left of the score board")]
    public Sprite LeftScoreBoardRibbon;

    [Tooltip("The ribbon shown on the right of the score board")]
    public Sprite RightScoreBoardRibbon;

    [Tooltip("How long a blink lasts, in seconds")]
    public float BlinkDuration = 0.15f;

    [Tooltip("The average time between blinks, in seconds")]
    public float BlinkFrequency = 4f;

    [Tooltip("How far, in seconds, the time between blinks may vary either side of the frequency")]
    public float BlinkFrequencyVariance = 1f;

    [SerializeField]
    [Tooltip("The eye sets of this character, found by name")]
    private List<CharacterEye> eyes = new List<CharacterEye>();

    [SerializeField]
    [Tooltip("The mouth sets of this character, found by name")]
    private List<CharacterMouth> mouths = new List<CharacterMouth>();

    [SerializeField]
    [Tooltip("The voice sounds of this character, found by name")]
    private List<CharacterSound> sounds = new List<CharacterSound>();

    /// <summary>
    /// The first eye set with the given name, or null when there is none.
    /// </summary>
    public CharacterEye GetEyeData(string eyeName)
    {
        foreach (CharacterEye eye in eyes)
        {
            if (eye != null && eye.Name == eyeName)
            {
                return eye;
            }
        }
        return null;
    }

    /// <summary>
    /// The first mouth set with the given name, or null when there is none.
    /// </summary>
    public CharacterMouth GetMouthData(string mouthName)
    {
        foreach (CharacterMouth mouth in mouths)
        {
            if (mouth != null && mouth.Name == mouthName)
            {
                return mouth;
            }
        }
        return null;
    }

    /// <summary>
    /// The clip of the first voice sound with the given name, or null when there is none.
    /// </summary>
    public AudioClip GetSound(string voiceName)
    {
        foreach (CharacterSound sound in sounds)
        {
            if (sound != null && sound.Name == voiceName)
            {
                return sound.Clip;
            }
        }
        return null;
    }

    /// <summary>
    /// An eye set: iris and whites sprites with their scales and offsets from the body centre,
    /// and how far the iris may move when tracking.
    /// </summary>
    [Serializable]
    public class CharacterEye
    {
        [Tooltip("The name expressions use for this eye set")]
        public string Name;

        public Sprite IrisSprite;
        public Sprite WhitesSprite;
        public float IrisScale = 1f;
        public float EyeWhitesScale = 1f;

        [Tooltip("The smoothing time of the iris movement, in seconds")]
        public float SmoothMoveSpeed = 0.1f;

        public Vector2 EyeIrisOffset;
        public Vector2 EyeWhitesOffset;

        [Tooltip("The iris offset from the eye when there is nothing to look at")]
        public Vector2 EyeIrisRestingPosition;

        [Tooltip("How far the iris may move on each axis when tracking")]
        public Vector2 MaxTrackingDistance;

        public bool CanBlink = true;
    }

    /// <summary>
    /// A mouth set: the sprite with its scale, offset from the body centre and tracking limit.
    /// </summary>
    [Serializable]
    public class CharacterMouth
    {
        [Tooltip("The name expressions use for this mouth set")]
        public string Name;

        public Sprite Sprite;
        public float Scale = 1f;
        public Vector2 MouthOffset;

        [Tooltip("How far the mouth may move on each axis when tracking")]
        public Vector2 MaxTrackingDistance;
    }

    [Serializable]
    private class CharacterSound
    {
        public string Name;
        public AudioClip Clip;
    }
}
