/*
 * Shows the best times and names for one stage under week, month and all-time tabs, alongside the
 * player's own best time. Create stores the zone and stage. When the opening animation ends, the
 * popup requests the player's score and selects the week tab. Each tab highlights itself, blanks
 * the rows and requests its data, which DisplayData writes back.
 */
using UnityEngine;
using System;

namespace Popup
{
	public class LearderboardPopup : PopupDialog
	{
		#region inspector property
		
		/// <summary>
		/// Records and names are parallel by index; ClearData assumes l_names has at least as many
		/// labels as l_records.
		/// </summary>
		[SerializeField] private UILabel[] l_records;
		[SerializeField] private UILabel[] l_names;
		
		[SerializeField] private UILabel l_best;
		[SerializeField] private UILabel l_stage;
		
		[SerializeField] private ButtonObj[] btn_objects;
		
		#endregion
		
		private int zoneId;
		
		private int stageId;

		#region button method
		
		private void ClosePopUP(GameObject gO)
		{
			this.Dismiss();
		}
		
		private void ClearData()
		{
			for (int i = 0; i < this.l_records.Length; i++)
			{
				this.l_records[i].text = "---";
				this.l_names[i].text = "---";
			}
		}

		/// <summary>
		/// Tab index 0 fetches the week data; Button2 and Button3 use indexes 1 and 2 for month and
		/// all time.
		/// </summary>
		private void Button1(GameObject go)
		{
			for (int i = 0; i < btn_objects.Length; i++)
			{
				this.btn_objects[i].SetOn(i == 0);
			}

			this.ClearData();
			
			LocalData.LearderboardData.GetWeek(this.zoneId, this.stageId, this.DisplayData);
		}
		
		private void Button2(GameObject go)
		{
			for (int i = 0; i < btn_objects.Length; i++)
			{
				this.btn_objects[i].SetOn(i == 1);
			}
			
			this.ClearData();
			
			LocalData.LearderboardData.GetMonth(this.zoneId, this.stageId, this.DisplayData);
		}
		
		private void Button3(GameObject go)
		{
			for (int i = 0; i < btn_objects.Length; i++)
			{
				this.btn_objects[i].SetOn(i == 2);
			}
			
			this.ClearData();

			LocalData.LearderboardData.GetAllTime(this.zoneId, this.stageId, this.DisplayData);
		}
		private void DisplayData(LocalData.LearderboardData[] datas)
		{
			// Entry i fills row i, so the data is expected to have no more entries than there are
			// row labels.
			for (int i = 0; i < datas.Length; i++)
			{
				LocalData.LearderboardData entry = datas[i];
				l_records[i].text = string.Format("{0:0.00}s", entry.bestTime);
				l_names[i].text = entry.displayName;
			}
			// Stage number is (zoneId - 1) * 25 + stageId; zone 2, stage 3 shows 28.
			this.l_stage.text = string.Format("{0} {1}", GameData.GetTranslate("STAGE"), (zoneId -1) * 25 + stageId);

		}
		
		private void DisplaySelfScore()
		{
			// "---" stays shown when the score callback returns null.
			this.l_best.text = "---";
			LocalData.ScoreData.GetScore(this.zoneId, this.stageId, delegate(LocalData.ScoreData score) {
				if (score != null)
				{
					this.l_best.text = string.Format("{0:0.00}s", score.bestTime);
				}
			});
		}
		#endregion
		
		#region func of popup
		
		public override void AnimationFinish ()
		{
			base.AnimationFinish ();
			
			if (!this.dismiss)
			{
				this.DisplaySelfScore();
				// Passing null is harmless because the tab handlers never read their argument.
				this.Button1(null);
			}
		}

		public static LearderboardPopup Create(GameObject parent, int zoneId, int stageId, DialogDidDismissDelegate dismissCallback)
		{
			GameObject prefPopup = Resources.Load<GameObject>("UI/Popup/popup_learderboard");
			GameObject go = NGUITools.AddChild(parent, prefPopup);
			LearderboardPopup popup = go.GetComponent<LearderboardPopup>();
			popup.zoneId = zoneId;
			popup.stageId = stageId;
			popup.dismissCallback += dismissCallback;
			NormalizeDepths(popup);
			return popup;
		}
		#endregion
		
		/// <summary>
		/// Each tab has an on object and an off object, and SetOn shows exactly one of them.
		/// </summary>
		[Serializable]
		public class ButtonObj
		{
			public GameObject onObj;
			
			public GameObject offObj;

			public void SetOn(bool isOn)
			{
				this.onObj.SetActive(isOn);
				this.offObj.SetActive(!isOn);
			}
		}
	}
}
