using System;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Each test starts from an empty scene and empty PlayerPrefs, with the game's caches cleared.</summary>
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            Engine.Reset();
            UserData.Clear();
            UserItemData.Clear();
            // GameData caches hearts and translations in statics; these calls of its own clear both.
            GameData.UseHeart();
            GameData.SetLanguage(Constant.Language.EN);
            PlayerPrefs.DeleteAll();
            FB.Reset();
        }

        protected static void Frames(int count, float dt = 0.1f)
        {
            for (int i = 0; i < count; i++) Engine.Step(dt);
        }

        public virtual void Dispose()
        {
            Engine.Reset();
        }
    }
}
