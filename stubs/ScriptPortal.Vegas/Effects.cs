// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System;
using System.Collections.Generic;

namespace ScriptPortal.Vegas
{
    /// <summary>Effects on an event or track, in the order added.</summary>
    public class Effects : ItemList<Effect>
    {
        internal Effects()
        {
        }

        public void Add(Effect effect)
        {
            if (effect == null) throw new ArgumentNullException(nameof(effect));
            Items.Add(effect);
        }

        public void Clear() => Items.Clear();

        internal void CopyTo(Effects target)
        {
            foreach (Effect effect in Items) target.Items.Add(effect.Clone());
        }
    }

    /// <summary>An effect made from a plug-in; OFX plug-ins also carry an OFXEffect.</summary>
    public class Effect
    {
        private string preset = "";

        public Effect(PlugInNode plugIn)
        {
            PlugIn = plugIn;
            Keyframes = new Keyframes();
            if (plugIn != null && plugIn.IsOFX) OFXEffect = new OFXEffect();
        }

        /// <summary>May be null.</summary>
        public PlugInNode PlugIn { get; }

        /// <summary>Non-null exactly when PlugIn.IsOFX.</summary>
        public OFXEffect OFXEffect { get; private set; }

        /// <summary>Never null; empty until keys are added.</summary>
        public Keyframes Keyframes { get; }

        public bool Bypass { get; set; }

        public string Preset
        {
            get => preset;
            set => preset = value ?? "";
        }

        internal Effect Clone()
        {
            Effect copy = new Effect(PlugIn) { Bypass = Bypass, preset = preset };
            foreach (Keyframe key in Keyframes.Items) copy.Keyframes.Items.Add(new Keyframe(key.Position));
            if (OFXEffect != null) copy.OFXEffect = OFXEffect.Clone();
            return copy;
        }
    }

    /// <summary>An effect's keyframes in insertion order; never re-sorted.</summary>
    public class Keyframes : ItemList<Keyframe>
    {
        internal Keyframes()
        {
        }

        /// <summary>Appends.</summary>
        public void Add(Keyframe keyframe)
        {
            if (keyframe == null) throw new ArgumentNullException(nameof(keyframe));
            Items.Add(keyframe);
        }

        public void RemoveAt(int index) => Items.RemoveAt(index);
    }

    /// <summary>An effect keyframe; Position is relative to the event start.</summary>
    public class Keyframe
    {
        private Timecode position;

        public Keyframe(Timecode position)
        {
            Position = position;
        }

        public Timecode Position
        {
            get => position;
            set => position = value ?? throw new ArgumentNullException(nameof(value));
        }
    }

    /// <summary>The OFX side of an effect: its parameters in the order added.</summary>
    public class OFXEffect
    {
        private readonly OFXParameters parameters = new OFXParameters();

        internal OFXEffect()
        {
        }

        public IEnumerable<OFXParameter> Parameters => parameters;

        /// <summary>The parameter with that Name, or null.</summary>
        public OFXParameter this[string name] => parameters.Items.Find(p => p.Name == name);

        public void Add(OFXParameter parameter)
        {
            if (parameter == null) throw new ArgumentNullException(nameof(parameter));
            parameters.Items.Add(parameter);
        }

        internal OFXEffect Clone()
        {
            OFXEffect copy = new OFXEffect();
            foreach (OFXParameter p in parameters.Items) copy.parameters.Items.Add(p.Clone());
            return copy;
        }

        private sealed class OFXParameters : ItemList<OFXParameter>
        {
        }
    }

    public enum OFXParameterType
    {
        Double,
        Integer,
        Boolean,
        RGB,
        RGBA,
        Double2D,
        Double3D,
        Integer2D,
        Integer3D,
        Choice,
        String,
        Custom,
        Page,
        PushButton,
        Group
    }

    /// <summary>An OFX effect parameter.</summary>
    public abstract class OFXParameter
    {
        protected OFXParameter(string name, string label)
        {
            Name = name ?? "";
            Label = label ?? "";
        }

        public string Name { get; }

        public string Label { get; }

        /// <summary>True while the parameter has at least one keyframe.</summary>
        public abstract bool IsAnimated { get; }

