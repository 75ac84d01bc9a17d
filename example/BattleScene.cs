using System.Reflection;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Config;
using ImmortalSword.Battle.Damage;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Player;
using ImmortalSword.Common;
using ImmortalSword.XLua;
using SelmeTix.Unity;
using UnityEngine;
using UnityEngine.U2D;

namespace Example
{
    /// <summary>
    /// Unity's part of the battle: the scene the editor holds and the prefabs of the "battle" bundle, with inspector
    /// values for the 720x1280 portrait screen (7.2 x 12.8 world units, SceneConfig's defaults).
    /// </summary>
    public static class BattleScene
    {
        private const string Bundle = "battle";
        private static readonly int WallLayer = LayerMask.NameToLayer("Wall");
        private static readonly int SwordLayer = LayerMask.NameToLayer("Sword");
        private static readonly int MonsterLayer = LayerMask.NameToLayer("Monster");
        private static readonly int RecycleLayer = LayerMask.NameToLayer("Recycle");

        /// <summary>
        /// Loads the battle scene, then runs frames until BattleSystem.Initial has run and a second more, in which
        /// the factories fill their pools (the lobby's time before the player presses start).
        /// </summary>
        public static void Load()
        {
            Host.LoadScene(Build);
            Host.RunUntil(() => BattleSystem.Args != null, 60);
            Host.Frames(60);
        }

        /// <summary>
        /// What the Lua screen does on entering the battle and on its start button.
        /// </summary>
        public static void StartGame()
        {
            LuaHelper.DoString("CS.ImmortalSword.LuaApi.LuaBattle.UpdateHeroModel() CS.ImmortalSword.LuaApi.LuaBattle.GameStart()");
        }

        public static void Build()
        {
            RegisterPrefabs();
            // The project's layer collision matrix: swords pass through each other.
            Physics2D.IgnoreLayerCollision(SwordLayer, SwordLayer);

            // As in a loaded scene, everything exists before the Initializer wakes (last, below); it keeps the root
            // inactive until the battle arguments are loaded.
            var root = new GameObject("Battle");
            root.SetActive(false);
            var t = root.transform;

            var camera = Node("Main Camera", t);
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            camera.AddComponent<AdaptedCamera>();
            camera.AddComponent<CameraShake>();
            Node("EffectLayer", t).tag = "EffectLayer";

            // Side walls just outside the screen's edges, the recycle zone along its bottom.
            Adapt(Box(Node("LeftWall", t, WallLayer), new Vector2(1, 14.8f)), new Vector2(0, 0.5f), new Vector2(-0.5f, 0));
            Adapt(Box(Node("RightWall", t, WallLayer), new Vector2(1, 14.8f)), new Vector2(1, 0.5f), new Vector2(0.5f, 0));
            Adapt(Box(Node("Recycle", t, RecycleLayer), new Vector2(8, 1)), new Vector2(0.5f, 0), new Vector2(0, -0.3f));
            // The plane touches are cast on (3D, for Physics.Raycast).
            Node("TouchPlane", t, WallLayer).AddComponent<BoxCollider>().size = new Vector3(7.2f, 12.8f, 0.1f);

            var cluster = Node("FactoryCluster", t);
            var monster = Add<MonsterFactory>(Node("MonsterFactory", cluster.transform), ("smallPreheat", 2), ("bigPreheat", 1),
                ("buffPreheat", 2), ("randomShapes", new[] { ShapeType.Circle, ShapeType.Square, ShapeType.Triangle, ShapeType.Pentagon, ShapeType.Hexagon }));
            var sword = Node("SwordFactory", cluster.transform).AddComponent<SwordFactory>();
            var damage = Node("DamageFactory", cluster.transform).AddComponent<DamageFactory>();
            Add<FactoryCluster>(cluster, ("monster", monster), ("sword", sword), ("damage", damage));

            // The top wall: MonsterLegion places it under the spawn line at the board's left edge and makes it half a
            // cell tall; its collider rests on the spawn line (1.25 cells up), so the empty spawn line the mirror copies
            // leave from is in play.
            var legion = Node("MonsterLegion", t);
            var topWall = Box(Node("TopWall", legion.transform, WallLayer), new Vector2(7.2f, 1));
            topWall.offset = new Vector2(3.575f, 1.1875f);
            Add<MonsterLegion>(legion, ("fixedNode", Node("Fixed", legion.transform).transform),
                ("movableNode", Node("Movable", legion.transform).transform), ("topWall", topWall));

            // The swords circle in the screen plane: the sword root's forward is up, towards the monsters.
            var hero = Node("Immortal", t);
            var swordRoot = Node("Swords", hero.transform).transform;
            swordRoot.localRotation = Quaternion.Euler(-90, 0, 0);
            Add<Immortal>(hero, ("modelRoot", Node("Model", hero.transform).transform), ("swordRoot", swordRoot),
                ("initSwordSlot", Node("InitSlot", swordRoot).transform));

            var controller = Node("Controller", t);
            var line = Node("AimLine", controller.transform).AddComponent<LineRenderer>();
            line.sharedMaterial = new Material(Shader.Find("AimLine"));
            Add<Controller>(controller, ("line", line), ("maxLines", 4), ("initReflectTimes", 2), ("lineTile", 2f),
                ("maxReflectLength", 4f), ("maxEmitAngle", 70f), ("fineAimAngle", 10f));

            var season = Node("Season", t);
            season.AddComponent<Animator>();
            var seasons = season.AddComponent<SeasonController>();
            seasons.backSeasonRenderer = Node("Back", season.transform).AddComponent<SpriteRenderer>();
            seasons.foreSeasonRenderer = Node("Fore", season.transform).AddComponent<SpriteRenderer>();
            Node("TimeController", t).AddComponent<TimeController>();
            root.AddComponent<Initializer>();
            root.SetActive(true);
        }

