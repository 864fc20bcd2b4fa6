namespace Configuration
{
  /// <summary>
  /// Returns the value handlers that this loader adds to the store.
  /// </summary>
  interface IIniSectionLoader
  {
    SettingsStore.ValueHandler[] CreateHandlers(SettingsStore store);
  }
}
