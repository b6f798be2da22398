using System.Collections.Generic;
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    /// <summary>The games made of level prefabs that a manager instantiates.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// A cutting level (an asset): points joined both ways by roads named road_XY, the
        /// lumberjack on point A and the trees. roads: pairs of point names.
        /// </summary>
        static CuttingTrees CuttingLevel(string name, Dictionary<string, Vector2> points, string[] roads, string[] trees)
        {
            var level = Obj(name, sprite: false);
            var game = level.AddComponent<CuttingTrees>();
            var controllers = points.ToDictionary(p => p.Key, p =>
            {
                var point = Obj("point_" + p.Key, p.Value.x, p.Value.y, level.transform).AddComponent<RoadPointController>();
                point.connectedPoints = new List<RoadPointController>();
                return point;
            });
            game.roads = roads.Select(r =>
            {
                RoadPointController from = controllers[r[0].ToString()], to = controllers[r[1].ToString()];
                from.connectedPoints.Add(to);
                to.connectedPoints.Add(from);
                var middle = (from.transform.position + to.transform.position) * 0.5f;
                var road = Obj("road_" + r, middle.x, middle.y, level.transform, collider: true);
                road.AddComponent<RoadController>().pointsToConnect = new[] { from, to };
                return road;
            }).ToArray();
            game.roadpoints = controllers.Values.ToArray();
            game.trees = trees.Select(t => controllers[t]).ToArray();
            foreach (var tree in game.trees) tree.gameObject.AddComponent<SpriteRenderer>();
            var lumberjack = Obj("lumberjack", points["A"].x, points["A"].y, level.transform);
            var animator = lumberjack.AddComponent<Animator>();
            animator.AddState("hera_walking", 1);
            animator.AddState("hera_idle", 1);
            game.lumberjackTransform = lumberjack.transform;
            game.lumberjackRenderer = lumberjack.GetComponent<SpriteRenderer>();
            game.lumberjackCurrentPoint = controllers["A"];
            Engine.MarkAsset(level);
            return game;
        }

        /// <summary>
        /// Two levels. 1: the lumberjack on A, paths A-B-T and A-C-T to the tree T and a dead end
        /// A-D. 2: a single road from A to the tree T.
        /// </summary>
        static void CuttingTrees()
        {
            var manager = Obj("CuttingTreesLevelManager", sprite: false).AddComponent<CuttingTreesLevelManager>();
            var stars = Effect("stars");
            manager.levels = new[]
            {
                CuttingLevel("level_1", new Dictionary<string, Vector2> { ["A"] = new Vector2(-4, 0), ["B"] = new Vector2(0, 1.5f), ["C"] = new Vector2(0, -1.5f), ["D"] = new Vector2(-4, 3), ["T"] = new Vector2(4, 0) },
                    new[] { "AB", "AC", "AD", "BT", "CT" }, new[] { "T" }),
                CuttingLevel("level_2", new Dictionary<string, Vector2> { ["A"] = new Vector2(-3, 0), ["T"] = new Vector2(3, 0) }, new[] { "AT" }, new[] { "T" }),
            };
            foreach (var level in manager.levels) level.goodEffectPrefab = stars;
            manager.reloadBtn = Obj("reloadBtn", 7.5f, 4, collider: true);
            manager.BadFx = Clip("bad");
            manager.GoodFX = Clip("good");
            manager.clickFX = Clip("click");
            manager.lifeHUD = Lives(3);
        }

        /// <summary>
        /// A trap level (an asset): a 5 x 5 hex grid (odd rows half a cell to the right, rows 0.87
        /// apart) of cells Cell_ROW_COLUMN, blocked (frame 0) but for the open ones; the mouse on
        /// the open cell Cell_2_2.
        /// </summary>
        static TrapTheMouse TrapLevel(string name, string[] open, ParticleSystemCleaner good, ParticleSystemCleaner poof)
        {
            var level = Obj(name, sprite: false);
            var game = level.AddComponent<TrapTheMouse>();
            game.grid = Enumerable.Range(0, 5).Select(row => new MultiDimensionalSpriteArray
            {
                elements = Enumerable.Range(0, 5).Select(column =>
                {
                    string cell = "Cell_" + row + "_" + column;
                    var sequence = Seq(cell, -2 + column + (row % 2) * 0.5f, 1.74f - 0.87f * row, level.transform, true,
                        new[] { cell + "_blocked", cell + "_grass", cell + "_flowers" }, null, open.Contains(cell) ? 1 : 0);
                    sequence.gameObject.AddComponent<CellController>();
                    return sequence;
                }).ToArray(),
            }).ToArray();
            var start = game.grid[2][2].transform;
            var hera = Obj("hera", start.position.x, start.position.y, start, sprite: false);
            Obj("hera_idle", start.position.x, start.position.y, hera.transform);
            Seq("hera_body", start.position.x, start.position.y, hera.transform, false, "hera_escaping", "hera_trapped");
            game.hera = hera.transform;
            game.moveAnim = hera.AddComponent<Animator>();
            game.moveAnim.AddState("move", 0.5f);
            game.goodEffectPrefab = good;
            game.poofEffectPrefab = poof;
            Engine.MarkAsset(level);
            return game;
        }

        /// <summary>Two levels, both with the middle row open (its ends on the border) and the mouse in the middle.</summary>
        static void TrapTheMouse()
        {
            var manager = Obj("TrapTheMouseLevelManager", sprite: false).AddComponent<TrapTheMouseLevelManager>();
            ParticleSystemCleaner good = Effect("good_effect"), poof = Effect("poof_effect");
            var open = Names("Cell_2_", 5, 0);
            manager.levels = new[] { TrapLevel("trap_level_1", open, good, poof), TrapLevel("trap_level_2", open, good, poof) };
            manager.blackScreen = Screen("blackScreen", new Color(0, 0, 0, 0));
            manager.clickFX = Clip("click");
            manager.GorilaGoodFX = Clip("gorilla_good");
            manager.GorilaBadFX = Clip("gorilla_bad");
            manager.lifeHud = Lives(3);
        }
    }
}
