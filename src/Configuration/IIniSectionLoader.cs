namespace Configuration
{
  /// <summary>
  /// Returns one value handler for each section read from the store.
  /// </summary>
  interface IIniSectionLoader
  {
    SettingsStore.ValueHandler[] LoadSections(SettingsStore store);
  }
}
