namespace GuiElements.Localization.Provider
{
   /// <summary>
   /// Application ids under which dictionaries are registered and looked up.
   /// </summary>
   public static class LocalizationKeys
   {
      /// <summary>The product's own dictionaries (and its command descriptions).</summary>
      public const string Braverio = "Braverio";
   }
}
