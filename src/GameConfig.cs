/*
 * Keeps the game's settings in one static Config struct that is read from and written to
 * config.xml in the persistent data folder with XmlSerializer. Load fills the struct from disk.
 * When the file can't be read or holds no usable resolution, Load fills it instead with values
 * from the current screen and post-processing state, then marks the data as loaded. ApplyConfig
 * pushes the stored values out to the screen, post-processing, reflections, shake, sound engine,
 * input and dialogue language, calling Load first if needed. The Set methods change one field by
 * string id and rewrite the whole file at once. The Get methods read fields back, and the screen
 * getters fall back to the live screen before loading.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class GameConfig
{
    /// <summary>
    /// Shared by every caller; holds zeros, false and null until Load or a setter fills it.
    /// </summary>
    public static Config gameConfig;
    /// <summary>
    /// Set only at the end of Load; the getters, ApplyConfig and ApplyWwiseSounds check it to
    /// decide whether gameConfig can be trusted to hold real values.
    /// </summary>
    private static bool didLoad = false;

    [System.Serializable]
    public struct Config
    {
        public int musicVolume;
        public int sfxVolume;
        public int shakePower;
        public Resolution resolution;
        public bool fullscreen;
        public bool ao;
        public bool aa;
        public bool dof;
        public bool grain;
        public bool reflections;
        public string language;
        public bool vsync;
        public bool uinput;

        /// <summary>
        /// Logs the fields one per line for debugging; reflections is not among them.
        /// </summary>
        public void Print()
        {
            Debug.Log("CONFIG: music volume" + musicVolume);
            Debug.Log("CONFIG: sfx volume" + sfxVolume);
            Debug.Log("CONFIG: shakePower" + shakePower);
            Debug.Log("CONFIG: resolution" + resolution);
            Debug.Log("CONFIG: fullscreen" + fullscreen);
            Debug.Log("CONFIG: ao" + ao);
            Debug.Log("CONFIG: aa" + aa);
            Debug.Log("CONFIG: dof" + dof);
            Debug.Log("CONFIG: grain" + grain);
            Debug.Log("CONFIG: language" + language);
            Debug.Log("CONFIG: vsync" + vsync);
            Debug.Log("CONFIG: UInput" + uinput);
        }
    }

    //Save

    public static void Save()
    {
        string path = Path.Combine(Application.persistentDataPath, "config.xml");

        var serializer = new XmlSerializer(typeof(Config));
        Debug.Log("Save file: " + path);
        // FileMode.Create overwrites any earlier file, so each Save writes the full struct rather
        // than the one changed field.
        using (var stream = new FileStream(path, FileMode.Create))
        {
            serializer.Serialize(stream, gameConfig);
        }
    }

    //Load

    public static void Load()
    {
        // If the window reports a size of one pixel or less, it is set to 1024x768 windowed before
        // the file is read.
        if (Screen.width <= 1 || Screen.height <= 1)
        {
            Screen.SetResolution(1024, 768, false);
        }
        string path = Path.Combine(Application.persistentDataPath, "config.xml");
        Debug.Log("DevTest Load config file: " + path);
        var serializer = new XmlSerializer(typeof(Config));
        // Any failure in opening or parsing falls to the catch, which fills defaults and writes
        // them back so the next run finds a file. This includes a missing file, malformed XML or a
        // file with a DTD, which the reader settings prohibit.
        try
        {
            using (StreamReader reader = new StreamReader(path))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                Debug.Log("CONFIG: Found File");
                gameConfig = (Config)serializer.Deserialize(xmlReader);
            }
        }
        catch
        {
            Debug.Log("CONFIG: File Not found");
            populateDefaultValues();
            Save();
        }

        // A file that parsed but stores a resolution width of 0 or 1 is also treated as unusable
        // and replaced with defaults.
        if (gameConfig.resolution.width <= 1)
        {

            populateDefaultValues();
            Save();
        }


        gameConfig.Print();
        Debug.Log("DevTest gameConfig.uinput: " + gameConfig.uinput.ToString());
        // When uinput is true the external XInput path in InControl is turned off; when false the
        // flag is left as it was.
        if (gameConfig.uinput)
        {
            InControl.InControlManager.useXInputExternal = false;

        }
        didLoad = true;
    }

    /// <summary>
    /// Needs PostprocessingControl.instance to exist, since the AA, AO and depth-of-field defaults
    /// are read from it. Grain and language are not set here and keep what the struct held, which
    /// after a failed first load is false and null.
    /// </summary>
    private static void populateDefaultValues()
    {
        gameConfig.resolution = Screen.currentResolution;
        gameConfig.fullscreen = Screen.fullScreen;
        gameConfig.aa = PostprocessingControl.instance.GetAAState();
        gameConfig.ao = PostprocessingControl.instance.GetAOState();
        gameConfig.dof = PostprocessingControl.instance.GetDofState();
        gameConfig.reflections = true;
        gameConfig.vsync = true;
        gameConfig.uinput = false;
        // Pushes the reflection default out at once rather than waiting for ApplyConfig.
        PlanarRealtimeReflection.SetGameConfigReflections(gameConfig.reflections);

        // 5 is the value ApplyConfig turns into a factor of 1.0.
        gameConfig.musicVolume = 5;
        gameConfig.sfxVolume = 5;
        gameConfig.shakePower = 5;
    }
    //Apply

    public static void ApplyConfig()
    {
        // Even after loading, nothing is applied and only a log line is written when no
        // PostprocessingControl instance exists.
        if (!didLoad)
        {
            Load();
        }
        if (PostprocessingControl.instance && didLoad)
        {

            // Guards against a stored size of 0 or 1 reaching the screen.
            if (gameConfig.resolution.width > 1 && gameConfig.resolution.height > 1)
            {
                Screen.SetResolution(gameConfig.resolution.width, gameConfig.resolution.height, gameConfig.fullscreen, gameConfig.resolution.refreshRate);
            }
            else
            {
                Debug.Log("Tried to set res 0!!!");
            }
            PostprocessingControl.instance.SetAAState(gameConfig.aa);
            PostprocessingControl.instance.SetAOState(gameConfig.ao);
            PostprocessingControl.instance.SetDofState(gameConfig.dof);

            PlanarRealtimeReflection.SetGameConfigReflections(gameConfig.reflections);

            // Values are divided by 5, so the default 5 gives 1.0 and 10 would give 2.0.
            ScreenShake.SetMasterShake(gameConfig.shakePower / 5f);

            SoundEngine.SetFloat("SettingsMusicVolume", gameConfig.musicVolume / 5f);
            SoundEngine.SetFloat("SettingsSfxVolume", gameConfig.sfxVolume / 5f);

            if (Buttons.instance != null)
            {
                // The stick swap comes from PlayerPrefs, not from config.xml. A stored 1 swaps,
                // any other stored value unswaps, and a missing key leaves the layout untouched.
                if (PlayerPrefs.HasKey("SwapSticks"))
                {
                    if (PlayerPrefs.GetInt("SwapSticks") == 1)
                    {
                        Buttons.instance.SwapSticks(true, true);
                    }
                    else
                    {
                        Buttons.instance.SwapSticks(false, true);
                    }
                }
            }

            DialogueManager.SetLanguage(gameConfig.language);

            // vSyncCount 1 waits for every vertical blank; 0 turns vsync off.
            if (gameConfig.vsync)
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
            }
            Debug.Log("Vsync: " + QualitySettings.vSyncCount);
        }
        else
        {
            Debug.Log("Config not loaded (lang)");
        }
    }

    private static void setXInput(bool value)
    {
    }


    //Wwise
    public static void ApplyWwiseSounds()
    {
        // Re-sends only the two volume values with the same divide-by-5 scale; before loading it
        // does nothing.
        if (didLoad)
        {
            Debug.Log("Apply wwise: " + gameConfig.musicVolume / 5f);
            SoundEngine.SetFloat("SettingsMusicVolume", gameConfig.musicVolume / 5f);
            SoundEngine.SetFloat("SettingsSfxVolume", gameConfig.sfxVolume / 5f);
        }
    }

    //Setters

    public static void SetInt(string id, int value)
    {
        // Unknown ids change nothing but the file is still rewritten.
        if (id == "music")
        {
            gameConfig.musicVolume = value;
        }
        else if (id == "sfx")
        {
            gameConfig.sfxVolume = value;
        }
        else if (id == "shake")
        {
            gameConfig.shakePower = value;
        }
        Save();
    }

    public static void SetBool(string id, bool value)
    {
        if (id == "aa")
        {
            gameConfig.aa = value;
        }
        else if (id == "ao")
        {
            gameConfig.ao = value;
        }
        else if (id == "dof")
        {
            gameConfig.dof = value;
        }
        else if (id == "grain")
        {
            gameConfig.grain = value;
        }
        else if (id == "fullscreen")
        {
            gameConfig.fullscreen = value;
        }
        else if (id == "reflections")
        {
            gameConfig.reflections = value;
        }
        else if (id == "vsync")
        {
            gameConfig.vsync = value;
        }
        else if (id == "xinput")
        {
            // The xinput id is stored inverted: SetBool("xinput", true) stores uinput as false,
            // and GetBool("xinput") inverts it back to true.
            gameConfig.uinput = !value;
        }
        Save();
    }

    public static void SetResolution(Resolution res)
    {
        // Saves at once; the new size only reaches the screen on the next ApplyConfig.
        Debug.Log("Saving resolution: " + res.width + " x " + res.height);
        gameConfig.resolution = res;
        Save();
    }

    //Getters

    public static int GetScreenWidth()
    {
        // Before loading, the screen getters report the monitor's current resolution instead of
        // the stored one.
        if (didLoad)
        {
            return gameConfig.resolution.width;
        }
        return Screen.currentResolution.width;
    }

    public static int GetScreenHeight()
    {
        if (didLoad)
        {
            return gameConfig.resolution.height;
        }
        return Screen.currentResolution.height;
    }
    public static int GetScreenRefreshRate()
    {
        if (didLoad)
        {
            return gameConfig.resolution.refreshRate;
        }
        return Screen.currentResolution.refreshRate;
    }
    public static bool GetBool(string id)
    {
        // Loads on first use, unlike GetInt; unknown ids return false.
        if (!didLoad)
        {
            Load();
        }
        if (id == "aa")
        {
            return gameConfig.aa;
        }
        else if (id == "ao")
        {
            return gameConfig.ao;
        }
        else if (id == "dof")
        {
            return gameConfig.dof;
        }
        else if (id == "grain")
        {
            return gameConfig.grain;
        }
        else if (id == "fullscreen")
        {
            return gameConfig.fullscreen;
        }
        else if (id == "reflections")
        {
            return gameConfig.reflections;
        }
        else if (id == "vsync")
        {
            return gameConfig.vsync;
        }
        else if (id == "xinput")
        {
            return !gameConfig.uinput;
        }
        return false;
    }

    public static void SetLanguage(string lang)
    {
        // Changes memory only; the language reaches config.xml with the next Save, which every
        // other setter triggers.
        Debug.Log("Saving Language: " + lang);
        gameConfig.language = lang;
    }
    public static int GetInt(string id)
    {
        // Does not load first, so before any Load or setter it returns 0; unknown ids also return
        // 0.
        if (id == "music")
        {
            return gameConfig.musicVolume;
        }
        else if (id == "sfx")
        {
            return gameConfig.sfxVolume;
        }
        else if (id == "shake")
        {
            return gameConfig.shakePower;
        }
        return 0;
    }

}
