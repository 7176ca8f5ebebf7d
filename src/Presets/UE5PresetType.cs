/*
 * Lists the five graphics presets the studio window can load, vanilla included.
 */
namespace OutwardUE5Overhaul.Presets
{
    public enum UE5PresetType
    {
        UE5_Lumen_Nanite_2026,
        UE5_Dark_Fantasy_Grim,
        UE5_Photorealistic_Natural,
        UE5_High_FPS_Gameplay,
        Vanilla_Original
    }
}
