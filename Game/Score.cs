/*
 * Keeps one player's collected confetti as a list of colours whose length is the score, and fires
 * ConfettiCollected or ConfettiRemoved after each change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class Score
{
    private PlayerData playerData = null;

    public readonly EventBroadcaster ConfettiCollected = new EventBroadcaster();
    public readonly EventBroadcaster ConfettiRemoved = new EventBroadcaster();

    private List<Color> collectedConfettiColours = new List<Color>();

    public Score(PlayerData playerData)
    {
        this.playerData = playerData;
    }

    public int TotalScore
    {
        get
        {
            return this.collectedConfettiColours.Count;
        }
    }

    public ReadOnlyCollection<Color> CollectedConfettiColours
    {
        get
        {
            return this.collectedConfettiColours.AsReadOnly();
        }
    }

    /// <summary>
    /// Copies the character's colour at the moment of pickup; index is not stored and is passed
    /// only in the event arguments.
    /// </summary>
    public void AddCollectedConfetti(int index)
    {
        this.collectedConfettiColours.Add(this.playerData.GraphicsData.CharacterData.Colour);
        this.ConfettiCollected.Broadcast(new ConfettiCollectedEventArguments(this.playerData, index));
    }

    /// <summary>
    /// An index at or past the end removes nothing, yet ConfettiRemoved still fires.
    /// </summary>
    public void RemoveCollectedConfetti(int index)
    {
        if (this.collectedConfettiColours.Count > index)
        {
            this.collectedConfettiColours.RemoveAt(index);
        }
        this.ConfettiRemoved.Broadcast(null);
    }

    /// <summary>
    /// Removes up to count entries from the end: with 5 entries and count 2, j visits 4 and 3; a
    /// count larger than the list empties it.
    /// </summary>
    public void RemoveCollectedConfettiCount(int count)
    {
        for (int i = TotalScore, j = this.collectedConfettiColours.Count - 1; j >= 0 && j >= i - count; j--)
        {
            this.collectedConfettiColours.RemoveAt(j);
        }
        this.ConfettiRemoved.Broadcast(null);
    }
}