        public abstract OFXParameterType ParameterType { get; }

        internal abstract OFXParameter Clone();
    }

    /// <summary>An OFX parameter holding values of type T, animated by keyframes.</summary>
    public abstract class OFXParameter<T> : OFXParameter
    {
        private OFXKeyframes<T> keyframes = new OFXKeyframes<T>();

        protected OFXParameter(string name, string label)
            : base(name, label)
        {
        }

        public OFXKeyframes<T> Keyframes => keyframes;

        public override bool IsAnimated => keyframes.Count > 0;

        /// <summary>Sets the value of the keyframe at time, or appends one there.</summary>
        public void SetValueAtTime(Timecode time, T value)
        {
            if (time == null) throw new ArgumentNullException(nameof(time));
            OFXKeyframe<T> key = keyframes.Items.Find(k => k.Time == time);
            if (key == null) keyframes.Items.Add(new OFXKeyframe<T>(time, value));
            else key.Value = value;
        }

        internal override OFXParameter Clone()
        {
            OFXParameter<T> copy = (OFXParameter<T>)MemberwiseClone();
            copy.keyframes = new OFXKeyframes<T>();
            foreach (OFXKeyframe<T> key in keyframes.Items) copy.keyframes.Items.Add(new OFXKeyframe<T>(key.Time, key.Value));
            return copy;
        }
    }

    /// <summary>An OFX parameter's keyframes in insertion order; never re-sorted.</summary>
    public class OFXKeyframes<T> : ItemList<OFXKeyframe<T>>
    {
        internal OFXKeyframes()
        {
        }

        public void Clear() => Items.Clear();
    }

    /// <summary>An OFX keyframe; Time is relative to the event start.</summary>
    public class OFXKeyframe<T>
    {
        private Timecode time;

        internal OFXKeyframe(Timecode time, T value)
        {
            Time = time;
            Value = value;
        }

        public Timecode Time
        {
            get => time;
            set => time = value ?? throw new ArgumentNullException(nameof(value));
        }

        public T Value { get; internal set; }
    }

    /// <summary>An OFX colour, components 0..1.</summary>
    public struct OFXColor
    {
        public double R;
        public double G;
        public double B;
        public double A;

        public OFXColor(double r, double g, double b, double a = 1.0)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }
    }

    public struct OFXDouble2D
    {
        public double X;
        public double Y;

        public OFXDouble2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct OFXDouble3D
    {
        public double X;
        public double Y;
        public double Z;

        public OFXDouble3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class OFXDoubleParameter : OFXParameter<double>
    {
        public OFXDoubleParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.Double;
    }

    public class OFXIntegerParameter : OFXParameter<int>
    {
        public OFXIntegerParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.Integer;
    }

    public class OFXBooleanParameter : OFXParameter<bool>
    {
        public OFXBooleanParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.Boolean;
    }

    public class OFXRGBParameter : OFXParameter<OFXColor>
    {
        public OFXRGBParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.RGB;
    }

    public class OFXRGBAParameter : OFXParameter<OFXColor>
    {
        public OFXRGBAParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.RGBA;
    }

    public class OFXDouble2DParameter : OFXParameter<OFXDouble2D>
    {
        public OFXDouble2DParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.Double2D;
    }

    public class OFXDouble3DParameter : OFXParameter<OFXDouble3D>
    {
        public OFXDouble3DParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.Double3D;
    }

    public class OFXInteger2DParameter : OFXParameter<int>
    {
        public OFXInteger2DParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.Integer2D;
    }

    public class OFXInteger3DParameter : OFXParameter<int>
    {
        public OFXInteger3DParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.Integer3D;
    }

    public class OFXChoiceParameter : OFXParameter<int>
    {
        public OFXChoiceParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.Choice;
    }

    public class OFXStringParameter : OFXParameter<string>
    {
        public OFXStringParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.String;
    }

    public class OFXCustomParameter : OFXParameter<string>
    {
        public OFXCustomParameter(string name, string label = "") : base(name, label) { }

        public override OFXParameterType ParameterType => OFXParameterType.Custom;
    }
}
