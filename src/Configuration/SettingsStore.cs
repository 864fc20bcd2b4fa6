using System.Collections.Generic;
using System.Reflection;

namespace Configuration
{
    abstract partial class SettingsStore
    {
        /// <summary>
        /// The section that GetValue, SetValue and DeleteValue work on.
        /// </summary>
        public string Section
        {
            get { return SectionName; }
            set { SectionName = value; }
        }

        /// <summary>
        /// Appends the loader's handlers, in their order, after the ones already registered.
        /// </summary>
        public void RegisterLoader<T> () where T : IIniSectionLoader, new ()
        {
            Handlers.AddRange (new T ().CreateHandlers (this));
        }

        internal string GetValue (string key, string defaultVal)
        {
            string value = GetValue (key, defaultVal, SectionName);
            // Undoes the encoding of SetValue (string, string), under the same condition.
            if (useCodec && codec != null)
            {
                value = codec.Decode (value);
            }
            return value;
        }

        internal void DeleteValue (string key)
        {
            DeleteValue (key, SectionName);
        }

        /// <summary>
        /// Sets every setting member of target from the store, through the first handler whose
        /// IsMatchingType accepts the member's type. A missing key gives the attribute's default,
        /// or with the one-argument form leaves the member as it is; a member that no handler
        /// takes is left alone.
        /// </summary>
        public void Load (object target)
        {
            foreach (MemberBinding binding in GetBindings (target))
            {
                ValueHandler handler = Handlers.Find (h => h.IsMatchingType (binding.ValueType));
                if (handler != null)
                {
                    binding.SetValue (handler.LoadValue (binding.Key, binding.KeyOnly ? binding.CurrentValue : binding.DefaultValue));
                }
            }
        }

        /// <summary>
        /// Writes every setting member of target that is not [ReadOnly(true)] through the first
        /// handler whose IsMatchingValue accepts its value; the handler leaves no key for a value
        /// equal to the attribute's default.
        /// </summary>
        public void Save (object target)
        {
            foreach (MemberBinding binding in GetBindings (target))
            {
                if (binding.IsReadOnly || binding.CurrentValue == null) continue;
                ValueHandler handler = Handlers.Find (h => h.IsMatchingValue (binding.CurrentValue));
                if (handler != null)
                {
                    handler.SaveValue (binding.Key, binding.CurrentValue, binding.KeyOnly ? null : binding.DefaultValue);
                }
            }
        }

        private IEnumerable<MemberBinding> GetBindings (object target)
        {
            foreach (MemberInfo member in target.GetType ().GetMembers (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                MemberBinding binding = new MemberBinding (member, target);
                if (binding.IsLoaded) yield return binding;
            }
        }
    }
}
