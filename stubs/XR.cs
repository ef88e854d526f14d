// Stand-in for Unity's XR input and the controllers, which can't be had here: in place of hardware, the host
// connects a controller with InputDevices.Connect and sets its values with SetFeatureValue.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    [Flags]
    public enum InputDeviceCharacteristics { Controller = 1, Left = 2, Right = 4 }

    public struct InputFeatureUsage<T>
    {
        internal string name;
    }

    public static class CommonUsages
    {
        public static readonly InputFeatureUsage<float> trigger = new InputFeatureUsage<float> { name = "Trigger" };
        public static readonly InputFeatureUsage<float> grip = new InputFeatureUsage<float> { name = "Grip" };
    }

    public struct InputDevice
    {
        internal InputDeviceCharacteristics characteristics;
        internal Dictionary<string, float> values;

        public bool isValid => values != null;

        // False for a device that was never connected or a value never set.
        public bool TryGetFeatureValue(InputFeatureUsage<float> usage, out float value)
        {
            value = 0;
            return values != null && values.TryGetValue(usage.name, out value);
        }

        public void SetFeatureValue(InputFeatureUsage<float> usage, float value) => values[usage.name] = value;
    }

    public static class InputDevices
    {
        static readonly List<InputDevice> connected = new List<InputDevice>();

        public static InputDevice Connect(InputDeviceCharacteristics characteristics)
        {
            var device = new InputDevice { characteristics = characteristics, values = new Dictionary<string, float>() };
            connected.Add(device);
            return device;
        }

        public static void DisconnectAll() => connected.Clear();

        // The connected devices that have every asked characteristic, in the order they were connected.
        public static void GetDevicesWithCharacteristics(InputDeviceCharacteristics desiredCharacteristics, List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            inputDevices.AddRange(connected.FindAll(d => (d.characteristics & desiredCharacteristics) == desiredCharacteristics));
        }
    }
}
