/*
 * Runs the HUD and menus for one race as a small state machine. Start builds every control, meter,
 * medal and text label once, sizes them from the screen width and UI scale, places them for the
 * chosen control layout, and then enters Begin. ChangeState does exit work for the current state,
 * records the new state, then does entry work, moving through Begin (medal targets and start
 * menu), Starting (countdown), Gameplay (race clock and music) and Finished (results and medal).
 * Each frame, Update turns slider input into throttle events and drives the clock, progress bar
 * and speedometer needle. Points, finish and damage arrive through EventManager subscriptions, and
 * the pause menu stops play by setting Time.timeScale to zero.
 */
using UnityEngine;
using System.Collections;
using Easing;

// UI

public class GameplayGUI2 : MonoBehaviour {
    // Toolkits
	public UIToolkit textToolkit;
	public UIToolkit controlsToolkit;
    public UIToolkit menuToolkit;
    
    // Objects
    public GameObject vehicle;

    // Medal
    public GameObject medal;

    // Textures
    public Texture goldTex;
    public Texture silverTex;
    public Texture bronzeTex;

    // Cameras
    private Camera shadowProjector;

    // Levels
    private GameObject currentLevel;
    private GameObject nextLevel;

    // Controls
    private UIContinuousButton reverse;            
    private UISlider brake;
    private UISlider throttle;    
    private UILevelProgress progressBar; 
	
	// Center console
	private UIProgressBar throttleMeter;
	private UIProgressBar brakeMeter;
	private UISprite centerConsole;
	private UIHorizontalLayout center;
    private UISprite speedometer;
    private UISprite needle;
    private UIButton turnAround;
    private UIButton menuButton;
    private UIButton backButton;
	private UIButton menu;
	private UIButton reset;
    private UIContinuousButton winchIn;
    private UIContinuousButton winchOut;

    // Starting Menu
    private UIHorizontalLayout menuBox;
    private UIButton swarm;
    private UIButton start;
    private UIButton tuning;
    private UITextInstance startText;

    // Finished Menu
    private UIButton nextTrack;
    private UITextInstance restartText;
    private UITextInstance mainMenuText;
    private UITextInstance goldTime;
    private UITextInstance silverTime;
    private UITextInstance bronzeTime;
    private UITextInstance timeText;
    private UITextInstance pointsText;
    private UITextInstance countdownText;
    private UIObject finishPanel;
    private UITextInstance finishTimeText;
    private UITextInstance finishMedalText;
    private UITextInstance finishText;

    // Audio
    public AudioClip countdownBeep;
    public AudioClip countdownBleep;
    public AudioSource GUISounds;

    // Helpers
    private int padding = 10;
    private bool medalIsEarned;
    /// <summary>
    /// Vertical screen-space lift for the medal objects above their time labels. Start sets it to
    /// 8% of screen height, so a 720-pixel-high screen gives 57.6.
    /// </summary>
    private float adjustMedalPosition;
    private GameObject vehicleHolder;
    public Camera guiCamera;
	
	// Tracker Pieces
	private GameObject goldMedal;
	private GameObject silverMedal;
	private GameObject bronzeMedal;
    private GameObject finishGate;
    private float levelLength;
    private float levelProgress;
    /// <summary>
    /// Wider touch margin used while a control is highlighted, as opposed to normalTouchOffsets,
    /// which apply when it is not.
    /// </summary>
    private int highlightedEdgeOffset = 50;
    private UITextInstance progressPercentage;

    // State Machine
    private enum GameplayState
    {
        Begin = 1,
        Starting = 2,
        Gameplay = 3,
        Finished = 4,
        NextRace = 5,
        RestartRace = 6,
        Tuning = 7
    }

    /// <summary>
    /// ChangeState reads this for its exit branch before overwriting it. Update and OnMenuTouched
    /// read it to decide which controls to hide or show.
    /// </summary>
    private GameplayState state;
    private GameplayState previousState;

    // State
    private bool shouldShowTurnAroundButton;
    private bool isMenuShowing;
    /// <summary>
    /// Together these gate the race clock in Update. It advances only after Go (hasStarted) and
    /// before the finish (finished). finished also makes OnAddPoints ignore further penalties.
    /// </summary>
    private bool hasStarted;
    private bool finished;    
    /// <summary>
    /// Penalty seconds collected by OnAddPoints. They are added directly to realTime for medal
    /// choice, the results text and the saved high score.
    /// </summary>
    private int points;
    /// <summary>
    /// Running damage total. OnDamage keeps it in 0..100 and uses it to choose the progress knob's
    /// final color.
    /// </summary>
    private int damagePoints;
    /// <summary>
    /// Seconds of scaled game time since Go. It stops growing while Time.timeScale is 0 because
    /// Time.deltaTime is then 0.
    /// </summary>
    private float realTime;
    private int normalEdgeOffset = 0;
    /// <summary>
    /// Half of the toolkit's scale factor. A UI.scaleFactor of 2 gives 1, and 4 gives 2. Most
    /// sprites, text sizes and offsets are derived from it.
    /// </summary>
    private float scaleFactor;
    private Vector3 scaleFactorVector3;
    public Camera musicCamera;
    private AudioSource musicSource;

    // Scene Transition
    private UISprite fade;

    // Start
	void OnEnable() {
		// EventManager's events are reached through the type name. The matching removals in
		// OnDisable keep those events from calling into a disabled or destroyed object.
		EventManager.OnAddPoints += OnAddPoints;
		EventManager.OnFinished += OnFinished;
		EventManager.OnDamage += OnDamage;
	}

	void OnDisable() {
		EventManager.OnAddPoints -= OnAddPoints;
		EventManager.OnFinished -= OnFinished;
		EventManager.OnDamage -= OnDamage;
	}

