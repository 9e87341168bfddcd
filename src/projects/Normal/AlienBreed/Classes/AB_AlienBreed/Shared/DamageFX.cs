namespace AlienBreed
{
public enum DamageType
{
    DamageType_Unspecified,
    DamageType_Projectile,
    DamageType_Collision,
    
    DamageType_Cnt,
};

}