        private static void RegisterPrefabs()
        {
            var args = Host.NewPrefab("BattleArgs").AddComponent<BattleArgs>();
            var dissolve = new Material(Shader.Find("Dissolve"));
            // A pulse: out and back over the tween.
            var pulse = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            args.scene = new SceneConfig();
            // A returning sword turns fast enough to reach its slot on the ring (0.8), and a copy the ring's centre,
            // rather than circle it: at its slowest it turns on a radius of 5 / 20pi = 0.08, within the 0.1 of arrival.
            args.sword = new SwordConfig { recycleAngleSpeed = 3600, recycleMinSpeed = 5 };
            args.immortal = new ImmortalConfig();
            // The legion's round event (features counting rounds) comes at each round start and, in a round that drags
            // on, every 30 s.
            args.monster = new MonsterConfig
            {
                roundInterval = 30, scaleCurve = pulse, hurtCurve = pulse, iconDissolveMat = dissolve,
                borderDissolveMat = dissolve
            };
            Register("BattleArgs", args);
            AssetBundle.Register(Bundle, "MonsterAtlas", new SpriteAtlas());
            Register("Monster/Small", MonsterPrefab("Small"));
            Register("Monster/Big", MonsterPrefab("Big"));
            Register("Monster/Boss", MonsterPrefab("Boss", true));
            // A prop: a trigger the swords fly through.
            var prop = Host.NewPrefab("Buff");
            prop.layer = LayerMask.NameToLayer("Prop");
            prop.AddComponent<Animator>();
            var trigger = prop.AddComponent<CircleCollider2D>();
            trigger.radius = 0.45f;
            trigger.isTrigger = true;
            Register("Monster/Buff", Add<PropUnit>(prop, ("sprIcon", Node("Icon", prop.transform).AddComponent<SpriteRenderer>())));

            var feature = Host.NewPrefab("FeatureView");
            var round = Node("Round", feature.transform);
            Register("FeatureView", Add<FeatureView>(feature, ("scaleIncr", 0.2f), ("roundNode", round),
                ("sprIcon", Node("Icon", feature.transform).AddComponent<SpriteRenderer>()), ("txtRound", round.AddComponent<TextMesh>())));
            Register("SelectableMark", Host.NewPrefab("SelectableMark"));
            foreach (ShapeType shape in System.Enum.GetValues(typeof(ShapeType)))
            {
                Register("Border/" + shape, BorderPrefab(shape));
            }

            Register("Hero/Hero01", Host.NewPrefab("Hero01").AddComponent<Animator>());
            Register("Hero/Hero02", Host.NewPrefab("Hero02").AddComponent<Animator>());
            Register("Sword/Sword01", SwordPrefab("Sword01"));
            Register("Sword/Sword02", SwordPrefab("Sword02"));
            foreach (var name in new[] { "spring", "summer", "autumn", "winter", "night" })
            {
                var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                AssetBundle.Register(Bundle, "Season/" + name, sprite);
            }

            Register("Effect/hit", Host.NewPrefab("hit"));
            Register("Effect/dead", Host.NewPrefab("dead"));
            Register("Effect/smoke", Host.NewPrefab("smoke"));
            Register("Effect/season", Host.NewPrefab("season"));
            // Missing art: every other effect is a blank placeholder.
            foreach (var name in new[] { "chain", "column", "line", "xlight", "rune", "runehit", "web", "wind", "light", "coin",
                "darkcloud", "reinforce", "tornado", "shield", "freeze", "seal", "summon", "revivelight", "revive", "devour",
                "buffdevour", "move", "suck", "alpha", "seckill", "treatline", "heal" })
            {
                Register("Effect/" + name, Host.NewPrefab(name));
            }

            // Missing audio: every sound and music of the sound table is a blank placeholder clip.
            foreach (var path in new[] { "Sound/victory", "Sound/defeat", "Sound/sword_hit", "Sound/sword_defense_hit",
                "Sound/sword_weakness_hit", "Sound/death", "Sound/devour", "Sound/lightning_hit", "Sound/fire_trigger",
                "Sound/tornado_trigger", "Sound/recycle_sword", "Sound/recycle_swords", "Sound/sword_emit", "Sound/mirror_hit",
                "Sound/chain_hit", "Sound/fatal_hit", "Sound/frozen", "Sound/fast_move", "Sound/recovery", "Sound/advance",
                "Music/battle" })
            {
                Register(path, AudioClip.Create(path.Substring(path.IndexOf('/') + 1), 44100, 1, 44100, false));
            }
        }

