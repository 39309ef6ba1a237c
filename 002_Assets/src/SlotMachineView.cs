/*
 * Loads a slot machine's configuration and builds its reels, highlights, doober emitters and
 * background effects under Content. It then acts as the scene-side view between the slot engine
 * and Unity. Start reads experiment flags to pick which config and tease-result assets to load,
 * builds the Engine.SlotMachine and a state machine, and lays out every reel inside ReelRect.
 * After that, the state machine drives play: it calls Spin, StopSpinning and DisplayAnimation, and
 * listens for the Raise* events. Per-frame Update runs queued timer callbacks and lets the player
 * drag the reels when DragModeEnabled is set. Win display draws payline trails or cell borders,
 * focuses symbols, and spawns prefabs that StopAnimations later tears down.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System;
using Assets.SlotMachineLogic;


/// <summary>
/// Slot machine view.
/// The interface between the game logic and a unity scene.
/// </summary>
public class SlotMachineView : ScreenBehavior
{
	/// <summary>
	/// Screen layout names accepted by SetPosition. Any string other than the tournament one falls
	/// through to the default layout.
	/// </summary>
	public const string SCREEN_POSITION_DEFAULT = "default";
	public const string SCREEN_POSITION_TOURNAMENT = "tournament";
	
    //Unity prefab Content game object, in a game this would be all of the reels.
    public GameObject Content;

    //This is the rectangle othat the machine's reels should be displayed within.
    public Vector4 ReelRect;

    //A text display that shows how much the user won on a payline.
    public tk2dTextMesh PaylineWinDisplay;

    //The prefab renderer used to draw a payline.
    public GameObject PaylineRenderer;

    //The prefab render use draw a winning payout border around a symbol.
    public GameObject BorderRenderer;
    /// <summary>
    /// When true, wins are drawn as animated borders around each winning cell instead of as payline
    /// trails.
    /// </summary>
    public bool DisplayBordersOnWin = false;

    //The prefab renderer used to draw the static payline
    public GameObject StaticPaylineRenderer;

    //A references to the global game logic object
    public GameLogic GameLogic;

    //Prefab for the doober spawners
    public GameObject DooberSpawnerPrefab;

    //Prefab for the highlight effect
    public GameObject HighlightEffect;

    //A debug reference to show the machine name in the unity inspector
    public string MachineName;

    //The name of the Slot Config asset to load as the machine config
    public string SlotConfigName;

    /// <summary>
    /// The game's animation library.
    /// Used for ALL slot machines.
    /// </summary>
    public tk2dSpriteAnimation AnimationLibrary;

    //Backdrop dimmer object, for dimming in bonus mode.
    public GameObject BGDim;

    /// <summary>
    /// The swap animation doover.
    /// </summary>
    public SwapAnimationDoober SwapAnimationDoober;

    // Effect to be drawn on the background
    public SymbolBGEffect SymbolBGEffectPrefab;

    /// <summary>
    /// One emitter per visible cell, indexed [reel][row]. It stays null until BuildEffects runs.
    /// </summary>
    private List<List<DooberEmitter>> DooberSpawners;
    /// <summary>
    /// Background effect per visible cell, indexed [reel][row]. An entry is null when no
    /// SymbolBGEffectPrefab is assigned, so every reader null-checks it.
    /// </summary>
    private List<List<SymbolBGEffect> > BGEffects;

    /// <summary>
    /// Per-cell highlights, indexed [reel][row], created inactive by BuildEffects.
    /// </summary>
    private List< List<Highlight> > SymbolHighlights;
    /// <summary>
    /// One whole-reel-height highlight per reel, indexed by reel number.
    /// </summary>
    private List<Highlight> ReelHighlights;
    /// <summary>
    /// Indexed [size - 1][entry], where each entry is a highlight as wide as size reels. The outer
    /// list grows to the largest super symbol size, so sizes with no super symbol have an empty
    /// list.
    /// </summary>
    private List< List<Highlight> > SuperSymbolHighlights;

    /// <summary>
    /// Where every doober emitted by this view flies to, including resource grants and XP bursts.
    /// </summary>
    public GameObject DooberTarget;

	public GameObject SyncHiddenPrefab;

    /// <summary>
    /// Both positions are captured in Start. The tournament one is the default shifted 172 units
    /// along x, and SetPosition switches between them.
    /// </summary>
    private Vector3 DefaultPosition;
    private Vector3 TournamentPosition;
    
    /// <summary>
    /// Only the primary slot publishes its config to GameLogic and may open the help dialog on
    /// first visit.
    /// </summary>
    public bool IsPrimarySlot = false;
    
    /// <summary>
    /// Spawned for each ResouceGrantAnimation. Its sprite is swapped to the granted resource's
    /// name.
    /// </summary>
    public Doober ResourceGrantDoober;
    /// <summary>
    /// Looked up by name: the first effect whose name contains the resource name is spawned with
    /// the doober.
    /// </summary>
    public List<GameObject> ResourceGrantEffects;
    
    public UILogic UI;
    
    /// <summary>
    /// Set in Start from GameLogic.IsMachineProgressive; while true, FixedUpdate refreshes the
    /// progressive UI every physics step.
    /// </summary>
    public bool IsProgressive = false;
    


    /// <summary>
    /// The current slot machine configuration
    /// loaded from the editor.
    /// </summary>
    public SlotConfig Config;

    /// <summary>
    /// The user object
    /// </summary>
    User User;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // The UI is found by type rather than assigned, so exactly one UILogic is expected in the
        // scene.
        UI = (UILogic)FindObjectOfType(typeof(UILogic));
		
		// The current local position becomes the default layout. The tournament layout sits 172
		// units to the right, the same offset InstantiatePrefabs and SetPosition apply to added
		// prefabs.
		DefaultPosition = transform.localPosition;
        TournamentPosition = new Vector3(DefaultPosition.x + 172f, DefaultPosition.y, DefaultPosition.z);
        
        // Dragging stays off until something else enables it; Update ignores input while this is
        // false.
        DragModeEnabled = false;

        // TimerQueue is created here, so AddTimerEntry must not be called before Start has run.
        TimerQueue = new List<TimerEntry>();
        User = UserManager.Instance.User;

        //Load the requested machine config.
        //On this line, assuming that the right config exists in the
        //Resources directory
        //set the machine name and it should load at runtime.
        System.IO.Stream s = null;

		// The machine-specific override key takes precedence over the global experiment value when
		// the user has it.
		int econEnabled = UserManager.Instance.GetExperiment("E3");
		if(UserManager.Instance.HasExperiment(MachineName + "EconOverride"))
		{
			econEnabled = UserManager.Instance.GetExperiment(MachineName + "EconOverride");
		}

		TextAsset f;
        // Values 1 and 3 select the asset variants with the "_b" suffix; any other value loads the
        // plain name. A loaded asset bundle is preferred over Resources whenever SlotLoader has
        // one.
        if(econEnabled == 1 || econEnabled == 3)
        {
            if(SlotLoader.LatestLoader != null) {
                f = (TextAsset)SlotLoader.LatestLoader.Bundle.LoadAsset(SlotConfigName + "_b");
            } else {
                f = (Resources.Load(SlotConfigName + "_b") as TextAsset);
            }
        }
        else
        {
            if(SlotLoader.LatestLoader != null) {
                f = (TextAsset)SlotLoader.LatestLoader.Bundle.LoadAsset(SlotConfigName);
            } else {
                f = (Resources.Load(SlotConfigName) as TextAsset);
            }
        }
        
        // The whole text asset is copied into a memory stream so SlotConfig can parse it like a
        // file.
        s = new System.IO.MemoryStream(f.bytes);

        Debug.Log("Loaded!!!");

        Config = new SlotConfig(s);
        
        // Machine XP is granted only in a full lobby. Rarity then comes from the lobby bundle
        // whose Name matches the config name, and is left unchanged when none matches.
        Config.GrantMachineXP = User.LastBundleConfig.IsFullLobby();
        if(Config.GrantMachineXP)
        {
            var l = User.LastBundleConfig.Bundles.FirstOrDefault(b => b.Name == Config.Name);
            if(l != null) 
            {
                Config.MachineRarity = l.Lobby;
            } 
        }


        //Dynamically load bets if need be
        if(UserManager.Instance.GetExperiment("MachineBets") == 1 && Engine.GameConfig.Instance.MachineBets != null) {
            var bets = Engine.GameConfig.Instance.MachineBets.FirstOrDefault(m => m.Name == Config.Name);
            if(bets != null && bets.Bets != null) {
                Config.OverrideBets(bets.Bets);
            }
        }

        //Tease results
        Engine.MachineResultCollection teaseResults = null;
        // Tease results are loaded only for managed configs, using the same variant choice as the
        // config ("_bResults" versus "Results"). Otherwise null is passed to the engine.
        if(Config.IsManaged()) 
        {
            TextAsset r;
            if(econEnabled == 1 || econEnabled == 3)
            {
                if(SlotLoader.LatestLoader != null) {
                    r = (TextAsset)SlotLoader.LatestLoader.Bundle.LoadAsset(SlotConfigName + "_bResults");
                } else {
                    r = (Resources.Load(SlotConfigName + "_bResults") as TextAsset);
                }
            }
            else
            {
                if(SlotLoader.LatestLoader != null) {
                    r = (TextAsset)SlotLoader.LatestLoader.Bundle.LoadAsset(SlotConfigName + "Results");
                } else {
                    r = (Resources.Load(SlotConfigName + "Results") as TextAsset);
                }
            }
            System.IO.Stream resultsStream = new System.IO.MemoryStream(r.bytes);
            teaseResults = new Engine.MachineResultCollection();
            teaseResults.ReadFromFile(resultsStream);
        }
		
        // The engine machine is built after bets are overridden, so it sees the final bet list.
        Machine = new Engine.SlotMachine(Config, teaseResults);
		
        // The help dialog is shown only when the user has not viewed help for the LoadTarget's
        // machine and the target is not a high-roller one.
        if(IsPrimarySlot)
        {
            GameLogic.CurrentPrimarySlotConfig = Config;
            LoadTarget target = (LoadTarget)FindObjectOfType(typeof(LoadTarget));

            bool helpAlreadyShown = UserManager.Instance.User.HasViewedHelpForMachine(target.MachineName);
            if(!helpAlreadyShown && !target.IsHighRoller)
            {
                GameLogic.ShowHelpDialog();
            }
        }

        //Setup the state machine
        //Currently only works on spins
        if (Config.AutoSpin)
        {
            StateMachine = new AutoSpinSlotsStateMachine(Machine, User, this, GameLogic);
            StateMachine.TransitionTo(new IdleGameState());
        }
        else
        {
            StateMachine = new SlotsStateMachine(Machine, User, this, GameLogic);
            StateMachine.TransitionTo(new IdleGameState());
        }

        //Construct the reel game objects
        BuildReels(Config.ReelCount);

        // Each reel gets its strip from Config.Layout[j]. Its start position is a random integer
        // from 0 up to, but not including, the strip length, so machines open on varied symbols.
        for (var j = 0; j < Reels.Count; j++)
        {
            ReelView reel = Reels[j];
            reel.VisibleSymbols = Config.VisibleSymbolsPerReel;
            reel.SymbolBG = Config.SymbolBG;
            reel.Symbols = Config.Layout[j];
            reel.ReelPosition = UnityEngine.Random.Range(0, reel.Symbols.Count);
            reel.SwapAnimationDoober = SwapAnimationDoober;
            reel.MachineName = MachineName;
        }

		// The dim overlay starts hidden; win animations turn it on and StopAllSymbolAnimations
		// turns it off.
		RemoveBGDim();
		
		UpdateAchievementResources();
        
        // The machine XP bar is primed with the current value and rarity only when machine XP is
        // granted.
        if(Config.GrantMachineXP)
        {
			UI.MachineLevelUI.Rarity = Config.MachineRarity;
            UI.UpdateMachineExp(GetMachineXP(), true);
        }

		IsProgressive = GameLogic.IsMachineProgressive(MachineName);
		if(IsProgressive) {
			UI.IsProgessiveEnabled = true;
            UI.UpdateProgressiveUI(MachineName);
            UI.ShowProgressiveUI();
		} else {
			UI.IsProgessiveEnabled = false;
			UI.HideProgressiveUI();
		}
		
        // Initial layout follows the tournament window only when the machine has a tournament
        // config and the Tournaments experiment is on. Otherwise the transform keeps its scene
        // position.
        if(GameConfig.Instance.HasTournamentConfigForMachine(MachineName) && UserManager.Instance.GetExperiment("Tournaments") == 1)
        {
            if(UI.TournamentWindow.IsOpen())
            {
                SetPosition(SCREEN_POSITION_TOURNAMENT, false);
            } else {
                SetPosition(SCREEN_POSITION_DEFAULT, false);
            }
        }
        
        if(UserManager.Instance.GetExperiment("StopIndividualReels") == 1)
        {
            // Clears the TouchLayer bit from the UI camera's culling mask. For example, if
            // TouchLayer is layer 8, bit 1<<8 is removed, so objects on that layer are no longer
            // drawn by that camera.
            UI.Camera.cullingMask &= ~(1 << LayerMask.NameToLayer("TouchLayer"));
        }
    }

    /// <summary>
    /// Raises the reel view on spin completed event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">EventArgs e, not used.</param>
    void reelView_OnSpinCompleted(object sender, EventArgs e)
    {
        // Reel events carry the ReelView as sender and are converted to the reel's index in the
        // reels list; a sender not in the list yields -1.
        RaiseSpinComplete(reels.IndexOf(sender as ReelView));
    }


    void reelView_OnReelTouched(object sender, EventArgs e)
    {
        RaiseReelTouched(reels.IndexOf(sender as ReelView));
    }



    /// <summary>
    /// Recent drag speeds in reel heights per second, capped at the last 10 samples. They are
    /// averaged on release to decide between a flick spin and a snap back.
    /// </summary>
    private List<float> dragVelocity = new List<float>();
    /// <summary>
    /// Snap-back tweens from the last release. Spin kills them so they do not pull the reels while
    /// a real spin runs.
    /// </summary>
    private List<Tweener> DragTweens = new List<Tweener>();
    void Update()
    {
        //Advance any timer events
        if (TimerQueue.Count > 0)
        {
            // Due entries are gathered first and run in a second loop. This lets the queue be
            // changed safely while being scanned, and callbacks may add new entries without
            // disturbing this pass.
            foreach (var entry in TimerQueue)
            {
                if (entry.Time < Time.fixedTime)
                {
                    matchedTimerEntries.Add(entry);
                }
            }
            foreach (var match in matchedTimerEntries)
            {
                // Entries whose Valid flag is false are dropped without running their callback.
                if (match.Valid)
                {
                    match.Callback();
                }
                TimerQueue.Remove(match);
            }
            matchedTimerEntries.Clear();
        }
        
        //Handle dragging
        if(DragModeEnabled && GameLogic.UI.Modal == ModalMode.Off)
        {
            //Get the touch / mouse state
            bool touchEnded = false;
            bool touchBegan = false;
            Vector2 touchPosition = Vector2.zero;
            
            //Touch detection
            if(Input.touches.Length > 0)
            {
                // Only the first touch is read. If the mouse button is also held, the mouse
                // position and press state replace the touch values.
                Touch t = Input.touches[0];
                touchEnded = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
                touchBegan = t.phase == TouchPhase.Began;
                
                touchPosition = t.position;
            }
            
            //Mouse Input detection
            if(Input.GetMouseButton(0))
            {
                touchBegan = Input.GetMouseButtonDown(0);
                touchPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            }
            // The end-of-drag flag is finally taken from the mouse button release.
            touchEnded = Input.GetMouseButtonUp(0);
            
            if(touchBegan)
            {
                //Confirm there's actually clicks to find
                Ray ray = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(touchPosition);
                RaycastHit hit;
                // A drag begins only if the press ray hits a collider on the Touch layer.
                // Otherwise the whole Update returns for this frame.
                if (!Physics.Raycast(ray, out hit, float.PositiveInfinity)) return;
                
                if (hit.collider.gameObject.layer != (int)LayerNames.Touch) return;
                
                lastWorldTouch = hit.point;
                
                // Starting a drag resets the accumulated offset and velocity samples and clears
                // any running win animations.
                dragging = true;
                dragDelta = 0;
                dragVelocity.Clear();
                
                RaiseClearAnimations();
            }
            
            if(touchEnded)
            {
                if(!dragging) return;
                dragging = false;
                
                //See if the user flicked then released to get an high speed spin
                float averageVelocity = 0;
                foreach(float v in dragVelocity)
                {
                    averageVelocity += v;
                }
                // The average is converted from reel heights per second to symbols per second. For
                // example, an average of 1.5 on a 3-row machine gives 4.5, which is above 4 and
                // becomes a DragSpin at speed 4.5; an average of 1.0 gives 3 and snaps back.
                averageVelocity /= dragVelocity.Count;
                averageVelocity *= Config.VisibleSymbolsPerReel;
                if(averageVelocity > 4f)
                {
                    DragSpin(averageVelocity);
                }
                else
                {
                    // Drag mode is turned off during the snap-back. Each tween's completion turns
                    // it back on, so a new drag cannot start mid-tween.
                    DragModeEnabled = false; //Disable the drag so it doesn't get stuck
                    
                    DragTweens.Clear();
                    for(int i = 0; i < Config.ReelCount; i++)
                    {
                        // Each reel is tweened by -dragDelta relative to its current position over
                        // one second with an overshooting ease. This returns it to where the drag
                        // began.
                        DragTweens.Add(
                            HOTween.To(Reels[i], 1.0f, new TweenParms().Prop("ReelPosition", -dragDelta, true).Ease(EaseType.EaseOutBack).OnComplete(() => { DragModeEnabled = true; })));
                    }
                }
            }
            
            if(dragging)
            {
                Ray ray = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(touchPosition);
                RaycastHit hit;
                if (!Physics.Raycast(ray, out hit, float.PositiveInfinity)) return;
                
                // The vertical movement since the last frame, as a fraction of the reel area
                // height. Moving the hit point up by a quarter of ReelRect.w gives 0.25.
                float scrollAmount = -(lastWorldTouch - hit.point).y / ReelRect.w;
                
                // The velocity sample has the opposite sign to scrollAmount and is divided by the
                // frame time.
                dragVelocity.Add((lastWorldTouch - hit.point).y / ReelRect.w / Time.deltaTime);
                if(dragVelocity.Count > 10)
                    dragVelocity.RemoveAt(0);
                
                // The roll moves the reels under the pointer, so the hit point is sampled again
                // afterwards. The next frame's delta is then measured from the moved position.
                RollReel(scrollAmount);
                
                //Recalculate from spin, this time on the updated position
                ray = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(touchPosition);
                if (!Physics.Raycast(ray, out hit, float.PositiveInfinity)) return;
                
                lastWorldTouch = hit.point;
            }
        }
    }

    void FixedUpdate()
    {
        // The progressive UI is refreshed on every physics step while this machine is progressive.
        if(IsProgressive)
        {
            UI.UpdateProgressiveUI(MachineName);
        }
    }

    /// <summary>
    /// Rolls the reel.
    /// </summary>
    /// <param name="amount">Amount.</param>
    public void RollReel(float amount)
    {
        // The fraction of reel height is scaled to symbols. For example, 0.25 on a 4-row machine
        // moves every reel by 1 symbol.
        for(var i = 0; i < Config.ReelCount; i++)
            Reels[i].ReelPosition += amount * Config.VisibleSymbolsPerReel;
            
        // dragDelta keeps the total symbol offset of the current drag so the snap-back tween can
        // undo it exactly.
        dragDelta += amount * Config.VisibleSymbolsPerReel;
    }

    /// <summary>
    /// Sets the reels speed
    /// </summary>
    /// <param name="speed"></param>
    public void SetReelSpinSpeed(float speed)
    {
        // Null reels are skipped; every reel from 0 to ReelCount - 1 is indexed, so Reels must
        // hold at least ReelCount entries.
        for (var i = 0; i < Config.ReelCount; i++)
        {
            var reel = Reels[i];
            if (reel != null)
            {
                reel.SpinSpeed = speed;
            }
        }
    }
	
    //Exposed to script
    //Causes all of the slots to spin.
    public void Spin()
    {
        // Stops the payline preview and any snap-back tweens before the spin, so neither keeps
        // moving lines or reels during it.
        StopCoroutine("PaylineSpray");
        foreach(var t in DragTweens) t.Kill();
        SetReelSpinSpeed(Config.SpinningSpeed);
        RaiseSpin();
    }
    
    //Exposed to script
    //Causes all of the slots to spin.
    public void DragSpin(float velocity)
    {
        // The flick velocity, in symbols per second, is used directly as the spin speed instead of
        // Config.SpinningSpeed.
        SetReelSpinSpeed(velocity);
        RaiseSpin();
    }

    /// <summary>
    /// Triggered when the reels first start spinning
    /// </summary>
    public void SpinningStarted()
    {
        GameLogic.Background.SendMessage("SpinStart", SendMessageOptions.DontRequireReceiver);
        // Cancels any pending Invoke of DelayedSpinEnd, so a SpinEnd message from a previous spin
        // cannot reach the background after this spin has started.
        CancelInvoke("DelayedSpinEnd");
    }

    //Exposed to script
    //Triggered when the reels have finished spinning
    public void SpinningComplete()
    {
		// While autospinning, the background is not told that the spin ended.
		if(GameLogic.Autospinning) 
			return;
		
		DelayedSpinEnd();
    }
    
    public void DelayedSpinEnd()
    {
        GameLogic.Background.SendMessage("SpinEnd", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Builds the effects.
    /// </summary>
    public void BuildEffects() {
        // All effect lists are replaced, so calling this again creates new objects without
        // destroying earlier ones. HideAllHighlights and the Show methods index these lists
        // directly and need this to have run.
        DooberSpawners = new List<List<DooberEmitter>>();
        SymbolHighlights = new List<List<Highlight>>();
        ReelHighlights = new List<Highlight>();
        SuperSymbolHighlights = new List<List<Highlight>>();
        
        BGEffects = new List<List<SymbolBGEffect> >();

        // Add highlight objects, NOT attached to the reels
        // They don't need to spin
        for(int i = 0; i < Config.ReelCount; i++) {
            List<DooberEmitter> reelList = new List<DooberEmitter>();
            List<Highlight> reelHighlights = new List<Highlight>();
            List<SymbolBGEffect> bgEffects = new List<SymbolBGEffect>();

            for(int j = 0; j < Config.VisibleSymbolsPerReel; j++) {
                // Each emitter is placed at its cell centre, then pushed 800 units along the
                // direction from its world position toward the world origin. For example, with
                // ReelRect (-500, 300, 1000, 600), 5 reels and 3 rows, cells are 200x200, and cell
                // (1, 2) is centred at (-200, -200).
                GameObject emitter = (GameObject)Instantiate(DooberSpawnerPrefab, Vector3.zero, Quaternion.identity);
                emitter.transform.parent = Content.transform;
                emitter.transform.localPosition = new Vector3(
                    (float)(ReelRect.x + (i+0.5) * (ReelRect.z / Config.ReelCount)),
                    (float)(ReelRect.y - (j+0.5) * (ReelRect.w / Config.VisibleSymbolsPerReel)),
                    -0.5f
                );

                Vector3 dir = Vector3.zero - emitter.transform.position;
                dir.Normalize();
                dir *= 800f;

                emitter.transform.localPosition += dir;
                emitter.transform.localRotation = Quaternion.identity;
                emitter.GetComponent<DooberEmitter>().Target = DooberTarget;
                reelList.Add(emitter.GetComponent<DooberEmitter>());
                // Cell highlights take the cell's top-left corner with a negative height, so the
                // box extends downward from ReelRect.y by one symbol.
                reelHighlights.Add(BuildHighlight(ReelRect.x + i * (ReelRect.z / Config.ReelCount), ReelRect.y - j * (ReelRect.w / Config.VisibleSymbolsPerReel), -0.12f, ReelRect.z / Config.ReelCount, -(ReelRect.w / Config.VisibleSymbolsPerReel)));

                //Add a backdrop animated symbol, if need be
                SymbolBGEffect bgEffect = null;
                // The background effect shares the emitter's cell centre but sits closer at z
                // -0.05 and starts hidden. Without a prefab, a null placeholder keeps the
                // [reel][row] indexing intact.
                if(SymbolBGEffectPrefab != null) {
                    bgEffect = (SymbolBGEffect)Instantiate(SymbolBGEffectPrefab, Vector3.zero, Quaternion.identity);
                    bgEffect.transform.parent = Content.transform;
                    bgEffect.transform.localPosition = new Vector3(
                        (float)(ReelRect.x + (i+0.5) * (ReelRect.z / Config.ReelCount)),
                        (float)(ReelRect.y - (j+0.5) * (ReelRect.w / Config.VisibleSymbolsPerReel)),
                        -0.05f
                    );
                    bgEffect.gameObject.SetActive(false);
                }

                bgEffects.Add(bgEffect);
            }
            // The reel highlight covers the reel's full height from ReelRect.y down.
            ReelHighlights.Add(BuildHighlight(ReelRect.x + i * (ReelRect.z / Config.ReelCount), ReelRect.y, -0.12f, ReelRect.z / Config.ReelCount, -(ReelRect.w)));

            //Build super symbol highlights
            if(Config.SuperSymbols != null) {
                foreach(Engine.SuperSymbol s in Config.SuperSymbols) {
                    // The outer list is grown so that size s lands at index s - 1. Each reel then
                    // gets one highlight s reels wide starting at that reel.
                    while(SuperSymbolHighlights.Count < s.Size)
                        SuperSymbolHighlights.Add(new List<Highlight>());

                    List<Highlight> highlight = SuperSymbolHighlights[s.Size - 1];
                    highlight.Add(BuildHighlight(ReelRect.x + i * (ReelRect.z / Config.ReelCount), ReelRect.y, -0.12f, s.Size * (ReelRect.z / Config.ReelCount), -(ReelRect.w)));
                }
            }
            SymbolHighlights.Add(reelHighlights);
            DooberSpawners.Add(reelList);
            BGEffects.Add(bgEffects);
        }
    }
    /// <summary>
    /// Builds the highlight.
    /// </summary>
    /// <returns>The highlight.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="z">The z coordinate.</param>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    public Highlight BuildHighlight(float x, float y, float z, float width, float height) {
        // The highlight is parented under Content with its box set and is left inactive until a
        // Show method turns it on.
        GameObject highlight = (GameObject)Instantiate(HighlightEffect, Vector3.zero, Quaternion.identity);
        highlight.transform.parent = Content.transform;
        highlight.transform.localRotation = Quaternion.identity;

        Highlight h = highlight.GetComponent<Highlight>();
        h.Origin = new Vector3(x,y,z);
        h.Box = new Vector2(width, height);
        highlight.SetActive(false);

        return h;
    }
    /// <summary>
    /// Show the highlight.
    /// </summary>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public void ShowSymbolHighlight(int x, int y) {
        // x is the reel index and y is the visible row, the same order the lists were built in by
        // BuildEffects.
        SymbolHighlights[x][y].gameObject.SetActive(true);
        SymbolHighlights[x][y].Play();
    }
    public void ShowReelHighlight(int reelNum) {
        ReelHighlights[reelNum].gameObject.SetActive(true);
        ReelHighlights[reelNum].Play();
    }
    public void ShowSuperSymbolHighlight(int reelNum, int size) {
        // size is 1-based: a size-2 super symbol on reel 1 reads SuperSymbolHighlights[1][1].
        SuperSymbolHighlights[size - 1][reelNum].gameObject.SetActive(true);
        SuperSymbolHighlights[size - 1][reelNum].Play();
    }

    /// <summary>
    /// Every highlight is stopped before being deactivated, so none keeps playing while hidden.
    /// </summary>
    public void HideAllHighlights() {
        foreach(var list in SymbolHighlights) {
            foreach(var highlight in list) {
                highlight.Stop();
                highlight.gameObject.SetActive(false);
            }
        }
        foreach(var highlight in ReelHighlights) {
            highlight.Stop();
            highlight.gameObject.SetActive(false);
        }
        foreach(var list in SuperSymbolHighlights) {
            foreach(var highlight in list) {
                highlight.Stop();
                highlight.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds the reel in the game space.
    /// </summary>
    /// <param name="count">The number of reels to construct.</param>
    public void BuildReels(int count)
    {
        // Reels are recreated from scratch. Each is positioned at its left edge: with ReelRect.x
        // -500, width 1000 and 5 reels, reel 2 sits at x -100, the top at ReelRect.y.
        reels = new List<ReelView>();
        for (int i = 0; i < count; i++)
        {
            GameObject obj = (GameObject)Instantiate(GameLogic.ReelPrefab, Vector3.zero, Quaternion.identity);
            obj.transform.parent = Content.transform;
            obj.transform.localPosition = new Vector3(
                ReelRect.x + i * (ReelRect.z / count),
                ReelRect.y,
                -0.1f
            );
            obj.transform.localRotation = Quaternion.identity;

            ReelView reelView = obj.GetComponent<ReelView>();

            //Setup the reel view
            reelView.AvoidEdgeWilds = Config.AvoidEdgeWilds;
            reelView.ArtSet = GameLogic.ArtSet;
            // Both handlers translate a reel back to its index before raising this view's own
            // events.
            reelView.OnSpinCompleted += reelView_OnSpinCompleted;
            reelView.OnReelTouched += reelView_OnReelTouched;
            // Each reel takes an equal share of ReelRect's width and the full height.
            reelView.Size = new Vector2((ReelRect.z / count), ReelRect.w);
			reelView.SyncHiddenPrefab = SyncHiddenPrefab;
			reelView.ReelIndex = i;
            reelView.SlotConfig = Config;
            
            //Get it ready for action
            reels.Add(reelView);
        }
    }

	
	
	
	/// <summary>
	/// Scratch list reused by Update to hold timer entries that are due this frame.
	/// </summary>
	private List<TimerEntry> matchedTimerEntries = new List<TimerEntry>();

	/// <summary>
	/// Callbacks due at an absolute Time.fixedTime. An entry runs on the first Update after its
	/// time has strictly passed.
	/// </summary>
	private List<TimerEntry> TimerQueue;

	/// <summary>
	/// Win-effect prefabs created by InstantiatePrefabs. They are destroyed by RemoveAddedPrefabs
	/// and repositioned by SetPosition.
	/// </summary>
	private List<GameObject> AddedPrefabs = new List<GameObject>();
	
	/// <summary>
	/// True between a press on the Touch layer and the release.
	/// </summary>
	bool dragging;
	
	/// <summary>
	/// World-space hit point from the previous drag frame, used to measure how far the pointer
	/// moved.
	/// </summary>
	Vector3 lastWorldTouch;
	
	/// <summary>
	/// Symbols rolled so far in the current drag. It is reset when a drag begins.
	/// </summary>
	float dragDelta;
	
	
    /// <summary>
    /// Change the speed of the slot reels
    /// </summary>
    /// <param name="speed">The new speed for the reels.</param>
    public void ChangeReelSpeeds(float speed)
    {
        // Unlike SetReelSpinSpeed, this asks each reel to change speed through its own method
        // instead of setting SpinSpeed directly.
        for (var i = 0; i < Config.ReelCount; i++)
        {
            var reel = Reels[i];
            if (reel != null)
            {
                reel.ChangeReelSpeeds(speed);
            }
        }
    }

    /// <summary>
    /// Gets or sets whether the reels can be dragged.
    /// </summary>
    public bool DragModeEnabled { get; set; }

    /// <summary>
    /// Gets the reels linearly.
    /// </summary>
    /// <value>The reels.</value>
    public List<ReelView> Reels
    {
        get
        {
            return reels;
        }
    }

    List<ReelView> reels;
	
    /// <summary>
    /// Gets the slots state machine instance
    /// </summary>
    /// <value>The slots state machine.</value>
    protected SlotsStateMachine SlotsStateMachine
    {
        get
        {
            // The as-cast gives null when the state machine is not a SlotsStateMachine.
            return StateMachine as SlotsStateMachine;
        }
    }

    /// <summary>
    /// Gets the slot machine core representation
    /// </summary>
    public SlotMachine Machine { get; private set; }

    #region SignalEvents

    /// <summary>
    /// Occurs when the player touches the spin ready spin button
    /// or any other action that would trigger 
    /// a reel spin.
    /// </summary>
    public event EventHandler OnSpin;

    /// <summary>
    /// Occurs whenever all reel animations should be cancelled,
    /// such as when the player spins.
    /// </summary>
    public event EventHandler OnClearAnimations;

    /// <summary>
    /// Occurs whenever the reels should be forced to jump to their
    /// end position from any intermediate mandatory animation.
    /// </summary>
    public event EventHandler OnFlushMandatoryAnimations;

    /// <summary>
    /// Occurs when the player changes the bet.
    /// </summary>
    public event EventHandler<BetChangedEventArgs> OnBetChanged;


    /// <summary>
    /// Occurs when reel touched and passes in the header.
    /// </summary>
    public event EventHandler<ReelTouchedEventArgs> OnReelTouched;

    /// <summary>
    /// Occurs when screen touched and not send to reel handlers.
    /// </summary>
    public event EventHandler OnScreenTouched;

    /// <summary>
    /// Occurs when a reel spin is completed.
    /// </summary>
    public event EventHandler<SpinCompleteEventArgs> OnSpinComplete;

    /// <summary>
    /// Occurs when a wait is complete.
    /// </summary>
    public event EventHandler OnWaitComplete;

    /// <summary>
    /// Occurs when the user wants a spin with freespins;
    /// </summary>
    public event EventHandler<FreeSpinEventArgs> OnFreeSpin;

    /// <summary>
    /// Occurs when the user wants a bonus round;
    /// </summary>
    public event EventHandler OnBonusRound;

    /// <summary>
    /// Occurs when the user wants to double;
    /// </summary>
    public event EventHandler OnDouble;

    /// <summary>
    /// Occurs when the user wants to spin, but can't afford
    /// </summary>
    public event EventHandler OnCannotAffordSpin;
	
    /// <summary>
    /// Occurs when an animation completes
    /// </summary>
    public event EventHandler OnAnimationComplete;

    #endregion

    #region RaiseEvents

    /// <summary>
    /// Raises the on spin event.
    /// </summary>
    public void RaiseSpin()
    {
        // Each Raise method checks for subscribers first; raising an event with none would throw
        // on the null delegate.
        if (OnSpin != null)
        {
            OnSpin(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the on clear animations event.
    /// </summary>
    public void RaiseClearAnimations()
    {
        if (OnClearAnimations != null)
        {
            OnClearAnimations(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the on flush animations event.
    /// </summary>
    public void RaiseFlushMandatoryAnimations()
    {
        if(OnFlushMandatoryAnimations != null)
        {
            OnFlushMandatoryAnimations(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the on bet changed event.
    /// </summary>
    /// <param name="newBet">New bet value.</param>
    public void RaiseBetChanged(float newBet)
    {
        if (OnBetChanged != null)
        {
            // The new bet is passed through BetChangedEventArgs for subscribers.
            OnBetChanged(this, new BetChangedEventArgs() { BetValue = newBet });
        }
    }



    /// <summary>
    /// Raises the reel touched event.
    /// </summary>
    /// <param name="reelIndex">Reel index.</param>
    public void RaiseReelTouched(int reelIndex)
    {
        if (OnReelTouched != null)
        {
            OnReelTouched(this, new ReelTouchedEventArgs() { ReelIndex = reelIndex });
        }
    }

    /// <summary>
    /// Raises the screen touched event.
    /// </summary>
    public void RaiseScreenTouched()
    {
        if (OnScreenTouched != null)
        {
            OnScreenTouched(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the on spin complete event.
    /// </summary>
    /// <param name="reelIndex">Reel index.</param>
    public void RaiseSpinComplete(int reelIndex)
    {
        if (OnSpinComplete != null)
        {
            // reelIndex is the position in Reels, or -1 if the reel was not found.
            OnSpinComplete(this, new SpinCompleteEventArgs() { ReelIndex = reelIndex });
        }
    }
    #endregion

    public double GetMachineXP()
    {
        User u = UserManager.Instance.User;
        // Machine XP is 0 when the last bundle config has no bundle named after this machine.
        var bundle = u.LastBundleConfig.Bundles.FirstOrDefault( b => b.Name == Config.Name);
                                                               
        if (bundle == null) return 0;
        return GameConfig.GetMachineXP(bundle, u);
    }
    
	/// <summary>
	/// Starts the spinning all reels.
	/// </summary>
	public void StartSpinningAllReels()
	{
        // The start sound is loaded from Resources on every call and played once before each reel
        // begins spinning.
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/Reel_Start") as AudioClip, 1.0f, 0, -1);
	    for (var i = 0; i < Reels.Count; i++)
	    {
            Reels[i].StartSpin(1.0f, true);
	    }
	}

    /// <summary>
    /// Stops all win animations and removes any added effects.
    /// </summary>
    /// <param name="cancellationAnimation">If set to <c>true</c> plays the cancel effect.</param>
    public void StopAnimations(bool cancellationAnimation = false)
    {
        // Teardown order: lines, symbol animations (which also hide the dim), highlights, the win
        // counter, background effects, then added prefabs. The cancellation prefabs are created
        // last, so they survive this call and are tracked for the next one.
        ClearLines();
        StopAllSymbolAnimations();
        HideAllHighlights();
        PaylineWinDisplay.gameObject.SetActive(false);
        CancelBGAnimations();
        RemoveAddedPrefabs();
        if (cancellationAnimation)
        {
            InstantiatePrefabs(GameLogic.Background.AnimationCancelPrefabs, PaylineWinDisplay.transform.position);
        }
    }

    /// <summary>
    /// Destroys any prefabs added for win effects.
    /// </summary>
    public void RemoveAddedPrefabs()
    {
        foreach (var prefab in AddedPrefabs)
        {
            if (prefab != null)
            {
                Destroy(prefab);
            }
        }
        AddedPrefabs.Clear();
    }

    /// <summary>
    /// Marks every position set in the contributor on the target, up to the given reel count.
    /// </summary>
    public void CombineMasks(MachineMask target, MachineMask contributor, int length)
    {
        // Only the first length reels are merged, which for a win is the number of paying reels.
        // For example, a 3-reel payout on a 5-reel line marks cells on reels 0 to 2 only. Cells
        // outside the contributor's bounds are skipped.
        for (var i = 0; i < length; i++)
        {
            for (var j = 0; j < target[i].Count; j++)
            {
                if (contributor.Count > i && contributor[i].Count > j && contributor[i][j])
                {
                    target[i][j] = true;
                }
            }
        }
    }

    /// <summary>
    /// Gets the number of doobers to emit for an experience grant.
    /// </summary>
    public int GetNumberOfDoobers(double expAmount, double betAmount)
    {
        // The level-based count is used unless the machine grants machine XP.
        int count = GameConfig.Instance.NumberOfXpDoobers(User.Level.LevelNum, expAmount);
        if (GameLogic.CurrentSlotMachine.Config.GrantMachineXP)
        {
            int betCount = GameLogic.CurrentSlotMachine.Config.Bets.Count;
            int betIndex = 0;
            for (var i = 0; i < betCount; i++)
            {
                if (GameLogic.CurrentSlotMachine.Config.Bets[i].BetAmount == betAmount)
                {
                    betIndex = i;
                    break;
                }
            }
            // With machine XP, the count scales with the bet's position in the bet list. For
            // example, bet index 4 of 10 gives 25 * 0.4 + 5 = 15. An unmatched bet falls back to
            // index 0, giving 5. The count is always between 5 and 29.
            count = (int)(25f * ((float)betIndex / (float)betCount)) + 5;
        }
        return count;
    }

    /// <summary>
    /// Displays a slot animation.
    /// </summary>
    /// <param name="anim">The animation to display.</param>
    public void DisplayAnimation(SlotAnimation anim)
    {
        // The two checks below are standalone ifs, so they run in addition to the else-if chain
        // that follows.
        if (anim is AllWinningLinesAnimations)
        {
            var allLines = anim as AllWinningLinesAnimations;

            // Builds an all-false mask of ReelCount reels by VisibleSymbolsPerReel rows. Each
            // winning line's cells are then ORed in, and scatter matches are added cell by cell.
            MachineMask mask = new MachineMask();
            for (var i = 0; i < Config.ReelCount; i++)
            {
                mask.Add(new ReelMask());
            }
            foreach (var reelMask in mask)
            {
                for (var j = 0; j < Config.VisibleSymbolsPerReel; j++)
                {
                    reelMask.Add(false);
                }
            }

            // Trails are drawn per line as they are merged; borders are drawn once for the merged
            // mask, so shared cells get a single border.
            foreach (var line in allLines.Lines)
            {
                CombineMasks(mask, line.Payline.Mask, line.Payout.Count);
                if (!DisplayBordersOnWin)
                {
                    DisplayTrail(line, false, 1f, anim.Duration);
                }
            }
            if (DisplayBordersOnWin)
            {
                DisplayBorders(null, mask, false, 1f, 0f);
            }

            foreach (var scatter in allLines.Scatters)
            {
                foreach (var match in scatter.Matches)
                {
                    mask[Convert.ToInt32(match.x)][Convert.ToInt32(match.y)] = true;
                }
            }

            FocusSymbols(mask, FocusLevel.FlashAnimation);

            // The win tier chooses the prefab set; any other enum value adds no prefabs.
            switch (allLines.BigWin)
            {
                case BigWinType.Not:
                    InstantiatePrefabs(GameLogic.Background.StandardWinPrefabs);
                    break;
                case BigWinType.BigWin:
                    InstantiatePrefabs(GameLogic.Background.BigWinPrefabs);
                    break;
                case BigWinType.MegaWin:
                    InstantiatePrefabs(GameLogic.Background.MegaWinPrefabs);
                    break;
                case BigWinType.EpicWin:
                    InstantiatePrefabs(GameLogic.Background.EpicWinPrefabs);
                    break;
                case BigWinType.FiveOfAKind:
                    InstantiatePrefabs(GameLogic.Background.FiveOfAKindWinPrefabs);
                    break;
            }

            // Big wins show the board win with the extra flags and the big-win banner. The big-win
            // background animation is deferred to the banner's callback when one is named. Normal
            // wins play the regular win background animation immediately.
            if (allLines.BigWin != BigWinType.Not)
            {
                GameLogic.UI.ShowBoardWin(allLines.Reward, anim.Duration, allLines.Deltas, true, true);
                if (String.IsNullOrEmpty(GameLogic.Background.BigWinBGAnimation))
                {
                    GameLogic.UI.ShowBoardBigWin(anim.Duration, allLines.BigWin, null);
                }
                else
                {
                    GameLogic.UI.ShowBoardBigWin(anim.Duration, allLines.BigWin, () => { PlayBGAnimation(1.2f, GameLogic.Background.BigWinBGAnimation); });
                }
            }
            else
            {
                GameLogic.UI.ShowBoardWin(allLines.Reward, anim.Duration, allLines.Deltas, false, false);
                PlayBGAnimation(1.2f, GameLogic.Background.WinBGAnimation);
            }

            if (!String.IsNullOrEmpty(allLines.WinSound))
            {
                // The win sound's playback result is passed to DuckBGAudio so background audio is
                // lowered while it plays.
                GameLogic.DuckBGAudio(SlotsAudioManager.Instance.PlaySound(allLines.WinSound, MachineName, 1.0f, 0));
            }

            // Credits are refreshed immediately except under the auto-spin state machine.
            if (!(StateMachine is AutoSpinSlotsStateMachine))
            {
                GameLogic.UI.UpdateCredits(User.Credits, false);
            }

            ApplyBGDim();
        }

        if (anim is DoubleExpBannerAnimation)
        {
            GameLogic.UI.ShowBoardBigWin(anim.Duration, BigWinType.DoubleExp, null);
        }

        if (anim is WinningLineAnimation)
        {
            WinningLine line = (anim as WinningLineAnimation).Line;
            // A single line builds its own mask limited to the paying reels and draws its borders
            // with the win counter. In trail mode, the line is drawn with the counter shown on the
            // middle reel.
            if (DisplayBordersOnWin)
            {
                MachineMask mask = new MachineMask();
                for (var i = 0; i < Config.ReelCount; i++)
                {
                    mask.Add(new ReelMask());
                }
                foreach (var reelMask in mask)
                {
                    for (var j = 0; j < Config.VisibleSymbolsPerReel; j++)
                    {
                        reelMask.Add(false);
                    }
                }
                CombineMasks(mask, line.Payline.Mask, line.Payout.Count);
                DisplayBorders(line, mask, true, 1f, 0f);
            }
            else
            {
                DisplayTrail(line, true, 1f, 0f);
            }
            FocusSymbols(line, FocusLevel.Animation);
            ApplyBGDim();
        }
        else if (anim is WinningScatterAnimation)
        {
            WinningScatter scatter = (anim as WinningScatterAnimation).Scatter;
            FocusSymbols(scatter, FocusLevel.Bright);
            ApplyBGDim();
        }
        else if (anim is ShowFreeSpinSummaryDialogAnimation)
        {
            var summary = anim as ShowFreeSpinSummaryDialogAnimation;
            GameLogic.DisplayFreeSpinDialog(summary.TotalWinnings);
        }
        else if (anim is BonusFragmentGrantExpAnimation)
        {
            // XP from bonus fragments bursts from the progress meter's emitter, and only when
            // in-machine progression is on and that emitter exists.
            if (GameLogic.InMachineProgressionEnabled && GameLogic.ProgressMeter.DooberEmitter != null)
            {
                var expAnim = anim as BonusFragmentGrantExpAnimation;
                GameLogic.ProgressMeter.DooberEmitter.Target = DooberTarget;
                int dooberCount = GetNumberOfDoobers(expAnim.Count, expAnim.FromBetAmount);
                GameLogic.ProgressMeter.DooberEmitter.Emit(dooberCount, 0.1f, Rect.MinMaxRect(-40f, 40f, 40f, -40f));
                if (expAnim.TriggerExpBar)
                {
                    GameLogic.UI.UpdateExp(User.Exp, false);
                    if (Config.GrantMachineXP)
                    {
                        GameLogic.UI.UpdateMachineExp(GetMachineXP(), false);
                    }
                    SlotsAudioManager.Instance.PlaySound("Diamonds_Appear", MachineName, 0.4f, 0);
                }
            }
        }
        else if (anim is ExpGrantAnimation)
        {
            var expAnim = anim as ExpGrantAnimation;
            int dooberCount = GetNumberOfDoobers(expAnim.Count, expAnim.FromBetAmount);
            // The item position holds the reel in x and the row in y. The burst comes from that
            // cell's emitter, and the symbol there shows its flair.
            int reelIndex = Convert.ToInt32(expAnim.Item.Pos.x);
            int symbolIndex = Convert.ToInt32(expAnim.Item.Pos.y);
            DooberSpawners[reelIndex][symbolIndex].Emit(dooberCount, 0.1f, Rect.MinMaxRect(-40f, 40f, 40f, -40f));
            Reels[reelIndex].GetSymbolAtRelative(symbolIndex).ShowFlair();
            if (expAnim.TriggerExpBar)
            {
                GameLogic.UI.UpdateExp(User.Exp, false);
                if (Config.GrantMachineXP)
                {
                    GameLogic.UI.UpdateMachineExp(GetMachineXP(), false);
                }
                SlotsAudioManager.Instance.PlaySound("Diamonds_Appear", MachineName, 0.4f, 0);
            }
        }
        else if (anim is ShowMachineLevelUpDialogAnimation)
        {
            var levelUpAnim = anim as ShowMachineLevelUpDialogAnimation;
            // Rarity is 1-based here: rarity 1 reads DailyBonusCreditReward[0].
            GameLogic.UI.ShowTopToaster(new ToasterConfig()
            {
                Title = "Machine Level Up!",
                Description = "Daily bonus reward is now " + levelUpAnim.LevelUp.Level.DailyBonusCreditReward[levelUpAnim.Rarity - 1],
                Image = "ui_machine_level",
                Duration = TimeSpan.FromSeconds(3)
            });
        }
        else if (anim is ShowMachineLevelUpDooberAnimation)
        {
            // Emits 15 credit doobers, then shows the granted credits as fly-up text near the
            // emitter. The credits counter is updated one second later through
            // Invoke("UpdateCredits").
            if (GameLogic.UI.MachineCreditEmitter != null)
            {
                GameLogic.UI.MachineCreditEmitter.Emit(15, 0.6f, Rect.MinMaxRect(-20f, 200f, 20f, 100f));
            }
            if (GameLogic.UI.FlyupTextPrefab != null && GameLogic.UI.MachineCreditEmitter != null)
            {
                Vector3 flyupPosition = GameLogic.UI.MachineCreditEmitter.transform.position + new Vector3(50f, 0f, -20f);
                FlyupText flyup = Instantiate(GameLogic.UI.FlyupTextPrefab, flyupPosition, Quaternion.identity) as FlyupText;
                flyup.Fire((anim as ShowMachineLevelUpDooberAnimation).LevelUp.GrantedCredits.ToString(), flyupPosition + new Vector3(0f, 50f));
            }
            Invoke("UpdateCredits", 1f);
        }
        else if (anim is ShowLevelUpDialogAnimation)
        {
            // Level-up stops win effects and autospin first. With machine XP, a toaster shows the
            // wheel spins for the new level and the animation completes at once. Otherwise a
            // dialog is shown.
            StopAnimations(false);
            GameLogic.Autospinning = false;
            if (Config.GrantMachineXP)
            {
                int spins = 0;
                // Wheel payouts are indexed by level minus one, so level 3 reads entry 2. A level
                // beyond the table shows 0 spins. The plural word is used only for counts above 1.
                int levelIndex = User.Level.LevelNum - 1;
                if (levelIndex < GameConfig.Instance.WheelRewardPayouts.Count)
                {
                    var payout = GameConfig.Instance.WheelRewardPayouts[levelIndex];
                    spins = (int)payout.LevelUpSpinReward;
                }
                string spinWord = "spin";
                if (spins > 1)
                {
                    spinWord = "spins";
                }
                GameLogic.UI.ShowTopToaster(new ToasterConfig()
                {
                    Title = "Level Up!",
                    Description = string.Format("You've earned {0} {1} on the wheel!", spins, spinWord),
                    Image = "xp_diamond",
                    Duration = TimeSpan.FromSeconds(3)
                });
                RaiseAnimationComplete();
            }
            else
            {
                var levelUpAnim = anim as ShowLevelUpDialogAnimation;
                GameLogic.UI.ShowLevelUpDialog(levelUpAnim.Level, levelUpAnim.HasNewBet, levelUpAnim.NewBet);
            }
        }
        else if (anim is ShowSaleDialogAnimation)
        {
            StopAnimations(false);
            // Dialog branches signal completion only when the dialog closes, so whatever waits on
            // OnAnimationComplete stays paused until then.
            SaleDialog saleDialog = GameLogic.UI.ShowSaleDialog();
            saleDialog.OnClosed += () => { RaiseAnimationComplete(); };
        }
        else if (anim is ShowHighRollerUnlockAnimation)
        {
            StopAnimations(false);
            GenericTextDialog unlockDialog = GameLogic.UI.ShowHighRollerUnlockDialog((anim as ShowHighRollerUnlockAnimation).Config);
            GameLogic.Autospinning = false;
            unlockDialog.OnClose += () => { RaiseAnimationComplete(); };
        }
        else if (anim is ShowAchievementCompletedAnimation)
        {
            StopAnimations(false);
            // RaiseAnimationComplete is handed over as the callback, so completion is signalled by
            // the achievement dialog itself.
            GameLogic.ShowAchievementInfoDialog((anim as ShowAchievementCompletedAnimation).Achievement, RaiseAnimationComplete);
            GameLogic.Autospinning = false;
            GameLogic.TriggerEffect(TriggerPoint.AchievementComplete);
            GameLogic.UI.UpdateCredits(User.Credits, false);
        }
        else if (anim is ShowAchievementTierCompletedAnimation)
        {
            var reward = (anim as ShowAchievementTierCompletedAnimation).AchievementReward;
            StopAnimations(false);
            GenericTextDialog rewardDialog = GameLogic.UI.ShowGenericTextDialog(reward.RewardText, null, null, true, true, false);
            rewardDialog.OnClose += () => { RaiseAnimationComplete(); };
        }
        else if (anim is BonusSymbolTriggeredAnimation)
        {
            BonusAnimateSymbols((anim as BonusSymbolTriggeredAnimation).Symbol);
            ApplyBGDim();
        }
        else if (anim is BonusFragmentGrantedAnimation)
        {
            if (GameLogic.InMachineProgressionEnabled)
            {
                GameLogic.ProgressMeter.IncrementIndicator();
            }
        }
        else if (anim is BonusFragmentTradeAnimation)
        {
            if (GameLogic.InMachineProgressionEnabled)
            {
                GameLogic.ProgressMeter.Complete();
            }
        }
        else if (anim is BonusFragmentResetAnimation)
        {
            if (GameLogic.InMachineProgressionEnabled)
            {
                GameLogic.ProgressMeter.Reset();
            }
        }
        else if (anim is ApplyStickySymbolsAnimation)
        {
            UpdateStickySymbols((anim as ApplyStickySymbolsAnimation).Stickies, true, true);
        }
        else if (anim is UpdateStickySymbolsAnimation)
        {
            UpdateStickySymbols((anim as UpdateStickySymbolsAnimation).Stickies, false, false);
        }
        else if (anim is LockStickySymbolsAnimation)
        {
            UpdateStickySymbols((anim as LockStickySymbolsAnimation).Stickies, true, false);
        }
        else if (anim is SwapSymbolAnimation)
        {
            var swapAnim = anim as SwapSymbolAnimation;
            // Swaps are staggered by 0.2 seconds per target, with the first at no delay. The swap
            // sound plays once for the whole batch.
            for (var i = 0; i < swapAnim.Targets.Count; i++)
            {
                PlaySwapAnimation(swapAnim.Targets[i].x, swapAnim.Targets[i].y, swapAnim.Targets[i].Symbol, "Lotus", i * 0.2f);
            }
            if (swapAnim.Targets.Count > 0)
            {
                SlotsAudioManager.Instance.PlaySound("SwapSound", MachineName, 1.0f, 0);
            }
        }
        else if (anim is WaitForBlockingDialog)
        {
            GameLogic.WaitForBlockingDialog();
        }
        else if (anim is ShiftReelsAnimation)
        {
            // Symbol animations are stopped first because the reels are about to move.
            StopAllSymbolAnimations();
            List<int> shifts = (anim as ShiftReelsAnimation).Shifts;
            int largestShift = 0;
            int largestShiftReel = -1;
            // The reel with the largest absolute shift is flagged when it shifts. Ties keep the
            // earliest reel: shifts [2, -3, 3] flag reel 1. If every shift is 0, no reel is
            // flagged and none moves.
            for (var i = 0; i < shifts.Count; i++)
            {
                if (Math.Abs(shifts[i]) > largestShift)
                {
                    largestShiftReel = i;
                    largestShift = Math.Abs(shifts[i]);
                }
            }
            for (var i = 0; i < shifts.Count; i++)
            {
                if (shifts[i] == 0) continue;

                Reels[i].Shift(shifts[i], i == largestShiftReel);
                foreach (var effect in BGEffects[i])
                {
                    if (effect != null)
                    {
                        // Each cell's background effect gets the shift size and direction, where a
                        // positive shift gives true.
                        effect.Display(Math.Abs(shifts[i]), shifts[i] > 0, GameLogic.Background.ShiftingBGAnimation);
                    }
                }
            }
        }
        else if (anim is NoShiftReelsAnimation)
        {
            //Nothing to display
        }
        else if (anim is ShowPostWinAd)
        {
            AdManager.Instance.TriggerAdHook("after_bonus_win_resolution");
        }
        else if (anim is ResouceGrantAnimation)
        {
            var grantAnim = anim as ResouceGrantAnimation;
            // The resource doober starts at the cell emitter for the grant's reel and row. It
            // updates the resource counters when it dies.
            Vector3 spawnPosition = DooberSpawners[grantAnim.ReelIndex][grantAnim.ReelPos].transform.position;
            Doober doober = Instantiate(ResourceGrantDoober, spawnPosition, Quaternion.identity) as Doober;
            doober.GetComponent<tk2dSprite>().SetSprite(grantAnim.Resource.Name);
            doober.UseTarget(DooberTarget, default(Rect));
            doober.transform.localScale = Vector3.one;
            doober.OnDie += UpdateAchievementResources;

            GameObject grantEffect = null;
            foreach (var effect in ResourceGrantEffects)
            {
                if (effect.name.Contains(grantAnim.Resource.Name))
                {
                    grantEffect = effect;
                    break;
                }
            }
            if (grantEffect != null)
            {
                Instantiate(grantEffect, spawnPosition, Quaternion.identity);
            }

            // Resource grant symbols are cleared on every reel once the grant has been shown.
            foreach (var reel in Reels)
            {
                reel.ClearResourceGrantSymbols();
            }
        }
    }

    /// <summary>
    /// Target of the delayed Invoke("UpdateCredits") in the machine level-up doober branch.
    /// </summary>
    private void UpdateCredits()
    {
        GameLogic.UI.UpdateCredits(User.Credits, false);
    }

    /// <summary>
    /// Updates the resource counters on the UI.
    /// </summary>
    private void UpdateAchievementResources()
    {
        // The UI is looked up again instead of using the UI field, and the counts for Fire, Water
        // and Lightning are written into their text fields.
        UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));
        ui.FireText.text = User.GetResource("Fire").Count.ToString();
        ui.WaterText.text = User.GetResource("Water").Count.ToString();
        ui.LightningText.text = User.GetResource("Lightning").Count.ToString();
    }

    /// <summary>
    /// Instantiates the prefabs inside the content, optionally at a world position.
    /// </summary>
    private void InstantiatePrefabs(GameObject[] prefabs, Vector3? pos = null)
    {
        foreach (var prefab in prefabs)
        {
            // Each prefab is parented under Content at local zero, shifted -172 on x while a
            // tournament window is open. A given world position then overrides that placement.
            // Every object is recorded in AddedPrefabs.
            GameObject obj = Instantiate<GameObject>(prefab);
            obj.transform.parent = Content.transform;

            Vector3 localPosition = Vector3.zero;
            TournamentWindow tournamentWindow = (TournamentWindow)FindObjectOfType(typeof(TournamentWindow));
            if (tournamentWindow != null && tournamentWindow.IsOpen())
            {
                localPosition = new Vector3(localPosition.x - 172f, localPosition.y, localPosition.z);
            }
            obj.transform.localPosition = localPosition;

            if (pos.HasValue)
            {
                obj.transform.position = pos.Value;
            }
            AddedPrefabs.Add(obj);
        }
    }

    private void PlayBGAnimation(float length, string animation)
    {
        // Every non-null background effect plays the named animation; nothing happens before
        // BuildEffects or for an empty name.
        if (BGEffects != null && !String.IsNullOrEmpty(animation))
        {
            foreach (var list in BGEffects)
            {
                foreach (var effect in list)
                {
                    if (effect != null)
                    {
                        effect.Display(1.2f, true, animation);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Safe to call before BuildEffects, since the list is null-checked.
    /// </summary>
    private void CancelBGAnimations()
    {
        if (BGEffects != null)
        {
            foreach (var list in BGEffects)
            {
                foreach (var effect in list)
                {
                    if (effect != null)
                    {
                        effect.CancelAnimation();
                    }
                }
            }
        }
    }

    private void PlaySwapAnimation(int x, int y, Symbol target, string animation, float delay)
    {
        Debug.Log("Swap Animation at " + x + " " + y);
        // The reel handles the swap for row y; x selects the reel.
        Reels[x].PlaySwapAnimation(y, target, animation, delay);
    }

    /// <summary>
    /// Shows all of the machine's paylines.
    /// </summary>
    public void ShowAllPaylines()
    {
        // The board text lasts as long as the spray, at 0.1 seconds per payline. For example, 20
        // paylines give 2 seconds.
        GameLogic.UI.ShowBoardText("Paylines", Config.Paylines.Count * 0.1f);
        StartCoroutine("PaylineSpray");
    }

    /// <summary>
    /// Started by name so Spin can stop it with StopCoroutine("PaylineSpray"). Each payline is
    /// wrapped in a WinningLine without a payout, so no win counter is shown.
    /// </summary>
    public IEnumerator PaylineSpray()
    {
        foreach (Payline payline in Config.Paylines)
        {
            WinningLine line = new WinningLine() { Payline = payline };
            DisplayTrail(line, false, 1f, 0f);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Queues a callback to run after the given delay.
    /// </summary>
    public TimerEntry AddTimerEntry(float delta, Action callback)
    {
        // The deadline is absolute in fixed time. The returned entry lets callers flip Valid to
        // stop the callback from running.
        TimerEntry entry = new TimerEntry() { Callback = callback, Time = Time.fixedTime + delta };
        TimerQueue.Add(entry);
        return entry;
    }

    /// <summary>
    /// Stops the spinning.
    /// </summary>
    /// <param name="reelIndex">Reel index.</param>
    /// <param name="instant">If set to <c>true</c> instant.</param>
    /// <param name="anticipationSymbols">Anticipation symbols.</param>
    /// <param name="syncData">Sync data.</param>
    public void StopSpinning(int reelIndex, bool instant, List<int> anticipationSymbols, SyncReelStopData syncData)
    {
        // The reel stops at the final position from the state machine's last spin result for that
        // reel.
        this.Reels[reelIndex].CompleteSpinAt(this.SlotsStateMachine.LastSpin.Result.FinalPositions[reelIndex], instant, anticipationSymbols, syncData);
    }

    /// <summary>
    /// Sets the resource grant symbols.
    /// </summary>
    /// <param name="grants">Grants.</param>
    public void SetResourceGrantSymbols(List<List<Resource>> grants) {
        // grants is indexed by reel and must have at least as many entries as there are reels.
        for(var i = 0; i < Reels.Count; i++) {
            Reels[i].ResourceGrantSymbols = grants[i];
        }
    }
    
    public void UpdateTeaseSwapSymbols() {
        for(var i = 0; i < Reels.Count; i++) {
            Reels[i].UpdateTeaseSwapSymbols();
        }
    }

    #region WinningLineDisplay

    /// <summary>
    /// Every payline or border object drawn since the last ClearLines, so it can remove them.
    /// </summary>
    List<GameObject> RenderedLines = new List<GameObject>();
    
    /// <summary>
    /// Displays the payline
    /// </summary>
    /// <param name="line"></param>
    private void DisplayLine(WinningLine line)
    {
        // Clears existing lines first, so this shows one line at a time. The point array has two
        // more entries than reels: a start at the first reel's left edge, one centre per reel, and
        // an end at the last reel's right edge.
        ClearLines();
        var trailObject = (GameObject)Instantiate(PaylineRenderer, Vector3.zero, Quaternion.identity);
        var trail = trailObject.GetComponent<Trail>();

        trailObject.transform.parent = Content.transform;
        trailObject.transform.localRotation = Quaternion.identity;

        trailObject.transform.localPosition = Vector3.zero;

        Trail.Point[] reqPoints = new Trail.Point[line.Payline.Mask.Count + 2];
        reqPoints[0] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[0], 0, 0), Quaternion.identity);
        for (var i = 0; i < line.Payline.Mask.Count; i++)
        {
            reqPoints[i + 1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[i], i), Quaternion.identity);

            //Draw a win counter
            if (i == Math.Floor(Config.ReelCount / 2f))
            {
                PaylineWinDisplay.gameObject.SetActive(true);
                PaylineWinDisplay.text = line.Payout.GetScaledPayout(User.BetAmount, User, line.Multiplier).Count.ToString();
                PaylineWinDisplay.Commit();
                Vector3 vec = ConvertMaskToGlobalPosition(line.Payline.Mask[i], i);
                vec.z = PaylineWinDisplay.transform.localPosition.z;
                PaylineWinDisplay.transform.localPosition = vec;
            }
        }
        reqPoints[line.Payline.Mask.Count + 1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), Quaternion.identity);

        trail.requiredPoints = reqPoints;
        // The trail is built at once from its points and kept for 10 seconds.
        trail.lifeTime = 10f;
        trail.BuildLine();

        RenderedLines.Add(trailObject);
    }

    /// <summary>
    /// Displays the borders
    /// </summary>
    /// <param name="line"></param>
    private void DisplayBorders(WinningLine line, MachineMask mask, bool displayWinning = false, float speedScale = 1, float lifeTime = 0)
    {
        for (var i = 0; i < mask.Count; i++)
        {
            for (var j = 0; j < mask[i].Count; j++)
            {
                // Only marked cells get a border. Each border object travels bottom-left,
                // top-left, top-right, bottom-right, spending 0.2 / speedScale seconds per leg,
                // waits one second, then destroys itself.
                if(!mask[i][j]) continue;
                GameObject lineObject = (GameObject)Instantiate(BorderRenderer, Vector3.zero, Quaternion.identity);
                if (lifeTime != 0) lineObject.GetComponent<Trail>().lifeTime = lifeTime;
                lineObject.transform.parent = Content.transform;
                lineObject.transform.localRotation = Quaternion.identity;

                var sequence = new Sequence();
                
                // The rect's y is the cell's bottom edge and its height is positive, so c3 is the
                // top-left corner and c1 the bottom-right.
                Rect coords = ConvertMaskIndexToGlobalRect(mask[i], i, j);
                var startVec = new Vector3(coords.x, coords.y, 0.1f);
                var c1 = new Vector3(coords.x + coords.width, coords.y, 0.1f);
                var c2 = new Vector3(coords.x + coords.width, coords.y + coords.height, 0.1f);
                var c3 = new Vector3(coords.x, coords.y + coords.height, 0.1f);
                
                sequence.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", startVec)));
                sequence.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", c3)));
                sequence.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", c2)));
                sequence.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", c1)));
                sequence.AppendInterval(1f);
                sequence.AppendCallback(() => { GameObject.Destroy(lineObject.gameObject); });
                
                lineObject.transform.localPosition = c1; //In case the user seeks, we want the line to appear
                
                //Draw a win counter
                if (displayWinning && i == Math.Floor(Config.ReelCount / 2f))
                {
                    PaylineWinDisplay.gameObject.SetActive(true);
                    PaylineWinDisplay.text = line.Payout.GetScaledPayout(User.BetAmount, User, line.Multiplier).Count.ToString();
                    PaylineWinDisplay.Commit();
                    
                    //Need to position this object based on the location of the player's camera rather than using a worldspace coordinate - so must first compute the zoomed out position based on the distance of the
                    // win display to determine what to zoom by.
                    PaylineWinDisplay.transform.position = Vector3.Lerp(Vector3.zero, new Vector3(coords.x + coords.width/2f, coords.y + coords.height/2f + 90f, PaylineWinDisplay.transform.parent.position.z), 1200f / PaylineWinDisplay.transform.parent.position.z);
                }
                
                
                RenderedLines.Add(lineObject);
                TrailSequences.Add(sequence);
                sequence.Play();
            }
        }
    }

    /// <summary>
    /// Displays the payline trail.
    /// </summary>
    /// <param name="line"></param>
    /// <param name="displayWinning"></param>
    private void DisplayTrail(WinningLine line, bool displayWinning = false, float speedScale = 1, float lifeTime = 0)
    {
        GameObject lineObject = (GameObject)Instantiate(PaylineRenderer, Vector3.zero, Quaternion.identity);
        Trail trail = lineObject.GetComponent<Trail>();
        if (lifeTime != 0) trail.lifeTime = lifeTime;
        lineObject.transform.parent = Content.transform;
        lineObject.transform.localRotation = Quaternion.identity;

        // One point per reel centre plus a final point at the last reel's right edge; the object
        // starts at the first reel's left edge.
        Trail.Point[] reqPoints = new Trail.Point[line.Payline.Mask.Count + 1];
        lineObject.transform.localPosition = ConvertMaskToGlobalPosition(line.Payline.Mask[0], 0, 0);

        var sequence = new Sequence();
        for (var i = 0; i < line.Payline.Mask.Count; i++)
        {
            Vector3 vec = ConvertMaskToGlobalPosition(line.Payline.Mask[i], i);
            reqPoints[i] = new Trail.Point(Content.transform.position + vec, Quaternion.identity);
            
            // The first leg takes 0.05 / speedScale seconds and each later reel 0.1. With 5 reels
            // at speed 1, the sweep including the final 0.05 leg lasts 0.5 seconds.
            sequence.Append(HOTween.To(lineObject.transform, i == 0 ? 0.05f / speedScale : 0.1f / speedScale, 
                new TweenParms().Prop("localPosition", vec, false).Ease(EaseType.Linear)));
            
            //Draw a win counter
            if (displayWinning && i == Math.Floor(Config.ReelCount / 2f))
            {
                PaylineWinDisplay.gameObject.SetActive(true);
                PaylineWinDisplay.text = line.Payout.GetScaledPayout(User.BetAmount, User, line.Multiplier).Count.ToString();
                PaylineWinDisplay.Commit();
                
                //Need to position this object based on the location of the player's camera rather than using a worldspace coordinate - so must first compute the zoomed out position based on the distance of the
                // win display to determine what to zoom by.
                PaylineWinDisplay.transform.position = Vector3.Lerp(Vector3.zero, new Vector3(vec.x, vec.y + 90f, PaylineWinDisplay.transform.parent.position.z), 1200f / PaylineWinDisplay.transform.parent.position.z);
            }
        }
        
        sequence.Append(HOTween.To(lineObject.transform, 0.05f / speedScale, 
            new TweenParms().Prop("localPosition", ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), false).Ease(EaseType.Linear)));
        
        reqPoints[reqPoints.Length - 1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), Quaternion.identity);
        
        //Add a callback after the last point to set the end emit for the trail, so it fades out.
        sequence.AppendCallback(() => { if (lineObject != null) {
            lineObject.transform.localPosition = ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2);
            lineObject.GetComponent<Trail>().endEmit = true;
            }
        });
        
        RenderedLines.Add(lineObject);
        TrailSequences.Add(sequence);
        sequence.Play();
        
        // The required points are assigned after the sequence starts; the array is complete by
        // then.
        trail.requiredPoints = reqPoints;
    }


    /// <summary>
    /// Focuses the symbols on which there are lines.
    /// </summary>
    /// <param name="mask">Mask.</param>
    private void FocusSymbols(MachineMask mask, FocusLevel focusLevel)
    {
        //Tell the reels to focus, which will redraw any static paylines
        for (int i = 0; i < mask.Count; i++)
        {
            // Reels are paired with mask entries by index, so the mask must not have more entries
            // than there are reels.
            ReelView reel = Reels[i];
            if (reel != null)
            {
                reel.FocusSymbolsInMask(mask[i], AnimationLibrary, focusLevel, i);
            }
        }
    }

    /// <summary>
    /// Focuses the symbols on which there are lines.
    /// </summary>
    private void FocusSymbols(WinningLine line, FocusLevel focusLevel)
    {
        // Paying reels focus their part of the line mask. The remaining reels get a null mask, so
        // they are told to focus nothing at this level.
        for (var i = 0; i < line.Payout.Count; i++)
        {
            ReelView reel = Reels[i];
            if (reel != null)
            {
                reel.FocusSymbolsInMask(line.Payline.Mask[i], AnimationLibrary, focusLevel, i);
            }
        }
        for(var i = line.Payout.Count; i < Config.ReelCount; i++)
        {
            ReelView reel = Reels[i];
            if (reel != null)
            {
                reel.FocusSymbolsInMask(null, AnimationLibrary, focusLevel, i);
            }
        }
    }

    private void FocusSymbols(WinningScatter scatter, FocusLevel focusLevel)
    {
        for (var i = 0; i < Config.ReelCount; i++) {
            ReelView reel = Reels[i];
            if (reel != null)
            {
                // Scatters are focused by symbol name on every reel, not by position.
                reel.FocusSymbolsOfName(scatter.Payout.Symbol.Name, focusLevel);
            }
        }
    }

    private void BonusAnimateSymbols(Symbol symbol)
    {
        for (var i = 0; i < Config.ReelCount; i++) {
            ReelView reel = Reels[i];
            if (reel != null)
            {
                reel.BonusAnimateSymbols(symbol, AnimationLibrary);
            }
        }
    }

    private void StopAllSymbolAnimations()
    {
        for (var i = 0; i < Reels.Count; i++)
        {
            ReelView reel = Reels[i];
            if (reel != null)
            {
                reel.StopAllSymbolAnimations();
            }
        }
        // Clearing symbol animations also removes the background dim that win animations applied.
        RemoveBGDim();
    }
    
    private void DimEverything()
    {
        for (var i = 0; i < Reels.Count; i++)
        {
            ReelView reel = Reels[i];
            if (reel != null)
            {
                reel.DimEverything();
            }
        }
        ApplyBGDim();
    }

    #endregion WinningLineDisplay

    #region Utility

    /// <summary>
    /// Convert a mask to a global 3d position
    /// So masks can be used to position paylines
    /// </summary>
    /// <param name="lineMask"></param>
    /// <param name="reelNumber"></param>
    /// <param name="edgeOffset">Which side of the symbol to draw the point on. 1 = center, 0 = left, 2 = right</param>
    /// <returns></returns>
    private Vector3 ConvertMaskToGlobalPosition(List<bool> lineMask, int reelNumber, int edgeOffset = 1)
    {
        var reelWidth = ReelRect.z / Config.ReelCount;
        var symbolHeight = ReelRect.w / Config.VisibleSymbolsPerReel;
        for (var i = 0; i < lineMask.Count; i++)
        {
            if (lineMask[i])
            {
                // Uses the first marked row. x is the reel's left edge plus edgeOffset
                // half-widths, so 0, 1 and 2 give the left edge, centre and right edge. With
                // 200-wide reels from x -500, reel 1 with offset 1 gives -200. y is the row's
                // centre.
                Vector3 result = new Vector3(ReelRect.x + reelWidth * reelNumber + edgeOffset * reelWidth / 2, ReelRect.y - (i * symbolHeight) - (symbolHeight / 2), -0.15f);
                return result;
            }
        }
        // A mask with no marked row yields the origin.
        return Vector3.zero;
    }

    /// <summary>
    /// Convert a mask to a global 3d position
    /// So masks can be used to position paylines
    /// </summary>
    /// <param name="lineMask"></param>
    /// <returns></returns>
    private Rect ConvertMaskToGlobalRect(List<bool> lineMask, int reelNumber)
    {
        var reelWidth = ReelRect.z / Config.ReelCount;
        var symbolHeight = ReelRect.w / Config.VisibleSymbolsPerReel;

        float x = ReelRect.x + reelWidth * reelNumber;
        float y = 0;
        for (int i = 0; i < lineMask.Count; i++)
        {
            if (lineMask[i])
            {
                // y is the bottom edge of the first marked row, so the Rect spans upward one
                // symbol height from there.
                y = ReelRect.y - (i * symbolHeight) - symbolHeight;
                break;
            }
        }

        return new Rect(x, y, reelWidth, symbolHeight);
    }
    /// <summary>
    /// Convert a mask to a global 3d position
    /// So masks can be used to position paylines
    /// </summary>
    /// <param name="lineMask"></param>
    /// <returns></returns>
    private Rect ConvertMaskIndexToGlobalRect(List<bool> lineMask, int reelNumber, int index)
    {
        var reelWidth = ReelRect.z / Config.ReelCount;
        var symbolHeight = ReelRect.w / Config.VisibleSymbolsPerReel;
        float x = ReelRect.x + reelWidth * reelNumber;
        float y = 0;
        // An unmarked index leaves y at 0 instead of a cell edge.
        if (lineMask[index])
        {
            y = ReelRect.y - (index * symbolHeight) - symbolHeight;
        }

        return new Rect(x, y, reelWidth, symbolHeight);
    }

    /// <summary>
    /// Tween sequences of the trails and borders drawn since the last ClearLines.
    /// </summary>
    List<Sequence> TrailSequences = new List<Sequence>();
    private void ClearLines()
    {
        // Sequences are killed before the objects are removed, so no pending callback runs against
        // a line being torn down. Objects with a Trail are told to Die; anything else is
        // destroyed.
        foreach(var s in TrailSequences)
            s.Kill();
        TrailSequences.Clear();

        foreach(var obj in RenderedLines)
        {
            if(obj != null && obj.GetComponent<Trail>() != null)
            {
                obj.GetComponent<Trail>().Die();
            }
            else
                Destroy(obj);
        }
        RenderedLines.Clear();
    }
    #endregion

#region Sounds
    public void PlayFreespinSound() 
    {
        if(!String.IsNullOrEmpty(GameLogic.Background.FreeSpinTransitionSound)) 
        {
            // Playback results are passed to DuckBGAudio so the background music is lowered under
            // the transition sound.
            GameLogic.DuckBGAudio(SlotsAudioManager.Instance.PlaySound(GameLogic.Background.FreeSpinTransitionSound, MachineName, 1.0f, 0));
        }
    }
    
    public void PlayBonusSound() 
    {
        if(!String.IsNullOrEmpty(GameLogic.Background.BonusTransitionSound)) 
        {
            GameLogic.DuckBGAudio(SlotsAudioManager.Instance.PlaySound(GameLogic.Background.BonusTransitionSound, MachineName, 1.0f, 0));
        }
    }

    public void StopSounds() 
    {
        SlotsAudioManager.Instance.Stop();
    }

#endregion

#region Signals
    /// <summary>
    /// Raises the on wait complete event.
    /// </summary>
    public void RaiseWaitComplete()
    {
        if (OnWaitComplete != null)
        {
            OnWaitComplete(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the on freespin event.
    /// </summary>
    public void RaiseFreeSpin(string tradeSource = null)
    {
        if (OnFreeSpin != null)
        {
            OnFreeSpin(this, new FreeSpinEventArgs(tradeSource));
        }
    }

    /// <summary>
    /// Raises the on bonus round event.
    /// </summary>
    public void RaiseBonusRound()
    {
        if (OnBonusRound != null)
        {
            OnBonusRound(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the on double event.
    /// </summary>
    public void RaiseDouble()
    {
        // Before doubling, the big-win banner is cancelled, autospin stops and mandatory
        // animations are flushed to their end state.
        GameLogic.UI.CancelBigWin();
        GameLogic.Autospinning = false;
        RaiseFlushMandatoryAnimations();

		if (OnDouble != null)
        {
            OnDouble(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the on out of money event.
    /// </summary>
    public void RaiseCannotAffordSpin() {
        if (OnCannotAffordSpin != null)
        {
            OnCannotAffordSpin(this, EventArgs.Empty);
        }
    }
    /// <summary>
    /// Raises the on animation complete event
    /// </summary>
    public void RaiseAnimationComplete() 
    {
        if (OnAnimationComplete != null)
        {
            OnAnimationComplete(this, EventArgs.Empty);
        }
    }

    public void DelayedRaiseAnimationComplete() 
    {
        Debug.Log("RAISING ANIMATION COMPLETE");
        if (OnAnimationComplete != null)
        {
            OnAnimationComplete(this, EventArgs.Empty);
            Debug.Log("RAISING ANIMATION COMPLETE");
        }
    }
	
	public GameObject TakeSnapshot(Camera cam) {
		
		// Renders the machine once from this transform's pose into a temporary 2048x1536 texture.
		// The texture is wrapped in a sprite anchored at its centre (1024, 768), and the sprite is
		// placed at this position offset by Content's local z. The sprite is returned inactive and
		// the camera is switched back off.
		cam.gameObject.SetActive(true);
		cam.transform.position = transform.position;
		cam.transform.rotation = transform.rotation;
		
		//Scale based on the object size of the snapshot
		cam.targetTexture = RenderTexture.GetTemporary(2048, 1536);
		
		cam.Render();
		
		//Create a new gameObject to hold the texture
		GameObject snapshot = tk2dSprite.CreateFromTexture(cam.targetTexture, tk2dSpriteCollectionSize.ForResolution(1.0f, 2048f, 1536f), new Rect(0, 0, 2048f, 1536f), new Vector2(1024f, 768f));
		snapshot.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + Content.transform.localPosition.z);
        snapshot.GetComponent<tk2dSprite>().MakePixelPerfect();
        snapshot.SetActive(false);
		
		cam.gameObject.SetActive(false);
		return snapshot;
	}
	#endregion
	
	
	public void SaveUser()
	{
		UserManager.Instance.Save(false);
	}
	
	private IEnumerator DelaySave() {
		// Saving waits for ten end-of-frame points first, so it runs after the current frames have
		// rendered.
		for(int i = 0; i < 10; i++) {
			yield return new WaitForEndOfFrame();
		}

		UserManager.Instance.Save(false);
	}

	private void ApplyBGDim() {
		if(BGDim != null) {
            BGDim.SetActive(true);
		}
	}

	private void RemoveBGDim() {
		if(BGDim != null) {
            BGDim.SetActive(false);
		}
	}

    public void WipeStickySymbols() {
        for(var i = 0; i < Config.ReelCount; i++) {
            reels[i].WipeStickySymbols();
        }
    }

    public void UpdateStickySymbols(List<StickySymbolBuff> stickies, bool endOfSpin=true, bool dimmable=false) {
        // An empty list does nothing. Otherwise the type of the first buff decides how the whole
        // list is handled.
        if(stickies.Count == 0)
            return;

        bool isAudibleFX = false;
        // Melting buffs dim the whole board first, but only when dimmable is set.
        if(stickies[0] is MeltingStickySymbolBuff && dimmable) {
            DimEverything();
        }

        // Iterate over the reels;
        for(var i = 0; i < Config.ReelCount; i++) {
            List<StickySymbolBuff> curReelStickies = new List<StickySymbolBuff>();

            // Select all stickies on the reel;
            foreach(var s in stickies) {
                // Picks the buffs whose X is this reel.
                if(s.X == i) {
                    curReelStickies.Add(s);
                }
            }

            // The check order matters: every element is a StickySymbolBuff, so the final branch
            // would also catch the derived types if it came first. Reels are staggered by 0.05
            // seconds each, so reel 4 starts after 0.2 seconds.
            if(stickies[0] is MeltingStickySymbolBuff) {
                List<Symbol> syms = (this.GameLogic.CurrentScreen as SlotMachineView).Config.Symbols;
                string pattern = (this.GameLogic.CurrentScreen as SlotMachineView).Config.StickyClearPattern;
                // The number after the first ':' in the current screen's clear pattern gives how
                // many wild symbols to collect, named Wild0 upward. For example, 2 gives Wild0 and
                // Wild1; a missing name adds null.
                string[] parts = pattern.Split(':');
                int wildCount = Convert.ToInt32(parts[1]);
                List<Symbol> endSymbols = new List<Symbol>();
                for(var w = 0; w < wildCount; w++) {
                    endSymbols.Add(syms.Find(s => s.Name == "Wild" + w));
                }
                reels[i].MeltingStickySymbols(curReelStickies, i*0.05f, endSymbols, endOfSpin);
            } else if(stickies[0] is SyncHiddenSymbolBuff) {
                isAudibleFX = true;
                reels[i].ShowSyncHiddenSymbols(curReelStickies, i*0.05f);
            } else if(stickies[0] is SuperStackSymbolBuff) {
                // Super stack and super symbol replace buffs are not shown here.
                continue;
            } else if(stickies[0] is SuperSymbolReplaceBuff) {
                continue;
            } else if(stickies[0] is StickySymbolBuff) {
                reels[i].StickySymbols(curReelStickies, i*0.05f);
            }
        }
        
        // The reveal sound plays once after all reels, not once per reel.
        if(isAudibleFX) {
			SlotsAudioManager.Instance.PlaySound("CloudReveal", MachineName, 0.25f, 0);
        }
    }

    /// <summary>
    /// Sets the position.
    /// </summary>
    /// <param name="position">screen position name</param>
    /// <param name="animate">whether or not we should animate in</param>
    public void SetPosition(string position, bool animate = true)
    {
		Vector3 targetPosition;
		Vector3 addedPrefabsLocalPosition;
		
        // Added prefabs move to x -172 in the tournament layout, matching the 172-unit shift of
        // the machine itself.
        switch(position)
        {
            case SCREEN_POSITION_TOURNAMENT:
                targetPosition = TournamentPosition;
				addedPrefabsLocalPosition = new Vector3(-172f, 0f, 0f);
                break;
            default:
                targetPosition = DefaultPosition;
				addedPrefabsLocalPosition = Vector3.zero;
                break;
        }
        
        if(animate)
        {
            // Animated moves take 0.5 seconds for the machine and each added prefab; otherwise
            // both are placed instantly.
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", targetPosition));
            
            foreach(GameObject go in AddedPrefabs) {
                HOTween.To(go.transform, 0.5f, new TweenParms().Prop("localPosition", addedPrefabsLocalPosition));
            }
        }
        else
        {
            transform.localPosition = targetPosition;
            
            foreach(GameObject go in AddedPrefabs) {
                go.transform.localPosition = addedPrefabsLocalPosition;
            }
        }
    }
	
	
	/// <summary>
	/// Clean up any references on machine teardown
	/// </summary>
	void OnDestroy()
	{
		// Every scene and prefab reference held by this view is dropped when it is destroyed.
		SymbolBGEffectPrefab = null;
        AnimationLibrary = null;
        Content = null;
        PaylineWinDisplay = null;
        PaylineRenderer = null;
        BorderRenderer = null;
        StaticPaylineRenderer = null;
        GameLogic = null;
        DooberSpawnerPrefab = null;
        DooberTarget = null;
        HighlightEffect = null;
        AnimationLibrary = null;
        BGDim = null;
        SwapAnimationDoober = null;
        SymbolBGEffectPrefab = null;
        SyncHiddenPrefab = null;
        ResourceGrantDoober = null;
        ResourceGrantEffects = null;
        UI = null;
        DooberSpawners = null;
        BGEffects = null;
        SymbolHighlights = null;
        ReelHighlights = null;
        SuperSymbolHighlights = null;
	}
}
