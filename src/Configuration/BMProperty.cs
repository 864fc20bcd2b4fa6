using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

namespace Configuration
{
    /// <summary>
    /// Marks a field or property as a setting. Key is the stored name, Value is its default, and
    /// the one-argument form sets KeyOnly to true with no default.
    /// </summary>
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
    class SettingAttribute : Attribute
    {
        public readonly string Key;
        public readonly object Value;
		public readonly bool KeyOnly;
        public SettingAttribute (string n)
        {
            Key = n;
            Value = null;
			KeyOnly = true;
        }
        public SettingAttribute (string n, object d)
        {
            Key = n;
            Value = d;
			KeyOnly = false;
        }
		public SettingAttribute (string n, object d, bool dflt)
		{
			Key = n;
			Value = d;
			KeyOnly = dflt;
		}
    }

    /// <summary>
    /// Enabled gives the IsReadOnly flag for the member. If several are present, the last one read
    /// wins.
    /// </summary>
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
    class ReadOnlyAttribute : Attribute
    {
        public readonly bool Enabled;
        public ReadOnlyAttribute (bool req)
        {
            Enabled = req;
        }
    }

    /// <summary>
    /// One stored key with its raw text value and the section it came from.
    /// </summary>
    class SettingEntry
    {
        public readonly string Name;
        public readonly string Value;
        public readonly string SectionName;
        public SettingEntry (string n, string v, string s)
        {
            Name = n;
            Value = v;
            SectionName = s;
        }
    }

    /// <summary>
    /// Provides methods for reading and writing variables/properties with custom attributes on.
    /// </summary>
    abstract partial class SettingsStore
    {
        //Protected
        protected String SectionName;
        //Private
        /// <summary>
        /// Handlers for the value types that can be stored.
        /// </summary>
        private List<ValueHandler> Types;
        private ITextCodec flippedN;
        private bool flipNaming;

        /// <summary>
        /// Handlers are tried in this list order, and SectionName starts empty until a subclass
        /// sets it.
        /// </summary>
        protected SettingsStore ()
        {
            Types = new List<ValueHandler> ();
            Types.Add (new StringHandler (this));
            Types.Add (new IntHandler (this));
            Types.Add (new LongHandler (this));
            Types.Add (new FloatHandler (this));
            Types.Add (new BoolHandler (this));
            Types.Add (new DateTimeHandler (this));
            SectionName = string.Empty;
        }

        abstract protected string GetValue (string key, string defaultVal, string group);
        abstract protected List<SettingEntry> GetEntries (string group);
        abstract protected void SetValue (string key, string value, string group);
        abstract protected void DeleteValue (string key, string group);
        internal void SetValue (string key, string value)
        { 
            string trans;
            // Values are encoded only when flipNaming is set and a codec is present; otherwise the
            // text is stored as given.
            if (flipNaming && flippedN != null)
            {
                trans = flippedN.Encode (value);
            }
            else
            {
                trans = value;
            }
            SetValue (key, trans, SectionName);
        }
        /// <summary>
        /// The text a value is stored as: dates and floats in their round-trip forms, so that
        /// milliseconds, a date's kind and a float's last digits load back unchanged.
        /// </summary>
        internal static string ToText (object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString ("o");
            if (value is float) return ((float)value).ToString ("R");
            return value.ToString ();
        }

        /// <summary>
        /// Binds one field or property on objectToUse to its setting metadata and snapshots its
        /// value when created. IsLoaded tells whether the member can be used as a setting.
        /// </summary>
        private class MemberBinding
        {
            //Public
            public readonly bool IsLoaded;   //Is this valid?
            public readonly bool IsReadOnly;
            public readonly string Key;
            public readonly object DefaultValue;
            public readonly bool KeyOnly;
            public readonly object CurrentValue;
            public readonly MemberTypes MemberKind;
            public readonly Type ValueType;

            private object objectToUse;
            private MemberInfo member;

            public MemberBinding (MemberInfo m, object o)
            {
                IsLoaded = false;
                Key = string.Empty;
                objectToUse = o;

                // When several SettingAttribute instances are found, their keys are joined in the
                // order returned, while DefaultValue and KeyOnly keep the last attribute's values.
                foreach (SettingAttribute i in m.GetCustomAttributes (typeof (SettingAttribute), false))
                {
                    Key  += i.Key;
                    DefaultValue = i.Value;
                    KeyOnly = i.KeyOnly;
                }
                // Members with no SettingAttribute, or only empty keys, end up with an empty Key
                // and return here with IsLoaded false.
                if (Key.Length == 0) return;
                foreach (ReadOnlyAttribute i in m.GetCustomAttributes (typeof (ReadOnlyAttribute), false))
                {
                    IsReadOnly = i.Enabled;
                }

                member = m;
                MemberKind = m.MemberType;

                switch (MemberKind)
                {
                    case MemberTypes.Property:
                        PropertyInfo p = (PropertyInfo)member;
                        // A property counts only if it has both a getter and a setter; otherwise
                        // IsLoaded stays false and the member is left out.
                        if (!p.CanRead || !p.CanWrite) return;
                        ValueType = p.PropertyType;
                        CurrentValue = p.GetValue (objectToUse, null);
                        break;
                    case MemberTypes.Field:
                        FieldInfo f = (FieldInfo)member;
                        ValueType = f.FieldType;
                        CurrentValue = f.GetValue (objectToUse);
                        break;
                    default: return;
                };
                IsLoaded = true;
            }

