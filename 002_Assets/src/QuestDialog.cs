/*
 * Lists every achievement as a QuestBar in a scroll area. Init builds the bars once; OpenInit
 * sorts the achievements, re-inits the existing bars in that order, resets the scroll and logs a
 * view event; Close hides the scroll area and raises OnClose.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class QuestDialog : DialogView {

	public QuestBar				QuestBarPrefab;
	public GameObject			ContentContainer;
	public tk2dUIScrollableArea ScrollContainer;
	public tk2dUIItem			CloseButton;

	public event System.Action	OnClose;

	private List<QuestBar>		Bars;

	public void Init(){

		if(Bars == null){
			Bars = new List<QuestBar>();
			// Bars stack downward from y = 2 in steps of 2.5: 2, -0.5, -3 and so on.
			float singleHeight = 2.5f;
			float yOffset = 2f;
			
			foreach(Achievement achieve in UserManager.Instance.Achievements)
			{
				QuestBar q = (QuestBar)Instantiate (QuestBarPrefab, Vector3.zero, Quaternion.identity);
				q.Init (achieve);
				q.transform.parent = ContentContainer.transform;
				q.transform.localPosition = new Vector3(0, yOffset, 0);
				yOffset -= singleHeight;
				Bars.Add (q);
			}
		}
	}
	public void Refresh(){
		foreach(QuestBar bar in Bars){
			bar.Refresh ();
		}
	}

	public void OpenInit () {
		UserManager.Instance.SortAchievements();
		int cur = 0;

		// Reuses bars by index, so Init must have run and the achievement count must not exceed
		// the number of bars built then.
		foreach(Achievement achieve in UserManager.Instance.Achievements)
		{
			Bars[cur].Init (achieve);
			cur++;
		}

		ScrollContainer.SetScrollPercentWithoutEvent (0f);
		ScrollContainer.gameObject.SetActive (true);

		// stats
		StatsManager.Instance.LogEvent("achievementView", 
		                               new System.Collections.Generic.Dictionary<string, object> {
			                              {"playerLevel", UserManager.Instance.User.Level.LevelNum.ToString()},
			                              {"payerStatus", UserManager.Instance.User.Stats.PayerStatus.ToString()},
			                          });
	}
	
	public override void Close() {
		ScrollContainer.gameObject.SetActive (false);

		if (OnClose != null) {
			OnClose();
		}
	}

	// Use this for initialization
	void Start () {
		CloseButton.OnClick += CloseButton_OnClick;
	}
	

	void CloseButton_OnClick ()
	{
		this.Close ();
	}
}
