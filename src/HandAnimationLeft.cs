/*
 * Eases the Animator's Trigger and Grip floats toward the left controller readings from a
 * HandPresentLeft, moving at most speed units per second with Mathf.MoveTowards so the hand never
 * jumps.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class HandAnimationLeft : MonoBehaviour
{

	public HandPresentLeft handPresent;
	public float speed;

	Animator animator;

	/// <summary>
	/// These names are passed to the Animator as parameter names, so they must match its parameters
	/// exactly.
	/// </summary>
	private enum InputNames { Trigger, Grip };

	float gripTarget;
	float triggerTarget;

	float currentGrip;
	float currentTrigger;

	// Start is called before the first frame update
	void Start()
	{
		animator = GetComponent<Animator>();
	}


	// Update is called once per frame
	void Update()
	{
		// Easing runs before the targets are refreshed, so the animation trails the controller by
		// one frame.
		AnimateHand();

		gripTarget = handPresent.GetGrip();
		triggerTarget = handPresent.GetTrigger();
	}

	void AnimateHand()
	{
		if (currentTrigger != triggerTarget)
		{
			currentTrigger = Mathf.MoveTowards(currentTrigger, triggerTarget, Time.deltaTime * speed);
			animator.SetFloat(InputNames.Trigger.ToString(), currentTrigger);
		}

		if (currentGrip != gripTarget)
		{
			currentGrip = Mathf.MoveTowards(currentGrip, gripTarget, Time.deltaTime * speed);
			animator.SetFloat(InputNames.Grip.ToString(), currentGrip);
		}
	}
}
