/*
 * Abstract base that holds a game's current and previous Status. Each change of statusCurr to a
 * different value notifies the callbacks registered through AddStatusChangeCallback.
 */
using UnityEngine;

namespace Ingame
{
	public abstract class GameManager : MonoBehaviour {
		public enum Status
		{
			Preparing = 0x1,
			Playing = 0x2,
			TutorialCompose = 0x4,
			/// <summary>
			/// Backpack and TutorialCompose share 0x4, so equality tests cannot tell them apart.
			/// </summary>
			Backpack = 0x4,
			CharacterSelect = 0x8,
			
			TutorialItem = 0x2 + 0x4,
			TutorialShop = 0x4 + 0x8,
			TutorialEquip = 0x4 + 0x10,
			
			End  = 0x10,
			/// <summary>
			/// Win, Lose and LoseMission each add their own bit to End's 0x10; Win, for example, is
			/// 0x30.
			/// </summary>
			Win  = 0x10 + 0x20,
			Lose = 0x10 + 0x40,
			LoseMission = 0x10 + 0x80,
			Tutorial = 0x1 + 0x4
		};
		public delegate void StatusChangeDelegate(Status from, Status to);
		public static GameManager instance{get; protected set;}

		protected GameManager.Status _statusPrev = GameManager.Status.Preparing;
		public GameManager.Status statusPrev{
			get { return _statusPrev; }
			protected set { _statusPrev = value; }
		}
		protected GameManager.Status _statusCurr = GameManager.Status.Preparing;
		public GameManager.Status statusCurr {
			get { return _statusCurr; }
			set {
				// Setting the same status is ignored, so callbacks only see real changes,
				// receiving the old and the new value.
				if (statusCurr == value)
					return;
				
				statusPrev = statusCurr;
				_statusCurr = value;
				statusChangeCallback(statusPrev, statusCurr);
			}
		}
		public GameManager.Status statusNext{get; set;}

		public void AddStatusChangeCallback(GameManager.StatusChangeDelegate callback)
		{
			statusChangeCallback += callback;
		}
		
		public void RemoveStatusChangeCallback(GameManager.StatusChangeDelegate callback)
		{
			statusChangeCallback -= callback;
		}
		
		/// <summary>
		/// Starts as a no-op so the setter can invoke it before any callback is added.
		/// </summary>
		private GameManager.StatusChangeDelegate statusChangeCallback = (from, to) => { return ;};
		private static GameManager.StatusChangeDelegate mc;
		
		protected virtual void Awake() {
			instance = this;
		}
		protected GameManager()
		{
		}
	}
	
}
