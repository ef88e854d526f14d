/*
 * Finds the left XR controller and reports its analog trigger and grip values, which the left hand
 * animation polls every frame. Update repeats the lookup on every frame the device is invalid, and
 * a failed read gives 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class HandPresentLeft : MonoBehaviour
{
    public Animator animator;

    InputDevice targetDevice;
    CapsuleCollider collider;

    /// <summary>
    /// Takes the first left controller; Update looks again until one is connected.
    /// </summary>
    void Start()
    {
        List<InputDevice> devices = new List<InputDevice>();
        InputDeviceCharacteristics controllerCharacteristics = InputDeviceCharacteristics.Controller | InputDeviceCharacteristics.Left;
        InputDevices.GetDevicesWithCharacteristics(controllerCharacteristics, devices);
        // The capsule collider is fetched again on every retry of the lookup.
        collider = GetComponentInChildren<CapsuleCollider>();

        if (devices.Count > 0)
        {
            targetDevice = devices[0];
        }
    }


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
        // If the read fails, for instance with no device, 0 is returned, so the hand shows as
        // released.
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
        // If the read fails, for instance with no device, 0 is returned, so the hand shows as
        // open.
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
