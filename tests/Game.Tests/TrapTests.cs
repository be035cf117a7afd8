/*
 * Trap, floor, equipment, state-effect and zone behaviour are checked here: each case builds the
 * MainGame scene on an open Level1 through Danger, sets obstacles into grid cells, moves the
 * player by placing it or holding keys, steps the engine frame by frame, and asserts on shields,
 * effects, positions and the generator's trap list. Danger writes onto the Level1 prefab's
 * MazeInfo and resets the static rush cooldowns before MazeScene.Build, so OpenMaze must run
 * before Place, Cell or Put, which all go through MazeGenerator.instance. Every case ends by
 * asserting that Engine.Errors stayed empty.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using EFFECTTYPE = StateEffect.EFFECTTYPE;

namespace Game.Tests
{
    /// <summary>
    /// Shared steps of the trap, monster, boss and skill tests: Level1 laid out open (only the border
    /// walls) so a test knows where every wall stands, obstacles set into a cell through MazeGrid's own
    /// placement, and the player walked with the keys.
    /// </summary>
    static class Danger
    {
        /// <summary>
        /// Each get loads the prefab again and returns its MazeInfo; OpenMaze and the Zones case
        /// write their settings onto this component before the scene is built from it.
        /// </summary>
        public static MazeInfo Level1
        {
            get { return ((GameObject)Resources.Load("prefabs/Level/Level1")).GetComponent<MazeInfo>(); }
        }

        /// <summary>
        /// Builds the MainGame scene on an open Level1 without chests; extra obstacles of the level's
        /// own trap setting are laid by MazeGenerator.
        /// </summary>
        public static MazeScene OpenMaze(MAZEZONE zone = MAZEZONE.PLAIN, params string[] trapsetting)
        {
            // The rush cooldowns are shared by every player of a class.
            foreach (System.Type t in new[] { typeof(Player005A), typeof(Player007A), typeof(Player008A) })
            {
                // The field is private and static, so reflection sets it to 0 on each of the three
                // classes; without this a rush used in an earlier case could leave the skill still
                // cooling in the next one.
                t.GetField("cooldowncount", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
            }
            MazeInfo info = Level1;
            // The maze is read from mazedata rather than generated, which is what lets the cases
            // address cells by fixed coordinates.
            info.LoadformString = true;
            info.mazedata = "0";
            info.zone = zone;
            // Zeroing the weight of every reward setting under the level is what keeps chests out
            // of the maze.
            foreach (MazeRewardSetting r in info.GetComponentsInChildren<MazeRewardSetting>())
            {
                r.dropweight = 0;
            }
            // Each path adds one more MazeTrapSetting with number 1, so the generator lays exactly
            // one obstacle of that prefab at a cell of its own choosing; the cases then find it
            // through traplist.
            foreach (string path in trapsetting)
            {
                MazeTrapSetting ts = info.gameObject.AddComponent<MazeTrapSetting>();
                ts.trapobject = (GameObject)Resources.Load(path);
                ts.number = 1;
            }
            // The UI is built because later cases click the skill button, read HUD bars and click
            // through event popups.
            return MazeScene.Build(ui: true);
        }

        /// <summary>
        /// A new obstacle from its prefab set into cell (x, y) facing dir, in slot sub.
        /// </summary>
        public static T Place<T>(string prefab, int x, int y, WALLDIRECTION dir = WALLDIRECTION.NONE, int sub = 0) where T : MazeObstacle
        {
            // The clone goes through the cell's own SetTrap, so it is positioned and listed as
            // generator placement would do it; the cases later check traplist membership of
            // obstacles placed this way.
            T mo = ((GameObject)Object.Instantiate(Resources.Load(prefab))).GetComponent<T>();
            MazeGenerator.instance.GetGrid(x, y).SetTrap(mo, dir, sub);
            return mo;
        }

        public static Vector3 Cell(int x, int y)
        {
            // Put keeps only x and z of this position, so the cell's own height never matters.
            return MazeGenerator.instance.GetGrid(x, y).transform.position;
        }

        /// <summary>
        /// Sets the player down at pos, standing still unless running is kept (the player slides on
        /// after a key is let go).
        /// </summary>
        public static void Put(MazeScene s, Vector3 pos, bool running = false)
        {
            // y is forced to 0 so the player stands on the floor whatever height the given
            // position has.
            s.Player.transform.position = new Vector3(pos.x, 0f, pos.z);
            if (!running)
            {
                // Without this the player would keep any slide from earlier movement into the new
                // spot.
                s.Player.StopScratch();
            }
        }

        /// <summary>
        /// Holds a walking key (W +z, S -z, A -x, D +x) for n frames.
        /// </summary>
        public static void Walk(KeyCode key, int n)
        {
            // No frame runs after the release, so any slide after letting go happens only in the
            // caller's next Frames call.
            Input.SetKey(key, true);
            Frames(n);
            Input.SetKey(key, false);
        }

        /// <summary>
        /// Shields from the shield item, each taking one hit.
        /// </summary>
        public static void Shields(int n)
        {
            for (int i = 0; i < n; i++)
            {
                // Each use adds one DEFENCE effect, which ShieldsLeft counts: Shields(3) followed
                // by one spike hit leaves 2.
                PlayerControl.instance.useItem(Constant.ITEMID.IT003);
            }
        }

        public static int ShieldsLeft(MazeScene s)
        {
            return s.Player.CountEffect(EFFECTTYPE.DEFENCE);
        }

        /// <summary>
        /// A goal of the level's mission list, counting events of type and subject.
        /// </summary>
        public static MissionTarget Goal(MazeScene s, MISSION_TARGET type, MT_SUBTARGET subject)
        {
            // The goal is built by hand with its sprites and label, because CheckState writes the
            // count into number, which the cases read as text such as "1/1".
            MissionTarget goal = new GameObject("goal").AddComponent<MissionTarget>();
            goal.type = type;
            goal.msubject = subject;
            // With val 1 a single counted event completes the goal; the bee-bomb case raises it to
            // 5, so one event reads "1/5".
            goal.val = 1;
            goal.partA = NGUITools.AddChild<UISprite>(goal.gameObject);
            goal.partB = NGUITools.AddChild<UISprite>(goal.gameObject);
            goal.number = NGUITools.AddChild<UILabel>(goal.gameObject);
            s.Missions.mstarget.Add(goal);
            return goal;
        }

        /// <summary>
        /// The speech bubble or event popup open under the event root, if any.
        /// </summary>
        public static EventPopUp Popup(MazeScene s)
        {
            // FirstOrDefault gives null when nothing is open, which is what ends Talk's loop.
            return s.EventRoot.GetComponentsInChildren<EventPopUp>().FirstOrDefault();
        }

        /// <summary>
        /// Clicks through the open bubbles and popups until the maze runs again.
        /// </summary>
        public static int Talk(MazeScene s)
        {
            int clicks = 0;
            // The cap of 20 clicks stops a popup that never closes from looping forever; each
            // click is followed by one frame so the next bubble can open, and the count is
            // returned (the cage case expects 1, then 3).
            for (EventPopUp pop = Popup(s); pop != null && clicks < 20; pop = Popup(s))
            {
                UICamera.Click(pop.gameObject);
                clicks++;
                Frames(1);
            }
            return clicks;
        }

        /// <summary>
        /// Screen point of a world position seen by the maze camera.
        /// </summary>
        public static Vector3 OnScreen(MazeScene s, Vector3 world)
        {
            Vector3 v = s.MainCamera.WorldToViewportPoint(world);
            // Viewport coordinates run 0 to 1, so they are scaled to pixels and z is dropped:
            // viewport (0.5, 0.25) on an 800 by 600 screen gives (400, 150).
            return new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
        }

        /// <summary>
        /// Taps the screen at a point (press, then release a frame later).
        /// </summary>
        public static void Tap(Vector3 screen)
        {
            // Press and release each get their own frame, so the UI sees a full tap rather than a
            // press that never ends.
            Input.SetMouse(screen);
            Input.SetMouseButton(0, true);
            Frames(1);
            Input.SetMouseButton(0, false);
            Frames(1);
        }

        /// <summary>
        /// The HUD's boss head and health bar.
        /// </summary>
        public static BossUI BossBar(MazeScene s)
        {
            // The bar is parented under UiRoot and given both sprites; the rocket case reads
            // bar.boss after one frame and the hpbar's x scale as the boss's health.
            GameObject go = new GameObject("BossUI");
            go.transform.parent = s.UiRoot.transform;
            BossUI bar = go.AddComponent<BossUI>();
            bar.head = NGUITools.AddChild<UISprite>(go);
            bar.hpbar = NGUITools.AddChild<UISprite>(go);
            return bar;
        }

        public static int Icons(MazeScene s)
        {
            // Counts the SpriteRenderers under the icon pack, one per shown state-effect icon.
            return s.Control.iconpack.p.GetComponentsInChildren<SpriteRenderer>().Length;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                // Every frame advances by the same MazeScene.Dt; the rolling-rock speed case steps
                // the engine with other lengths instead.
                Engine.Step(MazeScene.Dt);
            }
        }
    }

    public class TrapTests : GameTest
    {
        [Fact]
        public void Vents_InvertTheControlsWhileFlaringAndBurnThePlayer()
        {
            // With nothing but border walls, cell (1, 0) has a lower wall for the vent to stand
            // in.
            MazeScene s = Danger.OpenMaze();
            // Vents stand against the lower border wall and blow toward +z.
            Trap040 invert = Danger.Place<Trap040>("prefabs/trap/OB040", 1, 0, WALLDIRECTION.LOWER, 3);
            // 0.4 in +z puts the player in the vent's blowing line just in front of it.
            Danger.Put(s, invert.transform.position + new Vector3(0, 0, 0.4f));
            // It starts in its pause and flares up after holdduration.
            Danger.Frames(20);
            Assert.False(s.Player.HasEffect(EFFECTTYPE.INVERT));
            Danger.Frames(20);
            Assert.True(s.Player.HasEffect(EFFECTTYPE.INVERT));
            Assert.True(s.Player.alive);

            // Under INVERT, holding D must carry the player toward -x, by more than 0.1 in five
            // frames.
            float x = s.Player.transform.position.x;
            Danger.Walk(KeyCode.D, 5);
            Assert.True(s.Player.transform.position.x < x - 0.1f);

            // No shields were taken in this case, so the fire vent's burn kills within two frames.
            Trap017 fire = Danger.Place<Trap017>("prefabs/trap/OB017", 3, 0, WALLDIRECTION.LOWER, 3);
            Danger.Put(s, fire.transform.position + new Vector3(0, 0, 0.4f));
            Danger.Frames(2);
            Assert.False(s.Player.alive);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SpikesAndThorns_EachHitTakesAShieldAndTheLastKills()
        {
            MazeScene s = Danger.OpenMaze();
            // Three shields let the spike, the hidden spike and the thorns each take one before
            // any hit can kill.
            Danger.Shields(3);
            Trap042 spike = Danger.Place<Trap042>("prefabs/trap/OB042", 2, 0, WALLDIRECTION.NONE, 0);
            Danger.Put(s, spike.transform.position);
            Danger.Frames(2);
            Assert.Equal(2, Danger.ShieldsLeft(s));
            // The hit also sets a hit cooldown, which the 20 frames waited next let run out before
            // the hidden spike is tried.
            Assert.True(s.Player.HasEffect(EFFECTTYPE.HITCOOLDOWN));

            // The hidden spike hits whoever steps on it, rises, and stays up, harmless, until the
            // player has gone 3 away.
            Trap019 hidden = Danger.Place<Trap019>("prefabs/trap/OB019", 2, 2, WALLDIRECTION.NONE, 0);
            Danger.Frames(20);
            // Starting 0.45 to the left and walking D for six frames makes the player step onto
            // the spike rather than appear on it.
            Danger.Put(s, hidden.transform.position - new Vector3(0.45f, 0, 0));
            Danger.Walk(KeyCode.D, 6);
            Assert.Equal(1, Danger.ShieldsLeft(s));
            // 1 away is less than the 3 the spike waits for, so it stays up and the return onto it
            // takes no shield.
            Danger.Put(s, hidden.transform.position - new Vector3(1f, 0, 0));
            Danger.Frames(20);
            Danger.Put(s, hidden.transform.position);
            Danger.Frames(2);
            Assert.Equal(1, Danger.ShieldsLeft(s));

            // The thorns take the last shield within three frames; with none left, the next hits
            // during the following 25 frames kill.
            Trap043 thorns = Danger.Place<Trap043>("prefabs/trap/OB043", 4, 4, WALLDIRECTION.NONE, 0);
            Danger.Put(s, thorns.transform.position);
            Danger.Frames(3);
            Assert.Equal(0, Danger.ShieldsLeft(s));
            Assert.True(s.Player.alive);
            // They keep hurting for as long as the player stays.
            Danger.Frames(25);
            Assert.False(s.Player.alive);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RollingRocksAndTheBeeBomb_ChargeAlongAClearLineAndBlowUp()
        {
            MazeScene s = Danger.OpenMaze();
            Danger.Shields(2);
            // The player stands two cells below the rock on the same column, a clear line along
            // -z.
            Danger.Put(s, Danger.Cell(1, 2));
            Trap020 rock = Danger.Place<Trap020>("prefabs/trap/OB020", 1, 4);
            Danger.Frames(10);
            // After ten frames the rock must have set off toward the player, over half a unit
            // below its own cell.
            Assert.True(rock.transform.position.z < Danger.Cell(1, 4).z - 0.5f);
            Danger.Frames(45);
            // By then it has reached the player and blown up: one shield gone and the rock taken
            // off traplist.
            Assert.Equal(1, Danger.ShieldsLeft(s));
            Assert.DoesNotContain(rock, s.Generator.traplist);

            // Cell (3, 2) shares row 2 with the player's starting cell, so this rock's line runs
            // along x.
            Trap044 rock2 = Danger.Place<Trap044>("prefabs/trap/OB044", 3, 2);
            Danger.Frames(45);
            Assert.Equal(0, Danger.ShieldsLeft(s));
            Assert.DoesNotContain(rock2, s.Generator.traplist);
            Assert.True(s.Player.alive);

            // With no shields left, the bee bomb charging down the same column kills the player.
            Trap035 bomb = Danger.Place<Trap035>("prefabs/trap/OB035", 1, 4);
            Danger.Frames(5);
            Assert.True(bomb.transform.position.z < Danger.Cell(1, 4).z);
            Danger.Frames(30);
            Assert.False(s.Player.alive);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WindFan_PushesThePlayerDownItsLineUnlessTheClothHoldsThemDown()
        {
            MazeScene s = Danger.OpenMaze();
            // The fan sits on the upper wall of (2, 5) and blows along -z down column 2.
            Danger.Place<Trap021>("prefabs/trap/OB021", 2, 5, WALLDIRECTION.UPPER, 0);
            Danger.Put(s, Danger.Cell(2, 3));
            Danger.Frames(10);
            // After ten frames the player in the fan's line has been pushed between 0.4 and 0.6
            // below the cell's z.
            Assert.InRange(s.Player.transform.position.z, Danger.Cell(2, 3).z - 0.6f, Danger.Cell(2, 3).z - 0.4f);

            // Column 3 is off the fan's line, so z stays the cell's to three decimals.
            Danger.Put(s, Danger.Cell(3, 3));
            Danger.Frames(10);
            Assert.Equal(Danger.Cell(3, 3).z, s.Player.transform.position.z, 3);

            // With the EQ_7 cloth on, the same spot in the fan's line no longer moves the player.
            GameData.SetClotSlot(PLAYERID.CHA001, EQ_CLOTH.EQ_7);
            Danger.Put(s, Danger.Cell(2, 3));
            Danger.Frames(10);
            Assert.Equal(Danger.Cell(2, 3).z, s.Player.transform.position.z, 3);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WallsAndDoors_ASwitchDropsAWallASkillBreaksOneAndADoorLetsOnlyItsHeroThrough()
        {
            MazeScene s = Danger.OpenMaze();
            Trap022 opener = Danger.Place<Trap022>("prefabs/trap/OB022", 1, 0, WALLDIRECTION.NONE, 0);
            MazeWall lower = s.Generator.GetGrid(1, 0).GetWall(WALLDIRECTION.LOWER);
            // One frame runs before the player arrives, so the switch is set up before being
            // stepped on.
            Danger.Frames(1);
            Danger.Put(s, opener.transform.position);
            Danger.Frames(2);
            // Standing on the switch sinks the cell's lower border wall to y = -5.
            Assert.Equal(-5f, lower.transform.position.y, 3);

            // Only CHA003 passes the first door, only CHA004 the second; walking into a door stops.
            Trap024 door3 = Danger.Place<Trap024>("prefabs/trap/OB024", 3, 2, WALLDIRECTION.UPPER);
            Trap026 door4 = Danger.Place<Trap026>("prefabs/trap/OB026", 4, 2, WALLDIRECTION.UPPER);
            // The wall set into the upper side of (3, 2) is the same object as the lower wall of
            // (3, 3), so a cell's door is shared with its neighbour.
            Assert.Same(door3.GetComponent<MazeWall>(), s.Generator.GetGrid(3, 3).GetWall(WALLDIRECTION.LOWER));
            Danger.Put(s, Danger.Cell(3, 2));
            Danger.Walk(KeyCode.W, 20);
            // Twenty frames of W still leave the player under 0.75 above the cell, stopped by the
            // door.
            Assert.True(s.Player.transform.position.z < Danger.Cell(3, 2).z + 0.75f);
            Assert.Contains(door3, s.Generator.traplist);
            // Becoming CHA003 while still next to the door opens it: the door leaves traplist and
            // the wall slot is emptied.
            s.Control.ChangeCharater(PLAYERID.CHA003);
            Danger.Frames(2);
            Assert.DoesNotContain(door3, s.Generator.traplist);
            Assert.Null(s.Generator.GetGrid(3, 2).GetWall(WALLDIRECTION.UPPER));
            // 0.6 in +z presses the player into the second door, which CHA003 cannot pass, so it
            // stays.
            Danger.Put(s, Danger.Cell(4, 2) + new Vector3(0, 0, 0.6f));
            Danger.Frames(2);
            Assert.Contains(door4, s.Generator.traplist);

            // A skill wall breaks when its popup is tapped, switching to the hero whose skill it is.
            Trap025 skillwall = Danger.Place<Trap025>("prefabs/trap/OB025", 1, 3, WALLDIRECTION.RIGHT);
            Danger.Put(s, Danger.Cell(1, 2));
            Danger.Frames(5);
            // The skill wall's "popup" child is found after five frames near it, then tapped at
            // its screen point.
            Danger.Tap(Danger.OnScreen(s, skillwall.transform.Find("popup").position));
            Assert.Equal(PLAYERID.CHA005, s.Player.playerid);
            Assert.Null(s.Generator.GetGrid(1, 3).GetWall(WALLDIRECTION.RIGHT));
            Assert.False(skillwall.bcollider.enabled);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CagedFriend_TalksIsFreedWithItsKeyAndJoinsTheHeroes()
        {
            MazeScene s = Danger.OpenMaze(MAZEZONE.PLAIN, "prefabs/trap/OB046");
            // The single trap setting makes the generator lay the cage and its key, both in
            // traplist and linked through twinstrap.
            Trap046 cage = s.Generator.traplist.OfType<Trap046>().Single();
            Key001 key = s.Generator.traplist.OfType<Key001>().Single();
            Assert.Same(key, cage.twinstrap);
            Assert.True(GameData.Islocked(PLAYERID.CHA003));

            Danger.Put(s, key.transform.position);
            Danger.Frames(2);
            // Stepping on the key pauses the maze and opens the cage's plea; one click closes it
            // and the maze runs again.
            Assert.True(s.Generator.isPause());
            Assert.Equal("Help! I am locked in this cage.", Danger.Popup(s).tutorialtext.text);
            Assert.Equal(1, Danger.Talk(s));
            Assert.False(s.Generator.isPause());
            Danger.Frames(1);
            // One frame after the talk the key is counted and its object hidden.
            Assert.Equal(1, s.Control.key001);
            Assert.False(key.keyobj.activeSelf);

            WALLDIRECTION side = cage.direction;
            // The offset is turned by the cage's own rotation, so the player stands 0.4 in front
            // of its door whichever way it faces.
            Danger.Put(s, cage.transform.position + cage.transform.rotation * new Vector3(0, 0, -0.4f));
            Danger.Frames(2);
            // Opening spends the key, removes the wall on the cage's side, unlocks CHA003 and
            // starts three more popups.
            Assert.True(cage.opened);
            Assert.Equal(0, s.Control.key001);
            Assert.Null(cage.trapgrid.GetWall(side));
            Assert.False(GameData.Islocked(PLAYERID.CHA003));
            Assert.Equal("A key opens this cage door.", Danger.Popup(s).tutorialtext.text);
            Assert.Equal(3, Danger.Talk(s));

            // The freed hero walks back to the entrance.
            Player friend = Object.FindObjectsOfType<Player>().Single(p => p != s.Player);
            Vector3 from = friend.transform.position;
            Danger.Frames(5);
            Assert.NotEqual(from, friend.transform.position);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Floors_SlowSpeedUpStunAndInvertWhoeverStandsOnThem()
        {
            MazeScene s = Danger.OpenMaze();
            Trap031 slow = Danger.Place<Trap031>("prefabs/trap/OB031", 1, 2);
            Trap032 fast = Danger.Place<Trap032>("prefabs/trap/OB032", 3, 2);
            Trap033 stun = Danger.Place<Trap033>("prefabs/trap/OB033", 1, 4, WALLDIRECTION.NONE, 0);
            Trap045 invert = Danger.Place<Trap045>("prefabs/trap/OB045", 3, 4);

            Danger.Put(s, slow.transform.position);
            Danger.Frames(2);
            // Slow floors halve the speed and fast floors raise it by half, with exactly one Sweat
            // particle system on the player.
            Assert.Equal(0.5f, s.Player.currentspeed);
            Danger.Put(s, fast.transform.position);
            Danger.Frames(2);
            Assert.Equal(1.5f, s.Player.currentspeed);
            Assert.Single(s.Player.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith("Sweat"));
            // Cell (5, 0) has no floor, so speed returns to 1.
            Danger.Put(s, Danger.Cell(5, 0));
            Danger.Frames(2);
            Assert.Equal(1f, s.Player.currentspeed);

            Danger.Put(s, stun.transform.position);
            Danger.Frames(2);
            Assert.Equal(Player.PLAYERSTATE.ONSTUN, s.Player.state);
            Vector3 at = s.Player.transform.position;
            // While stunned, five frames of D leave the position exactly unchanged.
            Danger.Walk(KeyCode.D, 5);
            Assert.Equal(at, s.Player.transform.position);
            Danger.Put(s, invert.transform.position);
            // The 20 frames on the invert floor also let the stun end, so the state is NORMAL with
            // INVERT set.
            Danger.Frames(20);
            Assert.Equal(Player.PLAYERSTATE.NORMAL, s.Player.state);
            Assert.True(s.Player.HasEffect(EFFECTTYPE.INVERT));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LavaAndPoison_HurtAllButTheirHeroAndTheStickyPuddleSlows()
        {
            MazeScene s = Danger.OpenMaze();
            // Two shields: lava takes one, poison the other.
            Danger.Shields(2);
            Trap028 lava = Danger.Place<Trap028>("prefabs/trap/OB028", 2, 2, WALLDIRECTION.NONE, 0);
            Danger.Put(s, lava.transform.position);
            Danger.Frames(2);
            Assert.Equal(1, Danger.ShieldsLeft(s));

            // The liquids are set straight into the world, not through a cell's SetTrap.
            GameObject poison = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/PosionLiquid"));
            GameObject sticky = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/HoldingLiquid"));
            GameObject puddle = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/LavaLiquid"));
            poison.transform.position = Danger.Cell(4, 2);
            sticky.transform.position = Danger.Cell(4, 4);
            puddle.transform.position = Danger.Cell(2, 4);
            // Twenty frames pass before the player steps in, so the liquids are settled first.
            Danger.Frames(20);
            Danger.Put(s, poison.transform.position);
            Danger.Frames(2);
            Assert.Equal(0, Danger.ShieldsLeft(s));
            Danger.Put(s, sticky.transform.position);
            Danger.Frames(2);
            Assert.True(s.Player.HasEffect(EFFECTTYPE.SPEEDDOWN));
            // The sticky liquid slows with SPEEDDOWN to half speed, taking no shield.
            Assert.Equal(0.5f, s.Player.currentspeed);

            // CHA007 wades through lava unhurt.
            s.Control.ChangeCharater(PLAYERID.CHA007);
            Danger.Put(s, puddle.transform.position);
            Danger.Frames(2);
            Danger.Put(s, lava.transform.position);
            Danger.Frames(2);
            Assert.True(s.Player.alive);

            // Puddles dry up after their lifetime; the lava trap stays.
            Danger.Frames(10);
            // A destroyed Unity object compares as false; by now 40 frames have passed since the
            // puddles were made.
            Assert.False(poison);
            Assert.False(sticky);
            Assert.False(puddle);
            Assert.True(lava);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Teleports_CarryTheirHeroToTheNextCellOrToTheTwin()
        {
            GameData.SetEventState(POPUPEVENT.EVENT_USESKILL, 1);
            // The OB030 setting makes the generator lay a linked pair of twin teleports.
            MazeScene s = Danger.OpenMaze(MAZEZONE.PLAIN, "prefabs/trap/OB030");
            Trap029 gate = Danger.Place<Trap029>("prefabs/trap/OB029", 1, 1, WALLDIRECTION.RIGHT);
            Danger.Put(s, gate.transform.position);
            Danger.Frames(2);
            // Standing on a teleport shows the skill button, and clicking it starts the transport.
            Assert.True(s.Control.playerSkillbn.gameObject.activeSelf);
            UICamera.Click(s.Control.playerSkillbn.gameObject);
            Danger.Frames(20);
            // The landing point is 0.8 of the way from (1, 1) to (2, 1), past the gate in the
            // right wall.
            Vector3 to = Danger.Cell(1, 1) + (Danger.Cell(2, 1) - Danger.Cell(1, 1)) * 0.8f;
            Assert.Equal(to.x, s.Player.transform.position.x, 3);
            // After the transport the player's scale is back to one and physics is on again.
            Assert.Equal(Vector3.one, s.Player.transform.localScale);
            Assert.False(s.Player.rigidbody.isKinematic);

            Trap030[] twins = s.Generator.traplist.OfType<Trap030>().ToArray();
            Assert.Equal(2, twins.Length);
            // The first twin points to the second, so using the skill on it lands on the second's
            // x and z.
            Assert.Same(twins[1], twins[0].twinstrap);
            Danger.Put(s, twins[0].transform.position);
            Danger.Frames(2);
            UICamera.Click(s.Control.playerSkillbn.gameObject);
            Danger.Frames(20);
            Assert.Equal(twins[1].transform.position.x, s.Player.transform.position.x, 3);
            Assert.Equal(twins[1].transform.position.z, s.Player.transform.position.z, 3);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Switch_ClicksOnceAndCountsForTheGoal()
        {
            MazeScene s = Danger.OpenMaze();
            MissionTarget goal = Danger.Goal(s, MISSION_TARGET.ACTIVETRAP, MT_SUBTARGET.MTS_TRAP011);
            Button001 button = Danger.Place<Button001>("prefabs/trap/OB011", 2, 2, WALLDIRECTION.NONE, 0);
            // Nothing has counted yet, so the goal is not met.
            Assert.False(goal.CheckState(0));
            Danger.Put(s, button.transform.position);
            Danger.Frames(2);
            Assert.True(button.opened);
            Assert.True(goal.CheckState(0));
            // Stepping on the button opens it and counts once for the goal.
            Assert.Equal("1/1", goal.number.text);
            Danger.Put(s, Danger.Cell(4, 4));
            Danger.Frames(2);
            // Leaving and stepping on again leaves the count at 1/1, as an opened button does not
            // count twice.
            Danger.Put(s, button.transform.position);
            Danger.Frames(2);
            Assert.Equal("1/1", goal.number.text);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RocketLaunchers_FireAtTheBossWhenUsedAndWoundIt()
        {
            GameData.SetEventState(POPUPEVENT.EVENT_USESKILL, 1);
            // The boss prefab is laid by the generator through a trap setting, and one frame later
            // the bar has found it.
            MazeScene s = Danger.OpenMaze(MAZEZONE.PLAIN, "prefabs/Enemy/Boss01");
            BossUI bar = Danger.BossBar(s);
            Danger.Frames(1);
            Assert.IsType<Boss01>(bar.boss);
            // Talk clicks through whatever popups the boss's arrival opened.
            Danger.Talk(s);
            Danger.Shields(3);

            Trap047 first = Danger.Place<Trap047>("prefabs/trap/OB047", 0, 2);
            Trap048 second = Danger.Place<Trap048>("prefabs/trap/OB048", 2, 1);
            Trap049 third = Danger.Place<Trap049>("prefabs/trap/OB049", 4, 2);
            Danger.Put(s, first.transform.position);
            Danger.Frames(2);
            // Each of the first two launchers fires when the skill is used standing on it; the
            // player is moved off between them.
            UICamera.Click(s.Control.playerSkillbn.gameObject);
            Danger.Put(s, Danger.Cell(1, 3));
            Danger.Frames(1);
            Danger.Put(s, second.transform.position);
            Danger.Frames(2);
            UICamera.Click(s.Control.playerSkillbn.gameObject);
            // Using the second launcher has switched the player to CHA004.
            Assert.Equal(PLAYERID.CHA004, s.Player.playerid);

            // The third fires only when CHA005 rushes into it.
            Danger.Put(s, Danger.Cell(4, 4));
            s.Control.ChangeCharater(PLAYERID.CHA005);
            Danger.Frames(2);
            // As CHA005 the skill starts a rush from (4, 4), which must carry the player into the
            // third launcher.
            UICamera.Click(s.Control.playerSkillbn.gameObject);
            Danger.Frames(2);
            Assert.Equal(Player.PLAYERSTATE.RUSHING, s.Player.state);

            Danger.Frames(50);
            // Fifty frames later all three rockets have flown and hit: the health bar stands at
            // 0.55, every launcher is gone and no rocket is left.
            Assert.Equal(0.55f, bar.hpbar.transform.localScale.x, 3);
            Assert.DoesNotContain(first, s.Generator.traplist);
            Assert.DoesNotContain(second, s.Generator.traplist);
            Assert.DoesNotContain(third, s.Generator.traplist);
            Assert.Empty(Object.FindObjectsOfType<BossRocket>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Equipment_GuardsAgainstTrapsUntilItsEffectCoolsDown()
        {
            // Equipment is set before the build so the player is made wearing it.
            GameData.SetHeadSlot(PLAYERID.CHA001, EQ_HEAD.CL_9);
            GameData.SetClotSlot(PLAYERID.CHA001, EQ_CLOTH.EQ_4);
            MazeScene s = Danger.OpenMaze();
            Danger.Frames(1);
            Assert.NotNull(s.Player.headobj);

            // The cloth's effect keeps the invert floor harmless, with no cooldown.
            Trap045 invert = Danger.Place<Trap045>("prefabs/trap/OB045", 3, 3);
            Danger.Put(s, invert.transform.position);
            Danger.Frames(3);
            Assert.False(s.Player.HasEffect(EFFECTTYPE.INVERT));

            // The head's effect takes the ice vent's hit once, then cools down for 60 s.
            Trap039 ice = Danger.Place<Trap039>("prefabs/trap/OB039", 3, 0, WALLDIRECTION.LOWER, 3);
            Danger.Put(s, ice.transform.position + new Vector3(0, 0, 0.4f));
            Danger.Frames(2);
            Assert.True(s.Player.alive);
            Assert.True(s.Player.HasEffect(EFFECTTYPE.HITCOOLDOWN));
            // The head's effect is cooling: the one-argument check is false while the check with
            // false still finds it owned.
            Assert.False(s.Player.hasEqEffect(EQ_EFFECT.EQ_EFFECT_9));
            Assert.True(s.Player.hasEqEffect(EQ_EFFECT.EQ_EFFECT_9, false));
            // Right after the hit about 60 s remain, and the cooldown bar's x scale is that share
            // of 30: 59.5 s left gives 29.75, compared rounded.
            float left = Equipment.effetcolddown[9];
            Assert.InRange(left, 59f, 60f);
            Assert.Equal(left / 60f * 30f, s.Control.cooldownbar[0].transform.localScale.x, 0);
            // Up to 80 frames are run until the vent kills the player, and the cooldown has still
            // not fallen below 50, so the guard does not return in time.
            for (int i = 0; i < 80 && s.Player.alive; i++)
            {
                Danger.Frames(1);
            }
            Assert.False(s.Player.alive);
            Assert.InRange(Equipment.effetcolddown[9], 50f, left);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void StateEffects_RunTheirCourseWithAnIconEach()
        {
            MazeScene s = Danger.OpenMaze();
            // IT001 raises speed to 1.5 and is no longer usable while its effect runs.
            s.Control.useItem(Constant.ITEMID.IT001);
            Danger.Frames(1);
            Assert.Equal(1.5f, s.Player.currentspeed);
            Assert.False(s.Control.checkItem(Constant.ITEMID.IT001));
            s.Control.useItem(Constant.ITEMID.IT004);
            Danger.Frames(1);
            // IT004 adds its own icon, making two.
            Assert.Equal(2, Danger.Icons(s));

            // Frozen, as by the freezing monster: stuck for 3 s.
            s.Player.AddStateEffect(s.Control.GetStateEffect(EFFECTTYPE.ICED));
            Danger.Frames(2);
            // ICED adds a third icon and stuns, so ten frames of W leave the player in place; 25
            // frames later the state is NORMAL again.
            Assert.Equal(3, Danger.Icons(s));
            Assert.Equal(Player.PLAYERSTATE.ONSTUN, s.Player.state);
            Vector3 at = s.Player.transform.position;
            Danger.Walk(KeyCode.W, 10);
            Assert.Equal(at, s.Player.transform.position);
            Danger.Frames(25);
            Assert.Equal(Player.PLAYERSTATE.NORMAL, s.Player.state);

            // A hit cooldown shows no icon, and hits during it do nothing.
            s.Player.AddStateEffect(s.Control.GetStateEffect(EFFECTTYPE.HITCOOLDOWN));
            Danger.Frames(2);
            // ICED has ended, so its icon is gone, and the hit cooldown adds none: two icons
            // remain.
            Assert.Equal(2, Danger.Icons(s));
            s.Player.OnHit();
            Assert.True(s.Player.alive);

            // Speed and hiding last 10 s.
            Danger.Frames(65);
            // After 65 more frames both item effects have ended: base speed, no icons, an empty
            // effect list and IT001 usable again.
            Assert.Equal(1f, s.Player.currentspeed);
            Assert.Equal(0, Danger.Icons(s));
            Assert.Empty(s.Control.effectlist);
            Assert.True(s.Control.checkItem(Constant.ITEMID.IT001));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Zones_IceSlideDarkMaskCloudsAndLavaDrops()
        {
            // Clouds on every cell but the doors.
            Danger.Level1.cloudnumbermin = 34;
            Danger.Level1.cloudnumbermax = 34;
            MazeScene s = Danger.OpenMaze(MAZEZONE.ICECAVE);
            // The ice cave sets a scratch rate of 0.4, and changing to CHA004 makes it 0.2.
            Assert.Equal(0.4f, s.Player.scratchrate);
            Assert.Equal(34, Object.FindObjectsOfType<cloud2>().Length);
            Danger.Put(s, Danger.Cell(2, 2));
            Danger.Frames(2);
            Assert.True(s.Player.HasEffect(EFFECTTYPE.SPEEDDOWN));
            s.Control.ChangeCharater(PLAYERID.CHA004);
            Assert.Equal(0.2f, s.Player.scratchrate);
            // The cloud item clears them: once the slow wears off, it does not come back.
            s.Control.useItem(Constant.ITEMID.IT008);
            // After IT008 and 35 frames the slow has worn off and no cloud puts it back.
            Danger.Frames(35);
            Assert.False(s.Player.HasEffect(EFFECTTYPE.SPEEDDOWN));

            // Reset clears the first scene, so the level settings are written again before the
            // next build.
            Engine.Reset();
            GameData.SetHeadSlot(PLAYERID.CHA001, EQ_HEAD.CL_15);
            GameData.SetClotSlot(PLAYERID.CHA001, EQ_CLOTH.EQ_5);
            Danger.Level1.cloudnumbermin = 34;
            Danger.Level1.cloudnumbermax = 34;
            s = Danger.OpenMaze(MAZEZONE.DARKFOREST);
            Assert.True(s.Zone.darkmask.activeSelf);
            // The lantern set lets the player see twice as far.
            Assert.Equal(new Vector3(2, 2, 2), s.Zone.darkmask.transform.localScale);
            Danger.Put(s, Danger.Cell(2, 2));
            Danger.Frames(2);
            // In the dark forest a cloud inverts the controls instead of slowing.
            Assert.True(s.Player.HasEffect(EFFECTTYPE.INVERT));

            // In the lava cave, lava drops next to the player every 8 s and dries up after 3.
            Engine.Reset();
            s = Danger.OpenMaze();
            // The zone is changed on the built scene's mazeinfo, after the build.
            s.Generator.mazeinfo.zone = MAZEZONE.LAVACAVE;
            Danger.Put(s, Danger.Cell(2, 2));
            Danger.Frames(1);
            LavaLiquid drop = Object.FindObjectOfType<LavaLiquid>();
            // The drop lands in a cell next to the player, inside the 3 by 3 block round (2, 2)
            // but never on the player's own cell.
            MazeGrid under = drop.GetComponent<MazeObstacle>().trapgrid;
            Assert.NotSame(s.Generator.GetGrid(2, 2), under);
            Assert.InRange(under.grid_x, 1, 3);
            Assert.InRange(under.grid_y, 1, 3);
            Danger.Frames(31);
            // The drop is gone 31 frames later, and after 50 more a new one has fallen.
            Assert.False(drop);
            Danger.Frames(50);
            Assert.NotNull(Object.FindObjectOfType<LavaLiquid>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RollingRock_RollsAtItsSpeedPerSecondWhateverTheFrameRate()
        {
            MazeScene s = Danger.OpenMaze();
            Danger.Put(s, Danger.Cell(1, 2));
            Trap020 rock = Danger.Place<Trap020>("prefabs/trap/OB020", 1, 4);
            // It sets off on a long frame, then rolls on short ones: 0.1 s at 1.5 a second.
            Engine.Step(0.1f);
            float z = rock.transform.position.z;
            // Ten steps of 0.01 s make 0.1 s, and at 1.5 a second the rock must be 0.15 lower in
            // z, compared to two decimals.
            Frames(10, 0.01f);
            Assert.Equal(z - 0.15f, rock.transform.position.z, 2);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void BeeBomb_SpotsThePlayerOnceWhileItsIntroPlays()
        {
            MazeScene s = Danger.OpenMaze();
            MissionTarget goal = Danger.Goal(s, MISSION_TARGET.ACTIVETRAP, MT_SUBTARGET.MTS_TRAP035);
            // A target of 5 lets the text show whether the bomb counted once or more.
            goal.val = 5;
            Danger.Put(s, Danger.Cell(1, 2));
            Trap035 bomb = Danger.Place<Trap035>("prefabs/trap/OB035", 1, 4);
            // Setting the intro clip to 1 s keeps it playing through the six frames run next,
            // while the bomb keeps seeing the player.
            bomb.anim["OB035_Attack_In"].length = 1f;
            Danger.Frames(6);
            goal.CheckState(0);
            // "1/5" shows the bomb spotted the player only once during its intro.
            Assert.Equal("1/5", goal.number.text);
            Assert.Empty(Engine.Errors);
        }
    }
}
