/*
 * Finds the right XR controller and reports its analog trigger and grip values, which the right
 * hand animation polls. Update repeats the lookup on every frame the device is invalid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class HandPresentRight : MonoBehaviour
{

	public Animator animator;
	public int LeftOrRight;

	InputDevice targetDevice;

	/// <summary>
	/// Takes the first right controller; Update looks again until one is connected.
	/// </summary>
	void Start()
	{
		List<InputDevice> devices = new List<InputDevice>();
		InputDeviceCharacteristics controllerCharacteristics = InputDeviceCharacteristics.Controller | InputDeviceCharacteristics.Right;
		InputDevices.GetDevicesWithCharacteristics(controllerCharacteristics, devices);

		if (devices.Count > 0)
		{
			targetDevice = devices[0];
		}
	}


    // Update is called once per frame
    void Update()
	{
		// A default InputDevice is not valid, so this also covers Start finding no controller.
		if (!targetDevice.isValid)
		{
			Start();
		}
    }

	public float GetTrigger() 
	{
		float triggerValue;
		// If the read fails, 0 is returned, which the hand shows as released.
		if (targetDevice.TryGetFeatureValue(CommonUsages.trigger, out triggerValue))
		{
			return triggerValue;
		}
		else 
		{
			return 0;	
		}
	}

	public float GetGrip()
	{
		float gripValue;
		if (targetDevice.TryGetFeatureValue(CommonUsages.grip, out gripValue))
		{
			return gripValue;
		}
		else
		{
			return 0;
		}
	}
}