    void Start()
    {
        // Takes the second AudioSource on the music camera, so that object needs at least two
        // sources or this indexing throws.
        musicSource = musicCamera.gameObject.GetComponents<AudioSource>()[1];

        // Picks a global scale bucket from screen width. For example, 1024 gives 2, 1920 gives 3,
        // and 2048 gives 4.
        if (Screen.width < 800)
        {
            GameManager.GlobalScale = 1;
        }
        else if(Screen.width < 1280)
        {
            GameManager.GlobalScale = 2;
        }
        else if (Screen.width < 1980)
        {
            GameManager.GlobalScale = 3;
        }
        else
        {
            GameManager.GlobalScale = 4;
        }
        
        scaleFactor = UI.scaleFactor / 2f;
        scaleFactorVector3 = new Vector3(scaleFactor, scaleFactor, 1);
        padding = (int)(10 * scaleFactor);

        // Fade
        fade = UI.myToolkitInstances[0].addSprite("blackPixel.png");
        fade.setSize(Screen.width * 10, Screen.height * 10);
        fade.centerize();
        fade.positionCenter();
        fade.alphaFromTo(.01f, 1.0f, 0.0f, Easing.Linear.easeOut);
        fade.hidden = true;
        
        // Quality
        QualitySettings.pixelLightCount = 0;
      
        // Setup State
        state = GameplayState.Begin;

        // Level
        if (LevelManager.Levels == null)
        {
            GameManager.controlLayout = ControlLayout.SameSide;
            GameManager.handedness = Handedness.Left;
        }
        else
        {
            // LevelToLoad is one-based, so level 1 loads Levels[0].
            currentLevel = Instantiate(LevelManager.Levels[LevelManager.LevelToLoad - 1]) as GameObject;
        }
        
        // These objects are found by name after the level is created. The straight-line start
        // distance becomes levelLength, the denominator Update uses for the progress bar.
        finishGate = GameObject.Find("LEVEL Finish Line");
        vehicleHolder = GameObject.Find("Vehicle Holder");
        vehicle = GameObject.Find("Tube Buggy");
        levelLength = Vector3.Distance(finishGate.transform.position, vehicleHolder.transform.position);
		
        // One font object creates every text instance in this class.
        UIText textFont = new UIText(textToolkit, "bitstream", "bitstream.png");

        // Controls
		throttle = UISlider.create(controlsToolkit, "blank.png", "ThrottleBarSmall.png", 0, 0, UISliderLayout.lrtd, 2, true);
		throttle.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        throttle.normalTouchOffsets = new UIEdgeOffsets(30, 30, 5, 30);
		// The control scale is clamped to 1..1.5. A scaleFactor of 2 gives 1.5, and 0.75 gives 1,
		// so controls never shrink below native size.
		throttle.scale = new Vector3(Mathf.Clamp(scaleFactor, 1, 1.5f),Mathf.Clamp(scaleFactor, 1, 1.5f),1);
		throttle.zIndex = 0;
		throttle.hidden = true;
		
        // A single press fires braking once through onTouchDown. Holding the button fires reverse
        // through the onTouchIsDown handler.
        reverse = UIContinuousButton.create(controlsToolkit, "reverse.png", "reverseDown.png", 0, 0);
        reverse.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        reverse.normalTouchOffsets = new UIEdgeOffsets(10);
        reverse.onTouchIsDown += OnReverseIsDown;
        reverse.onTouchDown += OnReversePressed;
        reverse.scale = new Vector3(Mathf.Clamp(scaleFactor, 1, 1.5f), Mathf.Clamp(scaleFactor, 1, 1.5f), 1);
        reverse.zIndex = 2;
        reverse.hidden = true;
		
		brake = UISlider.create(controlsToolkit, "blank.png", "BrakeBarSmall.png", 0, 0, UISliderLayout.lrtd, 2, true);
		brake.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        brake.normalTouchOffsets = new UIEdgeOffsets(10, 30, 5, 30);
		brake.scale = new Vector3(Mathf.Clamp(scaleFactor, 1, 1.5f), Mathf.Clamp(scaleFactor, 1, 1.5f), 1);
		brake.zIndex = 1;
        brake.hidden = true;

       	speedometer = UI.firstToolkit.addSprite("speedometer.png");
        speedometer.scale = scaleFactorVector3 * .8f;
        needle = UI.firstToolkit.addSprite("needle.png");
        needle.scale = scaleFactorVector3 * .8f;
        needle.centerize();
        needle.hidden = true;
        speedometer.hidden = true;

		// The progress bar's knob also shows damage: DamageFlash blinks it and then tints it with
		// the color from OnDamage.
		progressBar = UILevelProgress.create(controlsToolkit, "TruckKnob.png", "prog bar.png", 0, 0, UISliderLayout.lrbt, 2, true);
		progressBar.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        progressBar.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        progressBar.scale = scaleFactorVector3;
		progressBar.centerize();
        progressBar.pixelsFromBottom(0,0);
		progressBar.value = 0;
		progressBar.hidden = true;
		
		// Center console		
        centerConsole = UI.firstToolkit.addSprite("center.png");

		reset = UIButton.create(controlsToolkit, "resetHazard.png", "resetHazard.png", 0, 0);
        reset.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
		reset.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        // This button sits inside the center layout, which is scaled later, so it is set to
        // refresh its position when its scale changes.
        reset.autoRefreshPositionOnScaling = true;
		reset.onTouchDown += OnResetDown;
        reset.hidden = true;
		
        menuButton = UIButton.create(controlsToolkit, "openMenu.png", "openMenu.png", 0, 0);
        menuButton.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        menuButton.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        menuButton.scale = scaleFactorVector3;
		menuButton.onTouchUpInside += OnMenuTouched;
        menuButton.hidden = true;

        // The back button shares OnMenuTouched with the pause button. Since that handler toggles
        // the menu, either button opens or closes it.
        backButton =  UIButton.create(menuToolkit, "back.png", "back.png", 0, 0);
        backButton.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        backButton.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        backButton.scale = scaleFactorVector3;
        backButton.onTouchUpInside += OnMenuTouched;
        backButton.hidden = true;
		
		menu = UIButton.create(controlsToolkit, "menuButton.png", "menuButton.png", 0, 0);
        menu.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        menu.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
		menu.onTouchUpInside += OnMenuTouched;
        		
		// Menu Items
		menuBox = new UIHorizontalLayout(10);
        menuBox.edgeInsets = new UIEdgeInsets(10, 5, 10, 0);
		
		UIButton restart =  UIButton.create("restart.png", "restart.png", 0, 0);
        restart.onTouchUpInside += OnRestartTouched;
		UIButton mainMenu = UIButton.create("mainMenu.png", "mainMenu.png", 0, 0);
        mainMenu.onTouchUpInside += OnMainMenuTouched;
		nextTrack = UIButton.create("nextrace.png", "nextrace.png", 0, 0);
        nextTrack.onTouchUpInside += OnNextTrackTouched;
		
		menuBox.addChild(restart);
		menuBox.addChild(mainMenu);
		menuBox.addChild(nextTrack);
		menuBox.zIndex = -1;
		menuBox.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
		menuBox.scale = scaleFactorVector3;
		menuBox.matchSizeToContentSize();
		menuBox.positionFromBottom(0.05f, -0.0075f);
		menuBox.hidden = true;
		

		// Menu button, console sprite and reset sit in one row at the top of the screen. The
		// meters and the time and points texts are parented to the console sprite, so they move
		// with it.
		center = new UIHorizontalLayout(0);
		center.addChild(menu, centerConsole, reset);
		center.scale = scaleFactorVector3 * 1.15f;
		center.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
		center.matchSizeToContentSize();
        center.pixelsFromTop(0, 0);
        center.hidden = true;
		
		throttleMeter = UIProgressBar.create(controlsToolkit, "throttleMeter.png", 0, 0, false);
		throttleMeter.scale = scaleFactorVector3 * 1.15f;
		throttleMeter.parentUIObject = centerConsole;
        // padding * 1.4 / scaleFactor comes to about 14 at any scale because padding was built as
        // 10 * scaleFactor.
        throttleMeter.pixelsFromBottomLeft((int)(padding * 1.4f / scaleFactor), (int)(padding * 1.6f / scaleFactor));
     
		brakeMeter = UIProgressBar.create(controlsToolkit, "brakeMeter.png", 0, 0, true);
		brakeMeter.scale = scaleFactorVector3 * 1.15f;
		brakeMeter.parentUIObject = centerConsole;
        brakeMeter.pixelsFromBottomRight((int)(padding * 1.4f / scaleFactor), (int)(padding * 1.6f / scaleFactor));
        
        timeText = textFont.addTextInstance("0:00.000", 0, 0);
        timeText.textScale = scaleFactor * .9f;
        timeText.parentUIObject = centerConsole;
        timeText.alignMode = UITextAlignMode.Left;
        timeText.zIndex = -5;
        timeText.pixelsFromTopLeft( 0, (int)(padding * 1.25f / scaleFactor));
        timeText.hidden = true;

        pointsText = textFont.addTextInstance("+0", 0, 0);
        pointsText.textScale = scaleFactor * .85f;
        pointsText.zIndex = -6;
        pointsText.color = Color.red;
        pointsText.alignMode = UITextAlignMode.Right;
        pointsText.parentUIObject = centerConsole;
        pointsText.scale = scaleFactorVector3 * 1.15f;
        pointsText.pixelsFromTopRight(0, (int)(padding / scaleFactor));
        pointsText.hidden = true;
     
        // Control Positioning
        switch (GameManager.controlLayout)
        {
            case ControlLayout.SameSide:
                if (GameManager.handedness == Handedness.Left)
                {
                    brake.pixelsFromLeft(-(int)((padding / scaleFactor) * 2), (int)((padding / scaleFactor) * .5f));
                    throttle.pixelsFromLeft(-(int)((padding / scaleFactor) * 2), (int)((padding / scaleFactor) * 4));
                    throttle.normalTouchOffsets = new UIEdgeOffsets(20, 7, 5, 30);
                    speedometer.pixelsFromBottomRight((int)(padding / scaleFactor / 2), (int)(padding / scaleFactor / 2));
                    reverse.parentUIObject = brake;
                    reverse.pixelsFromBottom(-(int)(padding / scaleFactor * 3));
                }
                else
                {
                    brake.pixelsFromRight(-(int)((padding / scaleFactor) * 2), (int)((padding / scaleFactor) * .5f));
                    throttle.pixelsFromRight(-(int)((padding / scaleFactor) * 2), (int)((padding / scaleFactor) * 4));
                    throttle.normalTouchOffsets = new UIEdgeOffsets(20, 30, 5, 7);
                    speedometer.pixelsFromBottomLeft((int)(padding / scaleFactor / 2), (int)(padding / scaleFactor / 2));
                    reverse.parentUIObject = brake;
                    reverse.pixelsFromBottom(-(int)(padding / scaleFactor * 3));
                }
                break;
            case ControlLayout.Split:
                if (GameManager.handedness == Handedness.Left)
                {
                    // Reverse button doesn't work for portrait so check for it
                    if (UI.scaleFactor == 1)
                    {
                        // This branch uses the unscaled padding times 5 (50 at padding 10), rather
                        // than times 2 as in the other branch.
                        brake.pixelsFromRight(-padding * 5, padding);
                        throttle.pixelsFromLeft(-padding * 5, padding);
                        reverse.parentUIObject = brake;
                        reverse.pixelsFromBottom(-(int)((padding / scaleFactor) * 5));
                    }
                    else
                    {
                        brake.pixelsFromRight(-padding * 2, padding);
                        throttle.pixelsFromLeft(-padding * 2, padding);
                        reverse.parentUIObject = brake;
                        reverse.pixelsFromBottom(-(int)((padding / scaleFactor) * 3));
                    }

                    
                    speedometer.pixelsFromBottomLeft((int)(padding / scaleFactor / 2), (int)(padding / scaleFactor / 2));
                }
                else
                {
                    // Reverse button doesn't work for portrait so check for it
                    if (UI.scaleFactor == 1)
                    {
                        brake.pixelsFromLeft(-padding * 5, padding);
                        throttle.pixelsFromRight(-padding * 5, padding);
                        reverse.parentUIObject = brake;
                        reverse.pixelsFromBottom(-(int)((padding / scaleFactor) * 5));
                    }
                    else
                    {
                        brake.pixelsFromLeft(-padding * 2, padding);
                        throttle.pixelsFromRight(-padding * 2, padding);
                        reverse.parentUIObject = brake;
                        reverse.pixelsFromBottom(-(int)((padding / scaleFactor) * 3));
                    }

                    speedometer.pixelsFromBottomRight((int)(padding / scaleFactor / 2), (int)(padding / scaleFactor / 2));
                }
                break;
            case ControlLayout.Stacked:
                if (GameManager.handedness == Handedness.Left)
                {
                    // Stacked offsets come from the sliders' own heights. A 200-pixel brake with
                    // padding 10 gives 200 / 10 * 2 = 40.
                    brake.pixelsFromLeft((int)(brake.height / padding * 2), padding);
                    throttle.pixelsFromLeft(-(int)(throttle.height / padding * 3), padding);
                    speedometer.pixelsFromBottomRight((int)(padding / scaleFactor / 2), (int)(padding / scaleFactor / 2));
                    reverse.parentUIObject = brake;
                    reverse.pixelsFromBottom(-padding * 2);
                }
                else
                {
                    brake.pixelsFromRight((int)(brake.height / padding * 2), padding);
                    throttle.pixelsFromRight(-(int)(throttle.height / padding * 3), padding);
                    speedometer.pixelsFromBottomLeft((int)(padding / scaleFactor / 2), (int)(padding / scaleFactor / 2));
                    reverse.parentUIObject = brake;
                    reverse.pixelsFromBottom(-padding * 2);
                }
                break;
        }
	
        // Additional Positioning
        needle.parentUIObject = speedometer;
        needle.positionCenter();

		// Menu
        swarm = UIButton.create(menuToolkit, "promo_top_left.png", "promo_top_left.png", 0, 0);
        swarm.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        swarm.scale = scaleFactorVector3;
        swarm.onTouchUp += OnSwarmPressed;
        swarm.pixelsFromTopLeft(-1, -1);

        start = UIButton.create(controlsToolkit, "Start.png", "Start.png", 0, 0);
        start.scale = scaleFactorVector3;
        start.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        start.pixelsFromCenter(-(int)(padding * 2 / scaleFactor), 0);
        start.onTouchDown += OnStartDown;

        // Tuning is parented to start, so it keeps its offset from the start button whatever the
        // scale.
        tuning = UIButton.create(controlsToolkit, "adjustTuning.png", "adjustTuning.png", 0, 0);
        tuning.parentUIObject = start;
        tuning.scale = scaleFactorVector3;
        tuning.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        tuning.pixelsFromTop(-(int)(padding * 5 /scaleFactor), 0);
        tuning.onTouchDown += OnTuningDown;

        // The pause button is chained below start, and the back button sits exactly on the pause
        // button. The two swap visibility, so the toggle stays in one place.
        menuButton.parentUIObject = start;
        backButton.parentUIObject = menuButton;
        menuButton.pixelsFromBottom(-(int)(padding * 5 / scaleFactor), 0);
        backButton.pixelsFromBottom(0,0);

        // padding / 4 is integer division done before the float divide. At padding 10 this gives
        // 2, and at padding 20 with scaleFactor 2 it gives 5 / 2 = 2.5, which truncates to 2.
        int medalEdgeOffset = (int)((padding / 4) / scaleFactor);
        int timeEdgeOffset = (int)((padding * 10) / scaleFactor);

        // Parse the times from the XML
        TextAsset xmlFile = Resources.Load("LevelsTimes", typeof(TextAsset)) as TextAsset;
        string xmlContents = xmlFile.text;
        TinyXmlReader xmlReader = new TinyXmlReader(xmlContents);
        string levelLookup = "Level" + LevelManager.LevelToLoad;
        while (xmlReader.Read())
        {
            if (xmlReader.tagName == levelLookup && xmlReader.isOpeningTag)
            {
                while (xmlReader.Read(levelLookup))
                {
                    if (xmlReader.isOpeningTag && xmlReader.tagName == "Gold")
                    {
                        GameManager.goldTime = int.Parse(xmlReader.content);
                    }
                    else if (xmlReader.isOpeningTag && xmlReader.tagName == "Silver")
                    {
                        GameManager.silverTime = int.Parse(xmlReader.content);
                    }
                    else if (xmlReader.isOpeningTag && xmlReader.tagName == "Bronze")
                    {
                        GameManager.bronzeTime = int.Parse(xmlReader.content);
                    }
                }
            }
        }
		
        // GOLD
        float timeStringSize = 0.75f;
        System.TimeSpan medalTime = System.TimeSpan.FromSeconds(GameManager.goldTime);
        // Formats whole seconds as minutes and two-digit seconds, so 75 seconds becomes 1:15.
        string medalTimeString = string.Format("{0:D1}:{1:D2}", medalTime.Minutes, medalTime.Seconds);
        goldTime = textFont.addTextInstance(medalTimeString, 0, 0);
        goldTime.textScale = scaleFactor * timeStringSize;
        // The second offsets are -timeEdgeOffset, 0 and +timeEdgeOffset (about -100, 0 and +100
        // pixels), spreading gold, silver and bronze labels along the bottom edge.
        goldTime.pixelsFromBottom(medalEdgeOffset, -timeEdgeOffset);

        adjustMedalPosition = Screen.height * .08f;
        // The 3D medal is placed through the GUI camera at 9 units beyond its near plane,
        // horizontally centered on its time label.
        goldMedal = Instantiate(medal, 
            guiCamera.ScreenToWorldPoint(new Vector3(goldTime.xPos + goldTime.width / 2, adjustMedalPosition, guiCamera.nearClipPlane + 9)),
            Quaternion.identity) as GameObject;
        goldMedal.renderer.material.mainTexture = goldTex;
        // Each medal starts turned 90 degrees about Z. Update then spins it about the world X
        // axis.
        goldMedal.transform.rotation = Quaternion.Euler(0, 0, 90);

        // SILVER
        medalTime = System.TimeSpan.FromSeconds(GameManager.silverTime);
        medalTimeString = string.Format("{0:D1}:{1:D2}", medalTime.Minutes, medalTime.Seconds);
        silverTime = textFont.addTextInstance(medalTimeString, 0, 0);
        silverTime.textScale = scaleFactor * timeStringSize;
        silverTime.pixelsFromBottom(medalEdgeOffset, 0);
        // medal

        silverMedal = Instantiate(medal,
            guiCamera.ScreenToWorldPoint(new Vector3(silverTime.xPos + silverTime.width / 2, silverTime.yPos + adjustMedalPosition, guiCamera.nearClipPlane + 9)),
            Quaternion.identity) as GameObject;
        silverMedal.renderer.material.mainTexture = silverTex;
        silverMedal.transform.rotation = Quaternion.Euler(0, 0, 90);

        // BRONZE
        medalTime = System.TimeSpan.FromSeconds(GameManager.bronzeTime);
        medalTimeString = string.Format("{0:D1}:{1:D2}", medalTime.Minutes, medalTime.Seconds);
        bronzeTime = textFont.addTextInstance(medalTimeString, 0, 0);
        bronzeTime.textScale = scaleFactor * timeStringSize;
        bronzeTime.pixelsFromBottom(medalEdgeOffset, timeEdgeOffset);

  
        bronzeMedal = Instantiate(medal,
            guiCamera.ScreenToWorldPoint(new Vector3(bronzeTime.xPos + bronzeTime.width / 2, bronzeTime.yPos + adjustMedalPosition , guiCamera.nearClipPlane + 9)),
            Quaternion.identity) as GameObject;
        bronzeMedal.renderer.material.mainTexture = bronzeTex;
        bronzeMedal.transform.rotation = Quaternion.Euler(0, 0, 90);
        
	    // Countdown
        countdownText = textFont.addTextInstance("3", 0, 0);
        countdownText.textScale = scaleFactor * 1.5f;
        countdownText.positionCenter();
        countdownText.hidden = true;
		
        // An empty UI object at screen center acts as parent for the finish and medal texts. The
        // time text is instead positioned from the center directly.
        finishPanel = new UIObject();
        finishPanel.positionCenter();
		
		// Finish Text
		finishText = textFont.addTextInstance("Finished!", 0, 0);
		finishText.textScale = scaleFactor * 1.5f;
		finishText.parentUIObject = finishPanel;
		finishText.alignMode = UITextAlignMode.Center;
		finishText.verticalAlignMode = UITextVerticalAlignMode.Center;
		finishText.positionCenter();
		finishText.hidden = true;

		// Finish Time Text
		finishTimeText = textFont.addTextInstance(" ", 0, 0);
		finishTimeText.textScale = scaleFactor * .7f;
		finishTimeText.alignMode = UITextAlignMode.Center;
		finishTimeText.verticalAlignMode = UITextVerticalAlignMode.Bottom;
		finishTimeText.pixelsFromCenter(-(int)(padding / scaleFactor * 3), 0);
		finishTimeText.hidden = true;
		
		// Finish Text
		finishMedalText = textFont.addTextInstance(" ", 0, 0);
		finishMedalText.textScale = scaleFactor * .75f;
		finishMedalText.parentUIObject = finishPanel;
		finishMedalText.alignMode = UITextAlignMode.Center;
		finishMedalText.verticalAlignMode = UITextVerticalAlignMode.Center;
		finishMedalText.positionCenter();
		finishMedalText.hidden = true;

		// state is already Begin here, so ChangeState first runs the Begin exit branch (hiding the
		// start menu and medals) and then the Begin entry branch shows them again.
		StateBegin();
    }
	
