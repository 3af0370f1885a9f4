/// <summary>
/// The colour-blindness correction modes the player can pick in the options. Stored in the save
/// file as an int, and each name is the language key of its option.
/// </summary>
public enum ColorBlindMode
{
    None,
    Protanopia,
    Protanomaly,
    Deuteranopia,
    Deuteranomaly,
    Tritanopia,
    Tritanomaly,
    Achromatopsia,
    Achromatomaly,
    None_Full
}
