/// <summary>
/// Enum of texture shader properties (in string types, but can be called as ENUMS form inspector side)
/// </summary>
public enum RFX4_TextureShaderProperties
{
    _MainTex,
    _DistortTex,
    _Mask,
    _Cutout,
    _CutoutTex,
    _Bump,
    _BumpTex,
    _EmissionTex
}
