/*
 * Maps an object's marked fields and properties to text entries in a key-value store that is
 * organized by section. A member is marked with a setting key, an optional default and an optional
 * read-only flag. MemberBinding reads such a member's type and current value through reflection,
 * and it can write a new value back. The store registers one ValueHandler per supported type, and
 * each handler exposes IsMatchingValue and IsMatchingType so that one can be picked. On load, a
 * handler parses stored text into a value. On save, it either writes text through SetValue, which
 * applies the codec when enabled, or deletes the key when the value equals its default. Concrete
 * stores supply the section-aware get, list, set and delete operations.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

namespace Configuration
{
    /// <summary>
    /// Marks a field or property as a stored setting. AllowMultiple is not set, so a member carries
    /// at most one of these, and MemberBinding's loop takes its values once.
    /// </summary>
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
    class SettingAttribute : Attribute
    {
        public readonly string Key;
        public readonly object Value;
		/// <summary>
		/// True when only the key was given. The single-argument constructor sets it and leaves
		/// Value null, while the two-argument constructor clears it.
		/// </summary>
		public readonly bool KeyOnly;
        public SettingAttribute (string key)
        {
            Key = key;
            Value = null;
			KeyOnly = true;
        }
        public SettingAttribute (string key, object defaultValue)
        {
            Key = key;
            Value = defaultValue;
			KeyOnly = false;
        }
		/// <summary>
		/// Lets a caller give a default and still choose the key-only flag explicitly.
		/// </summary>
		public SettingAttribute (string key, object defaultValue, bool keyOnly)
		{
			Key = key;
			Value = defaultValue;
			KeyOnly = keyOnly;
		}
    }

    /// <summary>
    /// Flags a setting member as read-only. MemberBinding copies Enabled into IsReadOnly.
    /// </summary>
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
    class ReadOnlyAttribute : Attribute
    {
        public readonly bool Enabled;
        public ReadOnlyAttribute (bool enabled)
        {
            Enabled = enabled;
        }
    }

    /// <summary>
    /// One stored name and value together with its section, the item type that GetEntries returns.
    /// </summary>
    class SettingEntry
    {
        public readonly string Name;
        public readonly string Value;
        public readonly string SectionName;
        public SettingEntry (string name, string value, string section)
        {
            Name = name;
            Value = value;
            SectionName = section;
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
        private List<ValueHandler> Handlers;
        /// <summary>
        /// Applied to outgoing text only when useCodec is also true.
        /// </summary>
        private ITextCodec codec;
        private bool useCodec;

        /// <summary>
        /// Registers the handlers in a fixed order: string, int, long, float, bool, DateTime. The
        /// section starts empty, and SetValue(key, value) writes there until SectionName is
        /// changed.
        /// </summary>
        protected SettingsStore ()
        {
            Handlers = new List<ValueHandler> ();
            Handlers.Add (new StringHandler (this));
            Handlers.Add (new IntHandler (this));
            Handlers.Add (new LongHandler (this));
            Handlers.Add (new FloatHandler (this));
            Handlers.Add (new BoolHandler (this));
            Handlers.Add (new DateTimeHandler (this));
            SectionName = string.Empty;
        }

        /// <summary>
        /// The primitives a concrete store implements. Every call carries the section explicitly.
        /// </summary>
        abstract protected string GetValue (string key, string defaultVal, string section);
        abstract protected List<SettingEntry> GetEntries (string section);
        abstract protected void SetValue (string key, string value, string section);
        abstract protected void DeleteValue (string key, string section);
        /// <summary>
        /// Writes into the current SectionName. Example: with useCodec false, SetValue("Width",
        /// "640") passes "640" unchanged to the abstract overload.
        /// </summary>
        internal void SetValue (string key, string value)
        { 
            string trans;
            // Values are encoded only when useCodec is set and a codec is present; otherwise the
            // text is stored as given.
            if (useCodec && codec != null)
            {
                trans = codec.Encode (value);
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
            // Other types fall back to ToString. The value must not be null, since ToString is
            // called on it.
            if (value is DateTime) return ((DateTime)value).ToString ("o");
            if (value is float) return ((float)value).ToString ("R");
            return value.ToString ();
        }

        /// <summary>
        /// Binds one member of one object instance to its setting metadata. IsLoaded tells callers
        /// whether the member qualified.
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

                // Key is built by appending. With at most one attribute it ends up as that
                // attribute's key, or it stays empty.
                foreach (SettingAttribute attribute in m.GetCustomAttributes (typeof (SettingAttribute), false))
                {
                    Key  += attribute.Key;
                    DefaultValue = attribute.Value;
                    KeyOnly = attribute.KeyOnly;
                }
                // With no attribute or an empty key, IsLoaded stays false and the type, value and
                // member fields keep their defaults.
                if (Key.Length == 0) return;
                foreach (ReadOnlyAttribute attribute in m.GetCustomAttributes (typeof (ReadOnlyAttribute), false))
                {
                    IsReadOnly = attribute.Enabled;
                }

                member = m;
                MemberKind = m.MemberType;

                switch (MemberKind)
                {
                    case MemberTypes.Property:
                        PropertyInfo p = (PropertyInfo)member;
                        // A property must have both accessors, because the constructor reads
                        // through the getter and SetValue writes through the setter. Otherwise
                        // IsLoaded stays false.
                        if (!p.CanRead || !p.CanWrite) return;
                        ValueType = p.PropertyType;
                        // Snapshot taken at binding time. Later changes to the object do not show
                        // here.
                        CurrentValue = p.GetValue (objectToUse, null);
                        break;
                    case MemberTypes.Field:
                        FieldInfo f = (FieldInfo)member;
                        ValueType = f.FieldType;
                        CurrentValue = f.GetValue (objectToUse);
                        break;
                    // Other member kinds are skipped with IsLoaded false.
                    default: return;
                };
                IsLoaded = true;
            }

            /// <summary>
            /// Picks the property or field setter by the recorded MemberKind. The value must be
            /// assignable to ValueType, or reflection throws.
            /// </summary>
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
        /// Converts one kind of value between boxed objects and stored text. LoadValue returns a
        /// boxed value, and SaveValue writes or deletes the key.
        /// </summary>
        public abstract class ValueHandler
        {
            protected readonly SettingsStore Store;
            public ValueHandler (SettingsStore store)
            {
                Store = store;
            }
            /// <summary>
            /// Falls back to the handler's own type default instead of an attribute default.
            /// </summary>
            public object LoadOrDefault (string key)
            {
                return LoadValue (key, DefaultValue);
            }
            abstract public object LoadValue (string key, object defaultValue);
            abstract public void SaveValue (string key, object value, object defaultValue);
            abstract public bool IsMatchingValue (object value);
            abstract public bool IsMatchingType (Type type);
            abstract protected object DefaultValue { get; }
        }
        private class StringHandler : ValueHandler
        {
            public StringHandler (SettingsStore store) : base (store) {}
            public override object LoadValue (string key, object defaultValue)
            {
                // The cast accepts a null default, and the stored text is returned as a string.
                return Store.GetValue (key, (string)defaultValue);
            }
            public override void SaveValue (string key, object value, object defaultValue)
            {
                // A value equal to a non-null default deletes the key. With a null default every
                // value, including an empty string, is written through SetValue and so may be
                // encoded.
                if  (defaultValue != null && value.Equals (defaultValue))
                {
                    Store.DeleteValue (key);
                }
                else
                {
                    Store.SetValue (key, (string)value);
                }
            }
            public override bool IsMatchingValue (object value)
            {
                return value is string;
            }
            public override bool IsMatchingType (Type type)
            {
                return type == typeof (string);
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
            public TypedHandler (SettingsStore store) : base (store) {}
            abstract protected T Parse (string text);
            public override object LoadValue (string key, object defaultValue)
            {
                // The default is turned into text with ToText and goes through Parse like stored
                // text, so a T comes back either way. Example: IntHandler with default 5 offers
                // "5" as the fallback text. A null default would fail inside ToText.
                return Parse (Store.GetValue (key, ToText (defaultValue)));
            }
            public override void SaveValue (string key, object value, object defaultValue)
            {
                // Both sides are cast to T, so value and defaultValue must each be boxed as exactly
                // T or the cast throws. A value equal to its default is deleted rather than
                // written, so the store keeps only values that differ from the default.
                if (defaultValue != null && ((T)value).Equals ((T)defaultValue))
                {
                    Store.DeleteValue (key);
                }
                else
                {
                    Store.SetValue (key, ToText (value));
                }
            }
            public override bool IsMatchingValue (object value)
            {
                // Exact type match only; derived or nullable forms of T are not accepted. The value
                // must not be null.
                return value.GetType () == typeof (T);
            }
            public override bool IsMatchingType (Type type)
            {
                return type == typeof (T);
            }
        }
        /// <summary>
        /// Stores int values. The existing Parse comment covers how bad text loads.
        /// </summary>
        private class IntHandler : TypedHandler<int>
        {
            public IntHandler (SettingsStore store) : base (store) {}
            protected override int Parse (string text)
            {
                int value;
                // TryParse failure leaves value at 0, so unreadable text loads as 0, not as the
                // default passed in.
                Int32.TryParse (text, out value);
                return value;
            }
            protected override object DefaultValue
            {
                // Boxed int 0, which LoadOrDefault turns into the fallback text "0" via ToText.
                get { return 0; }
            }
        }
        private class LongHandler : TypedHandler<long>
        {
            public LongHandler (SettingsStore store) : base (store) {}
            protected override long Parse (string text)
            {
                long value;
                // Same rule as IntHandler: text that is empty, unreadable or outside the long
                // range loads as 0.
                Int64.TryParse (text, out value);
                return value;
            }
            protected override object DefaultValue
            {
                // An int literal, used only by LoadOrDefault, where ToText gives "0" and Parse
                // reads it as 0L.
                get { return 0; }
            }
        }
        private class FloatHandler : TypedHandler<float>
        {
            public FloatHandler (SettingsStore store) : base (store) {}
            protected override float Parse (string text)
            {
                float value;
                // Parses with the current culture, as ToText's "R" output is written in the
                // current culture too, so text round-trips within one culture. Failure gives 0.
                float.TryParse (text, out value);
                return value;
            }
            protected override object DefaultValue
            {
                get { return 0f; }
            }
        }
        private class BoolHandler : TypedHandler<bool>
        {
            public BoolHandler (SettingsStore store) : base (store) {}
            protected override bool Parse (string text)
            {
                bool value;
                // Accepts True or False in any case, as written by bool.ToString. Anything else,
                // such as "1" or "yes", loads as false.
                Boolean.TryParse (text, out value);
                return value;
            }
            protected override object DefaultValue
            {
                get { return false; }
            }
        }
        private class DateTimeHandler : TypedHandler<DateTime>
        {
            public DateTimeHandler (SettingsStore store) : base (store) {}
            protected override DateTime Parse (string text)
            {
                DateTime value;
                // Unparseable text yields default(DateTime), which equals DateTime.MinValue.
                // The round-trip form keeps the kind; other text is read in the current culture.
                DateTime.TryParse (text, null, System.Globalization.DateTimeStyles.RoundtripKind, out value);
                return value;
            }
            protected override object DefaultValue
            {
                // Passed through ToText, this becomes the round-trip text of MinValue, which Parse
                // reads back as MinValue.
                get { return DateTime.MinValue; }
            }
        }
    }
}
