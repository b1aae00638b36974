using System;
using System.Collections.Generic;
using System.Linq;
using Boomtown;
using DungeonArchitect;
using DungeonArchitect.Builders.Grid;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// A town's scene, the same layout for every town: Game with its music and sounds, the scene's
    /// asset holders, the camera carrying PlayerInput, the ground, camera volume and map bounds,
    /// the Dungeon's cells, the buildings with their areas, walls, doors and seats, the railroad
    /// and station, the numbered player spawns, a CharacterSpawn per occupation, the HUD
    /// (TownHud) and the manifest's mission with its kill objective ("Flashback" also gets its
    /// Tutorial). The map runs from (0, 0) to (Width, Depth) on the ground plane (x east, z north).
    /// </summary>
    public static class TownScene
    {
        /// <summary>The scene names: the front end's towns.</summary>
        public static readonly string[] Towns = FrontendScene.Towns.Select(town => town.Key).ToArray();

        public const float Width = 64f;
        public const float Depth = 40f;
        const float StreetZ = 20f;
        const float LotWidth = 10f;
        const float LotDepth = 8f;
        const float StationX = 48f;
        const float RailZ = 3f;

        /// <summary>Buildings: north of the street their doors face south, south of it north.</summary>
        static readonly KeyValuePair<Type, Vector2>[] Lots = {
            Lot(typeof(Bank), 4, 24), Lot(typeof(Saloon), 16, 24), Lot(typeof(Hotel), 28, 24), Lot(typeof(Church), 40, 24),
            Lot(typeof(Mercantile), 52, 24), Lot(typeof(Apothecary), 4, 8), Lot(typeof(SheriffsOffice), 16, 8), Lot(typeof(Livery), 28, 8),
        };

        /// <summary>Where each occupation's townsperson stands, and the stops of those who patrol.</summary>
        static readonly Dictionary<string, Vector3[]> Townsfolk = new Dictionary<string, Vector3[]> {
            { "Banker", Points(9, 28) }, { "Bartender", Points(21, 28) }, { "Madame", Points(31, 28) }, { "Heir", Points(35, 30) },
            { "Priest", Points(45, 30) }, { "Merchant", Points(57, 28) }, { "Apothecary", Points(9, 12) },
            { "Sheriff", Points(19, 12, 10, 20, 54, 20) }, { "Deputy", Points(23, 12, 20, 19, 40, 19) },
            { "Marshal", Points(52, 8, 52, 18, 60, 18) }, { "Posse", Points(32, 21, 6, 21, 58, 21) },
            { "Farmer", Points(58, 12) }, { "Miner", Points(3, 37) }, { "Outlaw", Points(33, 12) },
        };

        public static void Build(string town)
        {
            var game = Host.Build.Add<Game>("Game", null);
            Host.Build.Set(game, "m_music", Host.Build.Add<GameMusicController>("Music", game.transform));
            Host.Build.Set(game, "m_sfx", Host.Build.Add<GameSFXController>("SFX", game.transform));
            Transform intro = Host.Build.Object("IntroText", game.transform).transform;
            TownHud.Wire(game, "m_introTextAnchor", intro);
            TownHud.Wire(game, "m_townName", Host.Build.Add<TMPro.TMP_Text>("TownName", intro));
            TownHud.Wire(game, "m_population", Host.Build.Add<TMPro.TMP_Text>("Population", intro));
            BuildAssets();
            Host.Build.Object("EventSystem", null, typeof(EventSystem));
            Host.Build.Object("AstarPath", null, typeof(AstarPath));
            Host.Build.Object("DeveloperMenu", null, typeof(DeveloperMenu));

            Camera camera = BuildCamera();
            BuildGround();
            GridDungeonModel dungeon = Host.Build.Object("Dungeon", null, typeof(Dungeon), typeof(GridDungeonModel)).GetComponent<GridDungeonModel>();
            var areas = Lots.Select(lot => BuildBuilding(lot.Key, lot.Value, dungeon)).ToList();
            BuildRailroad();
            for (int i = 1; i <= Game.MaxPlayerControllers; ++i) {
                var spawn = Host.Build.Add<PlayerSpawn>("PlayerSpawn" + i, null);
                spawn.m_number = i;
                spawn.transform.position = new Vector3(StationX - 6f + 2f * i, 0f, RailZ + 3f);
            }
            Transform folk = Host.Build.Object("Townsfolk", null).transform;
            var spawns = Townsfolk.ToDictionary(pair => pair.Key, pair => NewSpawn(pair.Key, pair.Value, folk));
            Host.Build.Set(areas.OfType<Hotel>().First(), "m_madameSpawn", spawns["Madame"]);

            TownHud.Build(camera);
            BuildMission(Frontend.Manifest.m_mission, spawns, folk);
        }

        /// <summary>The scene-placed holders of colours, sprites, effects and the bullet pool.</summary>
        static void BuildAssets()
        {
            var assets = Host.Build.Object("Assets", null, typeof(SpriteRef), typeof(AreaAssets), typeof(PerkAssets));
            assets.GetComponent<SpriteRef>().m_playerColors = new[] { Color.red, Color.blue, Color.green, Color.yellow };
            var handler = Host.Build.Add<WeaponHandler>("WeaponHandler", null);
            GameObject bullet = Host.Build.Object("Bullet", handler.transform, typeof(Rigidbody), typeof(Projectile));
            bullet.SetActive(false);
            handler.bulletPrefab = bullet;
            handler.intlBullets = 16;
            handler.intlAudio = 8;
            handler.intlOtherFx = 4;
        }

        /// <summary>
        /// The main camera looks straight down at the ground (screen up is north) and carries
        /// PlayerInput, its controller, the LOS mask and the screen effects.
        /// </summary>
        static Camera BuildCamera()
        {
            GameObject go = Host.Build.Object("Camera", null, typeof(Camera), typeof(CameraController), typeof(LOS.LOSMask),
                typeof(PlayerInput), typeof(Desaturate), typeof(CameraFilterPack_TV_Vignetting));
            go.tag = "MainCamera";
            go.transform.position = new Vector3(Width / 2f, 20f, Depth / 2f);
            go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Camera camera = go.GetComponent<Camera>();
            camera.orthographic = true;
            return camera;
        }

        /// <summary>The ground (Ground layer), the camera's bounds and the map bounds that escapes leave.</summary>
        static void BuildGround()
        {
            var center = new Vector3(Width / 2f, 0f, Depth / 2f);
            var ground = Host.Build.Add<BoxCollider>("Ground", null);
            ground.gameObject.layer = Game.GroundLayer;
            ground.transform.position = center + Vector3.down * 0.05f;
            ground.size = new Vector3(Width, 0.1f, Depth);

            var volume = Host.Build.Add<CameraVolume>("CameraVolume", null);
            volume.transform.position = center;
            volume.transform.localScale = new Vector3(Width, 20f, Depth);

            var bounds = Host.Build.Object("MapBounds", null, typeof(MapBounds), typeof(BoxCollider)).GetComponent<BoxCollider>();
            bounds.transform.position = center;
            bounds.size = new Vector3(Width, 4f, Depth);
            bounds.isTrigger = true;
            bounds.GetComponent<Rigidbody>().isKinematic = true;
        }

        /// <summary>
        /// A building on its lot: the area (a kinematic trigger over the lot with its boundary
        /// line), the Dungeon room cell, walls on the obstacle layer with a gap for the door that
        /// faces the street, and seats for the saloon, hotel and church.
        /// </summary>
        static Area BuildBuilding(Type type, Vector2 corner, GridDungeonModel dungeon)
        {
            var area = (Area)Host.Build.Object(type.Name, null, typeof(BoxCollider), typeof(LineRenderer), type).GetComponent(type);
            area.transform.position = new Vector3(corner.x + LotWidth / 2f, 0f, corner.y + LotDepth / 2f);
            var trigger = area.GetComponent<BoxCollider>();
            trigger.size = new Vector3(LotWidth + 1f, 2f, LotDepth + 1f);
            trigger.isTrigger = true;
            area.GetComponent<Rigidbody>().isKinematic = true;
            var boundary = area.GetComponent<LineRenderer>();
            boundary.positionCount = 4;
            for (int i = 0; i < 4; ++i) {
                boundary.SetPosition(i, new Vector3(corner.x + (i == 1 || i == 2 ? LotWidth : 0f), 0f, corner.y + (i >= 2 ? LotDepth : 0f)));
            }
            dungeon.AddCell(CellType.Room, new IntVector((int)corner.x, 0, (int)corner.y), new IntVector((int)LotWidth, 1, (int)LotDepth));

            // Walls, door and seats stand apart from the area's body. Local frame: x along the
            // lot, z toward the street (the door wall); the area's trigger reaches past the walls.
            Transform building = Host.Build.Object(type.Name + "Building", null).transform;
            building.position = area.transform.position;
            float front = corner.y < StreetZ ? LotDepth / 2f : -LotDepth / 2f;
            float back = -front;
            Wall(building, "WallBack", new Vector3(0f, 1f, back), new Vector3(LotWidth, 2f, 0.2f));
            Wall(building, "WallWest", new Vector3(-LotWidth / 2f, 1f, 0f), new Vector3(0.2f, 2f, LotDepth));
            Wall(building, "WallEast", new Vector3(LotWidth / 2f, 1f, 0f), new Vector3(0.2f, 2f, LotDepth));
            Wall(building, "WallFrontWest", new Vector3(-LotWidth * 0.3f, 1f, front), new Vector3(LotWidth * 0.4f, 2f, 0.2f));
            Window(building, type.Name + "Window", new Vector3(LotWidth * 0.3f, 1f, front), LotWidth * 0.4f);
            var door = Host.Build.Object(type.Name + "Door", building, typeof(BoxCollider), typeof(Door)).GetComponent<BoxCollider>();
            door.gameObject.layer = Game.DoorLayer;
            door.transform.localPosition = new Vector3(0f, 1f, front);
            door.size = new Vector3(LotWidth * 0.2f, 2f, 0.2f);
            if (type == typeof(SheriffsOffice)) {
                // The cell's door, locked until the office is secured.
                var jail = Host.Build.Object("JailDoor", building, typeof(BoxCollider), typeof(Door)).GetComponent<BoxCollider>();
                jail.gameObject.layer = Game.DoorLayer;
                jail.transform.localPosition = new Vector3(-2f, 1f, 0f);
                jail.size = door.size;
                Host.Build.Set(jail.GetComponent<Door>(), "m_locked", true);
            }

            int seats = type == typeof(Saloon) || type == typeof(Church) ? 2 : type == typeof(Hotel) ? 1 : 0;
            for (int i = 0; i < seats; ++i) {
                var seat = Host.Build.Add<Seat>(type.Name + "Seat" + i, building);
                seat.transform.localPosition = new Vector3(-2f + 4f * i, 0f, back / 2f);
                seat.transform.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, front));
            }
            return area;
        }

        static void Wall(Transform building, string name, Vector3 position, Vector3 size)
        {
            var wall = Host.Build.Add<BoxCollider>(name, building);
            wall.gameObject.layer = Game.ObstacleLayer;
            wall.transform.localPosition = position;
            wall.size = size;
        }

        /// <summary>
        /// A window in the wall: cover (Cover layer) with its glass (Breakable layer) and a cover
        /// node on each side, the pair a dive goes through.
        /// </summary>
        static void Window(Transform building, string name, Vector3 position, float width)
        {
            var cover = Host.Build.Object(name, building, typeof(BoxCollider), typeof(Cover)).GetComponent<Cover>();
            cover.gameObject.layer = Game.CoverLayer;
            cover.transform.localPosition = position;
            cover.GetComponent<BoxCollider>().size = new Vector3(width, 2f, 0.2f);
            var glass = Host.Build.Object("Glass", cover.transform, typeof(BoxCollider), typeof(Breakable)).GetComponent<Breakable>();
            glass.gameObject.layer = Game.BreakableLayer;
            glass.GetComponent<BoxCollider>().size = new Vector3(width, 2f, 0.1f);
            var nodes = new List<CoverNode>();
            foreach (float side in new[] { -1f, 1f }) {
                var node = Host.Build.Object(side < 0 ? "CoverSouth" : "CoverNorth", cover.transform, typeof(SpriteRenderer), typeof(BoxCollider), typeof(CoverNode)).GetComponent<CoverNode>();
                node.gameObject.layer = Game.ClickableLayer;
                node.transform.localPosition = new Vector3(0f, -1f, 0.6f * side);
                nodes.Add(node);
            }
            Host.Build.Set(cover, "m_coverage", 50);
            Host.Build.Set(cover, "m_nodes", nodes);
            Host.Build.Set(cover, "m_isWindow", true);
            Host.Build.Set(cover, "m_window", glass);
        }

        /// <summary>
        /// The track along the south edge with the train's start off the map to the east (the
        /// westbound train comes in from there), and the station it stops at.
        /// </summary>
        static void BuildRailroad()
        {
            var railroad = Host.Build.Object("Railroad", null, typeof(LineRenderer), typeof(Railroad));
            railroad.transform.position = new Vector3(Width + 24f, 0f, RailZ);
            var track = railroad.GetComponent<LineRenderer>();
            track.positionCount = 2;
            track.SetPosition(0, railroad.transform.position);
            track.SetPosition(1, new Vector3(-24f, 0f, RailZ));
            Host.Build.Add<TrainStation>("TrainStation", null).transform.position = new Vector3(StationX, 0f, RailZ);
        }

        /// <summary>A townsperson of the profile standing at points[0], patrolling the rest (if any).</summary>
        static CharacterSpawn NewSpawn(string profile, Vector3[] points, Transform parent)
        {
            var spawn = Host.Build.Add<CharacterSpawn>(profile, parent);
            spawn.transform.position = points[0];
            Host.Build.Set(spawn, "m_profile", profile);
            TownHud.Wire(spawn, "m_escapePoint", null);
            var stops = new List<Transform>();
            for (int i = 1; i < points.Length; ++i) {
                Transform stop = Host.Build.Object("Stop" + i, spawn.transform).transform;
                stop.position = points[i];
                stops.Add(stop);
            }
            Host.Build.Set(spawn, "m_patrolStops", stops);
            return spawn;
        }

        /// <summary>
        /// The mission the manifest names, with its MissionData and a kill objective: on the
        /// townsperson its first "Kill ..." line names (else the outlaw). "Flashback" hunts the two
        /// Rattle River brothers (the outlaw and a second one held at the sheriff's office) and
        /// gets its Tutorial module.
        /// </summary>
        static void BuildMission(string name, Dictionary<string, CharacterSpawn> spawns, Transform folk)
        {
            MissionData data = Resources.LoadAll<MissionData>(ResourcePath.MISSIONS).First(asset => asset.Name == name);
            var mission = Host.Build.Add<Mission>(name, null);
            Host.Build.Set(mission, "m_data", data);
            var objective = mission.gameObject.AddComponent<ObjectiveKill>();
            string kill = data.Objectives.FirstOrDefault(line => line.StartsWith("Kill")) ?? "Kill the outlaw";
            string target = spawns.Keys.FirstOrDefault(profile => kill.IndexOf(profile, StringComparison.OrdinalIgnoreCase) >= 0) ?? "Outlaw";
            var targets = new List<CharacterSpawn> { spawns[target] };
            Host.Build.Set(objective, "m_description", kill);
            Host.Build.Set(objective, "m_completionText", kill);
            Host.Build.Set(objective, "m_failureText", "The target escaped");

            if (name == "Flashback") {
                targets.Add(NewSpawn("Outlaw", Points(19, 10), folk));
                targets[1].name = "Outlaw Brother";
                var tutorial = Host.Build.Add<Tutorial>("Tutorial", mission.transform);
                Host.Build.Set(tutorial, "m_firstBrotherSpawn", targets[0]);
                Host.Build.Set(tutorial, "m_secondBrotherSpawn", targets[1]);
                Host.Build.Set(tutorial, "m_posseSpawn", spawns["Posse"]);
            }
            Host.Build.Set(objective, "m_targetSpawns", targets);
        }

        static KeyValuePair<Type, Vector2> Lot(Type area, float x, float z)
        {
            return new KeyValuePair<Type, Vector2>(area, new Vector2(x, z));
        }

        /// <summary>Ground points from x, z pairs.</summary>
        static Vector3[] Points(params float[] xz)
        {
            return Enumerable.Range(0, xz.Length / 2).Select(i => new Vector3(xz[2 * i], 0f, xz[2 * i + 1])).ToArray();
        }
    }
}
