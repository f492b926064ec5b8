/*
 * Builds the source tags that are passed to Health.TakeDamage and reported with death events. Each
 * tag is a category word followed by an underscore and the id of the weapon, vehicle template,
 * obstacle definition or buff when one is known; otherwise it is the bare word.
 */
using System.Collections.Generic;
using com.torvinex.pangolin.config;
using System.Text;

public static class DamageSources
{
    public const string Collision = "collision";
    public const string Projectile = "projectile";
    public const string Laser = "laser";
    public const string Buff = "buff";

    /// <summary>
    /// Shared by every call to the list overload of GetBuff and cleared at its start, so each
    /// result holds only that call's buffs.
    /// </summary>
    private static StringBuilder sb = new StringBuilder();

    public static string GetBullet(ProjectileModel projectile)
    {
        if (projectile.Weapon != null)
        {
            return Projectile + "_" + projectile.Weapon.id;
        }
        return Projectile;
    }

    public static string GetCollision(VehicleModel vehicle)
    {
        if (vehicle.Template != null)
        {
            return Collision + "_" + vehicle.Template.id;
        }
        return Collision;
    }

    public static string GetCollision(ObstacleModel obstacle)
    {
        if (obstacle.Definition != null)
        {
            return Collision + "_" + obstacle.Definition.id;
        }
        return Collision;
    }

    public static string GetLaser(WeaponSystem.LaserBeamShot laserShot)
    {
        if (laserShot.WeaponTemplate != null)
        {
            return Laser + "_" + laserShot.WeaponTemplate.id;
        }
        return Laser;
    }


    public static string GetBuff(BuffTemplate buffTemplate)
    {
        if (buffTemplate != null)
        {
            return Buff + "_" + buffTemplate.id;
        }
        return Buff;
    }

    public static string GetBuff(List<BuffModel> buffs)
    {
        sb.Length = 0;
        sb.Append(Buff);

        if (buffs != null && buffs.Count > 0)
        {
            // Null buffs and null templates are skipped; two buffs with ids a and b give buff_a_b,
            // and an empty or null list gives buff.
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i] != null && buffs[i].Template != null)
                {
                    sb.Append('_');
                    sb.Append(buffs[i].Template.id);
                }
            }
        }

        return sb.ToString();
    }
}
