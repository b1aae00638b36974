using System;
using Boomtown;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The prefabs that the code loads through Resources, built once as assets (never woken):
    /// the character, the weapons, the objects (windpump), the train and its cars. The scene's
    /// own templates are here too, for the town scene to wire: the money pickup, the bullet and
    /// its trail, the weapon effects and the perk effects (see the public fields).
    /// </summary>
    public static partial class Prefabs
    {
        public static void Register()
        {
            EngineLoop.BeginBuild();
            BuildCombat();
            BuildWorld();
            BuildCharacter();
            EngineLoop.EndBuild();
        }

        /// <summary>
        /// The character: everything Character, its animator, vision, controllers and perks reach.
        /// The root carries the Character-layer sphere and a kinematic Rigidbody, so triggers with
        /// no body of their own (areas, escape zones, map bounds) and pickups see it; the clickbox
        /// is a trigger on the Clickable layer, paired with other characters' clickboxes.
        /// </summary>
        static void BuildCharacter()
        {
            GameObject root = Node("Character", null, typeof(Character), typeof(Boomtown.Pathfinding), typeof(Voice),
                typeof(SphereCollider), typeof(Rigidbody), typeof(CharacterLOSVisInfo), typeof(CharacterLOSHider));
            root.layer = Game.CharacterLayer;
            var sphere = root.GetComponent<SphereCollider>();
            sphere.center = new Vector3(0f, Character.HalfHeight, 0f);
            sphere.radius = 0.3f;
            Kinematic(root);
            Body(root);
            Build.Set(root.GetComponent<CharacterLOSVisInfo>(), "m_RaycastLayerMask", (LayerMask)((1 << Game.ObstacleLayer) | (1 << Game.DoorLayer)));
            var character = root.GetComponent<Character>();
            Transform t = root.transform;

            // Vision turns with where the character looks; the view cone and aiming lines follow it.
            Transform vision = Node("Vision", t).transform;
            vision.localPosition = sphere.center;
            Camera fov = Source<CharacterFOVSource>("FOV", vision, character, 90f);
            Source<CharacterLOSSource>("LOS", vision, character, 360f);
            Wire(character, "m_vision", vision);
            Wire(character, "m_fovCamera", fov);
            Wire(character, "m_arcFinder", Node("Arc Finder", vision, typeof(ArcFinder)));
            Wire(character, "m_lineFinder", Node("Line Finder", vision, typeof(LineFinder)));
            Wire(character, "m_rangeFinder", Node("Range Finder", t, typeof(RangeFinder)));
            Wire(character, "m_fovOverrideLine", Node("FOV Line", t, typeof(LineRenderer)));

            GameObject clickbox = Node("Clickbox", t, typeof(BoxCollider), typeof(CharacterClickbox));
            clickbox.layer = Game.ClickableLayer;
            var box = clickbox.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 0.5f, 0.35f);
            box.size = new Vector3(0.7f, 1f, 1.1f);
            Wire(clickbox.GetComponent<CharacterClickbox>(), "m_character", character);
            Wire(character, "m_clickbox", clickbox);

            GameObject selection = Node("Selection", t, typeof(SpriteRenderer), typeof(CharacterSelection));
            Wire(selection.GetComponent<CharacterSelection>(), "m_renderer", selection);
            Wire(character, "m_selection", selection);
            Wire(character, "m_voice", root);
            Wire(character, "m_shadow", Node("Shadow", t, typeof(SpriteRenderer)));
            Wire(character, "m_healFX", Node("Heal FX", t, typeof(ParticleSystem)));
            Wire(character, "m_adrenalineFX", Node("Adrenaline FX", t, typeof(ParticleSystem)));
            Wire(character, "m_takeCoverSFX", Sound(Node("Take Cover SFX", t), "Sounds/Foley/TakeCover"));
            Wire(character, "m_drinkSFX", Sound(Node("Drink SFX", t), "Sounds/Foley/Drink"));

            // The ghost rises from the body half a second after death.
            GameObject ghost = Node("Ghost", t, typeof(Ghost));
            Wire(ghost.GetComponent<Ghost>(), "m_body", Node("Body", ghost.transform, typeof(SpriteRenderer)));
            Wire(ghost.GetComponent<Ghost>(), "m_face", Node("Face", ghost.transform, typeof(SpriteRenderer)));
            ghost.SetActive(false);
            Wire(character, "m_ghost", ghost);

            character.m_moneyPickup = MoneyPickup.GetComponent<Pickup>();
            Resources.Register(ResourcePath.CHARACTERS, root);
        }

        /// <summary>The animator's parts: sprites lying flat (rotated 90 about x), each with its effects.</summary>
        static void Body(GameObject root)
        {
            var animator = root.GetComponent<CharacterAnimator>();
            Transform sprite = Node("Sprite", root.transform).transform;
            sprite.localRotation = Quaternion.Euler(90f, 0f, 0f);
            Wire(animator, "m_spriteTransform", sprite);
            Wire(animator, "m_body", Part("Body", sprite, Vector3.zero));
            Wire(animator, "m_head", Part("Head", sprite, new Vector3(0f, 0.5f, 0f)));
            Wire(animator, "m_highlight", Node("Highlight", sprite, typeof(SpriteRenderer), typeof(_2dxFX_PlasmaShield)));
            Transform hands = Node("Hands", sprite).transform;
            Wire(animator, "m_handsTransform", hands);
            Wire(animator, "m_leftHand", Part("Left Hand", hands, new Vector3(-0.25f, 0.25f, 0f)));
            Wire(animator, "m_rightHand", Part("Right Hand", hands, new Vector3(0.25f, 0.25f, 0f)));

            Transform blood = Node("Blood", root.transform).transform;
            blood.localRotation = Quaternion.Euler(90f, 0f, 0f);
            GameObject pool = Node("Blood Pool", blood, typeof(SpriteRenderer), typeof(_2dxFX_DestroyedFX));
            Wire(animator, "m_bloodTransform", blood);
            Wire(animator, "m_bloodPool", pool);
            Wire(animator, "m_bloodPoolFX", pool);
        }

        static GameObject Part(string name, Transform parent, Vector3 position)
        {
            GameObject part = Node(name, parent, typeof(SpriteRenderer), typeof(_2dxFX_Outline), typeof(_2dxFX_Negative));
            part.transform.localPosition = position;
            return part;
        }

        /// <summary>A sight source: its camera's far plane is the range (the standard view distance), its field of view the cone.</summary>
        static Camera Source<T>(string name, Transform parent, Character owner, float angle) where T : CharacterLOSSource
        {
            GameObject go = Node(name, parent, typeof(Camera), typeof(T));
            var camera = go.GetComponent<Camera>();
            camera.enabled = false;
            camera.fieldOfView = angle;
            camera.farClipPlane = Character.StandardViewDistance;
            Wire(go.GetComponent<T>(), "m_owner", owner);
            return camera;
        }

        /// <summary>Gives the object a SoundEffect playing one (blank) clip.</summary>
        static GameObject Sound(GameObject go, string clip)
        {
            Build.Set(go.AddComponent<SoundEffect>(), "m_clips", new[] { Clip(clip) });
            return go;
        }

        static AudioClip Clip(string path)
        {
            return Resources.Load<AudioClip>(path);
        }

        static Sprite Art(string path)
        {
            return Resources.Load<Sprite>(path);
        }

        static void Kinematic(GameObject go)
        {
            var body = go.GetComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
        }

        // ---- helpers ----

        static GameObject Node(string name, Transform parent, params Type[] components)
        {
            return Build.Object(name, parent, components);
        }

        /// <summary>
        /// Sets a serialized reference as the editor would, dropping the blank child that the
        /// serializer's defaults made for it.
        /// </summary>
        static void Wire(Component target, string field, object value)
        {
            object old = Build.Get<object>(target, field);
            GameObject blank = old is Component ? ((Component)old).gameObject : old as GameObject;
            if (blank != null && blank.name == field && blank.transform.parent == target.transform) {
                Object.DestroyImmediate(blank);
            }
            Build.Set(target, field, value);
        }
    }
}
