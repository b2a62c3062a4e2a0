/*
 * Turns each SceneEnum and StageEnum value into a Unity scene asset path and back. Every '_' in
 * the value name becomes a '/', and the result gets the "Assets/" prefix and the ".unity" suffix.
 * The two path lists are built once in the static initializers from the same PathOf mapping.
 * ToScene runs the mapping in reverse by searching every SceneEnum value for an exact match.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// The game's scenes and stages; an enum name is its asset path with '_' for '/'
/// (CutTheBalloon_Scenes_Home is Assets/CutTheBalloon/Scenes/Home.unity).
/// </summary>
public static class SceneInfo
{
    public enum SceneEnum
    {
        CutTheBalloon_Scenes_Home, CutTheBalloon_Scenes_WorldSelect, CutTheBalloon_Scenes_StageSelect,
        CutTheBalloon_Scenes_Shop, CutTheBalloon_Scenes_Settings, CutTheBalloon_Scenes_Result,
        CutTheBalloon_Scenes_Header, CutTheBalloon_Scenes_Main,
    }

    /// <summary>
    /// The stages of the stage list (Resources/Database/Stage.json).
    /// </summary>
    public enum StageEnum
    {
        /// <summary>
        /// Stage numbers keep counting across worlds and do not restart in each one: World1 holds
        /// Stage1 to Stage10, World2 holds Stage11 to Stage20, and World3 holds Stage21 to Stage30.
        /// </summary>
        CutTheBalloon_Scenes_BuildStage_World1_Stage1, CutTheBalloon_Scenes_BuildStage_World1_Stage2, CutTheBalloon_Scenes_BuildStage_World1_Stage3,
        CutTheBalloon_Scenes_BuildStage_World1_Stage4, CutTheBalloon_Scenes_BuildStage_World1_Stage5, CutTheBalloon_Scenes_BuildStage_World1_Stage6,
        CutTheBalloon_Scenes_BuildStage_World1_Stage7, CutTheBalloon_Scenes_BuildStage_World1_Stage8, CutTheBalloon_Scenes_BuildStage_World1_Stage9,
        CutTheBalloon_Scenes_BuildStage_World1_Stage10, CutTheBalloon_Scenes_BuildStage_World2_Stage11, CutTheBalloon_Scenes_BuildStage_World2_Stage12,
        CutTheBalloon_Scenes_BuildStage_World2_Stage13, CutTheBalloon_Scenes_BuildStage_World2_Stage14, CutTheBalloon_Scenes_BuildStage_World2_Stage15,
        CutTheBalloon_Scenes_BuildStage_World2_Stage16, CutTheBalloon_Scenes_BuildStage_World2_Stage17, CutTheBalloon_Scenes_BuildStage_World2_Stage18,
        CutTheBalloon_Scenes_BuildStage_World2_Stage19, CutTheBalloon_Scenes_BuildStage_World2_Stage20, CutTheBalloon_Scenes_BuildStage_World3_Stage21,
        CutTheBalloon_Scenes_BuildStage_World3_Stage22, CutTheBalloon_Scenes_BuildStage_World3_Stage23, CutTheBalloon_Scenes_BuildStage_World3_Stage24,
        CutTheBalloon_Scenes_BuildStage_World3_Stage25, CutTheBalloon_Scenes_BuildStage_World3_Stage26, CutTheBalloon_Scenes_BuildStage_World3_Stage27,
        CutTheBalloon_Scenes_BuildStage_World3_Stage28, CutTheBalloon_Scenes_BuildStage_World3_Stage29, CutTheBalloon_Scenes_BuildStage_World3_Stage30,
    }

    /// <summary>
    /// Enum.GetValues sorts by underlying value, which is declaration order here, so index i holds
    /// the path of the value numbered i. For example, SceneNames[0] is
    /// "Assets/CutTheBalloon/Scenes/Home.unity" and StageNames[9] is
    /// "Assets/CutTheBalloon/Scenes/BuildStage/World1/Stage10.unity".
    /// </summary>
    public static readonly ReadOnlyCollection<string> SceneNames = Paths<SceneEnum>();
    public static readonly ReadOnlyCollection<string> StageNames = Paths<StageEnum>();

    /// <summary>
    /// Builds the string again on every call instead of reading SceneNames. ToScene compares
    /// against this result, so it and SceneNames must keep using the same PathOf.
    /// </summary>
    public static string SceneName(SceneEnum scene) => PathOf(scene);

    public static string StageName(StageEnum stage) => PathOf(stage);

    /// <summary>
    /// The scene at a path of <see cref="SceneNames"/>; throws for any other path.
    /// </summary>
    public static SceneEnum ToScene(string path) =>
        Enum.GetValues(typeof(SceneEnum)).Cast<SceneEnum>().First(scene => SceneName(scene) == path);

    /// <summary>
    /// Every underscore becomes a folder separator, so a name with n underscores yields n folder
    /// levels below Assets. World2_Stage11 becomes ".../World2/Stage11.unity".
    /// </summary>
    private static string PathOf(Enum value) => "Assets/" + value.ToString().Replace('_', '/') + ".unity";

    /// <summary>
    /// ToList copies the paths before AsReadOnly wraps them, so callers get a fixed list in enum
    /// order that they cannot change.
    /// </summary>
    private static ReadOnlyCollection<string> Paths<T>() where T : Enum =>
        Enum.GetValues(typeof(T)).Cast<Enum>().Select(PathOf).ToList().AsReadOnly();
}