            public void SetValue (object value)
            {
                if (MemberKind == MemberTypes.Property)
                {
                    ((PropertyInfo)member).SetValue (objectToUse, value, null);
                }
                else
                {
                    ((FieldInfo)member).SetValue (objectToUse, value);
                }
            }
        }

        /// <summary>
        /// Converts one value type to and from the text kept by the store. The first handler whose
        /// IsMatchingType or IsMatchingValue accepts a type should own it.
        /// </summary>
        public abstract class ValueHandler
        {
            protected readonly SettingsStore Store;
            public ValueHandler (SettingsStore o)
            {
                Store = o;
            }
            public object LoadOrDefault (string key)
            {
                return LoadValue (key, DefaultValue);
            }
            abstract public object LoadValue (string key, object defaultV);
            abstract public void SaveValue (string key, object value, object defaultV);
            abstract public bool IsMatchingValue (object o);
            abstract public bool IsMatchingType (Type t);
            abstract protected object DefaultValue { get; }
        }
        private class StringHandler : ValueHandler
        {
            public StringHandler (SettingsStore o) : base (o) {}
            public override object LoadValue (string key, object defaultV)
            {
                return Store.GetValue (key, (string)defaultV);
            }
            public override void SaveValue (string key, object value, object defaultV)
            {
                // With a null default, even an empty string is written. With a non-null default,
                // value must not be null, because Equals is called on it.
                if  (defaultV != null && value.Equals (defaultV))
                {
                    Store.DeleteValue (key);
                }
                else
                {
                    Store.SetValue (key, (string)value);
                }
            }
            public override bool IsMatchingValue (object o)
            {
                return o is string;
            }
            public override bool IsMatchingType (Type t)
            {
                return t == typeof (string);
            }
            protected override object DefaultValue
            {
                get { return string.Empty; }
            }
        }
        /// <summary>
        /// Shared handling for value types: values are written with ToString, dates and floats in
        /// their round-trip forms, and read back by the subclass parser.
        /// </summary>
        abstract public class TypedHandler<T> : ValueHandler where T : struct
        {
            public TypedHandler (SettingsStore o) : base (o) {}
            abstract protected new T LoadOrDefault (string s);
            public override object LoadValue (string key, object defaultV)
            {
                // The default is passed as text, so a missing key round-trips through the same
                // parse as a stored one.
                return LoadOrDefault (Store.GetValue (key, ToText (defaultV)));
            }
            public override void SaveValue (string key, object value, object defaultV)
            {
                // Both sides are cast to T, so value and defaultV must each be boxed as exactly T
                // or the cast throws. A value equal to its default is deleted rather than written,
                // so the store keeps only values that differ from the default.
                if (defaultV != null && ((T)value).Equals ((T)defaultV))
                {
                    Store.DeleteValue (key);
                }
                else
                {
                    Store.SetValue (key, ToText (value));
                }
            }
            public override bool IsMatchingValue (object o)
            {
                // Exact type match only; derived or nullable forms of T are not accepted. o must
                // not be null.
                return o.GetType () == typeof (T);
            }
            public override bool IsMatchingType (Type t)
            {
                return t == typeof (T);
            }
        }
        private class IntHandler : TypedHandler<int>
        {
            public IntHandler (SettingsStore o) : base (o) {}
            protected override int LoadOrDefault (string s)
            {
                int i;
                // TryParse failure leaves i at 0, so unreadable text loads as 0, not as the
                // default passed in.
                Int32.TryParse (s, out i);
                return i;
            }
            protected override object DefaultValue
            {
                get { return 0; }
            }
        }
        private class LongHandler : TypedHandler<long>
        {
            public LongHandler (SettingsStore o) : base (o) {}
            protected override long LoadOrDefault (string s)
            {
                long i;
                Int64.TryParse (s, out i);
                return i;
            }
            protected override object DefaultValue
            {
                get { return 0; }
            }
        }
        private class FloatHandler : TypedHandler<float>
        {
            public FloatHandler (SettingsStore o) : base (o) {}
            protected override float LoadOrDefault (string s)
            {
                float i;
                // Unparseable text gives 0. Parsing and ToString both use the current culture, so
                // stored text read under another culture may not parse.
                float.TryParse (s, out i);
                return i;
            }
            protected override object DefaultValue
            {
                get { return 0f; }
            }
        }
        private class BoolHandler : TypedHandler<bool>
        {
            public BoolHandler (SettingsStore o) : base (o) {}
            protected override bool LoadOrDefault (string s)
            {
                bool i;
                // Boolean.TryParse accepts only "True"/"False" (any case), which is what
                // bool.ToString writes. Anything else loads as false.
                Boolean.TryParse (s, out i);
                return i;
            }
            protected override object DefaultValue
            {
                get { return false; }
            }
        }
        private class DateTimeHandler : TypedHandler<DateTime>
        {
            public DateTimeHandler (SettingsStore o) : base (o) {}
            protected override DateTime LoadOrDefault (string s)
            {
                DateTime i;
                // Unparseable text yields default(DateTime), which equals DateTime.MinValue.
                // The round-trip form keeps the kind; other text is read in the current culture.
                DateTime.TryParse (s, null, System.Globalization.DateTimeStyles.RoundtripKind, out i);
                return i;
            }
            protected override object DefaultValue
            {
                get { return DateTime.MinValue; }
            }
        }
    }
}
