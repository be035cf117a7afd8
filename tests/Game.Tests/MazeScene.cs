/*
 * Builds a test copy of the main game scene by creating GameObjects, adding components and filling
 * in the references between them, then steps the engine until MazeGenerator reports FINISH. Build
 * first resets statics left by earlier scenes, sets GameData's zone and level and seeds Random,
 * all before any object exists. The HUD objects sit under a root far from the maze, and the
 * managers, player control and minimap are wired to those HUD children. Child makes every nested
 * object, and Set writes private serialized fields through reflection.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Builds the MainGame scene's objects as the scene holds them (the maze, its managers, the main
    /// camera, the minimap and the HUD root with the joystick, skill button and panels), then lets
    /// MazeGenerator build the current level. With ui set, MainGameUiHandler sits on the HUD root
    /// too; its Start makes the item buttons from the UI/MainGame prefabs.
    /// </summary>
    public class MazeScene
    {
        /// <summary>
        /// Length in seconds of one engine step, used by Build's generation loop and by tests that
        /// step the scene themselves.
        /// </summary>
        public const float Dt = 0.1f;

        // The HUD lives apart from the maze; its camera looks along +z. Half its height is 10 units,
        // so the pad (lower left) is at screen (160, 160).
        public static readonly Vector3 UiOrigin = new Vector3(0, 1000, 0);
        public static readonly Vector2 PadScreen = new Vector2(160, 160);

        /// <summary>
        /// Handles to the built objects, filled in by Build. Ui and BtnBackpack stay null unless
        /// Build runs with ui set.
        /// </summary>
        public MazeGenerator Generator;
        public Ingame.MainGameManager Manager;
        public PlayerControl Control;
        public NGUIINputControl Joystick;
        public MainGameUiHandler Ui;
        public MissionControl Missions;
        public EventControl Events;
        public MazeZoneEnvironmentHandler Zone;
        public MotionManager Motion;
        public MinMapControl Minimap;
        public Camera MainCamera;
        public Camera UiCamera;
        public GameObject UiRoot;
        public GameObject PanelPopup;
        public GameObject PanelItemButton;
        public GameObject PanelCharacterSelect;
        public GameObject BtnBackpack;
        public GameObject Targetpanel;
        public GameObject Desui;
        public GameObject EventRoot;

        /// <summary>
        /// Read through Control on each access, so it returns whatever player PlayerControl holds
        /// at that moment.
        /// </summary>
        public Player Player { get { return Control.mainplayer; } }

        /// <summary>
        /// Sets the level, seeds Random and steps frames until the maze is built.
        /// </summary>
        public static MazeScene Build(int zone = 0, int level = 0, int seed = 1, bool ui = false)
        {
            // Runs first so that values left in statics by an earlier Build cannot carry into this
            // scene.
            ResetStatics();
            GameData.currentZone = zone;
            GameData.currentlv = level;
            // With a fixed seed, the same sequence of Random values follows, so a given seed gives
            // a repeatable scene.
            UnityEngine.Random.seed = seed;

            var s = new MazeScene();

            // HUD root: NGUI camera, panels, skill button, joystick.
            s.UiRoot = new GameObject("UI Root");
            s.UiRoot.transform.position = UiOrigin;
            s.UiRoot.AddComponent<UIRoot>().activeHeight = 640;
            GameObject uicam = Child(s.UiRoot, "Camera");
            uicam.transform.localPosition = new Vector3(0, 0, -10);
            s.UiCamera = uicam.AddComponent<Camera>();
            s.UiCamera.orthographic = true;
            // The camera sits 10 units behind the root and looks along +z, so a half-height of 10
            // shows 10 units above and below UiOrigin; the screen figures in PadScreen's comment
            // rest on this.
            s.UiCamera.orthographicSize = 10;
            uicam.AddComponent<UICamera>();
            s.PanelPopup = Child(s.UiRoot, "panel_popup");
            s.PanelItemButton = Child(s.UiRoot, "panel_itemButton");
            GameObject infoDetail = Child(s.UiRoot, "panel_infoDetail");
            s.PanelCharacterSelect = Child(s.UiRoot, "panel_characterSelect");
            s.EventRoot = Child(s.UiRoot, "panel_event");
            s.Targetpanel = Child(s.UiRoot, "Targetpanel");
            s.Desui = Child(s.UiRoot, "desui");
            // Starts hidden. The same object is handed to MazeGenerator below and, with ui, to
            // MainGameUiHandler.
            s.Desui.SetActive(false);
            s.Desui.AddComponent<BoxCollider>();
            TargetDescription description = s.Desui.AddComponent<TargetDescription>();
            description.title = Child(s.Desui, "title").AddComponent<UILabel>();
            description.content = Child(s.Desui, "content").AddComponent<UILabel>();
            description.tabToContinue = Child(s.Desui, "tabToContinue").AddComponent<UILabel>();
            GameObject minimap = Child(s.UiRoot, "minimap");
            GameObject skill = Child(s.UiRoot, "btnSkill");
            skill.AddComponent<BoxCollider>();
            SkillBtn skillbn = skill.AddComponent<SkillBtn>();
            skillbn.icon = Child(skill, "icon").AddComponent<UISprite>();
            skill.SetActive(false);

            GameObject pad = Child(s.UiRoot, "Joystick");
            // Set before the pad's children are made, because Child copies the parent's layer at
            // creation; this gives pad and knob layer 31 while the other HUD children keep
            // UiRoot's layer.
            pad.layer = 31;
            BoxCollider padArea = pad.AddComponent<BoxCollider>();
            padArea.size = new Vector3(30, 20, 0.1f);
            s.Joystick = pad.AddComponent<NGUIINputControl>();
            s.Joystick.cam = s.UiCamera;
            s.Joystick.contorlpad = Child(pad, "pad");
            // Offsets the pad left of and below the HUD centre, where PadScreen places it.
            s.Joystick.contorlpad.transform.localPosition = new Vector3(-10, -5, 0);
            s.Joystick.contorlbn = Child(pad, "knob");
            s.Joystick.contorlbn.SetActive(false);

            // Main camera, following the player from above and behind.
            var camgo = new GameObject("Main Camera");
            s.MainCamera = camgo.AddComponent<Camera>();
            // A 45 degree downward tilt. Together with camoffset (0, 6, -6), which is 6 up and 6
            // back, the view line points back at the followed point: atan(6/6) = 45 degrees.
            camgo.transform.rotation = Quaternion.Euler(45, 0, 0);

            s.Manager = new GameObject("MainGameManager").AddComponent<Ingame.MainGameManager>();
            s.Motion = new GameObject("MotionManager").AddComponent<MotionManager>();
            s.Missions = new GameObject("MissionControl").AddComponent<MissionControl>();
            s.Missions.Targetpanel = s.Targetpanel;
            s.Events = new GameObject("EventControl").AddComponent<EventControl>();
            s.Events.root = s.EventRoot;

            GameObject env = new GameObject("MazeZoneEnvironmentHandler");
            s.Zone = env.AddComponent<MazeZoneEnvironmentHandler>();
            // The dark mask starts inactive, and the lava prefab comes from Resources at build
            // time.
            s.Zone.darkmask = Child(env, "darkmask");
            s.Zone.darkmask.SetActive(false);
            s.Zone.lava = (GameObject)Resources.Load("prefabs/AE/LavaLiquid");

            GameObject pc = new GameObject("PlayerControl");
            s.Control = pc.AddComponent<PlayerControl>();
            s.Control.mainplayercam = s.MainCamera;
            s.Control.camoffset = new Vector3(0, 6, -6);
            // Starts the camera at the offset from the origin, before any follow update moves it.
            camgo.transform.position = s.Control.camoffset;
            s.Control.playerSkillbn = skillbn;
            s.Control.minmappanel = minimap;
            GameObject icons = Child(pc, "iconpack");
            s.Control.iconpack = icons.AddComponent<PlayerIconpack>();
            s.Control.iconpack.p = icons;
            // Five blank sprites give itemicon an entry for each index from 0 to 4.
            s.Control.iconpack.itemicon = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
            GameObject alarm = Child(icons, "alarm");
            s.Control.AlramIcon = alarm.AddComponent<TweenScale>();
            alarm.SetActive(false);
            s.Control.cooldownbar = new[] { Child(icons, "cooldown0"), Child(icons, "cooldown1") };
            GameObject useItem = new GameObject("EffectUseItem");
            // prefabEffectUseItem is private, so it is written through reflection.
            Set(s.Control, "prefabEffectUseItem", useItem.AddComponent<ParticleSystem>());

            // Without ui, no MainGameUiHandler exists, and Joystick.uiHandler and the coin and
            // level labels are never set.
            if (ui)
            {
                s.Ui = s.UiRoot.AddComponent<MainGameUiHandler>();
                Set(s.Ui, "panel_popup", s.PanelPopup);
                Set(s.Ui, "panel_itemButton", s.PanelItemButton);
                Set(s.Ui, "panel_infoDetail", infoDetail);
                Set(s.Ui, "panel_characterSelect", s.PanelCharacterSelect);
                s.BtnBackpack = Child(s.UiRoot, "btnBackpack");
                s.BtnBackpack.AddComponent<BoxCollider>();
                // Three separate UIButtonMessage components on one button. Each sends its named
                // function to UiRoot, where MainGameUiHandler sits: one on click, one on press and
                // one on release.
                Message(s.BtnBackpack, s.UiRoot, "ButtonHandler", UIButtonMessage.Trigger.OnClick);
                Message(s.BtnBackpack, s.UiRoot, "ButtonPress", UIButtonMessage.Trigger.OnPress);
                Message(s.BtnBackpack, s.UiRoot, "ButtonRelease", UIButtonMessage.Trigger.OnRelease);
                Set(s.Ui, "btnBackpack", s.BtnBackpack);
                s.Ui.coinui = Child(s.UiRoot, "coin");
                Child(s.Ui.coinui, "label").AddComponent<UILabel>();
                s.Ui.lab = Child(s.UiRoot, "level").AddComponent<UILabel>();
                s.Ui.desui = s.Desui;
                s.Joystick.uiHandler = s.Ui;
            }

            // The minimap: its camera looks down on the player; its three stars are dark until won.
            s.Minimap = new GameObject("minmap").AddComponent<MinMapControl>();
            s.Minimap.osize = 3;
            GameObject mapcam = new GameObject("minmapcam");
            // Pitched 90 degrees, so the orthographic minimap camera looks straight down.
            mapcam.transform.rotation = Quaternion.Euler(90, 0, 0);
            s.Minimap.maincam = mapcam.AddComponent<Camera>();
            s.Minimap.maincam.orthographic = true;
            s.Minimap.star = new GameObject[3];
            s.Minimap.starps = new ParticleSystem[3];
            for (int i = 0; i < 3; i++)
            {
                s.Minimap.star[i] = Child(s.Minimap.gameObject, "star" + i);
                s.Minimap.star[i].AddComponent<UISprite>().color = new Color(0, 0, 0, 1);
                s.Minimap.starps[i] = s.Minimap.star[i].AddComponent<ParticleSystem>();
                // Each star is built with its sprite and particle system, then switched off.
                s.Minimap.star[i].SetActive(false);
            }

            // Created after everything else, so when its Awake runs during AddComponent, every
            // other object of the scene already exists.
            s.Generator = new GameObject("MazeGenerator").AddComponent<MazeGenerator>();
            s.Generator.desui = s.Desui;

            // At most 10 steps of Dt. If generation has not finished by then, the scene is
            // returned anyway, and callers can read Generator.state.
            for (int i = 0; i < 10 && s.Generator.state != GENSTATE.FINISH; i++)
            {
                Engine.Step(Dt);
            }
            return s;
        }

        /// <summary>
        /// Game statics a scene of its own would start from.
        /// </summary>
        static void ResetStatics()
        {
            // Statics outlive a scene, so each is set back here: motions are cleared, the joystick
            // flag is turned off, every entry of effetcolddown is zeroed and the four cloud stop
            // flags are cleared.
            MotionManager.Clear();
            NGUIINputControl.showcontrol = false;
            Array.Clear(Equipment.effetcolddown, 0, Equipment.effetcolddown.Length);
            cloud1.stop = false;
            cloud2.stop = false;
            cloud3.stop = false;
            cloud4.stop = false;
        }

        /// <summary>
        /// Parents the new object with zero local position and the parent's current layer. A later
        /// change to the parent's layer does not reach children that already exist.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            go.layer = parent.layer;
            return go;
        }

        /// <summary>
        /// Adds one UIButtonMessage that calls the named function on target when trigger fires. A
        /// button can carry several of these, one per trigger.
        /// </summary>
        static void Message(GameObject button, GameObject target, string function, UIButtonMessage.Trigger trigger)
        {
            UIButtonMessage m = button.AddComponent<UIButtonMessage>();
            m.target = target;
            m.functionName = function;
            m.trigger = trigger;
        }

        // Fields the scene sets that the class keeps private ([SerializeField]).
        static void Set(object target, string field, object value)
        {
            // Looks up only non-public instance fields declared on the target's runtime type. If
            // the name does not match, GetField returns null and the SetValue call throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
