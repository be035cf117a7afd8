/*
 * Builds a StoryControl by hand and checks that its boards run one at a time, each with its story
 * line. Boards move on by time or by tap, and a tap on the last board loads Map. Build keeps the
 * root inactive while it wires the boards, each with a disabled 3 s position tween from (0,-500,0)
 * and a scale tween from 0 to 1. Only then does it activate the root, so StoryControl starts with
 * every board set. Tap holds the mouse for one frame and lets two more frames pass.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Story scene: StoryControl shows its boards one after another with the story lines.</summary>
    public class StoryTests : GameTest
    {
        static StoryControl Build(int boards)
        {
            var root = new GameObject("Story");
            root.SetActive(false);
            StoryControl story = root.AddComponent<StoryControl>();
            story.content = new GameObject("content").AddComponent<UILabel>();
            story.storybroad1 = new StoryBroadControl[boards];
            for (int i = 0; i < boards; i++)
            {
                var board = new GameObject("board" + i);
                board.transform.parent = root.transform;
                TweenPosition tp = board.AddComponent<TweenPosition>();
                tp.from = new Vector3(0, -500, 0);
                tp.duration = 3;
                tp.enabled = false;
                TweenScale ts = board.AddComponent<TweenScale>();
                ts.from = Vector3.zero;
                ts.to = Vector3.one;
                ts.duration = 3;
                ts.enabled = false;
                StoryBroadControl control = story.storybroad1[i] = board.AddComponent<StoryBroadControl>();
                control.tp = new[] { tp };
                control.ts = new[] { ts };
            }
            root.SetActive(true);
            return story;
        }

        static void Tap()
        {
            Input.SetMouseButton(0, true);
            Frames(1);
            Input.SetMouseButton(0, false);
            Frames(2);
        }

        [Fact]
        public void BoardsAdvanceWithTheirLinesOnTimeOrOnATapAndTheLastLoadsTheMap()
        {
            StoryControl story = Build(5);
            string[] lines = Resources.Load<TextAsset>("StoryText/StoryData_EN").text.Split('\n');
            Frames(1);
            Assert.Equal(lines[0], story.content.text);
            // Only the first board's tween has started; the second waits.
            Assert.True(story.storybroad1[0].tp[0].enabled);
            Assert.False(story.storybroad1[1].tp[0].enabled);

            // Six seconds bring the next board.
            Frames(61);
            Assert.Equal(Vector3.zero, story.storybroad1[0].transform.localPosition);
            Assert.Equal(lines[1], story.content.text);

            // A tap ends the running board at once and starts the next.
            Frames(2);
            Tap();
            Assert.Equal(Vector3.zero, story.storybroad1[1].transform.localPosition);
            Assert.Equal(lines[2], story.content.text);
            Tap();
            Tap();
            Assert.Equal(lines[4], story.content.text);
            Assert.All(story.storybroad1.Take(3), b => Assert.False(b.gameObject.activeSelf));
            Assert.Equal("MainMenu", Application.loadedLevelName);

            // A tap on the last board loads Map.
            Tap();
            Assert.Equal("Map", Application.loadedLevelName);
            Assert.Empty(Engine.Errors);
        }
    }
}
