/*
 * Handles confetti-collected arguments, listed under the UI menu path, by telling the score
 * display that a confetti was collected; the arguments themselves are not read.
 */
using System;
using UnityEngine;

public class UpdateScoreDisplayResponder : EventResponder
{
    public override string Name
	{
		get { return "Update Confetti Display"; }
	}

	public override string MenuPath
	{
		get { return EventEditorPaths.UI; }
	}

    public override void HandleEvent(object sender, GenericEventArguments args)
    {
        PlayerScoreDisplay.Instance.OnConfettiCollected();
    }

    public override Type GetHandledType()
    {
        return typeof(ConfettiCollectedEventArguments);
    }
}
