/*
 * Label-plus-value holders for plain settings. Data keeps a label, exposes a type through Type and
 * gives a text form through StrValue. Each subclass stores one bool, double, int or object value.
 * DataValues also builds a list of candidate values around its starting value. Type calls the
 * virtual GetValueType, so each subclass decides whether it reports the value's type or the list
 * type.
 */
using System;

namespace zalrator.WireInConduit.Revit.Models.Data
{
    public abstract class Data
    {
        public Data(string label)
        {
            Label = label;
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public virtual string Label { get; private set; }

        public Type Type => GetValueType();

        public abstract string StrValue();

        /// <summary>
        /// The default returns the Data subclass itself. Every subclass shown overrides this.
        /// </summary>
        public virtual Type GetValueType()
        {
            return GetType();
        }


    }

    /// <summary>
    /// Value is public and mutable. StrValue and ToString both give bool text such as "True".
    /// </summary>
    public class DataBool : Data
    {
        protected bool m_val;
        public bool Value { get; set; } = false;

        public override Type GetValueType()
        {
            return Value.GetType();
        }

        public DataBool(string label, bool val) : base(label)
        {
            m_val = val;
            Value = val;
        }

        public override string StrValue()
        {
            return Value.ToString();
        }

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }


    }

    /// <summary>
    /// StrValue and ToString both format the double with the current culture, so 2.5 may appear as
    /// "2,5".
    /// </summary>
    public class DataDouble : Data
    {
        protected double m_val;
        public double Value { get; set; } = 0;

        public override Type GetValueType()
        {
            return Value.GetType();
        }

        public DataDouble(string label, double val) : base(label)
        {
            m_val = val;
            Value = val;
        }

        public override string StrValue()
        {
            return Value.ToString();
        }

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }


    }

    public class DataInt : Data
    {
        protected int m_val;
        public int Value { get; set; } = 0;

        public override Type GetValueType()
        {
            return Value.GetType();
        }

        public DataInt(string label, int val) : base(label)
        {
            m_val = val;
            Value = val;
        }

        public override string StrValue()
        {
            return Value.ToString();
        }

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }


    }

    /// <summary>
    /// Holds the string as object, so Value can later be set to anything. A null Value throws from
    /// GetValueType and StrValue, while ToString gives an empty string.
    /// </summary>
    public class DataString : Data
    {
        public object Value { get; set; }

        public override Type GetValueType()
        {
            return Value.GetType();
        }

        public DataString(string label, string val) : base(label)
        {
            Value = val;
        }

        public override string StrValue()
        {
            return Value.ToString();
        }

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }
    }

    public class DataValues : Data
    {
        public object Value { get; set; }
        public System.Collections.Generic.List<object> Values { get; set; } = new System.Collections.Generic.List<object>();

        /// <summary>
        /// Type therefore reports List&lt;object&gt;, not the type of the items.
        /// </summary>
        public override Type GetValueType()
        {
            return Values.GetType();
        }

        /// <summary>
        /// Value is always the first entry of Values. An int or double start adds the next nine
        /// values: 5 gives 5 through 14, and 2.5 gives 2.5 through 11.5. A bool adds its negation,
        /// so true gives true then false. Other types give a one-item list. A null val is added,
        /// then throws at Value.GetType().
        /// </summary>
        public DataValues(string label, object val) : base(label)
        {
            Value = val;
            Values.Add(Value);

            if (Value.GetType() == typeof(int))
            {
                for (int i = 1; i < 10; i++)
                {
                    Values.Add(((int)Value) + i);
                }
            }

            if (Value.GetType() == typeof(double))
            {
                for (int i = 1; i < 10; i++)
                {
                    Values.Add(((double)Value) + i);
                }
            }

            if (Value.GetType() == typeof(bool))
            {
                Values.Add(!((bool)Value));
            }
        }

        public override string StrValue()
        {
            return Value.ToString();
        }

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }

    }
}