	void Update() 
	{
		// During Gameplay, Escape opens the pause menu, or leaves for the main menu if the menu is
		// already open. In any other state it goes straight to the main menu. timeScale is reset
		// so a paused game does not carry a zero time scale into the loaded scene.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
            if (state == GameplayState.Gameplay)
            {
                if (!menuBox.hidden)
                {
                    Application.LoadLevel((int)Level.MainMenu);
                    Time.timeScale = 1;
                }
                else
                {
                    OnMenuTouched(null);
                }
            }
            else
            {
                Application.LoadLevel((int)Level.MainMenu);
                Time.timeScale = 1;
            }
            
		}

		// The console meters only mirror the slider values, and this runs before the
		// released-slider reset below.
		throttleMeter.value = throttle.value;
		brakeMeter.value = brake.value;
		
		// The check skips the update while the gate reference is missing or destroyed. Progress is
		// 1 minus remaining distance over start distance, so 150 left of 200 gives 0.25, and
		// reaching the gate gives 1.
		if (finishGate) {
			progressBar.value = 1 - (Vector3.Distance(finishGate.transform.position, vehicleHolder.transform.position) / levelLength);
		}
		
		if(hasStarted && !finished) {
			realTime += Time.deltaTime;
			timeText.text = Utilities.CalcTimeString(realTime);
		}
		
