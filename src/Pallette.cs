/*
 * Asset holding a named set of seven colors, red through magenta plus white by default, and a
 * hue-shift speed value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Pallette", menuName = "Pallette")]
public class Pallette : ScriptableObject
{
    public string PalletteName;
    public float HueShiftSpeed;
    public Color Color0 = Color.red;
    public Color Color1 = Color.yellow;
    public Color Color2 = Color.green;
    public Color Color3 = Color.cyan;
    public Color Color4 = Color.blue;
    public Color Color5 = Color.magenta;
    public Color Color6 = Color.white;
}
