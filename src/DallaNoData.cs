/*
 * Keeps the player's persistent state in a ScriptableObject that wraps one SavedData instance and
 * exposes each field through a property whose setter raises a private dirty flag. LoadData
 * replaces that instance with the contents of a binary save file. SaveData writes it back only
 * while the flag is set and clears the flag when the write succeeds. Reading goes through
 * SaveDataBinder, which resolves each serialized type name and rejects types outside a fixed list,
 * so a file naming any other type is deleted and defaults are used. World and Level hold per-world
 * unlock and mission progress, carried in worldsSaves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[CreateAssetMenu(fileName = "DallaNoData", menuName = "Game/DallaNoData", order = 1)]
public class DallaNoData : ScriptableObject
{
    /// <summary>
    /// Starts false and is not part of the saved data; setters raise it, SaveData clears it after a
    /// successful write, and LoadSettings clears it outright.
    /// </summary>
    private bool dirty { get; set; }

    /// <summary>
    /// Holds every value the properties expose; LoadData swaps in a new object, so lists or
    /// dictionaries fetched earlier from the getters keep pointing at the replaced data.
    /// </summary>
    [SerializeField]
    private SavedData m_savedData = new SavedData();

    //---------- SaveData --------


    public bool firstLaunch
    {
        get { return m_savedData.firstLaunch; }
        // Every setter in this block follows the same pattern: assigning a value, even the current
        // one, marks the data dirty so the next SaveData call writes the file.
        set { dirty = true; m_savedData.firstLaunch = value; }
    }

    public bool wonClassicMode
    {
        get { return m_savedData.wonClassicMode; }
        set { dirty = true; m_savedData.wonClassicMode = value; }
    }
    public bool wonChallengeMode
    {
        get { return m_savedData.wonChallengeMode; }
        set { dirty = true; m_savedData.wonChallengeMode = value; }
    }
    public bool challengeMode
    {
        get { return m_savedData.challengeMode; }
        set { dirty = true; m_savedData.challengeMode = value; }
    }

    public bool musicOn
    {
        get { return m_savedData.musicOn; }
        set { dirty = true; m_savedData.musicOn = value; }
    }

    public bool effectsOn
    {
        get { return m_savedData.effectsOn; }
        set { dirty = true; m_savedData.effectsOn = value; }
    }

    public bool UiEffectsOn
    {
        get { return m_savedData.UiEffectsOn; }
        set { dirty = true; m_savedData.UiEffectsOn = value; }
    }
    
    public int lastSelectedWorld
    {
        get { return m_savedData.lastSelectedWorld; }
        set { dirty = true; m_savedData.lastSelectedWorld = value; }
    }
    
    public int lastSelectedLevel
    {
        get { return m_savedData.lastSelectedLevel; }
        set { dirty = true; m_savedData.lastSelectedLevel = value; }
    }

    public List<World> worldsSaves
    {
        // Returns the live list, which is null on fresh data because SavedData gives the field no
        // initial value.
        get { return m_savedData.worldsSaves; }
        set { dirty = true; m_savedData.worldsSaves = value; }
    }

    public int missionCurrency
    {
        get { return m_savedData.missionCurrency; }
        set { dirty = true; m_savedData.missionCurrency = value; }
    }

    public Dictionary<string, SavedInputKey> inputListMenu
    {
        // Null on fresh data, like inputListGame, since SavedData gives neither dictionary an
        // initial value.
        get { return m_savedData.inputListMenu; }
        set { dirty = true; m_savedData.inputListMenu = value; }
    }

    public Dictionary<string, SavedInputKey> inputListGame
    {
        get { return m_savedData.inputListGame; }
        set { dirty = true; m_savedData.inputListGame = value; }
    }

    public SavedInputKey select
    {
        get { return m_savedData.select; }
        set { dirty = true; m_savedData.select = value; }
    }

    public SavedInputKey cancel
    {
        get { return m_savedData.cancel; }
        set { dirty = true; m_savedData.cancel = value; }
    }

    public SavedInputKey interact
    {
        get { return m_savedData.interact; }
        set { dirty = true; m_savedData.interact = value; }
    }

    public SavedInputKey launchMenu
    {
        get { return m_savedData.launchMenu; }
        set { dirty = true; m_savedData.launchMenu = value; }
    }

    public SavedInputKey pause
    {
        get { return m_savedData.pause; }
        set { dirty = true; m_savedData.pause = value; }
    }

    public SavedInputKey trigger1
    {
        get { return m_savedData.trigger1; }
        set { dirty = true; m_savedData.trigger1 = value; }
    }

    public SavedInputKey trigger2
    {
        get { return m_savedData.trigger2; }
        set { dirty = true; m_savedData.trigger2 = value; }
    }

    public SavedInputKey trigger3
    {
        get { return m_savedData.trigger3; }
        set { dirty = true; m_savedData.trigger3 = value; }
    }

    public SavedInputKey trigger4
    {
        get { return m_savedData.trigger4; }
        set { dirty = true; m_savedData.trigger4 = value; }
    }

    public void LoadSettings()
    {
        Debug.Log("Loading sound settings_" + this.musicOn + this.UiEffectsOn + this.effectsOn);

        // Running these setters marks the data dirty and the line after clears it again, so the
        // values stay as they were and a change made before this call no longer triggers a save.
        this.musicOn = this.musicOn;
        this.UiEffectsOn = this.UiEffectsOn;
        this.effectsOn = this.effectsOn;

        dirty = false;
    }

    public void LoadData()
    {
        // Leaves the dirty flag as it was, so a save pending from before the load writes the newly
        // loaded data instead.
        m_savedData = SavedData.LoadData();
    }

    public void SaveData()
    {
        // Writes only when a setter has run since the last successful save or load; changing
        // fields inside returned lists, dictionaries or key objects does not set the flag.
        if (dirty)
        {
            dirty = !SavedData.SaveData(m_savedData);
        }
    }

    [Serializable]
    public class SavedData
    {
        public const string FILENAME = "clustergunsave.sav";

        /// <summary>
        /// Loading and saving both use this one file, joined with a forward slash onto Unity's
        /// persistent data folder.
        /// </summary>
        public static string path => Application.persistentDataPath + "/" + FILENAME;

        //---------- Persitent data --------
        public bool firstLaunch = true;
        public int lastSelectedWorld;
        public int lastSelectedLevel;
        public int missionCurrency;

        //---------- Preferences ----------
        public bool musicOn = true;
        public bool effectsOn = true;
        public bool UiEffectsOn = true;

        //---------- advanced challenge -------
        public bool challengeMode; 
        public bool wonClassicMode;
        public bool wonChallengeMode;

        //---------- Input -------
        public SavedInputKey select = new SavedInputKey(KeyCode.Space);
        public SavedInputKey cancel = new SavedInputKey(KeyCode.X);
        public SavedInputKey interact = new SavedInputKey(KeyCode.C);
        public SavedInputKey launchMenu = new SavedInputKey(KeyCode.Return);
        public SavedInputKey pause = new SavedInputKey(KeyCode.Escape);
        public SavedInputKey trigger1 = new SavedInputKey(KeyCode.Z);
        public SavedInputKey trigger2 = new SavedInputKey(KeyCode.E);
        public SavedInputKey trigger3 = new SavedInputKey(KeyCode.R);
        public SavedInputKey trigger4 = new SavedInputKey(KeyCode.T);

        //---------- World -------
        public List<World> worldsSaves;

        public Dictionary<Vector2, Level> levelSaves;

        public Dictionary<string, SavedInputKey> inputListMenu;
        public Dictionary<string, SavedInputKey> inputListGame;

        public static SavedData LoadData()
        {
            // Returned unchanged when the file is missing or cannot be read, so callers get the
            // field defaults in those cases.
            SavedData data = new SavedData();
            
            if (File.Exists(path))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new SaveDataBinder();

                // Opened before the try, so an error while opening reaches the caller and the file
                // is not deleted.
                FileStream file = File.Open(path, FileMode.Open);

                try
                {
                    // A failure here, including the SerializationException SaveDataBinder throws
                    // for a rejected type, jumps to the catch.
                    data = (SavedData)bf.Deserialize(file);

                    file.Close();

                    data.UpdateSaveData();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);

                    file.Close();
                    // Deleting the unreadable file lets the next load start from defaults instead
                    // of failing on the same bytes again.
                    File.Delete(path);
                }
            }

            return data;
        }

        /// <summary>
        /// Returns false when the save failed, so the caller keeps its changes to save again.
        /// </summary>
        public static bool SaveData(SavedData data)
        {
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                // File.Create truncates any existing save, and the using block closes the stream
                // even when Serialize throws.
                using (FileStream file = File.Create(path))
                {
                    bf.Serialize(file, data);
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }
        }

        void UpdateSaveData() { }
    }

    sealed class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// Generic entries are open definitions matched together with their arguments by IsAllowed;
        /// the comparer entries are the concrete default comparer types a serialized Dictionary
        /// records with its entries.
        /// </summary>
        static readonly HashSet<Type> allowedTypes = new HashSet<Type>
        {
            typeof(SavedData), typeof(World), typeof(Level), typeof(SavedInputKey),
            typeof(Vector2), typeof(KeyCode), typeof(string),
            typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>),
            EqualityComparer<string>.Default.GetType(), EqualityComparer<Vector2>.Default.GetType()
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Builds an assembly-qualified name; a name that cannot be resolved gives null and is
            // rejected with the same exception as a disallowed type.
            Type type = Type.GetType(typeName + ", " + assemblyName);

            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Unexpected type in save file: " + typeName);
            }

            return type;
        }

        static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }

            // Arrays pass when their element type does, such as Level[]; primitives like bool, int
            // and float pass, as do exact matches in the set.
            if (type.IsPrimitive || allowedTypes.Contains(type))
            {
                return true;
            }

            // Closed generics pass only when their open definition is listed and every argument
            // passes recursively: Dictionary<string, SavedInputKey> passes, while List<object>
            // fails on object.
            if (!type.IsGenericType || !allowedTypes.Contains(type.GetGenericTypeDefinition()))
            {
                return false;
            }

            foreach (Type argument in type.GetGenericArguments())
            {
                if (!IsAllowed(argument))
                {
                    return false;
                }
            }

            return true;
        }
    }

        [Serializable]
        public class SavedInputKey
        {
            public KeyCode Value { get; set; }

            public SavedInputKey(KeyCode value) { Value = value; }
        }

    [Serializable]
    public class Level
    {
        public bool unlocked { get; set; }
        public bool unlockedChallenge { get; set; }
        public bool mainMission { get; set; }
        public bool secondaryMission { get; set; }

        /// <summary>
        /// mainMission and secondaryMission stay false, so a new level starts with no mission done.
        /// </summary>
        public Level(bool unlock = false)
        {
            unlocked = unlock;
            unlockedChallenge = false;
        }
    }

    [Serializable]
    public class World
    {
        public bool unlocked;
        public bool unlockedChallenge;

        public List<Level> levelList = new List<Level>();

        /// <summary>
        /// Creates levelNumber levels with only the first unlocked: World(3) gives unlocked,
        /// locked, locked, and 0 or less gives an empty list. BinaryFormatter restores saved worlds
        /// without running this constructor.
        /// </summary>
        public World(int levelNumber)
        {
            for (int i = 0; i < levelNumber; i++)
            {
                if (i == 0)
                {
                    levelList.Add(new Level(true));
                }
                else
                {
                    levelList.Add(new Level(false));
                }
            }
        }

        // Percentage of levels whose main mission is done
        public float ClearState()
        {
            int cleared = 0;

            for (int i = 0; i < levelList.Count; i++)
            {
                if (levelList[i].mainMission)
                {
                    cleared++;
                }
            }

            // With 4 levels and 2 main missions done this gives 2 / 4 * 100 = 50; an empty
            // levelList divides 0 by 0 and yields NaN.
            return (float)cleared / levelList.Count * 100f;
        }

        // Percentage of levels whose secondary mission is done
        public float ClearStateSecondary()
        {
            int cleared = 0;

            for (int i = 0; i < levelList.Count; i++)
            {
                if (levelList[i].secondaryMission)
                {
                    cleared++;
                }
            }

            // Same arithmetic as ClearState over secondaryMission, so 1 of 4 gives 25 and an empty
            // list gives NaN.
            return (float)cleared / levelList.Count * 100f;
        }
    }
}
