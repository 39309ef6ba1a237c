/*
 * Builds a 2D Toolkit button from a text mesh, a sliced background sprite and an optional icon.
 * UpdateButton reapplies everything; it runs on Start and after each setter. In dynamic mode the
 * background is fitted around the rendered text plus padding, and in fixed mode it uses FixedWidth
 * and FixedHeight. In both modes the BoxCollider is resized to the background's rendered bounds.
 * The button needs Content with a tk2dTextMesh and a Renderer, Background with a tk2dSlicedSprite,
 * Icon with a tk2dSprite, and a BoxCollider on this object.
 */
using UnityEngine;

public class GenericButton : MonoBehaviour
{
    #region BUTTON STYLE CONSTANTS

    /// <summary>
    /// Sprite names in the button's sprite collection; BackgroundId and IconId take values like
    /// these.
    /// </summary>
    private const string BG_CHROME_BLUE = "ui_button_chrome_blue";
    private const string BG_CHROME_GRAY = "ui_button_chrome_gray";
    private const string BG_CHROME_GREEN = "ui_button_chrome_green";
    private const string BG_CHROME_YELLOW = "ui_button_chrome_yellow";
    private const string BG_BLUE = "ui_button_no_chrome_blue";
    private const string BG_GRAY = "ui_button_no_chrome_gray";
    private const string BG_GREEN = "ui_button_no_chrome_green";
    private const string BG_YELLOW = "ui_button_no_chrome_yellow";

    private const string ICON_NONE = "";
    private const string ICON_GOLD_STAR = "button_star";
    private const string ICON_COIN_STACK = "coins_6";
    private const string ICON_COIN_STACKS = "coins_3";
    private const string ICON_CREDIT = "icon_buy_more_credits";
    private const string ICON_CUSTOMER_SUPPORT = "icon_customer_support";
    private const string ICON_INFO = "icon_info";
    private const string ICON_MUSIC_OFF = "icon_music_off";
    private const string ICON_MUSIC_ON = "icon_music_on";
    private const string ICON_RATE = "icon_rate_app";
    private const string ICON_RETURN_TO_LOBBY = "icon_return_to_lobby";
    private const string ICON_SOUND_OFF = "icon_sound_effects_off";
    private const string ICON_SOUND_ON = "icon_sound_effects_on";

    #endregion


    public GameObject Content;
    public GameObject Background;
    public GameObject Icon;

    public string ButtonText;

    /// <summary>
    /// True fits the background around the rendered text plus padding. False uses FixedWidth and
    /// FixedHeight instead.
    /// </summary>
    public bool UseDynamicResizing;

    /// <summary>
    /// The background draws at this order; text and icon draw one above it.
    /// </summary>
    public int OrderInLayer;

    public string BackgroundId = BG_CHROME_BLUE;
    public string IconId = string.Empty;

    /// <summary>
    /// Padding is in the sliced sprite's dimension units, not world units.
    /// </summary>
    public float PaddingLeft = 10;
    public float PaddingRight = 10;
    public float PaddingTop = 10;
    public float PaddingBottom = 10;

    public float FixedWidth = 200;
    public float FixedHeight = 53;

    public float ButtonTextScale = 10;

    // Use this for initialization
    void Start() {
        UpdateButton();
    }

    // Update is called once per frame
    void Update() {

    }
    
    public void SetText(string text) {
        ButtonText = text;
        UpdateButton();
    }

    public void SetTextScale(int scale) {
        ButtonTextScale = scale;
        UpdateButton();
    }

    public void SetBackground(string id) {
        BackgroundId = id;
        UpdateButton();
    }

    public void SetIcon(string id) {
        IconId = id;
        UpdateButton();
    }

