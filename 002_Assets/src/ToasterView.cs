/*
 * Displays one toast from a ToasterConfig. Populate copies text and image into whichever display
 * parts are assigned, and stores the start and end positions that ToasterManager reads when
 * sliding the view out.
 */
using UnityEngine;
using Assets.SlotMachineLogic;

public class ToasterView : MonoBehaviour
{
    public const string DiamondImage = "xp_diamond";
    public const string MachineLevelImage = "ui_machine_level";

	public tk2dTextMesh TitleText;
	public tk2dTextMesh DescriptionText;
	public tk2dSprite ImageSprite;
	public Vector3 StartPosition;
	public Vector3 EndPosition;

	public virtual void Populate(ToasterConfig config)
	{
        // Empty config strings leave the prefab's existing text or sprite in place.
        if (this.TitleText != null && !string.IsNullOrEmpty(config.Title))
        {
            this.TitleText.text = config.Title;
        }

        if (this.DescriptionText != null && !string.IsNullOrEmpty(config.Description))
        {
            this.DescriptionText.text = config.Description;
        }

        if (this.ImageSprite != null && !string.IsNullOrEmpty(config.Image))
        {
            this.ImageSprite.SetSprite(config.Image);
        }

        this.StartPosition = config.StartPosition;
        this.EndPosition = config.EndPosition;
    }
}
