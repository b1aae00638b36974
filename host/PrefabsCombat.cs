using Boomtown;
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>WeaponHandler's pool templates (bulletPrefab, gunshotPrefab, sparksPrefab, glassPrefab, bloodPrefab).</summary>
        public static GameObject Bullet, Gunshot, Sparks, Glass, Blood;

        /// <summary>PerkAssets' effects (PerkEffects.KnifeThrow, PerkEffects.PocketSand).</summary>
        public static GameObject KnifeThrow, PocketSand;

        /// <summary>
        /// The three weapons the outfitter hands out (Outfit.WeaponNames), named as Spawn looks them
        /// up, then the bullet, the effects and the perk effects.
        /// </summary>
        static void BuildCombat()
        {
            BuildWeapon(new Weapon.Data {
                m_name = "Revolver", m_magazineSize = 6, m_fireInterval = 0.5f, m_reloadSpeed = 2f,
                m_projectileSpeed = 40f, m_penetrativeForce = 1, m_numberOfProjectiles = 1, m_spread = 3f,
                m_damage = 35, m_idealRange = 8f, m_maxRange = 15f, m_audibleRange = 15f,
                m_drawTime = 0.5f, m_holsterTime = 0.4f, m_dualWieldable = true,
            }, 0.5f);
            BuildWeapon(new Weapon.Data {
                m_name = "Rifle", m_magazineSize = 5, m_fireInterval = 1.2f, m_reloadSpeed = 2.5f,
                m_projectileSpeed = 50f, m_penetrativeForce = 2, m_numberOfProjectiles = 1, m_spread = 1f,
                m_damage = 70, m_idealRange = 12f, m_maxRange = 20f, m_audibleRange = 20f,
                m_drawTime = 1f, m_holsterTime = 0.8f, m_loadPerBullet = true, m_cockAfterShot = true,
                m_cockSoundDelay = 0.3f,
            }, 0.75f);
            BuildWeapon(new Weapon.Data {
                m_name = "Shotgun", m_magazineSize = 2, m_fireInterval = 0.8f, m_reloadSpeed = 2f,
                m_projectileSpeed = 35f, m_penetrativeForce = 1, m_numberOfProjectiles = 6, m_spread = 12f,
                m_damage = 20, m_idealRange = 4f, m_maxRange = 8f, m_audibleRange = 18f,
                m_drawTime = 0.8f, m_holsterTime = 0.6f, m_loadPerBullet = true,
            }, 0.25f);

            // The bullet flies on its Rigidbody; its hits are ray casts, so it needs no collider.
            GameObject trail = Node("Bullet Trail", null, typeof(TrailRenderer));
            Resources.Register("Prefabs/Combat/Projectiles/BulletTrail", trail);
            Bullet = Node("Bullet", null, typeof(Rigidbody), typeof(Projectile));
            Bullet.GetComponent<Rigidbody>().useGravity = false;
            var projectile = Bullet.GetComponent<Projectile>();
            Wire(projectile, "m_bulletTrail", trail.GetComponent<TrailRenderer>());
            projectile.m_flyBlySounds = new[] { Clip("Sounds/Weapons/FlyBy") };
            Resources.Register("Prefabs/Combat/Projectiles/Bullet", Bullet);

            Gunshot = Effect(Node("Gunshot", null, typeof(ParticleSystem)));
            Sparks = Effect(Sound(Node("Sparks", null, typeof(ParticleSystem)), "Sounds/Weapons/Ricochet"));
            Glass = Effect(Sound(Node("Glass", null, typeof(ParticleSystem)), "Sounds/Effects/Glass"));
            Blood = Effect(Node("Blood", null, typeof(ParticleSystem)));

            KnifeThrow = Node("Knife", null, typeof(Rigidbody), typeof(SphereCollider), typeof(Knife));
            KnifeThrow.GetComponent<Rigidbody>().useGravity = false;
            // The knife flies along the ground; its blade strikes at the height of a character's body.
            KnifeThrow.GetComponent<SphereCollider>().radius = 0.1f;
            KnifeThrow.GetComponent<SphereCollider>().center = new Vector3(0f, Character.HalfHeight, 0f);
            Build.Set(KnifeThrow.GetComponent<Knife>(), "m_speed", 20f);
            Build.Set(KnifeThrow.GetComponent<Knife>(), "m_damage", 100);
            Wire(KnifeThrow.GetComponent<Knife>(), "m_trail", Node("Trail", KnifeThrow.transform, typeof(TrailRenderer)));
            Effect(KnifeThrow);
            PocketSand = Effect(Node("PocketSand", null, typeof(ParticleSystem)));
        }

        /// <summary>
        /// A weapon: its muzzle and its sprite's WeaponAnimator (which Awake requires). Every
        /// weapon loads from endless magazines. Damage falls off from full at the ideal range to
        /// falloffAtMax at the maximum range (and stays there beyond).
        /// </summary>
        static void BuildWeapon(Weapon.Data data, float falloffAtMax)
        {
            string name = data.m_name;
            GameObject root = Node(name, null, typeof(Weapon));
            var weapon = root.GetComponent<Weapon>();
            Wire(weapon, "m_muzzle", Node("Muzzle", root.transform).transform);
            GameObject sprite = Node("Sprite", root.transform, typeof(SpriteRenderer), typeof(WeaponAnimator));
            Wire(sprite.GetComponent<WeaponAnimator>(), "m_renderer", sprite);

            data.m_startingAmmo = data.m_magazineSize;
            data.m_usesMagazines = true;
            data.m_infiniteMagazines = true;
            data.m_projectileType = ProjectileType.Bullet;
            data.m_damageType = (DamageType)System.Enum.Parse(typeof(DamageType), name);
            data.m_damageFalloff = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(data.m_idealRange, 1f),
                new Keyframe(data.m_maxRange, falloffAtMax));
            string sounds = "Sounds/Weapons/" + name + "/";
            data.m_firingAudio = new[] { Clip(sounds + "Fire") };
            data.m_loadAudio = new[] { Clip(sounds + "Load") };
            data.m_drawAudio = Clip(sounds + "Draw");
            data.m_holsterAudio = Clip(sounds + "Holster");
            data.m_cockAudio = Clip(sounds + "Cock");
            data.m_icon = Art("Graphics/Weapons/" + name);
            data.m_dualIcon = Art("Graphics/Weapons/Dual" + name);
            Build.Set(weapon, "m_data", data);
            weapon.m_autoReload = true;
            Resources.Register(ResourcePath.WEAPONS + "/" + name, root);
        }

        /// <summary>
        /// Registers an effect. Its particles play once for half a second when it is enabled, then
        /// deactivate it, which returns it to WeaponHandler's pool.
        /// </summary>
        static GameObject Effect(GameObject go)
        {
            var particles = go.GetComponent<ParticleSystem>();
            if (particles != null) {
                ParticleSystem.MainModule main = particles.main;
                main.loop = false;
                main.duration = 0.5f;
                main.stopAction = ParticleSystemStopAction.Disable;
            }
            Resources.Register("Prefabs/Combat/Effects/" + go.name, go);
            return go;
        }
    }
}
