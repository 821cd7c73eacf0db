/*
 * Serves localized strings from an embedded JSON resource that maps each language name to a table
 * of numeric ids and text. Initialize must run first. It loads every table, makes the "en" table
 * both the fallback and the current one, and builds an index from lowercase English text to id.
 * Translate turns English text into an id through that index, then looks the id up in the current
 * language and falls back to English when the id is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Crestron.SimplSharp.CrestronIO;
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Languages;
using Newtonsoft.Json;


internal sealed class ResourceProvider : IResourceManager
{
  #region Fields and Properties

    private const string DICTIONARY_RESOURCE_FILENAME = "KodiDictionaries.json";
  private static readonly ResourceProvider instance = new ResourceProvider();

  public static readonly string defaultLanguage = "en";

  /// <summary>
  /// The outer key is a culture name, matched exactly against CultureInfo.Name; the inner key is a
  /// string id.
  /// </summary>
  private Dictionary<string, Dictionary<int, string>> dictionaries = new Dictionary<string, Dictionary<int, string>>();
  private Dictionary<int, string> currentDictionary;
  private Dictionary<int, string> invariantDictionary;
  /// <summary>
  /// Built only from the invariant table, so GetKey and Translate accept English text only.
  /// </summary>
  private Dictionary<string, int> reverseDictionary;
  private CultureInfo culture;

  #endregion

  #region Constructors

  private ResourceProvider() {}

  #endregion

  public static IResourceManager Instance()
  {
    return instance;
  }

  #region IResourceManager Members

  /// <summary>
  /// Loads all dictionaries into memory
  /// </summary>
  public void Initialize()
  {
    try
    {
      var deserializer = new JsonSerializer();
      // The resource name is the assembly name plus ".Languages." plus the file name. A missing
      // resource ends in an exception that is only logged.
      using (var stream = Crestron.SimplSharp.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(
        Crestron.SimplSharp.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Languages." +
        DICTIONARY_RESOURCE_FILENAME))
      {
        using (var jsonStream = new StreamReader(stream))
        using (var reader = new JsonTextReader(jsonStream))
        {
          this.dictionaries = deserializer.Deserialize<Dictionary<string, Dictionary<int, string>>>(reader);
        }
      }

      if (this.dictionaries == null)
        throw new NullReferenceException(
          "No dictionaries found! (dictionaries retrieved from stream is null)");

      // Throws if the JSON has no "en" table. Like every failure here it is only logged, and the
      // dictionary fields stay null, so later lookups throw.
      this.invariantDictionary = this.dictionaries[defaultLanguage];
      this.currentDictionary = this.invariantDictionary;
      // Two English strings that differ only in case make ToDictionary throw. That is logged and
      // leaves reverseDictionary null, while the other two tables are already set.
      this.reverseDictionary = this.invariantDictionary
                                   .ToDictionary(a => a.Value.ToLower(), a => a.Key);
    }
    catch (Exception ex)
    {
      KodiUtils.SendErrorMessageToConsole(
        "KODI_MEDIA_PLAYER: Error retrieving language dictionaries. Message = " + ex.Message);
    }
  }

  /// <summary>
  /// Gets or sets the current culture info used.
  /// </summary>
  public CultureInfo CurrentCulture
  {
    get { return this.culture; }
    set
    {
      this.culture = value;
      // The lookup throws KeyNotFoundException when no table has exactly this name, such as
      // "de-DE" when only "de" exists; currentDictionary then keeps its previous table.
      this.currentDictionary = this.dictionaries[value.Name];
    }
  }

  /// <summary>
  /// Sets the culture to use based on a string
  /// </summary>
  /// <param name="culture"></param>
  public void SetCulture(string culture)
  {
    try
    {
      // Both an unknown culture name and a culture without a table are caught and logged rather
      // than thrown.
      this.CurrentCulture = new CultureInfo(culture);
    }
    catch (Exception ex)
    {
      KodiUtils.SendErrorMessageToConsole(
        "KODI_MEDIA_PLAYER: Unable to set culture '{0}' in ResourceManager. Message = {1}", culture, ex.Message);
    }
  }

  /// <summary>
  /// Gets a specific string based on a token
  /// </summary>
  /// <param name="index"></param>
  /// <returns></returns>
  public string GetString(int index)
  {
    // An id missing from the current language falls back to English; only an id missing from both
    // throws. Calling this before Initialize throws because currentDictionary is null.
    if (this.currentDictionary.ContainsKey(index))
      return this.currentDictionary[index];

    if (this.invariantDictionary.ContainsKey(index))
      return this.invariantDictionary[index];

    throw new IndexOutOfRangeException("Key not found in invariant culture dictionary.");
  }

  public string Translate(string text)
  {
    // The text is first mapped to its English id, and that id is then resolved in the current
    // language.
    return GetString(GetKey(text));
  }

  /// <summary>
  /// Gets the numeric key based on a string from the invariant culture dictionary.
  /// </summary>
  /// <param name="text"></param>
  /// <returns></returns>
  public int GetKey(string text)
  {
    if (this.reverseDictionary == null)
      throw new NullReferenceException("reverseDictionary is null");

    // Both the index keys and the input are lowercased, so "PLAY" and "play" find the same id.
    if (this.reverseDictionary.ContainsKey(text.ToLower()))
      return this.reverseDictionary[text.ToLower()];

    // Unknown text is logged to the console before the exception is thrown.
    string msg = string.Format("KODI_MEDIA_PLAYER: ResourceManager: Text '{0}' not found in reverse dictionary.", text);
    KodiUtils.SendErrorMessageToConsole(msg);
    throw new ArgumentOutOfRangeException(msg);
  }

  #endregion
}
