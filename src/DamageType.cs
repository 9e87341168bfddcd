/*
 * Names damage sources and a count, then directions as distinct powers of two that combine into
 * one bitmask.
 */
namespace AlienBreed
{
public enum DamageType
{
    DamageType_Unspecified,
    DamageType_Projectile,
    DamageType_Collision,
    
    DamageType_Cnt,

    DamageType_Up = 1,
    DamageType_Down = 2,
    DamageType_Left = 4,
    DamageType_Right = 8,
    DamageType_UpLeft = 16,
    DamageType_UpRight = 32,
    DamageType_DownLeft = 64,
    DamageType_DownRight = 128,
};

}
