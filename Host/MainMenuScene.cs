// The MainMenu scene's objects, built in code (scenes are not written here): the host and the tests
// both start the main menu from Build.
using System.Linq;
using System.Reflection;
using MainMenu;
using Plugins.FBConnect;
using UnityEngine;

namespace Host
{
    public static class MainMenuScene
    {
        static readonly string[] buttons = { "btnStoryMode", "btnShop", "btnCustomizeMaze", "btnOptions", "btnAchievements", "btnFacebook", "btnNew" };

        /// <summary>The UI root with the menu's handler, buttons, popup root, fade and labels; the
        /// walking path with the character and the enemy; the quit and Facebook handlers.</summary>
        public static MainMenuHandler Build()
        {
            new GameObject("QuitHandler").AddComponent<QuitHandler>();
            new GameObject("FBInterface").AddComponent<FBInterface>();

            GameObject root = new GameObject("UI Root");
            GameObject camera = Child(root, "Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<UICamera>();
            GameObject panel = Child(camera, "Panel");
            panel.AddComponent<UIPanel>();
            MainMenuHandler handler = root.AddComponent<MainMenuHandler>();
            foreach (string name in buttons)
            {
                UIButtonMessage button = Child(panel, name).AddComponent<UIButtonMessage>();
                button.target = root;
                button.functionName = "ButtonHandler";
            }
            UITexture fade = Child(panel, "FadeIn").AddComponent<UITexture>();
            TweenAlpha tween = fade.gameObject.AddComponent<TweenAlpha>();
            tween.to = 0f;
            tween.onFinished.Add(new EventDelegate { target = handler, methodName = "FadeInFinished" });
            Set(handler, "fadeInTexture", fade);
            Set(handler, "spriteBg", Child(panel, "Background").AddComponent<UISprite>());
            Set(handler, "btnFb", panel.transform.Find("btnFacebook"));
            Set(handler, "goPopup", Child(panel, "Popup"));
            handler.useridlabel = Child(panel, "lblUserId").AddComponent<UILabel>();

            // Three edge nodes joined through two inner nodes: E1 - A - E2, A - B - E3.
            GameObject path = new GameObject("Path");
            PathNode e1 = Node(path, "E1", -2f, 0f, true), e2 = Node(path, "E2", 2f, 0f, true), e3 = Node(path, "E3", 0f, 2f, true);
            PathNode a = Node(path, "A", 0f, 0f, false), b = Node(path, "B", 0f, 1f, false);
            e1.neighbours = new[] { a };
            e2.neighbours = new[] { a };
            e3.neighbours = new[] { b };
            a.neighbours = new[] { e1, e2, b };
            b.neighbours = new[] { a, e3 };
            Set(handler, "pathNodes", new[] { e1, e2, e3, a, b });
            Set(handler, "tranCharacter", Child(path, "Character").transform);
            Set(handler, "tranEnemy", Child(path, "Enemy").transform);
            return handler;
        }

        /// <summary>Clicks the newest active object of that name; false when there is none.</summary>
        public static bool Click(string name)
        {
            Transform button = Object.FindObjectsOfType<Transform>().LastOrDefault(t => t.name == name);
            if (button == null) return false;
            UICamera.Click(button.gameObject);
            return true;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        static PathNode Node(GameObject parent, string name, float x, float y, bool isEdge)
        {
            PathNode node = Child(parent, name).AddComponent<PathNode>();
            node.position = new Vector3(x, y, 0f);
            node.isEdge = isEdge;
            return node;
        }

        // The scene sets the handler's serialized private fields, as Unity's scene file does.
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
