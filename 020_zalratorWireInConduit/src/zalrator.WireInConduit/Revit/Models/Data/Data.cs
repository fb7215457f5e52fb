/*
 * Holds a labelled value of one kind (bool, double, int, string, or a list of choices) behind a
 * common base, so callers can read the label, a string form and a type without knowing the
 * subclass. Each subclass overrides GetValueType to report its value's runtime type, and the Type
 * property forwards to it.
 */
using System;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Models.Data
{
    public abstract class Data
    {
        public abstract string StrValue();

        private string m_label;

        public Data(string label)
        {
            this.m_label = label;
        }

        public virtual string Label
        {
            get { return this.m_label; }
            private set { this.m_label = value; }
        }

        public Type Type => GetValueType();

        /// <summary>
        /// By default this reports the Data subclass itself. The subclasses below replace it with
        /// the type of their value.
        /// </summary>
        public virtual Type GetValueType()
        {
            return GetType();
        }
    }

    public class DataBool : Data
    {
        protected bool m_val;

        public bool Value { get; set; }

        public override Type GetValueType()
        {
            return Value.GetType();
        }

        public DataBool(string label, bool val) : base(label)
        {
            this.m_val = val;
            Value = val;
        }

        public override string StrValue()
        {
            return this.Value.ToString();
        }

        public override string ToString()
        {
            return $"{Value}";
        }
    }

    public class DataDouble : Data
    {
        protected double m_val;

        public double Value { get; set; }

        public override Type GetValueType()
        {
            return Value.GetType();
        }

        public DataDouble(string label, double val) : base(label)
        {
            this.m_val = val;
            Value = val;
        }

        public override string StrValue()
        {
            return this.Value.ToString();
        }

        public override string ToString()
        {
            return $"{Value}";
        }
    }

    public class DataInt : Data
    {
        protected int m_val;

        public int Value { get; set; }

        public override Type GetValueType()
        {
            return Value.GetType();
        }

        public DataInt(string label, int val) : base(label)
        {
            this.m_val = val;
            Value = val;
        }

        public override string StrValue()
        {
            return this.Value.ToString();
        }

        public override string ToString()
        {
            return $"{Value}";
        }
    }

    public class DataString : Data
    {
        public override string StrValue()
        {
            return this.Value.ToString();
        }

        public DataString(string label, string val) : base(label)
        {
            this.Value = val;
        }

        /// <summary>
        /// Declared as object, so it can hold values that are not strings. StrValue and
        /// GetValueType both dereference it, so it must not be null when either is called.
        /// </summary>
        public object Value { get; set; }

        public override Type GetValueType()
        {
            return Value.GetType();
        }
        private string ToolTip { get; set; } = "Hello";

        public override string ToString()
        {
            return $"{Value}";
        }
    }

    public class DataValues : Data
    {
        /// <summary>
        /// Builds a list of choices that starts with the value itself. An int or double adds the
        /// next nine whole steps, so 5 gives 5 through 14, and a bool adds its negation, so true
        /// gives true and false. Any other type leaves just the one entry. val must not be null,
        /// because its type is tested.
        /// </summary>
        public DataValues(string label, object val) : base(label)
        {
            this.Value = val;

            Values.Add(Value);

            if (Value.GetType() == typeof(int))
            {
                for (int i = 1; i < 10; i++)
                {
                    Values.Add((int)Value + i);
                }
            }

            if (Value.GetType() == typeof(double))
            {
                for (int i = 1; i < 10; i++)
                {
                    Values.Add((double)Value + i);
                }
            }

            if (Value.GetType() == typeof(bool))
            {
                Values.Add(!(bool)Value);
            }
        }

        public object Value { get; set; }

        public List<object> Values { get; set; } = new List<object>();

        public override string StrValue()
        {
            return this.Value.ToString();
        }

        /// <summary>
        /// Reports the type of the choices list, not the type of Value.
        /// </summary>
        public override Type GetValueType()
        {
            return Values.GetType();
        }

        public override string ToString()
        {
            return $"{Value}";
        }
    }
}
