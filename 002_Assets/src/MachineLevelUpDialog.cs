/*
 * Shows a machine level-up popup. Init fills in the machine sprite, the level and two bonus
 * amounts, then plays a level-up sound. Open scales the dialog in from zero. The OK button closes
 * it and notifies a one-shot OnClose listener.
 */
using UnityEngine;

public class MachineLevelUpDialog : DialogView
{
	public tk2dSprite MachineImage;
	public tk2dUIItem OkButton;
	public tk2dTextMesh MachineLevelText;
	public tk2dTextMesh LevelUpBonusText;
	public tk2dTextMesh DailyBonusText;
	
	public System.Action OnClose { get; set; }
	
	public void Init(string machineName, int machineLevel, double levelUpBonus, double dailyBonus)
	{
		MachineImage.SetSprite(machineName);
		MachineLevelText.text = machineLevel.ToString();
		// The n0 format rounds to a whole number with group separators, so 12345.6 shows as 12,346
		// under a culture that groups digits with commas.
		LevelUpBonusText.text = string.Format ("{0:n0}", levelUpBonus);
		DailyBonusText.text = string.Format ("{0:n0}", dailyBonus);
		
		SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip,
		                                1,
		                                0,
		                                -1);
	}
	
	public override void Open()
	{
		this.gameObject.transform.localScale = Vector3.zero;
		Holoville.HOTween.HOTween.To(this.gameObject.transform, .5f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1, 1, 1)));
		
		base.Open();
	}
	
	// Use this for initialization
	void Start ()
	{
		OkButton.OnClick += OnOkClick;
	}

	private void OnOkClick()
	{
		Close();

		// Let anyone who's listening know it's done
		if(OnClose != null)
		{
			OnClose();
		}

		OnClose = null;
	}
}
