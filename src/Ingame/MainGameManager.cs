/*
 * Per-round state built on GameManager: it counts coins, runs a countdown timer and moves the
 * round from Preparing to Playing. Start subscribes OnCoinHit to Coin's static destroy event. Each
 * destroyed coin then adds its coinvalue to coinCollected and pushes the total to
 * coinUpdateCallback listeners. While Playing and unpaused, Update lowers timer by the frame time,
 * and the private setter reports each value to timerUpdateCallback listeners.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ingame
{
    public class MainGameManager : GameManager
    {
        /// <summary>
        /// This shares GameManager's single instance slot and casts it, so the getter throws if
        /// that slot holds some other GameManager subclass.
        /// </summary>
        public new static MainGameManager instance { get { return (MainGameManager)GameManager.instance; } set { GameManager.instance = value; } }

        private int star_;
        public int star
        {
            get
            {
                return star_;
            }
            set
            {
                star_ = value;
            }
        }

        public delegate void CoinUpdateDelegate(int value);
        /// <summary>
        /// Starting with an empty delegate lets OnCoinHit invoke it without a null check, even after
        /// every listener has been removed.
        /// </summary>
        public CoinUpdateDelegate coinUpdateCallback = delegate { };
        public void AddCoinUpdateCallback(CoinUpdateDelegate callback)
        {
            coinUpdateCallback += callback;
        }

        public void RemoveCoinUpdateCallback(CoinUpdateDelegate callback)
        {
            coinUpdateCallback -= callback;
        }

        private int _coinCollected;
        public int coinCollected
        {
            get
            {
                return _coinCollected;
            }
            set
            {
                _coinCollected = value;
            }
        }

        public List<Constant.ITEMID> itemCollectedlst = new List<Constant.ITEMID>();

        /// <summary>
        /// This runs on every coin destruction, not only on pickup, because it hangs off Coin's
        /// OnDestroy.
        /// </summary>
        private void OnCoinHit(Coin coin)
        {
            coinCollected += coin.coinvalue;
            coinUpdateCallback(coinCollected);
        }

        public int totalCoin;

        public delegate void TimerUpdateDelegate(float time);
        private TimerUpdateDelegate timerUpdateCallback = delegate { };
        public void AddTimerUpdateCallback(TimerUpdateDelegate callback)
        {
            timerUpdateCallback += callback;
        }

        public void RemoveTimerUpdateCallback(TimerUpdateDelegate callback)
        {
            timerUpdateCallback -= callback;
        }

        private float timeMax = 300;
        private float _timer = 300;
        public float timer
        {
            get
            {
                return _timer;
            }
            // Every set, which happens once per frame while playing, notifies listeners with the
            // new value.
            private set
            {
                _timer = value;
                timerUpdateCallback(timer);
            }
        }

        /// <summary>
        /// Seconds used so far: with timeMax 300 and timer 250, timeUse is 50.
        /// </summary>
        public float timeUse { get { return timeMax - timer; } }

        public void UpdateItemButtons()
        {
            MainGameUiHandler ui = GameObject.FindObjectOfType<MainGameUiHandler>();
            ui.UpdateItemButtons();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected void Start()
        {
            Coin.AddOnCoinDestroyDelegate(OnCoinHit);
        }

        protected void Update()
        {
            switch (statusCurr)
            {
                case Status.Preparing:
                    // The round leaves Preparing only once maze generation reports FINISH and
                    // statusNext already asks for Playing.
                    if (MazeGenerator.instance.state == GENSTATE.FINISH && statusNext == Status.Playing)
                    {
                        statusCurr = Status.Playing;
                    }
                    break;
                case Status.Playing:
                    if (!MazeGenerator.instance.isPause())
                    {
                        timer = timer - Time.deltaTime;
                    }
                    break;
            }
        }

        protected void OnDestroy()
        {
            // Without this, the static event would keep calling this manager after it is
            // destroyed.
            Coin.RemoveOnCoinDestroyDelegate(OnCoinHit);
        }
    }
}
