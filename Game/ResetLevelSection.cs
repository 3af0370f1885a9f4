/*
 * Resets the sibling LevelSection on a checkpoint reset, but leaves an already completed section
 * untouched.
 */
using UnityEngine;

[RequireComponent(typeof(LevelSection))]
public class ResetLevelSection : RespawnResettable {
    public override void ResetObject() {
        var section = GetComponent<LevelSection>();
        if(!section.SectionIsComplete) {
            section.ResetLevelSection();
        }
    }
}
