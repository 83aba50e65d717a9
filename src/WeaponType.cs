/// <summary>
/// How a projectile (Weapon) moves: STRAIGHT flies ahead, PARABOLA is thrown in an arc, VORTEX sits
/// on its target and strikes there. The value is set on the projectile prefabs.
/// </summary>
public enum WeaponType
{
    STRAIGHT = 0,
    PARABOLA = 1,
    VORTEX = 2,
}
