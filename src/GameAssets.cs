/*
 * Holds inspector-assigned references for the game as one asset: audio clips, materials, builder
 * block prefabs with weights, the world and level layout, mission text and key icons. Its nested
 * World and Level types describe static content and are separate from the progress types
 * DallaNoData saves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[CreateAssetMenu(fileName = "GameAssets", menuName = "Game/GameAssets")]
public class GameAssets : ScriptableObject
{
    //---------- Sounds --------

    public AudioClip navigateSound;
    public AudioClip selectSound;
    public AudioClip backSound;

    public AudioClip launchSound;
    public AudioClip hitTarget;
    public AudioClip activateSwitch;

    public AudioClip[] menuMusics;
    public AudioClip[] levelMusics1;
    public AudioClip[] levelMusics2;

    //---------- Prefab Materials --------
    public Material bodyMat;
    public Material topMat;

    //---------- Builder screen prefabs --------
    public GameObject coreBloc;

    public StructureBloc[] structureBlocs;
    [System.Serializable]
    public class StructureBloc
    {
        public GameObject bloc;
        public int weight;
    }

    public GunBloc[] gunBlocs;
    [System.Serializable]
    public class GunBloc
    {
        public GameObject bloc;
        public int weight;
        public GameObject ammo;
    }

    //---------- WorldMap screen --------
    public World[] worldList;
    /// <summary>
    /// Each entry pairs a world's look, meaning its post-process profile, colors and music number,
    /// with the levels it contains.
    /// </summary>
    [System.Serializable]
    public class World
    {
        public string name;
        public GameObject worldMapIcon;
        public PostProcessProfile postProcessProfile;
        public int music;
        public Color body;
        public Color top;
        public Level[] levelList;
    }

    [System.Serializable]
    public class WorldMapLevel
    {
        public int levelIndex;
    }

    //------------- Levels -------------
    [System.Serializable]
    public class Level
    {
        public GameObject prefab;
        public Sprite preview;
        public string name;

        public missionType firstMission;
        public secondaryMissionType secondaryMission;
        public int mainMissiontargetNumber;
        public GameObject bonusMissionBloc;
    }

    //------------- Mission -------------
    public enum missionType { KILL, GOTO };
    public enum secondaryMissionType { WITHOUT, ONLYWITH, ONETRIGGER, LOWCOST};

    /// <summary>
    /// Unity does not serialize Dictionary fields, so this and bonusMissionsDescriptions start
    /// empty on each load and stay so unless code adds entries; the inspector edits only the text
    /// arrays.
    /// </summary>
    public Dictionary<missionType, string> mainMissionsDescriptions = new Dictionary<missionType, string>();
    public string[] mainMissionsText;

    public Dictionary<secondaryMissionType, string> bonusMissionsDescriptions = new Dictionary<secondaryMissionType, string>();
    public string[] secondaryMissionsText;

    public Sprite[] keysIcons;
    public Sprite keyboardIconBasic;
    public Sprite keyboardIconEnter;
    public Sprite keyboardIconSpace;
    /// <summary>
    /// Has no initializer and is not serialized by Unity, so it stays null until code assigns it.
    /// </summary>
    public Dictionary<string, Sprite> keysIconDic;

    //------------ Target Prefabs ------------
    public GameObject targetExplosion;
}
