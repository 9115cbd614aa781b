// Stand-in for E-mote's EMTransition (screen transition effect): nothing is drawn, so Play ends at once and raises onTransitionComplete.
using UnityEngine;
using UnityEngine.Events;

public class EMTransition : MonoBehaviour
{
	public bool flip;
	public UnityEvent onTransitionComplete = new UnityEvent();

	bool curveFlipped;

	public void FlipAnimationCurve()
	{
		curveFlipped = !curveFlipped;
	}

	public void Play()
	{
		onTransitionComplete.Invoke();
	}
}
