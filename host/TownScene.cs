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

        const float Width = 64f;
        const float Depth = 40f;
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

        /// <summary>
        /// Where each occupation's townsperson stands, and the stops of those who patrol. The armed
        /// outlaw waits behind the mercantile, out of the lawmen's sight (they fight on sight); the
        /// deputy, off duty, idles in the saloon.
        /// </summary>
        static readonly Dictionary<string, Vector3[]> Townsfolk = new Dictionary<string, Vector3[]> {
            { "Banker", Points(9, 28) }, { "Bartender", Points(21, 28) }, { "Madame", Points(31, 28) }, { "Heir", Points(35, 30) },
            { "Priest", Points(45, 30) }, { "Merchant", Points(57, 28) }, { "Apothecary", Points(9, 12) },
            { "Sheriff", Points(19, 12, 10, 20, 54, 20) }, { "Deputy", Points(24, 29) },
            { "Marshal", Points(52, 8, 52, 18, 60, 18) }, { "Posse", Points(32, 21, 6, 21, 58, 21) },
            { "Farmer", Points(27, 37) }, { "Miner", Points(60, 15) }, { "Outlaw", Points(61, 37) },
        };

        public static void Build(string town)
        {
            var game = Host.Build.Add<Game>("Game", null);
            Host.Build.Set(game, "m_music", Host.Build.Add<GameMusicController>("Music", game.transform));
            Host.Build.Set(game, "m_sfx", Host.Build.Add<GameSFXController>("SFX", game.transform));
            TownRenown.WireMusic(Host.Build.Get<GameMusicController>(game, "m_music"));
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
            BuildWorks(game);
            for (int i = 1; i <= Game.MaxPlayerControllers; ++i) {
                var spawn = Host.Build.Add<PlayerSpawn>("PlayerSpawn" + i, null);
                spawn.m_number = i;
                spawn.transform.position = new Vector3(StationX - 6f + 2f * i, 0f, RailZ + 3f);
            }
            Transform folk = Host.Build.Object("Townsfolk", null).transform;
            var spawns = Townsfolk.ToDictionary(pair => pair.Key, pair => NewSpawn(pair.Key, pair.Value, folk));
            Host.Build.Set(areas.OfType<Hotel>().First(), "m_madameSpawn", spawns["Madame"]);
            // The deputy goes to look where he hears shots.
            Host.Build.Set(spawns["Deputy"], "m_investigates", true);
            BuildPassengerAndPickup(folk);

            TownHud.Build(camera);
            BuildMission(Frontend.Manifest.m_mission, spawns, areas, folk);
        }

        /// <summary>The scene-placed holders of colours, sprites, effects and the bullet pool.</summary>
        static void BuildAssets()
        {
            var assets = Host.Build.Object("Assets", null, typeof(SpriteRef), typeof(AreaAssets), typeof(PerkAssets));
            assets.GetComponent<SpriteRef>().m_playerColors = new[] { Color.red, Color.blue, Color.green, Color.yellow };
            var effects = assets.GetComponent<PerkAssets>().Effects;
            effects.KnifeThrow = Prefabs.KnifeThrow;
            effects.PocketSand = Prefabs.PocketSand;
            var handler = Host.Build.Add<WeaponHandler>("WeaponHandler", null);
            TownHud.Wire(handler, "bulletPrefab", Prefabs.Bullet);
            TownHud.Wire(handler, "gunshotPrefab", Prefabs.Gunshot);
            TownHud.Wire(handler, "sparksPrefab", Prefabs.Sparks);
            TownHud.Wire(handler, "glassPrefab", Prefabs.Glass);
            TownHud.Wire(handler, "bloodPrefab", Prefabs.Blood);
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

            if (type == typeof(Saloon)) {
                Prop(building, "SaloonBottles", new Vector3(0f, 0.5f, front / 2f));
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

        /// <summary>A prop that shots break (Breakable layer): its sprite swaps to the broken one.</summary>
        static void Prop(Transform building, string name, Vector3 position)
        {
            var prop = Host.Build.Object(name, building, typeof(BoxCollider), typeof(Breakable)).GetComponent<Breakable>();
            prop.gameObject.layer = Game.BreakableLayer;
            prop.transform.localPosition = position;
            prop.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.3f);
            Host.Build.Set(prop, "m_mode", Enum.Parse(typeof(Breakable).GetNestedType("Mode", System.Reflection.BindingFlags.NonPublic), "Swap"));
            Host.Build.Set(prop, "m_brokenSprite", Resources.Load<Sprite>("Graphics/Props/" + name + "Broken"));
            Host.Build.Set(prop, "m_health", 2);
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
            // A bullet's ray steps 0.1 past each surface it meets, so the thin cover stands inside
            // the thicker glass: from either side the ray meets the glass, then the cover.
            cover.GetComponent<BoxCollider>().size = new Vector3(width, 2f, 0.06f);
            var glass = Host.Build.Object("Glass", cover.transform, typeof(BoxCollider), typeof(Breakable)).GetComponent<Breakable>();
            glass.gameObject.layer = Game.BreakableLayer;
            glass.GetComponent<BoxCollider>().size = new Vector3(width, 2f, 0.3f);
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
        /// westbound train comes in from there) pulling a passenger car and a coal car, and the
        /// station it stops at.
        /// </summary>
        static void BuildRailroad()
        {
            var railroad = Host.Build.Object("Railroad", null, typeof(LineRenderer), typeof(Railroad));
            railroad.transform.position = new Vector3(Width + 24f, 0f, RailZ);
            railroad.GetComponent<Railroad>().m_trainCars = new[] { TrainCar.Type.Passenger, TrainCar.Type.Coal };
            var track = railroad.GetComponent<LineRenderer>();
            track.positionCount = 2;
            track.SetPosition(0, railroad.transform.position);
            track.SetPosition(1, new Vector3(-24f, 0f, RailZ));
            Host.Build.Add<TrainStation>("TrainStation", null).transform.position = new Vector3(StationX, 0f, RailZ);
        }

        /// <summary>
        /// The town's works on the Game, in tiles, out of the way of the gang's arrival at the
        /// station (the townsfolk working them would spot it): the farm behind the saloon with its
        /// windpump west of it; the mine in the south-east corner (entrance on its north side) and
        /// the depot below it, beside the track east of the station where the coal cars stop.
        /// </summary>
        static void BuildWorks(Game game)
        {
            Host.Build.Set(game, "m_farm", new Rect(20f, 35f, 6f, 4f));
            Host.Build.Set(game, "m_windpumps", new List<Vector3> { new Vector3(17f, 0f, 37f) });
            Host.Build.Set(game, "m_mine", new Rect(58f, 9f, 5f, 5f));
            Host.Build.Set(game, "m_mineEntrance", new Vector2(60f, 14f));
            Host.Build.Set(game, "m_depot", new Rect(57f, 5f, 4f, 2f));
        }

        /// <summary>
        /// A merchant due on the train (a passenger: the train spawns him at a passenger car when
        /// it stops), and a health pickup on the apothecary's counter.
        /// </summary>
        static void BuildPassengerAndPickup(Transform folk)
        {
            CharacterSpawn passenger = NewSpawn("Merchant", Points(StationX, RailZ), folk);
            passenger.name = "Passenger";
            Host.Build.Set(passenger, "m_trainPassenger", true);
            var health = UnityEngine.Object.Instantiate(Prefabs.MoneyPickup).GetComponent<Pickup>();
            health.name = "Health";
            health.transform.position = new Vector3(12f, 0f, 10f);
            Host.Build.Set(health, "m_reward", Pickup.Reward.Health);
            health.m_amount = 50;
        }

        /// <summary>A townsperson of the profile standing at points[0] facing the street, patrolling the rest (if any).</summary>
        static CharacterSpawn NewSpawn(string profile, Vector3[] points, Transform parent)
        {
            var spawn = Host.Build.Add<CharacterSpawn>(profile, parent);
            spawn.transform.position = points[0];
            spawn.transform.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, StreetZ - points[0].z));
            Host.Build.Set(spawn, "m_profile", profile);
            Host.Build.Set(spawn, "m_weapon", WeaponOf(profile));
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

        /// <summary>The gun a townsperson of the profile carries: lawmen, outlaws and the bartender are armed.</summary>
        static string WeaponOf(string profile)
        {
            switch (profile) {
            case "Sheriff": case "Marshal": return "Rifle";
            case "Deputy": case "Posse": case "Outlaw": return "Revolver";
            case "Bartender": return "Shotgun";
            default: return null;
            }
        }

        /// <summary>
        /// The mission the manifest names, with its MissionData and an objective for each line the
        /// editor gave one (NewObjective; with none, a kill objective on the outlaw), in line
        /// order; the escape stays locked until the first objective is done. "Flashback" hunts the
        /// two Rattle River brothers (the outlaw and a second one held at the sheriff's office),
        /// leaves from the EMBARK area and gets its Tutorial module, with no other townsfolk than
        /// the posse; a prisoner to free waits in the sheriff's office; some missions add their
        /// scripts (MissionScripts).
        /// </summary>
        static void BuildMission(string name, Dictionary<string, CharacterSpawn> spawns, List<Area> areas, Transform folk)
        {
            MissionData data = Resources.LoadAll<MissionData>(ResourcePath.MISSIONS).First(asset => asset.Name == name);
            var mission = Host.Build.Add<Mission>(name, null);
            Host.Build.Set(mission, "m_data", data);
            if (data.Objectives.Any(line => line.Contains("prisoner"))) {
                spawns["Prisoner"] = NewSpawn("Outlaw", Points(19, 10), folk);
                spawns["Prisoner"].name = "Prisoner";
                // Held men are unarmed.
                Host.Build.Set(spawns["Prisoner"], "m_weapon", null);
            }
            var objectives = data.Objectives.Select(line => NewObjective(mission, line, spawns, areas)).Where(o => o != null).ToList();
            if (objectives.Count == 0) {
                objectives.Add(NewObjective(mission, "Kill the outlaw", spawns, areas));
            }
            Objective escape = objectives.Skip(1).FirstOrDefault(o => o is ObjectiveEscape || o is ObjectiveEscapeEx);
            if (escape != null) {
                Host.Build.Set(objectives[0], "m_dependents", new[] { escape });
            }

            if (name == "Flashback") {
                var targets = Host.Build.Get<CharacterSpawn[]>(objectives[0], "m_targetSpawns").ToList();
                targets.Add(NewSpawn("Outlaw", Points(19, 10), folk));
                targets[1].name = "Outlaw Brother";
                Host.Build.Set(targets[1], "m_weapon", null);
                Host.Build.Set(objectives[0], "m_targetSpawns", targets);
                // Its escape leaves from the EMBARK area at the station, where the founder rode in.
                Transform embark = Host.Build.Get<EscapeZone>(escape, "m_escapeZone").transform;
                embark.name = "EMBARK";
                embark.position = new Vector3(StationX, 0f, RailZ + 3f);
                var tutorial = Host.Build.Add<Tutorial>("Tutorial", mission.transform);
                Host.Build.Set(tutorial, "m_firstBrotherSpawn", targets[0]);
                Host.Build.Set(tutorial, "m_secondBrotherSpawn", targets[1]);
                Host.Build.Set(tutorial, "m_posseSpawn", spawns["Posse"]);
                // The flashback's town holds only whom the tutorial speaks of: the brothers and
                // the posse it points out once the first brother is dead.
                foreach (CharacterSpawn other in spawns.Values.Except(new[] { targets[0], spawns["Posse"] })) {
                    other.gameObject.SetActive(false);
                }
            }
            MissionScripts(mission, objectives, spawns, areas);
        }

        /// <summary>
        /// The objective for a line: "Kill the X" (on the townsperson named, else the outlaw),
        /// "Rob ..."/"Steal ..." (the mission's reward in money, robbed from the bank when the line
        /// names it), "Secure the X" (that building), "Free the prisoner" (secure the sheriff's
        /// office; see FreePrisoner), "Keep the X alive"/"Protect the X" (a passive live
        /// objective), "Survive ..."/"Hold ..." (two minutes), "Escape town"/"Reach the edge of
        /// town" (the escape zone at the street's west end, with the one kept alive if any). Other
        /// lines get none.
        /// </summary>
        static Objective NewObjective(Mission mission, string line, Dictionary<string, CharacterSpawn> spawns, List<Area> areas)
        {
            CharacterSpawn named = spawns.Where(pair => line.IndexOf(pair.Key, StringComparison.OrdinalIgnoreCase) >= 0).Select(pair => pair.Value).FirstOrDefault();
            Area building = areas.FirstOrDefault(area => line.IndexOf(area.GetType().Name, StringComparison.OrdinalIgnoreCase) >= 0);
            GameObject go = mission.gameObject;
            Objective objective;
            string failure = line;
            switch (line.Split(' ')[0]) {
            case "Kill":
                objective = go.AddComponent<ObjectiveKill>();
                Host.Build.Set(objective, "m_targetSpawns", new[] { named ?? spawns["Outlaw"] });
                failure = "The target escaped";
                break;
            case "Rob":
            case "Steal":
                objective = go.AddComponent<ObjectiveRob>();
                Host.Build.Set(objective, "m_bank", building as Bank);
                Host.Build.Set(objective, "m_dollars", mission.Data.Rewards.m_money);
                break;
            case "Secure":
            case "Free":
                objective = go.AddComponent<ObjectiveSecure>();
                Host.Build.Set(objective, "m_area", building ?? areas.OfType<SheriffsOffice>().First());
                if (named != null && named.name == "Prisoner") {
                    Host.Build.Set(objective, "m_completionInstructions", new[] { FreePrisoner(named) });
                }
                break;
            case "Keep":
            case "Protect":
                objective = go.AddComponent<ObjectiveLive>();
                Host.Build.Set(objective, "m_vipSpawn", named);
                Host.Build.Set(objective, "m_passive", true);
                failure = "The " + named.name.ToLower() + " died";
                break;
            case "Survive":
            case "Hold":
                objective = go.AddComponent<ObjectiveWait>();
                Host.Build.Set(objective, "m_time", 120f);
                break;
            case "Escape":
            case "Reach":
                if (!line.EndsWith("town")) {
                    return null;
                }
                GameObject zone = GameObject.Find("EscapeZone") ?? NewZone<EscapeZone>("EscapeZone", new Vector3(3f, 0f, StreetZ), new Vector3(6f, 2f, 8f)).gameObject;
                var live = go.GetComponent<ObjectiveLive>();
                objective = live != null ? (Objective)go.AddComponent<ObjectiveEscapeEx>() : go.AddComponent<ObjectiveEscape>();
                Host.Build.Set(objective, "m_escapeZone", zone);
                if (live != null) {
                    Host.Build.Set(objective, "m_escapeeSpawns", new List<CharacterSpawn> { Host.Build.Get<CharacterSpawn>(live, "m_vipSpawn") });
                }
                failure = "Not everyone made it out";
                break;
            default:
                return null;
            }
            Host.Build.Set(objective, "m_description", line);
            Host.Build.Set(objective, "m_completionText", line);
            Host.Build.Set(objective, "m_failureText", failure);
            return objective;
        }

        /// <summary>
        /// The prisoner is friendly from the start; stepping into the cell or securing the office
        /// (whichever comes first: the two share one run-once instruction) hands them to the player
        /// and recruits them into the gang.
        /// </summary>
        static Instruction FreePrisoner(CharacterSpawn prisoner)
        {
            var friendly = prisoner.gameObject.AddComponent<InstructionMakeFriendly>();
            Host.Build.Set(friendly, "m_otherTargetSpawns", new List<CharacterSpawn> { prisoner });
            Host.Build.Set(friendly, "m_executeOnSpawn", true);
            var cell = NewZone<InstructionTrigger>("Cell", prisoner.transform.position, new Vector3(2f, 2f, 2f));
            GameObject release = Host.Build.Object("Release", cell.transform, typeof(InstructionPossess), typeof(InstructionRecruit));
            Host.Build.Set(release.GetComponent<InstructionPossess>(), "m_targetSpawn", prisoner);
            Host.Build.Set(release.GetComponent<InstructionRecruit>(), "m_targetSpawn", prisoner);
            var once = cell.gameObject.AddComponent<InstructionExecuteOnce>();
            Host.Build.Set(once, "m_instructions", release.GetComponents<Instruction>());
            return once;
        }

        /// <summary>
        /// Per-mission scripts: Hostile Takeover gives a minute to take the saloon (the bartender's
        /// kill unlocks after it; losing the saloon later fails); in Dead Or Alive the first member
        /// must outlive the bounty hunter; in Snakehead the apothecary runs for the east edge once
        /// the gang comes near his shop, and his escape fails the mission; in Safe Passage the
        /// merchant puts himself in the gang's hands when it reaches his store; in Surrounded the
        /// posse takes cover as it spawns and closes in after ten seconds; in Early Arrival the red
        /// train is due in thirty seconds.
        /// </summary>
        static void MissionScripts(Mission mission, List<Objective> objectives, Dictionary<string, CharacterSpawn> spawns, List<Area> areas)
        {
            GameObject go = mission.gameObject;
            FailCondition condition = null;
            switch (mission.name) {
            case "Hostile Takeover":
                condition = go.AddComponent<FailConditionObjectiveTimer>();
                Host.Build.Set(condition, "m_objectives", objectives.OfType<ObjectiveSecure>().Cast<Objective>().ToList());
                Host.Build.Set(condition, "m_timeLimit", 60f);
                Host.Build.Set(condition, "m_timerTitle", "Take the saloon");
                Host.Build.Set(condition, "m_failureText", "The saloon held out");
                Host.Build.Set(condition, "m_postTimerFailureText", "The saloon was retaken");
                Host.Build.Set(condition, "m_dependents", objectives.OfType<ObjectiveKill>().ToArray());
                break;
            case "Dead Or Alive":
                condition = go.AddComponent<FailConditionPlayerDied>();
                Host.Build.Set(condition, "m_mustCompleteObjectives", objectives.OfType<ObjectiveKill>().Cast<Objective>().ToList());
                Host.Build.Set(condition, "m_failureText", "The bounty hunter got his man");
                break;
            case "Snakehead":
                var trail = NewZone<EscapeZone>("SmugglersTrail", new Vector3(Width - 2f, 0f, Depth / 2f), new Vector3(4f, 2f, Depth));
                Host.Build.Set(spawns["Apothecary"], "m_escapePoint", trail.transform);
                condition = go.AddComponent<FailConditionTargetEscaped>();
                Host.Build.Set(condition, "m_escapeZone", trail);
                Host.Build.Set(condition, "m_targetSpawns", new List<CharacterSpawn> { spawns["Apothecary"] });
                Host.Build.Set(condition, "m_failureText", "The apothecary got away");
                Area shop = areas.OfType<Apothecary>().First();
                var porch = NewZone<InstructionTrigger>("ApothecaryPorch", shop.transform.position, new Vector3(LotWidth + 6f, 2f, LotDepth + 6f));
                Host.Build.Set(porch.gameObject.AddComponent<InstructionFlee>(), "m_otherTargetSpawns", new List<CharacterSpawn> { spawns["Apothecary"] });
                break;
            case "Safe Passage":
                var store = NewZone<InstructionTrigger>("MerchantsPorch", areas.OfType<Mercantile>().First().transform.position, new Vector3(LotWidth + 6f, 2f, LotDepth + 6f));
                Host.Build.Set(store.gameObject.AddComponent<InstructionPossess>(), "m_targetSpawn", spawns["Merchant"]);
                break;
            case "Surrounded":
                var cover = spawns["Posse"].gameObject.AddComponent<InstructionTakeCover>();
                Host.Build.Set(cover, "m_otherTargetSpawns", new List<CharacterSpawn> { spawns["Posse"] });
                Host.Build.Set(cover, "m_executeOnSpawn", true);
                var timer = Host.Build.Add<InstructionTimer>("PosseClosesIn", mission.transform);
                Host.Build.Set(timer, "m_duration", 10f);
                Host.Build.Set(timer.gameObject.AddComponent<InstructionAssignThreat>(), "m_players", new[] { true, true, true, true });
                Host.Build.Set(timer.GetComponent<InstructionAssignThreat>(), "m_threatLevel", ThreatLevel.Combat);
                Host.Build.Set(timer.gameObject.AddComponent<InstructionDrawWeapon>(), "m_otherTargetSpawns", new List<CharacterSpawn> { spawns["Posse"] });
                break;
            case "Early Arrival":
                var train = go.AddComponent<InstructionScheduleTrain>();
                Host.Build.Set(train, "m_time", 30f);
                Host.Build.Set(train, "m_executeOnSpawn", true);
                break;
            }
        }

        /// <summary>A kinematic trigger box of the size at the position, carrying T.</summary>
        static T NewZone<T>(string name, Vector3 position, Vector3 size) where T : Component
        {
            var zone = Host.Build.Object(name, null, typeof(BoxCollider), typeof(Rigidbody), typeof(T));
            zone.transform.position = position;
            zone.GetComponent<BoxCollider>().size = size;
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.GetComponent<Rigidbody>().isKinematic = true;
            return zone.GetComponent<T>();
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
