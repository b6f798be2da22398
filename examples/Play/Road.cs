using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    public static partial class Scenes
    {
        static readonly (string kind, string[] looks)[] vehicleKinds =
        {
            ("car", new[] { "car_red", "car_blue" }), ("truck", new[] { "truck_green", "truck_white" }),
            ("van", new[] { "van_yellow", "van_grey" }), ("jeep", new[] { "jeep_brown", "jeep_black" }), ("bus", new[] { "bus" }),
        };

        /// <summary>
        /// A vehicle prefab (an asset): a sequence over the vehicle kinds, each a Vehicle with its
        /// looks (clips named alike), its drivers (0: the monkey), a hit collider and a mouse collider
        /// (on the driver), 3 wide.
        /// </summary>
        static ObjectSequence VehiclePrefab(string name, bool leftRight, float x, float y)
        {
            var prefab = Seq(name, x, y, null, false, vehicleKinds.Select(k => k.kind).ToArray(), kind =>
            {
                var looks = vehicleKinds.First(k => k.kind == kind.name).looks;
                Frames(kind, looks);
                var vehicle = kind.AddComponent<Vehicle>();
                vehicle.vehiclesFx = Clips(looks);
                vehicle.personaje = Seq("driver", x, y + 0.3f, kind.transform, false, "monkey", "driver_1", "driver_2");
                vehicle.hitCollider = Obj("hit", x, y, kind.transform, sprite: false).AddComponent<BoxCollider2D>();
                // The mouse collider sits on the driver, apart from the hit collider by more than a
                // character's height, so that one hit is one touch.
                vehicle.mouseCollider = Obj("mouse", x, y + 1, kind.transform, sprite: false).AddComponent<BoxCollider2D>();
                ((BoxCollider2D)vehicle.hitCollider).size = new Vector2(3, 0.8f);
                ((BoxCollider2D)vehicle.mouseCollider).size = new Vector2(3, 0.5f);
                vehicle.leftRight = leftRight;
                vehicle.moveDuration = 20;
                vehicle.distance = 35;
            });
            foreach (var kind in prefab.children) kind.GetComponent<Vehicle>().parentObjectSequence = prefab;
            Engine.MarkAsset(prefab.gameObject);
            return prefab;
        }

        /// <summary>
        /// Road 1 (left to right, y -1.75) and road 2 above it (right to left, y 2.75); the queues
        /// wait off screen at each road's entrance; three characters on the lower pavement walk up
        /// 4.5 units a crossing.
        /// </summary>
        static void CrossTheRoad()
        {
            var game = Obj("CrossTheRoad", sprite: false).AddComponent<global::CrossTheRoad>();
            game.vehicleLeftRightPrefab = VehiclePrefab("vehicleLeftRight", true, -12, -1.75f);
            game.vehicleRightLeftPrefab = VehiclePrefab("vehicleRightLeft", false, 12, 2.75f);
            foreach (var (name, x, y) in new[] { ("entrance_left", -12f, -1.75f), ("entrance_right", 12f, 2.75f) })
            {
                var entrance = Obj(name, x, y, sprite: false, collider: true);
                entrance.GetComponent<BoxCollider2D>().isTrigger = true;
                entrance.AddComponent<EntranceChecker>().eCollider = entrance.GetComponent<BoxCollider2D>();
            }
            var walking = new[] { ("tarzan", "walking_tarzan", "tarzan_idle"), ("bondarel", "walking_bondarel", "idle_bondarel"), ("mititica", "walking_mititica", "mititica_idle") };
            game.characters = walking.Select((c, i) =>
            {
                var character = Obj(c.Item1, -3 + 3 * i, -4);
                var animator = character.AddComponent<Animator>();
                animator.AddState(c.Item2, 1);
                animator.AddState(c.Item3, 1);
                var collider = character.AddComponent<BoxCollider2D>();
                collider.size = new Vector2(0.8f, 0.3f);
                collider.isTrigger = true;
                return character.GetComponent<SpriteRenderer>();
            }).ToArray();
            game.upButton = Obj("upButton", 7.5f, -4, collider: true);
            game.goodFx = Clip("good");
            game.badFx = Clip("bad");
            game.clickFx = Clip("click");
            game.ToonPoofFX = Effect("ToonPoofFX");
            game.monkeyProcRate = 0.25f;
            game.lifeHud = Lives(3);
        }
    }
}
