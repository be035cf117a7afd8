using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The player against the maze's walls along the joystick, the heroes' grip in each zone,
    /// CHA008's rush, and the minimap that the maze's start sets up.
    /// </summary>
    public class WallAndSkillTests : GameTest
    {
        // A finger pressed on the pad, dragged to a screen point and held there for n frames.
        static void Drag(MazeScene s, Vector2 to, int n)
        {
            Input.SetTouches(new Touch(0, MazeScene.PadScreen, TouchPhase.Began));
            UICamera.Press(s.Joystick.gameObject, true);
            Input.SetTouches(new Touch(0, to, TouchPhase.Moved));
            Danger.Frames(n);
            Input.SetTouches(new Touch(0, to, TouchPhase.Ended));
            UICamera.Press(s.Joystick.gameObject, false);
        }

        [Fact]
        public void Joystick_RunsThePlayerIntoTheWallsAtFullSpeedThenAwayAgain()
        {
            MazeScene s = Danger.OpenMaze();
            Vector3 c = Danger.Cell(0, 0);

            // 4 s down-left into the maze's corner, the knob at the pad's rim: the walls' faces,
            // 0.47 from the cell's centre, keep the player's centre out.
            Drag(s, new Vector2(32, 32), 40);
            Vector3 held = s.Player.transform.position;
            Assert.InRange(held.x - c.x, -0.47f, 0f);
            Assert.InRange(held.z - c.z, -0.47f, 0f);

            // Then right and up, out of the corner.
            Drag(s, new Vector2(288, 160), 40);
            Assert.True(s.Player.transform.position.x > held.x + 1f);
            held = s.Player.transform.position;
            Drag(s, new Vector2(160, 288), 40);
            Assert.True(s.Player.transform.position.z > held.z + 1f);
            Assert.Empty(Engine.Errors);
        }

        // From cell (0, 2) of an open maze in zone, at 50 frames a second: how far holding D for
        // 1 s runs the player, and how far it slides on in the 2 s after the key is let go.
        static float[] HoldAndSlide(MAZEZONE zone)
        {
            MazeScene s = Danger.OpenMaze(zone);
            Danger.Put(s, Danger.Cell(0, 2));
            float x = s.Player.transform.position.x;
            Input.SetKey(KeyCode.D, true);
            Frames(50, 0.02f);
            Input.SetKey(KeyCode.D, false);
            float held = s.Player.transform.position.x;
            Frames(100, 0.02f);
            return new[] { held - x, s.Player.transform.position.x - held };
        }

        [Fact]
        public void Grip_KeysRunAtRealFrameRatesAndTheIceCaveSlidesFurtherThanThePlain()
        {
            float[] plain = HoldAndSlide(MAZEZONE.PLAIN);
            Assert.True(plain[0] > 1f);
            Assert.InRange(plain[1], 0f, 1f);
            Engine.Reset();
            float[] ice = HoldAndSlide(MAZEZONE.ICECAVE);
            Assert.True(ice[1] > plain[1]);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Cha008Skill_RushesAlongTheFacingUntilAWallThenCoolsDown()
        {
            MazeScene s = Danger.OpenMaze();
            Danger.Put(s, Danger.Cell(1, 2));
            s.Control.ChangeCharater(PLAYERID.CHA008);
            Danger.Walk(KeyCode.D, 2);
            Danger.Put(s, Danger.Cell(1, 2));
            Danger.Frames(1);
            SkillBtn button = s.Control.playerSkillbn;

            UICamera.Click(button.gameObject);
            Assert.Equal(Player.PLAYERSTATE.RUSHING, s.Player.state);
            for (int i = 0; i < 30 && s.Player.state == Player.PLAYERSTATE.RUSHING; i++)
            {
                Danger.Frames(1);
            }
            Assert.Equal(Player.PLAYERSTATE.IMPACT, s.Player.state);
            Assert.True(s.Player.transform.position.x > Danger.Cell(4, 2).x);

            // After the crash the skill is refused for its 5 s cooldown, then taken again.
            Danger.Frames(4);
            Assert.Equal(Player.PLAYERSTATE.NORMAL, s.Player.state);
            UICamera.Click(button.gameObject);
            Assert.Equal(Player.PLAYERSTATE.NORMAL, s.Player.state);
            Danger.Frames(50);
            Assert.Equal(1f, button.icon.color.a, 3);
            UICamera.Click(button.gameObject);
            Assert.Equal(Player.PLAYERSTATE.RUSHING, s.Player.state);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Joystick_APadFingerSteersAndLetsGoWhileAnotherFingerIsHeld()
        {
            MazeScene s = Danger.OpenMaze();
            Danger.Put(s, Danger.Cell(1, 1));
            Vector3 before = s.Player.transform.position;
            Touch other = new Touch(0, new Vector2(600, 400), TouchPhase.Moved);
            Input.SetTouches(other, new Touch(1, MazeScene.PadScreen, TouchPhase.Began));
            UICamera.Press(s.Joystick.gameObject, true);
            Assert.True(s.Joystick.contorlbn.activeSelf);
            Input.SetTouches(other, new Touch(1, new Vector2(288, 160), TouchPhase.Moved));
            Danger.Frames(10);
            Assert.True(s.Player.transform.position.x > before.x + 0.5f);

            Input.SetTouches(other, new Touch(1, new Vector2(288, 160), TouchPhase.Ended));
            UICamera.Press(s.Joystick.gameObject, false);
            Assert.False(s.Joystick.contorlbn.activeSelf);
            Assert.False(NGUIINputControl.showcontrol);
            Assert.Empty(Engine.Errors);
        }

        static FloorCollider Floor(Vector3 at)
        {
            GameObject go = new GameObject("floor");
            go.transform.position = at;
            go.AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1);
            return go.AddComponent<FloorCollider>();
        }

        [Fact]
        public void Floors_ThePlayerSteppingOntoTheNextFloorMovesWithIt()
        {
            MazeScene s = Danger.OpenMaze();
            FloorCollider a = Floor(new Vector3(50, -0.05f, 50)), b = Floor(new Vector3(51, -0.05f, 50));
            Danger.Put(s, a.transform.position);
            Danger.Frames(1);
            Danger.Put(s, b.transform.position);
            Danger.Frames(1);
            b.transform.position += new Vector3(0, 0, 1);
            Assert.Equal(51f, s.Player.transform.position.z, 3);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MazeStart_SetsTheMinimapCameraUpOverThePlayer()
        {
            MazeScene s = MazeScene.Build();
            Assert.Equal(new Rect(0.04f, 0.75f, 0.125f, 0.2f), s.Minimap.maincam.rect);
            Assert.Equal(3f, s.Minimap.maincam.orthographicSize);
        }
    }
}
