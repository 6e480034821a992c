// Stand-in for the Unity Input System's controls (UnityEngine.InputSystem, .Controls), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
        public InputControl parent { get; internal set; }
        internal string localPath;
        internal readonly List<InputControl> children = new List<InputControl>();

        public string path => device == null ? name : device == this ? "/" + name : "/" + device.name + "/" + localPath;
        public abstract object ReadValueAsObject();
        public abstract float EvaluateMagnitude();
        public override string ToString() => path;

        internal T Add<T>(T control, string controlName) where T : InputControl
        {
            control.name = controlName;
            control.parent = this;
            children.Add(control);
            return control;
        }

        internal void Change(Action mutate)
        {
            if (device == null) mutate();
            else device.ApplyChange(mutate);
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
        public override object ReadValueAsObject() => ReadValue();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float value;
        internal Func<float> source;
        public override float ReadValue() => source != null ? source() : value;
        public override float EvaluateMagnitude() => Math.Abs(ReadValue());
        /// <summary>
        /// Unity controls have no setter and take their state from input events; this one, like
        /// Press and Release, writes the value directly.
        /// </summary>
        public void SetValue(float v) => Change(() => value = v);
    }

    public class ButtonControl : AxisControl
    {
        /// <summary>
        /// Fixed at 0.5 here; Unity uses each button's own pressPoint and falls back to the default
        /// in its input settings.
        /// </summary>
        public const float PressPoint = 0.5f;
        public void Press() => SetValue(1f);
        public void Release() => SetValue(0f);
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; internal set; }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; }
        public AxisControl y { get; }

        public Vector2Control()
        {
            x = Add(new AxisControl(), "x");
            y = Add(new AxisControl(), "y");
        }

        public override Vector2 ReadValue() => new Vector2(x.ReadValue(), y.ReadValue());
        public override float EvaluateMagnitude() => ReadValue().magnitude;
        public void SetValue(Vector2 v) => Change(() => { x.value = v.x; y.value = v.y; });
    }

    public class StickControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public StickControl()
        {
            up = Add(new ButtonControl { source = () => Math.Max(0f, y.value) }, "up");
            down = Add(new ButtonControl { source = () => Math.Max(0f, -y.value) }, "down");
            left = Add(new ButtonControl { source = () => Math.Max(0f, -x.value) }, "left");
            right = Add(new ButtonControl { source = () => Math.Max(0f, x.value) }, "right");
        }
    }

    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public DpadControl()
        {
            up = Add(new ButtonControl(), "up");
            down = Add(new ButtonControl(), "down");
            left = Add(new ButtonControl(), "left");
            right = Add(new ButtonControl(), "right");
            x.source = () => right.value - left.value;
            y.source = () => up.value - down.value;
        }
    }
}