    private void UpdateButton() {
        tk2dTextMesh textMesh = Content.GetComponent<tk2dTextMesh>();
        textMesh.text = ButtonText;
        textMesh.scale = new Vector3(ButtonTextScale, ButtonTextScale, ButtonTextScale);
        textMesh.Commit();

        tk2dSlicedSprite background = Background.GetComponent<tk2dSlicedSprite>();
        background.SetSprite(BackgroundId);
        // default sizing to 100x100 since sprite is square
        background.dimensions = new Vector2(100, 100);

        // The size was just set to a known 100×100, so dividing 100 by the rendered world size
        // gives dimension units per world unit. A background 2 world units wide gives a multiplier
        // of 50.
        float backgroundBoundsX = background.GetComponent<Renderer>().bounds.size.x;
        float backgroundUnitMultX = 100 / backgroundBoundsX;

        float backgroundBoundsY = background.GetComponent<Renderer>().bounds.size.y;
        float backgroundUnitMultY = 100 / backgroundBoundsY;

        if (UseDynamicResizing) {
            // Text bounds are converted to dimension units. Text 1.2 world units wide at
            // multiplier 50 is 60 units, so paddings of 10 and 10 give a width of 80.
            float textMeshBoundsX = Content.GetComponent<Renderer>().bounds.size.x;
            float textTargetWidth = textMeshBoundsX * backgroundUnitMultX;

            float textMeshBoundsY = Content.GetComponent<Renderer>().bounds.size.y;
            float textTargetHeight = textMeshBoundsY * backgroundUnitMultY;

            float renderedWidth = PaddingLeft + PaddingRight + textTargetWidth;
            float renderedHeight = PaddingTop + PaddingBottom + textTargetHeight;

            background.dimensions = new Vector2(renderedWidth, renderedHeight);

            // Shifts the text by half the padding difference, converted back into world units and
            // then into local space. Left 20, right 10, multiplier 50 and scale 1 give 0.1, and
            // equal paddings keep the text centered.
            float contentPositionX = ((PaddingLeft - PaddingRight) / backgroundUnitMultX) / 2 * (1 / this.transform.lossyScale.x);
            float contentPositionY = ((PaddingBottom - PaddingTop) / backgroundUnitMultY) / 2 * (1 / this.transform.lossyScale.y);
            Content.transform.localPosition = new Vector3(contentPositionX, contentPositionY, Content.transform.localPosition.z);

            // change collider to match
            BoxCollider collider = this.GetComponent<BoxCollider>();

            // Renderer bounds are in world space, so dividing by lossyScale gives the collider's
            // local size. The collider's z size is kept.
            float colliderX = background.GetComponent<Renderer>().bounds.size.x * (1 / this.transform.lossyScale.x);
            float colliderY = background.GetComponent<Renderer>().bounds.size.y * (1 / this.transform.lossyScale.y);

            collider.size = new Vector3(colliderX, colliderY, collider.size.z);
        } else {
            // FixedWidth is scaled into world units, then into dimension units. A FixedWidth of
            // 200 at scale 0.01 and multiplier 50 gives 2 world units, which becomes 100.
            float forcedWidth = FixedWidth * this.transform.lossyScale.x;
            float renderedWidth = forcedWidth * backgroundUnitMultX;

            float forcedHeight = FixedHeight * this.transform.lossyScale.y;
            float renderedHeight = forcedHeight * backgroundUnitMultY;

            background.dimensions = new Vector2(renderedWidth, renderedHeight);

            // Fixed-size buttons keep the text centered.
            Content.transform.localPosition = new Vector3(0, 0, Content.transform.localPosition.z);

            // change collider to match
            BoxCollider collider = this.GetComponent<BoxCollider>();
            
            float colliderX = background.GetComponent<Renderer>().bounds.size.x * (1 / this.transform.lossyScale.x);
            float colliderY = background.GetComponent<Renderer>().bounds.size.y * (1 / this.transform.lossyScale.y);

            collider.size = new Vector3(colliderX, colliderY, collider.size.z);
        }

        tk2dSprite iconSprite = Icon.GetComponent<tk2dSprite>();

        // An empty IconId hides the icon and resets its x to 0, keeping y and z.
        if (IconId == string.Empty) {
            Icon.SetActive(false);

            iconSprite.transform.localPosition = new Vector3(0, iconSprite.transform.localPosition.y, iconSprite.transform.localPosition.z);
        } else {
            Icon.SetActive(true);
            iconSprite.SetSprite(IconId);

            // we need to put the icon on the left side of the button, nudge it 10 px away from the left
            float iconPositionX = (-1 * (background.GetComponent<Renderer>().bounds.size.x / 2) + (iconSprite.GetComponent<Renderer>().bounds.size.x / 2)) * (1 / this.transform.lossyScale.x) + 10;
            // The 10 is added in local units after the conversion. A background 4 world units wide
            // and an icon 0.5 wide at scale 0.01 give (−2 + 0.25) × 100 + 10 = −165.
            iconSprite.transform.localPosition = new Vector3(iconPositionX, iconSprite.transform.localPosition.y, iconSprite.transform.localPosition.z);
        }

        // Text and icon share the order one above the background, so both draw over it.
        background.SortingOrder = this.OrderInLayer;
        textMesh.SortingOrder = this.OrderInLayer + 1;
        iconSprite.SortingOrder = this.OrderInLayer + 1;
    }
}
