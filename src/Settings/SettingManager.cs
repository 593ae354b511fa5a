/*
 * Holds the program's eleven settings in one lazily created shared object and stores them either
 * in the application's user settings or in settings.xml under the local application data folder.
 * LoadSettings picks the store once and fills the fields from it. After that, every property
 * setter writes the whole set back through SaveSettings. The XML path reads through XmlSerializer,
 * which builds a fresh object and swaps it in as the shared instance, so callers should fetch
 * Instance again after loading. Until LoadSettings is called, saves go to the user settings store.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using NLog;
using Environment = System.Environment;

namespace PresentationAid.Settings
{
   [XmlRoot]
   public class SettingManager
   {
      private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
      private static SettingManager instance;

      /// <summary>
      /// Five settings default to true and the rest keep their type defaults (false, 0, null). When
      /// XML is loaded, an element missing from settings.xml leaves its property at these defaults,
      /// since the serializer sets only the properties it finds.
      /// </summary>
      private SettingManager()
      {
         canMinimizeToTray = true;
         displayPopupNotifications = true;
         displayOverlay = true;
         noPresenterOverlay = true;
         autoUpdate = true;
         Logger.Trace("Init: SettingManager");
      }

      public static SettingManager Instance
      {
         // The object is created on first access, not when the type loads, and a later
         // LoadSettings(true) replaces it with the deserialized one.
         get { return instance ?? (instance = new SettingManager()); }
      }

      /// <summary>
      /// Each setter stores its value and then saves all settings, not just this one, so assigning
      /// several properties in a row writes the store once per assignment.
      /// </summary>
      [XmlElement]
      public bool AutoUpdate
      {
         get { return autoUpdate; }
         set
         {
            autoUpdate = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public bool CanMinimizeToTray
      {
         get { return canMinimizeToTray; }
         set
         {
            canMinimizeToTray = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public bool DebugMode
      {
         get { return debugMode; }
         set
         {
            debugMode = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public bool DisplayOverlay
      {
         get { return displayOverlay; }
         set
         {
            displayOverlay = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public bool DisplayPopupNotifications
      {
         get { return displayPopupNotifications; }
         set
         {
            displayPopupNotifications = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public string GestureEngineMapping
      {
         get { return gestureEngineMapping; }
         set
         {
            gestureEngineMapping = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public int GestureEngineType
      {
         get { return gestureEngineType; }
         set
         {
            gestureEngineType = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public int Language
      {
         get { return language; }
         set
         {
            language = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public Int64 LastUpdateCheck
      {
         get { return lastUpdateCheck; }
         set
         {
            lastUpdateCheck = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public bool MoveToTray
      {
         get { return moveToTray; }
         set
         {
            moveToTray = value;
            SaveSettings();
         }
      }

      [XmlElement]
      public bool NoPresenterOverlay
      {
         get { return noPresenterOverlay; }
         set
         {
            noPresenterOverlay = value;
            SaveSettings();
         }
      }

      private bool autoUpdate;
      private bool canMinimizeToTray;
      private bool debugMode;
      private bool displayOverlay;
      private bool displayPopupNotifications;
      private string gestureEngineMapping;
      private int gestureEngineType;
      private int language;
      private Int64 lastUpdateCheck;
      private bool moveToTray;
      private bool noPresenterOverlay;

      /// <summary>
      /// Call this before the stored values are relied on: it records which store later saves use
      /// and then loads from it. With true, a missing settings.xml makes the FileStream open throw,
      /// leaving the current instance in place but with useXml already set to true.
      /// </summary>
      public void LoadSettings(bool useXmlParameter = false)
      {
         Logger.Trace("Method: LoadSettings - UseXml: {0}", useXml);
         useXml = useXmlParameter;
         if (useXml)
            LoadFromXmlFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"settings.xml"));
         else
            LoadFromUserSettings();
      }

      public void SaveSettings()
      {
         // An object that settings.xml is still being read into is not the instance yet, and its
         // setters save nothing.
         if (this != instance)
            return;
         Logger.Trace("Method: SaveSettings - UseXml: {0}", useXml);
         if (useXml)
            SaveToXmlFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"settings.xml"));
         else
            SaveToUserSettings();
      }

      /// <summary>
      /// Being private, this is not serialized. It chooses the store for SaveSettings and is set by
      /// LoadSettings and, on a freshly loaded XML object, by LoadFromXmlFile.
      /// </summary>
      private bool useXml;

      /// <summary>
      /// Fields are written directly rather than through the setters, so reading eleven values does
      /// not trigger eleven saves.
      /// </summary>
      private void LoadFromUserSettings()
      {
         language = Properties.Settings.Default.Language;
         canMinimizeToTray = Properties.Settings.Default.CanMinimizeToTray;
         moveToTray = Properties.Settings.Default.MoveToTray;
         displayPopupNotifications = Properties.Settings.Default.DisplayPopupNotifications;
         displayOverlay = Properties.Settings.Default.DisplayOverlay;
         noPresenterOverlay = Properties.Settings.Default.NoPresenterOverlay;
         autoUpdate = Properties.Settings.Default.AutoUpdate;
         gestureEngineType = Properties.Settings.Default.GestureEngineType;
         debugMode = Properties.Settings.Default.DebugMode;
         gestureEngineMapping = Properties.Settings.Default.GestureEngineMapping;
         lastUpdateCheck = Properties.Settings.Default.LastUpdateCheck;
      }


      private void LoadFromXmlFile(string file)
      {
         var serializer = new XmlSerializer(typeof(SettingManager));
         using (var reader = new FileStream(file, FileMode.Open))
         {
            var newSettings = (SettingManager)serializer.Deserialize(reader);
            // Replaces the singleton with the deserialized object; references to Instance taken
            // before this call keep the old values. The new object keeps saving to the XML file.
            newSettings.useXml = true;
            instance = newSettings;
         }
      }

      /// <summary>
      /// Every field is copied into the user settings first, and a single Save call at the end
      /// persists them together.
      /// </summary>
      private void SaveToUserSettings()
      {
         Properties.Settings.Default.Language = language;
         Properties.Settings.Default.CanMinimizeToTray = canMinimizeToTray;
         Properties.Settings.Default.MoveToTray = moveToTray;
         Properties.Settings.Default.DisplayPopupNotifications = displayPopupNotifications;
         Properties.Settings.Default.DisplayOverlay = displayOverlay;
         Properties.Settings.Default.NoPresenterOverlay = noPresenterOverlay;
         Properties.Settings.Default.AutoUpdate = autoUpdate;
         Properties.Settings.Default.GestureEngineType = gestureEngineType;
         Properties.Settings.Default.DebugMode = debugMode;
         Properties.Settings.Default.GestureEngineMapping = gestureEngineMapping;
         Properties.Settings.Default.LastUpdateCheck = lastUpdateCheck;
         Properties.Settings.Default.Save();
      }

      /// <summary>
      /// StreamWriter creates or overwrites the file, so each save rewrites the full document from
      /// the public properties marked XmlElement. useXml is not written, which is why loading sets
      /// it again.
      /// </summary>
      private void SaveToXmlFile(string file)
      {
         var serializer = new XmlSerializer(typeof(SettingManager));
         TextWriter writer = new StreamWriter(file);
         serializer.Serialize(writer, this);
         writer.Close();
      }
   }
}
