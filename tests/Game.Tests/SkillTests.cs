/*
 * Drives a maze scene through the Danger helpers: open a maze, put the player on a grid cell,
 * place prefabs at cells, tap or walk, and advance frames. The tests then check the player's
 * state, hero and position, and the skill button's sprite and visibility. Mission goals are
 * registered with Danger.Goal before the action, so CheckState(0) can show afterwards that the
 * skill use or trap was counted.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Heroes and their skills in the maze: the character picker, the skill button with the rush of
    /// CHA005 and CHA007, and the skill walls that offer a hero's skill.
    /// </summary>
    public class SkillTests : GameTest
    {
        [Fact]
        public void CharacterPicker_TappingThePlayerOffersTheUnlockedHeroesAndSwitches()
        {
            // CHA001 needs no unlock; with CHA003 and CHA005 unlocked, the picker offers exactly
            // those three.
            GameData.SetCharUnlock(PLAYERID.CHA003, true);
            GameData.SetCharUnlock(PLAYERID.CHA005, true);
            MazeScene s = Danger.OpenMaze();
            Danger.Put(s, Danger.Cell(2, 2));
            Danger.Frames(3);
            Player before = s.Player;

            // The tap lands 0.3 above the player's position, converted to screen coordinates, and
            // opens the character picker.
            Danger.Tap(Danger.OnScreen(s, s.Player.transform.position + new Vector3(0, 0.3f, 0)));
            MainGameCharactSelectButton[] buttons = s.PanelCharacterSelect.GetComponentsInChildren<MainGameCharactSelectButton>();
            // The ids are sorted so that the check does not depend on button order.
            Assert.Equal(new[] { PLAYERID.CHA001, PLAYERID.CHA003, PLAYERID.CHA005 }, buttons.Select(b => b.charId).OrderBy(p => p));
            Assert.True(buttons.Single(b => b.charId == PLAYERID.CHA001).selected);
            // The buttons take clicks once they have grown in.
            Danger.Frames(3);
            UICamera.Click(buttons.Single(b => b.charId == PLAYERID.CHA003).gameObject);
            Danger.Frames(1);

            Assert.Equal(PLAYERID.CHA003, s.Player.playerid);
            // A destroyed Unity object converts to false, so the previous Player object was
            // replaced rather than changed in place.
            Assert.False(before);
            // The new hero stays on the same cell; x is compared to three decimal places.
            Assert.Equal(Danger.Cell(2, 2).x, s.Player.transform.position.x, 3);
            Assert.Empty(s.PanelCharacterSelect.GetComponentsInChildren<MainGameCharactSelectButton>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SkillButton_RushesStunsMonstersOnTheWayStopsAtAWallThenCoolsDown()
        {
            MazeScene s = Danger.OpenMaze();
            MissionTarget used = Danger.Goal(s, MISSION_TARGET.USESKILL, MT_SUBTARGET.MTS_SKILLC5);
            Danger.Put(s, Danger.Cell(1, 2));
            s.Control.ChangeCharater(PLAYERID.CHA005);
            // Walking right with D leaves the hero facing right. Put then returns it to (1,2), so
            // the rush heads right through (2,2), as the later x > column 4 check shows.
            Danger.Walk(KeyCode.D, 2);
            Danger.Put(s, Danger.Cell(1, 2));
            Danger.Frames(1);
            SkillBtn button = s.Control.playerSkillbn;
            Assert.True(button.gameObject.activeSelf);
            Assert.Equal("btn_char005", button.icon.spriteName);

            // The monster sits at (2,2), in the path of the rush.
            NPC001A monster = Danger.Place<NPC001A>("prefabs/Enemy/NPC001A", 2, 2);
            UICamera.Click(button.gameObject);
            Assert.Equal(Player.PLAYERSTATE.RUSHING, s.Player.state);
            // The loop waits frame by frame until the rush ends, capped at 30 frames so that a
            // rush which never ends still lets the test finish.
            for (int i = 0; i < 30 && s.Player.state == Player.PLAYERSTATE.RUSHING; i++)
            {
                Danger.Frames(1);
            }
            Assert.Equal(NPC.AICondition.STUN, monster.acon);
            Assert.True(used.CheckState(0));
            // The rush ends in IMPACT against a wall, past column 4.
            Assert.Equal(Player.PLAYERSTATE.IMPACT, s.Player.state);
            Assert.True(s.Player.transform.position.x > Danger.Cell(4, 2).x);

            // After the crash the skill cools down for 5 s, the button fading back in.
            Danger.Frames(4);
            Assert.Equal(Player.PLAYERSTATE.NORMAL, s.Player.state);
            Danger.Frames(10);
            // Fourteen frames after the crash the icon is only partly faded back in, with alpha
            // between 0.25 and 0.6.
            Assert.InRange(button.icon.color.a, 0.25f, 0.6f);
            // A click during the cooldown does nothing, and the state stays NORMAL.
            UICamera.Click(button.gameObject);
            Assert.Equal(Player.PLAYERSTATE.NORMAL, s.Player.state);

            // CHA007 has its own rush.
            s.Control.ChangeCharater(PLAYERID.CHA007);
            // Walking left with A turns the new hero left, so the rush from (4,2) must move more
            // than 2 units toward smaller x.
            Danger.Walk(KeyCode.A, 2);
            Danger.Put(s, Danger.Cell(4, 2));
            Vector3 at = s.Player.transform.position;
            Danger.Frames(1);
            UICamera.Click(button.gameObject);
            Assert.Equal(Player.PLAYERSTATE.RUSHING, s.Player.state);
            Danger.Frames(10);
            Assert.True(s.Player.transform.position.x < at.x - 2f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SkillWall_OffersItsHerosSkillThatBreaksIt()
        {
            // CHA007 is unlocked so that the second wall has a free hero to offer.
            GameData.SetCharUnlock(PLAYERID.CHA007, true);
            MazeScene s = Danger.OpenMaze();
            MissionTarget broken = Danger.Goal(s, MISSION_TARGET.ACTIVETRAP, MT_SUBTARGET.MTS_TRAP023);
            Trap023 wall = Danger.Place<Trap023>("prefabs/trap/OB023", 2, 2, WALLDIRECTION.UPPER);
            SkillBtn button = s.Control.playerSkillbn;

            // Walking up to it the first time explains the skill button and pauses the maze.
            Danger.Put(s, Danger.Cell(2, 2));
            Danger.Frames(2);
            Assert.True(s.Generator.isPause());
            Assert.Equal("Tap the skill button to use your character's skill.", Danger.Popup(s).tutorialtext.text);
            Assert.Equal(1, Danger.Talk(s));
            Assert.True(button.gameObject.activeSelf);
            Assert.Equal("btn_char003", button.icon.spriteName);

            // One click switches the player to CHA003 and breaks the wall. The grid loses its
            // upper wall, the collider is turned off, the mission counts the trap and the button
            // hides. Two frames later the wall's popup control is gone.
            UICamera.Click(button.gameObject);
            Assert.Equal(PLAYERID.CHA003, s.Player.playerid);
            Assert.Null(s.Generator.GetGrid(2, 2).GetWall(WALLDIRECTION.UPPER));
            Assert.False(wall.bcollider.enabled);
            Assert.True(broken.CheckState(0));
            Assert.False(button.gameObject.activeSelf);
            Danger.Frames(2);
            Assert.Null(wall.GetComponent<CharSkillPopUpControl>());

            // CHA005's wall wants a level CHA005 lacks; with CHA007 free, CHA007 is offered instead,
            // until the player walks off.
            Danger.Place<Trap025>("prefabs/trap/OB025", 4, 2, WALLDIRECTION.UPPER);
            Danger.Put(s, Danger.Cell(4, 2));
            Danger.Frames(2);
            Assert.True(button.gameObject.activeSelf);
            Assert.Equal("btn_char007", button.icon.spriteName);
            // Moving to (4,0), away from the wall, hides the offered button again.
            Danger.Put(s, Danger.Cell(4, 0));
            Danger.Frames(2);
            Assert.False(button.gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }
    }
}