        // A boss keeps one unturned square border, along which its weak point moves; the others get random turned ones.
        private static MonsterUnit MonsterPrefab(string name, bool boss = false)
        {
            var go = Host.NewPrefab(name);
            var t = go.transform;
            var view = Node("View", t);
            var hp = Node("Hp", t);
            var number = Node("Number", hp.transform).AddComponent<ScrollNumber>();
            var redPacket = Node("RedPacket", t);
            redPacket.SetActive(false);
            return Add<MonsterUnit>(go, ("sprIcon", Node("Icon", view.transform).AddComponent<SpriteRenderer>()),
                ("anim", go.AddComponent<Animator>()), ("sprTopIcon", Node("TopIcon", view.transform).AddComponent<SpriteRenderer>()),
                ("viewNode", view.transform), ("borderNode", Node("Border", t).transform), ("hpNode", hp.transform),
                ("hpView", Add<HpView>(hp, ("hpNumber", number))), ("redPacketNode", redPacket),
                ("randomShape", !boss), ("specifyShape", ShapeType.Square));
        }

        // A cell is 1.1 x 0.95: a circle of radius 0.45 or a square of 0.8 (polygons stand in as circles).
        // The weak spot and the shield's opening: 45 degrees either side of the view's up.
        private static Border BorderPrefab(ShapeType shape)
        {
            var go = Host.NewPrefab(shape.ToString());
            go.layer = MonsterLayer;
            if (shape == ShapeType.Square)
            {
                Box(go, new Vector2(0.8f, 0.8f));
            }
            else
            {
                go.AddComponent<CircleCollider2D>().radius = 0.45f;
            }

            var view = Node("View", go.transform);
            GameObject Part(string name) => Node(name, view.transform, 0, true);
            return Add<Border>(go, ("shapeType", shape), ("viewNode", view.transform), ("sprIcons", view.AddComponent<SpriteCluster>()),
                ("normalNode", Part("Normal")), ("weakNode", Part("Weak")), ("shieldNode", Part("Shield")),
                ("weakMask", Part("WeakMask")), ("hole", new Vector2(-45, 45)));
        }

        private static Sword SwordPrefab(string name)
        {
            var go = Host.NewPrefab(name);
            go.layer = SwordLayer;
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>();
            var model = Node("Model", go.transform);
            model.AddComponent<Animator>();
            return Add<Sword>(go, ("modelTrans", model.transform), ("trail1", Node("Trail1", go.transform).AddComponent<TrailRenderer>()),
                ("trail2", Node("Trail2", go.transform).AddComponent<TrailRenderer>()));
        }

        private static void Register(string name, Object asset)
        {
            AssetBundle.Register(Bundle, name, asset is Component c ? c.gameObject : asset);
        }

        private static GameObject Node(string name, Transform parent, int layer = 0, bool sprite = false)
        {
            var go = new GameObject(name) { layer = layer };
            go.transform.SetParent(parent, false);
            if (sprite)
            {
                go.AddComponent<SpriteRenderer>();
            }

            return go;
        }

        private static BoxCollider2D Box(GameObject go, Vector2 size)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            return box;
        }

        private static void Adapt(BoxCollider2D box, Vector2 anchor, Vector2 offset)
        {
            Add<SceneAdapt>(box.gameObject, ("anchor", anchor), ("offset", offset));
        }

        /// <summary>
        /// Adds a script and sets its serialized fields by name, as the inspector does (before it wakes).
        /// </summary>
        private static T Add<T>(GameObject go, params (string name, object value)[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            foreach (var (name, value) in fields)
            {
                FieldInfo field = null;
                for (var type = typeof(T); field == null; type = type.BaseType)
                {
                    field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }

                field.SetValue(component, value);
            }

            return component;
        }
    }
}
