using System.Collections.Generic;
using System.Linq;
using Boomtown;
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>The money a character drops on death (Character.m_moneyPickup).</summary>
        public static GameObject MoneyPickup;

        static readonly Vector3 CarSize = new Vector3(3f, 1f, 1.5f);

        /// <summary>The money pickup, the windpump (UsablePrefabs.m_windPump) and the train.</summary>
        static void BuildWorld()
        {
            // A trigger with its own kinematic body, so it meets the characters' bodies.
            MoneyPickup = Node("Money", null, typeof(SphereCollider), typeof(Rigidbody), typeof(Pickup));
            MoneyPickup.GetComponent<SphereCollider>().isTrigger = true;
            Kinematic(MoneyPickup);
            var pickup = MoneyPickup.GetComponent<Pickup>();
            Wire(pickup, "m_renderer", Node("Sprite", MoneyPickup.transform, typeof(SpriteRenderer)));
            Build.Set(pickup, "m_reward", Pickup.Reward.Money);
            Resources.Register("Prefabs/Pickups/Money", MoneyPickup);

            GameObject pump = Node("Windpump", null, typeof(Windpump));
            GameObject use = Node("Use Point", pump.transform);
            use.transform.localPosition = new Vector3(0f, 0f, -1f);
            Wire(pump.GetComponent<Windpump>(), "m_usePoint", use.transform);
            Resources.Register(ResourcePath.OBJECTS + "/Windpump", pump);

            // The engine copies one car prefab per type and colours the engine and passenger cars.
            var cars = new List<TrainCar> { Car<PassengerCar>("Passenger"), Car<CoalCar>("Coal"), Car<SupplyCar>("Supply") };
            GameObject engine = Node("Train", null, typeof(Train));
            var train = engine.GetComponent<Train>();
            Wire(train, "m_renderer", Node("Engine", engine.transform, typeof(SpriteRenderer)));
            Build.Set(train, "m_length", 4);
            Build.Set(train, "m_carPrefabs", cars);
            Build.Set(train, "m_assets", new List<TrainAssets> {
                new TrainAssets { m_color = TrainColor.Red, m_engine = Art("Graphics/Train/Red/Engine"), m_passenger = Art("Graphics/Train/Red/Passenger") },
            });
            Resources.Register("Prefabs/Train/Train", engine);
        }

        /// <summary>
        /// A car, centred on its pivot: the kill box over the track (a trigger on the car's kinematic body), its
        /// sprite, the seat passengers step off at (beside the track), the bounds tagged for
        /// pathing when stopped, the blocker (No Pathing), and a sight checkpoint at each end.
        /// </summary>
        static TrainCar Car<T>(string name) where T : TrainCar
        {
            GameObject go = Node(name + " Car", null, typeof(BoxCollider), typeof(Rigidbody), typeof(T));
            Transform t = go.transform;
            Kinematic(go);
            var kill = go.GetComponent<BoxCollider>();
            kill.isTrigger = true;
            kill.center = new Vector3(0f, 0.5f, 0f);
            // Only the track itself kills: a rider placed half a unit off the centre line (the
            // tutorial's) stays outside.
            kill.size = new Vector3(CarSize.x, 2f, 0.8f);
            var car = go.GetComponent<T>();
            Build.Set(car, "m_length", 3);
            Wire(car, "m_renderer", Node("Sprite", t, typeof(SpriteRenderer)));
            GameObject load = Node("Load", t);
            load.transform.localPosition = new Vector3(0f, 0f, -(CarSize.z * 0.5f + 0.5f));
            Wire(car, "m_loadTransform", load.transform);
            GameObject path = Node("Path", t, typeof(BoxCollider));
            path.GetComponent<BoxCollider>().size = CarSize;
            path.GetComponent<BoxCollider>().enabled = false;
            Wire(car, "m_pathCollision", path);
            GameObject blocker = Node("Blocker", t, typeof(BoxCollider));
            blocker.layer = Game.NoPathingLayer;
            blocker.GetComponent<BoxCollider>().size = CarSize;
            Wire(car, "m_blocker", blocker);
            Wire(car, "m_body", go);
            var checkpoints = new[] { -1f, 1f }.Select(side => {
                Transform point = Node(side < 0f ? "LOS West" : "LOS East", t).transform;
                point.localPosition = new Vector3(side * CarSize.x * 0.5f, 0f, 0f);
                return point;
            }).ToList();
            Build.Set(car, "m_losCheckpoints", checkpoints);
            Resources.Register("Prefabs/Train/Cars/" + name, go);
            return car;
        }
    }
}