		// Touch
        if (!throttle.highlighted)
        {
            throttle.value = 0;
        }
        else
        {
            EventManager.FireThrottle(throttle.value);
        }
        

        if (!brake.highlighted)
        {
            brake.value = 0;
        }
        else
        {
            EventManager.FireThrottle(-brake.value);
        }
        
        // Needle angle is 152 degrees minus speed times 2.237 times 3. At rest it reads 152, and
        // at 10 units per second it reads 152 - 67.11 = 84.89.
        needle.eulerAngles = new Vector3(0, 0, -vehicleHolder.rigidbody.velocity.magnitude * 2.237f * 3 + 152);
		

        // Spins run at 60, 50 and 40 degrees per second and scale with Time.deltaTime, so they
        // stop while the menu has time frozen.
        if (goldMedal.activeSelf || silverMedal.activeSelf || bronzeMedal.activeSelf)
        {
            goldMedal.transform.Rotate(Vector3.right, Time.deltaTime * 60);
            silverMedal.transform.Rotate(Vector3.right, Time.deltaTime * 50);
            bronzeMedal.transform.Rotate(Vector3.right, Time.deltaTime * 40);
        }
    }

	void OnFinished() 
	{
        StateFinished();
	}
	
	/// <summary>
	/// Penalties are added only before the finish, so the results text and saved time use the total
	/// at the moment Finished was entered.
	/// </summary>
	void OnAddPoints(int newPoints) 
	{
        if (!finished)
        {
            points += newPoints;
            pointsText.text = "+" + points;
        }
	}

	/// <summary>
	/// Damage total is clamped to 0..100 and mapped from green through yellow to red. 17 gives r
	/// 0.5 and g 1. 34 gives pure yellow. 51 gives r 1 and g (34 - 17) / 34 = 0.5. The flash count
	/// is the raw damage argument, not the total.
	/// </summary>
	void OnDamage(int damage)
	{
		damagePoints += damage;
		damagePoints = Mathf.Clamp(damagePoints, 0, 100);
        float r = 0;
        float g = 0;

        if (damagePoints <= 34)
        {
            r = (float)damagePoints / 34;
            g = 1;
        }
        else
        {
            r = 1;
            g = (34 - (damagePoints - 34)) / 34.0f;
        }

        StartCoroutine(DamageFlash(damage, new Color(r, g, 0)));
	}

    #region Coroutines
    /// <summary>
    /// Raises music volume by .01 every .05 s until it reaches .25. Starting from 0 in Begin, that
    /// is 25 steps, or about 1.25 s.
    /// </summary>
    IEnumerator StartMusic()
    {
        while (musicSource.volume < .25f)
        {
            yield return new WaitForSeconds(.05f);
            musicSource.volume += .01f;
        }
    }

    /// <summary>
    /// Each damage unit is one red-then-black blink taking .16 s, so damage 5 blinks for .8 s. Zero
    /// or negative damage skips straight to setting the final color.
    /// </summary>
    IEnumerator DamageFlash(int damage, Color color)
    {
        while (damage > 0)
        {
            yield return new WaitForSeconds(.08f);
            progressBar.knob.color = Color.red;
            yield return new WaitForSeconds(.08f);
            progressBar.knob.color = Color.black;

            damage--;
        }

        progressBar.knob.color = color;
    }

    /// <summary>
    /// The state method runs first, before the screen darkens. The overlay then fades in over .5 s,
    /// holds for a further .5 s (the wait is twice the fade), fades out over .5 s, and is hidden.
    /// These waits use scaled time.
    /// </summary>
    IEnumerator SwitchScreens(System.Action stateMethod)
    {
        stateMethod.Invoke();
        fade.hidden = false;
        float fadeDuration = .5f;
        fade.alphaFromTo(fadeDuration, 0.0f, 1.0f, Easing.Quartic.easeIn);

        yield return new WaitForSeconds(fadeDuration * 2);

        fade.alphaFromTo(fadeDuration, 1.0f, 0.0f, Easing.Quartic.easeOut);

        yield return new WaitForSeconds(fadeDuration);
        fade.hidden = true;
    }

	/// <summary>
	/// After a 1 s pause, 3, 2 and 1 appear one second apart, each scaling in, fading in and
	/// sliding by -150, 0 and +150 pixels. Go! comes at 4 s, switches the clip, and calls
	/// StateGameplay, which starts the clock. The text hides 1.25 s later.
	/// </summary>
	IEnumerator Countdown() 
	{
        float duration = .5f;
        countdownText.positionCenter();
        countdownText.alignMode = UITextAlignMode.Center;
        countdownText.verticalAlignMode = UITextVerticalAlignMode.Center;
        yield return new WaitForSeconds(1);
      
        countdownText.hidden = false;
        countdownText.text = "3";
        countdownText.textScale = 1.5f;
        countdownText.positionCenter();
        countdownText.scaleFromTo(duration, new Vector3(0, 0, 1), new Vector3(1, 1, 1), Easing.Quartic.easeIn);
        countdownText.positionTo(duration, countdownText.position + new Vector3(-150, 0, 1), Easing.Quartic.easeIn);
		countdownText.alphaFromTo(duration, 0, 1, Easing.Linear.easeIn);
		GUISounds.clip = countdownBeep;
		GUISounds.Play();
		
		yield return new WaitForSeconds(1);
		countdownText.text = "2";
        countdownText.scaleFromTo(duration, new Vector3(0, 0, 1), new Vector3(1, 1, 1), Easing.Quartic.easeIn);
        countdownText.positionTo(duration, countdownText.position + new Vector3(0, 0, 1), Easing.Quartic.easeIn);
        countdownText.alphaFromTo(duration, 0, 1, Easing.Linear.easeIn);
        GUISounds.Play();
		
		yield return new WaitForSeconds(1);
        countdownText.text = "1";
        countdownText.scaleFromTo(duration, new Vector3(0, 0, 1), new Vector3(1, 1, 1), Easing.Quartic.easeIn);
        countdownText.positionTo(duration, countdownText.position + new Vector3(150, 0, 1), Easing.Quartic.easeIn);
        countdownText.alphaFromTo(duration, 0, 1, Easing.Linear.easeIn);
        GUISounds.Play();
		
		yield return new WaitForSeconds(1);
        countdownText.text = "Go!";
        countdownText.scaleFromTo(duration, new Vector3(0, 0, 1), new Vector3(1.5f, 1.5f, 1), Easing.Quartic.easeIn);
        countdownText.alphaFromTo(duration, 0, 1, Easing.Linear.easeIn);
        GUISounds.clip = countdownBleep;
        GUISounds.Play();
        StateGameplay();
		
		yield return new WaitForSeconds(1.25f);
        countdownText.hidden = true;
	}
	
	/// <summary>
	/// Timeline after Finished is entered. At 1.5 s the medal is chosen (which may unlock the next
	/// level) and the HUD is hidden. At 2.25 s the results text is shown. One frame later the medal
	/// object is placed and the menu is revealed.
	/// </summary>
	IEnumerator Finished() 
	{
        yield return new WaitForSeconds(1.5f);

        // Medal is judged on adjusted time. For example, 58.2 s plus 3 penalty seconds gives 61.2,
        // which with gold at 60 and silver at 70 earns Silver.
        string medal = GetMedalString(realTime + points);
		float duration = .5f;
		
        center.hidden = pointsText.hidden = timeText.hidden = needle.hidden = speedometer.hidden = throttle.hidden = brake.hidden = reverse.hidden = reset.hidden = menu.hidden = true;
		
		finishText.scaleFromTo(duration, new Vector3(1,1,1), new Vector3(0,0,1), Easing.Quartic.easeIn);
		// The GUI camera was turned off on leaving Begin. It must be active again for the medal
		// objects placed through it to be drawn.
		guiCamera.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(0.75f);
        finishText.hidden = true;
        finishTimeText.hidden = false;
        finishMedalText.hidden = false;
        finishTimeText.text = string.Format("Race Time: {0}\nPenalty: {1} seconds\nAdjusted Time: {2}\n{3} Medal Earned",
            Utilities.CalcTimeString(realTime),
            points,
            Utilities.CalcTimeString(realTime + points),
            medal);
		
		// Yields for one frame, so the medal is positioned on the frame after the results text is
		// set.
		yield return 0;
		PickFinishedMedal(realTime + points);
		menuBox.hidden = false;

		// The unlock check runs after GetMedalString, so any medal on this run can already reveal
		// the next-track button. The button also needs the next index to be within the level list.
		if (LevelManager.IsLevelUnlocked(LevelManager.LevelToLoad + 1) && LevelManager.LevelToLoad + 1 <= LevelManager.Levels.Count)
		{
			nextTrack.hidden = false;
		}
        else
        {
            nextTrack.hidden = true;
        }
    }
	
	/// <summary>
	/// Clears the race counters and un-hides the whole HUD at once, then fades the menu button in
	/// over .7 s.
	/// </summary>
	void TrackReset() 
	{
        finished = false;
        hasStarted = false;
		points = 0;
		realTime = 0;		
		countdownText.text = "3";
        center.hidden = pointsText.hidden = timeText.hidden = needle.hidden = speedometer.hidden = reverse.hidden = brake.hidden = throttle.hidden = reset.hidden = menu.hidden = false;
		float fadeDuration = .35f;
        menu.alphaFromTo(fadeDuration * 2, 0, 1, Easing.Linear.easeIn);
    }
	
	/// <summary>
	/// Uses a local lift of 35% of screen height, which shadows the field. It activates only the
	/// best medal the time qualifies for, and none when the time misses bronze. The others stay
	/// inactive because leaving Begin turned them all off.
	/// </summary>
	private void PickFinishedMedal(float time)
	{
		float adjustMedalPosition = Screen.height * .35f;
		
		if(time < GameManager.goldTime)
		{
			goldMedal.SetActive(true);
			goldMedal.transform.position = guiCamera.ScreenToWorldPoint(
				new Vector3(finishMedalText.position.x + finishMedalText.width / 2, adjustMedalPosition, guiCamera.nearClipPlane + 9));				
		}
		else if(time < GameManager.silverTime)
		{
			silverMedal.SetActive(true);
			silverMedal.transform.position = guiCamera.ScreenToWorldPoint(
				new Vector3(finishMedalText.position.x + finishMedalText.width / 2, adjustMedalPosition, guiCamera.nearClipPlane + 9));			
		}
		else if(time < GameManager.bronzeTime)
		{
			bronzeMedal.SetActive(true);
			bronzeMedal.transform.position = guiCamera.ScreenToWorldPoint(
				new Vector3(finishMedalText.position.x + finishMedalText.width / 2, adjustMedalPosition, guiCamera.nearClipPlane + 9));	
		}
	}

	/// <summary>
	/// Besides naming the medal, any medal unlocks the next level. Comparisons are strict, so a
	/// time exactly equal to the gold time falls through to silver.
	/// </summary>
	private string GetMedalString(float time)
	{
		if(time < GameManager.goldTime)
		{
			UnlockNextLevel();
			return "Gold";
		}
		else if(time < GameManager.silverTime)
		{
			UnlockNextLevel();
			return "Silver";
		}
		else if(time < GameManager.bronzeTime)
		{
			UnlockNextLevel();
			return "Bronze";
		}

		return "No";
	}

	private void UnlockNextLevel()
	{
		LevelManager.UnlockLevel(LevelManager.LevelToLoad + 1);
	}
    #endregion

    #region UI Event Handlers
    /// <summary>
    /// Press on start begins the countdown by switching to Starting.
    /// </summary>
    private void OnStartDown(UIButton sender)
    {
        StateStarting();
    }

    private void OnSwarmPressed(UIButton sender)
    {
        Swarm.showDashboard();
    }

    /// <summary>
    /// Time is restored before loading the menu scene, and the flag tells the next scene that
    /// tuning was opened from gameplay.
    /// </summary>
    private void OnTuningDown(UIButton sender)
    {
        Time.timeScale = 1;
        GameManager.tuningFromGameplay = true;
        Application.LoadLevel((int)Level.MainMenu);
    }
	
	private void OnReversePressed(UIButton sender)
    {
        EventManager.FireBraking();
    }
	
	private void OnReverseIsDown(UIButton sender)

    {
        EventManager.FireReverse();
    }
	
	private void OnResetDown(UIButton sender)
    {
        EventManager.FireResetPressed();
    }

    private void OnWinchInDown(UIButton sender)
    {
		EventManager.FireWinchReel(true);
    }

    private void OnWinchOutDown(UIButton sender)
    {
		EventManager.FireWinchReel(false);
    }
	
	/// <summary>
	/// Toggles the pause menu. What gets hidden or restored depends on state: the full HUD in
	/// Gameplay, the gauges and console in Starting, and the start screen and medals in Begin. In
	/// Finished only the menu box and the next-track button change.
	/// </summary>
	private void OnMenuTouched(UIButton sender) 
	{
        Debug.Log(state.ToString());
        if (menuBox.hidden) 
		{
			menuBox.hidden = false;

			Debug.Log("Next Level: " + (LevelManager.LevelToLoad + 1));
			Debug.Log("Next Level is unlocked: " + LevelManager.IsLevelUnlocked(LevelManager.LevelToLoad + 1));
			Debug.Log("This Level: " + LevelManager.LevelToLoad);

			// Same rule as at the finish: the next track must be unlocked and within the level
			// list.
			if (LevelManager.IsLevelUnlocked(LevelManager.LevelToLoad + 1) && LevelManager.LevelToLoad + 1 <= LevelManager.Levels.Count)
			{
				nextTrack.hidden = false;
			}
			else
			{
				nextTrack.hidden = true;
			}
			
			if (state == GameplayState.Gameplay)
            {
                speedometer.hidden = true;
                needle.hidden = true;
                reset.hidden = true;
                center.hidden = true;
                timeText.hidden = true;
                pointsText.hidden = true;
                backButton.hidden = false;
				progressBar.hidden = true;
            }
            else if (state == GameplayState.Starting)
            {
                speedometer.hidden = true;
                needle.hidden = true;
                center.hidden = true;
            }
            else if (state == GameplayState.Begin)
            {
                menuButton.hidden = true;
                backButton.hidden = false;
                start.hidden = true;

                goldTime.hidden = true;
                silverTime.hidden = true;
                bronzeTime.hidden = true;

                goldMedal.SetActive(false);
                silverMedal.SetActive(false);
                bronzeMedal.SetActive(false);
                tuning.hidden = true;
            }
            
            // With timeScale at 0, deltaTime is 0 and WaitForSeconds stalls. This freezes the race
            // clock, the countdown and any fades in progress, while AudioListener.pause silences
            // all sound.
            Time.timeScale = 0; 
			AudioListener.pause = true;
		}
		else 
		{
			menuBox.hidden = true;
			Time.timeScale = 1; 
			AudioListener.pause = false;
			
			if (state == GameplayState.Gameplay)
            {
                speedometer.hidden = false;
                needle.hidden = false;
                reset.hidden = false;
                center.hidden = false;
                backButton.hidden = true;
                timeText.hidden = false;
                pointsText.hidden = false;
				progressBar.hidden = false;				
			}
            else if (state == GameplayState.Starting)
            {
                speedometer.hidden = false;
                needle.hidden = false;
                center.hidden = false;
            }
            else if (state == GameplayState.Begin)
            {
                backButton.hidden = true;
                menuButton.hidden = false;
                start.hidden = false;

                goldTime.hidden = false;
                silverTime.hidden = false;
                bronzeTime.hidden = false;

                goldMedal.SetActive(true);
                silverMedal.SetActive(true);
                bronzeMedal.SetActive(true);
                tuning.hidden = false;
            }
		}
	}
	
    /// <summary>
    /// Prefs are saved before the transition. SwitchScreens calls StateBegin immediately, which
    /// resets the clock and medal targets, and the next-track event is fired as well.
    /// </summary>
    private void OnRestartTouched(UIButton sender) 
	{
        PlayerPrefs.Save();
        StartCoroutine(SwitchScreens(StateBegin));
        EventManager.FireNextTrack();
    }
	
    private void OnMainMenuTouched(UIButton sender) 
	{
        PlayerPrefs.Save();
        Time.timeScale = 1;
        Application.LoadLevel((int)Level.MainMenu);
    }
	
    /// <summary>
    /// The old level is destroyed and the next one is created at the incremented one-based index.
    /// The Begin entry run by SwitchScreens then reloads that level's medal times, and Starting
    /// later finds the new finish gate.
    /// </summary>
    private void OnNextTrackTouched(UIButton sender) 
	{
        PlayerPrefs.Save();
        Destroy(currentLevel);

        LevelManager.LevelToLoad++;
        nextLevel = Instantiate(LevelManager.Levels[LevelManager.LevelToLoad - 1]) as GameObject;
        currentLevel = nextLevel;
        currentLevel.SetActive(true);

        EventManager.FireNextTrack();
        StartCoroutine(SwitchScreens(StateBegin));
    }
    #endregion

    #region State Methods
    // State Changes
    private void StateBegin() { ChangeState(GameplayState.Begin); }
    /// <summary>
    /// These parameterless wrappers let a state change be passed as a System.Action to
    /// SwitchScreens or called from coroutines.
    /// </summary>
    private void StateStarting() { ChangeState(GameplayState.Starting); }
    private void StateGameplay() { ChangeState(GameplayState.Gameplay); }
    private void StateFinished() { ChangeState(GameplayState.Finished); }
    private void StateNextRace() { ChangeState(GameplayState.NextRace); }
    private void StateRestartRace() { ChangeState(GameplayState.RestartRace); }
    private void StateTuning() { ChangeState(GameplayState.Tuning); }
    #endregion

    // State Machine
    private void ChangeState(GameplayState value)
    {
        // Exit work keyed on the state being left. It runs before state is overwritten.
        switch (state)
        {
            case GameplayState.Begin:
                // Leaving Begin hides the start screen, the medal times and the medal objects, and
                // turns off the GUI camera for the race.
                guiCamera.gameObject.SetActive(false);
                goldMedal.SetActive(false);
                silverMedal.SetActive(false);
                bronzeMedal.SetActive(false);
                swarm.hidden = true;
                start.hidden = true;
                tuning.hidden = true;
                menuButton.hidden = true;
                goldTime.hidden = true;
                silverTime.hidden = true;
                bronzeTime.hidden = true;
                break;
            case GameplayState.Starting:
                // Leaving the countdown frees all rigidbody constraints on the vehicle, including
                // the Z freeze set in Begin, and shows the menu and reset buttons that were hidden
                // during the countdown.
                vehicle.rigidbody.constraints = RigidbodyConstraints.None;
                menu.hidden = false;
                reset.hidden = false;
                break;
            case GameplayState.Gameplay:
                // Leaving Gameplay fades the HUD out over .35 s.
                float fadeDuration = .35f;
                center.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                reverse.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                brake.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                throttle.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                needle.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                speedometer.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                break;
            case GameplayState.Finished:
                swarm.hidden = true;
                finishText.hidden = true;
                menuBox.hidden = true;
                finishTimeText.hidden = true;
                finishMedalText.hidden = true;
                nextTrack.hidden = true;
                // Leaving Finished hides the results UI and restores normal time in case the menu
                // had paused it.
                Time.timeScale = 1;
                break;
            case GameplayState.NextRace:
                break;
            case GameplayState.RestartRace:
                break;
        }

        state = value;

        switch (state)
        {
            case GameplayState.Begin:
                // Music is silenced here so that StartMusic fades it back in when Gameplay begins.
                musicSource.volume = 0;

                TextAsset xmlFile = Resources.Load("LevelsTimes", typeof(TextAsset)) as TextAsset;
                string xmlContents = xmlFile.text;
                TinyXmlReader xmlReader = new TinyXmlReader(xmlContents);
                string levelLookup = "Level" + LevelManager.LevelToLoad;
                while (xmlReader.Read())
                {
                    if (xmlReader.tagName == levelLookup && xmlReader.isOpeningTag)
                    {
                        while (xmlReader.Read(levelLookup))
                        {
                            if (xmlReader.isOpeningTag && xmlReader.tagName == "Gold")
                            {
                                GameManager.goldTime = int.Parse(xmlReader.content);
                            }
                            else if (xmlReader.isOpeningTag && xmlReader.tagName == "Silver")
                            {
                                GameManager.silverTime = int.Parse(xmlReader.content);
                            }
                            else if (xmlReader.isOpeningTag && xmlReader.tagName == "Bronze")
                            {
                                GameManager.bronzeTime = int.Parse(xmlReader.content);
                            }
                        }
                    }
                }

                System.TimeSpan medalTime = System.TimeSpan.FromSeconds(GameManager.goldTime);
                string medalTimeString = string.Format("{0:D1}:{1:D2}", medalTime.Minutes, medalTime.Seconds);
                goldTime.text = medalTimeString;

                medalTime = System.TimeSpan.FromSeconds(GameManager.silverTime);
                medalTimeString = string.Format("{0:D1}:{1:D2}", medalTime.Minutes, medalTime.Seconds);
                silverTime.text = medalTimeString;

                medalTime = System.TimeSpan.FromSeconds(GameManager.bronzeTime);
                medalTimeString = string.Format("{0:D1}:{1:D2}", medalTime.Minutes, medalTime.Seconds);
                bronzeTime.text = medalTimeString;

                // Only Z position is frozen while waiting and counting down. The Starting exit
                // branch clears this.
                vehicle.rigidbody.constraints = RigidbodyConstraints.FreezePositionZ;
                vehicle.GetComponent<PlayerCar1>().SetTuning();
                progressBar.value = 0;
                finished = false;
                hasStarted = false;
                // Chained assignment: points is set to 0 first and that int value is then assigned
                // to realTime.
                realTime = points = 0;
                throttleMeter.hidden = brakeMeter.hidden = true;
                pointsText.hidden = true;
                pointsText.text = "+0";
                timeText.hidden = true;
                timeText.text = "0:00.000";
                progressBar.hidden = true;
                Time.timeScale = 1;
                AudioListener.pause = false;
                guiCamera.gameObject.SetActive(true);
                goldMedal.SetActive(true);
                // Unlike in Start, these targets add Screen.height to the labels' yPos before
                // lifting by adjustMedalPosition.
                goldMedal.transform.position = guiCamera.ScreenToWorldPoint(
                    new Vector3(goldTime.xPos + goldTime.width / 2, Screen.height + goldTime.yPos + adjustMedalPosition, guiCamera.nearClipPlane + 9)); 
				silverMedal.SetActive(true);
                silverMedal.transform.position = guiCamera.ScreenToWorldPoint(
                    new Vector3(silverTime.xPos + silverTime.width / 2, Screen.height + silverTime.yPos + adjustMedalPosition, guiCamera.nearClipPlane + 9)); 
				bronzeMedal.SetActive(true);
                bronzeMedal.transform.position = guiCamera.ScreenToWorldPoint(
                    new Vector3(bronzeTime.xPos + bronzeTime.width / 2, Screen.height + bronzeTime.yPos + adjustMedalPosition, guiCamera.nearClipPlane + 9)); 
				
                menuButton.hidden = false;
                backButton.hidden = true;
				swarm.hidden = false;
				start.hidden = false;
                tuning.hidden = false;
                goldTime.hidden = false;
                silverTime.hidden = false;
                bronzeTime.hidden = false;
                // A .01 s fade sets the HUD's alpha to 0 almost at once, so the Starting branch
                // can fade it back in from 0.
                float fadeDuration = .01f;
                center.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                reverse.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                brake.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                throttle.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                needle.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                speedometer.alphaFromTo(fadeDuration, 1, 0, Easing.Linear.easeOut);
                
                menuBox.hidden = true;
                countdownText.hidden = true;
				// Through this class's own OnDamage, -101 clamps the total to 0 and flashes
				// nothing, leaving the knob green.
				EventManager.FireDamage(-101);
                break;
            case GameplayState.Starting:
                // The gate is found again because a new level may have been created since Start.
                // This also resets levelLength to the vehicle's current distance from the gate.
                finishGate = GameObject.Find("LEVEL Finish Line");
                levelLength = Vector3.Distance(finishGate.transform.position, vehicleHolder.transform.position);
                StartCoroutine(Countdown());
                throttleMeter.hidden = brakeMeter.hidden = false;
                throttle.hidden = needle.hidden = speedometer.hidden = reverse.hidden = brake.hidden = timeText.hidden = pointsText.hidden = false;
                center.hidden = false;
                progressBar.hidden = false;
                // The menu and reset buttons stay hidden during the countdown and reappear when
                // Starting is left at Go.
                menu.hidden = true;
                menuButton.hidden = true;
                reset.hidden = true;
                fadeDuration = .35f;
                timeText.alphaFromTo(fadeDuration * 2, 0, 1, Easing.Linear.easeIn);
                pointsText.alphaFromTo(fadeDuration * 2, 0, 1, Easing.Linear.easeIn);
                reset.alphaFromTo(fadeDuration * 2, 0, 1, Easing.Linear.easeIn);
				brake.alphaFromTo(fadeDuration * 2, 0, 1, Easing.Linear.easeIn);
                reverse.alphaFromTo(fadeDuration * 2, 0, 1, Easing.Linear.easeIn);
                throttle.alphaFromTo(fadeDuration * 2, 0, 1, Easing.Linear.easeIn);
                needle.alphaFromTo(fadeDuration * 2, 0, 1, Easing.Linear.easeIn);
                speedometer.alphaFromTo(fadeDuration * 2, 0, 1, Easing.Linear.easeIn);
                break;
            case GameplayState.Gameplay:
                
				// Starts the music fade-in, lets Update start counting realTime, and announces the
				// start and unpause to other listeners.
				StartCoroutine(StartMusic());
                center.hidden = false;
                hasStarted = true;
                EventManager.FireStarted();
                EventManager.FirePaused(false);
                break;
            case GameplayState.Finished:
                // The bar is forced to full and the HUD hidden. Setting finished stops the clock
                // and penalties, so the saved high score and the results both use realTime plus
                // points as of this moment.
                progressBar.value = 1;
                fadeDuration = .35f;
                center.hidden = progressBar.hidden = pointsText.hidden = timeText.hidden = true;
                swarm.hidden = false;
                throttleMeter.hidden = brakeMeter.hidden = true;
                finishText.hidden = false;
				finishText.scaleFromTo(fadeDuration, new Vector3(0,0,1), new Vector3(1,1,1), Easing.Quartic.easeIn);
                finished = true;
                HighScoreInfo info = new HighScoreInfo();
                info.time = realTime + points;
                info.timeString = Utilities.CalcTimeString(info.time);
                SaveManager.SetHighScoreInfo(info);
                StartCoroutine(Finished());
                break;
            case GameplayState.NextRace:
                break;
            case GameplayState.RestartRace:
                break;
        }
    }
}
