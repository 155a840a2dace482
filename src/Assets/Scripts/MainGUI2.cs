/*
 * Runs the game's front-end menus from one MonoBehaviour. Start builds every screen's widgets
 * once, all hidden, and each later screen change goes through SwitchScreens. SwitchScreens fades a
 * black sprite in and out while LeaveState hides the current screen at once and IEEnterState shows
 * the next one after fadeDuration. The state field holds the current screen and is read by Update
 * for Escape navigation and live suspension tuning. On the vehicle screen, slider positions become
 * spring and damper values written to the preview vehicle's joints and to GameManager.front and
 * GameManager.rear, which the Gameplay state saves per course before loading scene 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainGUI2 : MonoBehaviour {

    //=========== GLOBALS ===========

    Camera shadowProjector;

    public UIToolkit menuToolkit;
    public UIToolkit controlsToolkit; 
    public UIToolkit textToolkit;
    public UIToolkit handbookTextToolKit;
    public UIToolkit levelToolkit;

    
    private UIHorizontalLayout mainLayout;
    private UIButton swarm;
    private UIButton handbook;
    private UIButton donate;

    private UIButton handbookPage;
    private UITextInstance handbookText;
    /// <summary>
    /// One wrapped string per Page element of the handbook asset, filled by GetHandbook during
    /// Start; handbookTextIndex points at the next one to show.
    /// </summary>
    private List<string> handbookTextPages = new List<string>();

    private UIVerticalLayout optionsLayout;

    private UIVerticalLayout controlsLayout;

    private UIStateButton changeControls;

    private UIScrollableVerticalLayout scrollableRegion;
    private UISprite scrollableGradient;
    private UIButton continueToVehicle;
    
    private UIHorizontalLayout regionLayout;
    private UIHorizontalLayout levelLayout;
    private UIHorizontalLayout levelSelectLayout;

    private UIStateButton level1;
    private UIStateButton level2;
    private UIStateButton level3;
    private UIStateButton level4;
    private UIStateButton level5;

    /// <summary>
    /// Labels under the five level buttons, in the same course order as levelButtons, so index i in
    /// both lists is the same course; a label whose text is "Locked" is what OnLevelPressed treats
    /// as a locked course.
    /// </summary>
    private List<UITextInstance> levelLocksRegion1;
    private List<UITextInstance> levelLocksRegion2;
    private List<UITextInstance> levelLocksRegion3;

    public List<GameObject> Levels;

    /// <summary>
    /// Filled at the end of the level-icon setup in the same order as levelLocksRegion1, because
    /// OnLevelPressed indexes both lists with one number.
    /// </summary>
    private List<UIStateButton> levelButtons;

    private UIText text;
    private UIText textHandbook;

    private UITextInstance bestTime;

    /// <summary>
    /// Medals spawned over the level buttons by GetBestTimeForLevel, spun by Update and destroyed
    /// by LeaveState(Level); each stays empty or destroyed when no medal was earned.
    /// </summary>
    private GameObject level1Medal;
    private GameObject level2Medal;
    private GameObject level3Medal;
    private GameObject level4Medal;
    private GameObject level5Medal;

    public GameObject medalPrefab;
    public Texture goldTex;
    public Texture silverTex;
    public Texture bronzeTex;

    private UISlider frontStiffness;
    private UISlider rearStiffness;
    private UIToggleButton lockStiffness;

    private UISlider frontDampening;
    private UISlider rearDampening;
    private UIToggleButton lockDampening;

    private UIHorizontalLayout stiffnessLayout;
	private UIHorizontalLayout dampeningLayout;
	
	private UIHorizontalLayout vehicleLayout;
    private UIButton changeSkinUp;
    private UIButton changeSkinDown;
    private UIButton backToLevel;

    private UITextInstance frontStiffnessText;
    private UITextInstance frontDampeningText;
    private UITextInstance rearStiffnessText;
    private UITextInstance rearDampeningText;

    public Rigidbody vehicleHolder;
    public GameObject vehiclePrefab;
    /// <summary>
    /// Preview vehicle on the pedestal; replaced on each entry to the vehicle screen and by
    /// DropTruck, and destroyed when that screen is left.
    /// </summary>
    private GameObject selectedVehicle;
    /// <summary>
    /// Suspension joints looked up by name on entry to the vehicle screen; Update tests them before
    /// writing, so it leaves the joints alone until they are set.
    /// </summary>
    private ConfigurableJoint frontSusp;
    private ConfigurableJoint rearSusp;
    public Transform spawnLocation;
    public GameObject pedestal;
    public GameObject rotationTarget;
    public int rotationSpeed = 50;
    public Material skinMaterial;
    public Texture[] skinTextures;
    /// <summary>
    /// Position in skinTextures of the texture currently on skinMaterial, found at the end of Start
    /// and stepped by OnChangeSkinPressed.
    /// </summary>
    private int skinIndex;

    /// <summary>
    /// Slider positions map linearly onto these ranges: stiffness = 500 + v × 5000 and dampening =
    /// 10 + v × 100, so v from 0 to 1 spans 500–5500 and 10–110. maximumStiffness and
    /// maximumDampening hold the top of each range and are the denominators of the percentage
    /// labels.
    /// </summary>
    private float minimumStiffness = 500;
    private float maximumStiffnessSeed = 5000;
    private float minimumDampening = 10;
    private float maximumDampeningSeed = 100;
    private bool dampeningIsLocked;
    private bool stiffnessIsLocked;
    private float maximumStiffness;
    private float maximumDampening;

    public float castingDistance = 10.0f;
    public LayerMask targetLayerMask;
    public float lightness = 0.3f;
    public int textureSize = 256;
    public Texture fadeoutTexture;

    private UIContinuousButton reverse;
    private UISlider brake;
    private UISlider throttle;
    private UISprite speedometer;
    private UISprite needle;
    private UIContinuousButton winchIn;
    private UIContinuousButton winchOut;

    /// <summary>
    /// Base spacing in pixels; Start multiplies it by scaleFactor, and many offsets later divide by
    /// scaleFactor again to get back roughly the unscaled 10.
    /// </summary>
    private int padding = 10;
    private int normalEdgeOffset = 5;
    private int highlightedEdgeOffset = 50;
    public float rotateSpeed = 1000.0f;

    public GUITexture bg;
    public Texture bgWords;
    public Texture bgBlank;

    private UISprite fade;

    //~~~~~~~~~~~~~~~~~~ NON UI OBJECTS ~~~~~~~~~~~~~~~~~~

    // main menu camera
    public Camera guiCamera;

    // vehicle showcase camera
    public Camera secondCamera;

    //~~~~~~~~~~~~~~~~~ GAMEPLAY GLOBALS ~~~~~~~~~~~~~~~~~

    private float scaleFactor;
    private Vector3 scaleFactorVector3;
    /// <summary>
    /// Each joint's angular Z limit gets the linear spring and damper times these factors, e.g. a
    /// linear spring of 3000 gives 6000 and a linear damper of 20 gives about 26.6.
    /// </summary>
    private float dampeningMultiplier = 1.33f;
    private float stiffnessMultiplier = 2.0f;

    // the current menu state
    enum MenuState { Home=1, Level, Vehicle, Gameplay, Options, Controls, Credits, Handbook};
    /// <summary>
    /// The enum starts at 1, so this field's default of 0 matches no case, and the first LeaveState
    /// call made from Start hides nothing.
    /// </summary>
    private MenuState state;
    /// <summary>
    /// Index of the next handbook page to show; it returns to 0 only after the last page has been
    /// passed.
    /// </summary>
    private int handbookTextIndex = 0;
	/// <summary>
	/// Length of each half of the black fade; IEEnterState waits the same time, so the new screen
	/// appears while the fade is fully opaque.
	/// </summary>
	private float fadeDuration = .5f;

    // Use this for initialization
	void Start () {
        // turn of the rotation model
        rotationTarget.SetActive(false);

        // The top of each range is the minimum plus the span: 500 + 5000 = 5500 and 10 + 100 =
        // 110.
        maximumStiffness = minimumStiffness + maximumStiffnessSeed;
        maximumDampening = minimumDampening + maximumDampeningSeed;

        // LevelManager gets the scene's level list before Init, so Init and the IsLevelUnlocked
        // calls below can use it.
        LevelManager.Levels = Levels;
        LevelManager.Init();

        // Quaternion (0, -1, 0, 0) is a half turn about the Y axis; every preview vehicle is
        // instantiated with this rotation.
        spawnLocation.rotation = new Quaternion(0f, -1f, 0f, 0f);
        pedestal.SetActive(false);
        secondCamera.enabled = false;


        //ANCHORS BACKGROUND

        if(Screen.width/bg.pixelInset.width > Screen.height/ bg.pixelInset.height )
        {
            bg.pixelInset = new Rect(bg.pixelInset.x, bg.pixelInset.y, Screen.width, bg.pixelInset.height*Screen.width/bg.pixelInset.width);
        }
        else if((Screen.width/bg.pixelInset.width < Screen.height/bg.pixelInset.height))
        {
            bg.pixelInset = new Rect(bg.pixelInset.x, bg.pixelInset.y,bg.pixelInset.width*Screen.height/bg.pixelInset.height, Screen.height);
        }
        else
        {
            bg.pixelInset = new Rect(bg.pixelInset.x, bg.pixelInset.y, Screen.width, Screen.height);
        }
        // Centres the inset by moving its origin back by half its size, e.g. 1280×960 gets x −640
        // and y −480.
        bg.pixelInset = new Rect(-bg.pixelInset.width / 2.0f, -bg.pixelInset.height / 2.0f, bg.pixelInset.width, bg.pixelInset.height);
     
        // Full-screen black sprite that SwitchScreens fades. It is sized to ten times the screen
        // so it covers the view at any scale, and taken to alpha 0 almost at once so it starts
        // transparent before being hidden.
        fade = UI.myToolkitInstances[1].addSprite( "blackPixel.png" );
        fade.setSize( Screen.width*10, Screen.height*10 );
        fade.centerize();
        fade.positionCenter();
        fade.alphaFromTo( 0.01f, 1.0f, 0.0f, Easing.Linear.easeOut );
        fade.hidden = true;

        QualitySettings.pixelLightCount = 1;

        // Applies the stored sound preference at load; OnSoundPressed changes it later.
        if (GameManager.soundIsOff)
        {
            AudioListener.volume = 0.0f;
        }
        else
        {
            AudioListener.volume = 1.0f;
        }

        levelLocksRegion1 = new List<UITextInstance>();
        levelLocksRegion2 = new List<UITextInstance>();
        levelLocksRegion3 = new List<UITextInstance>();

        // Picks a global scale step from the screen width, e.g. 1024 pixels gives 2 and exactly
        // 1280 gives 3.
        if (Screen.width < 800)
            GameManager.GlobalScale = 1;
        else if (Screen.width < 1280)
            GameManager.GlobalScale = 2;
        else if (Screen.width < 1980)
            GameManager.GlobalScale = 3;
        else
            GameManager.GlobalScale = 4;

        // scaleFactor is half the toolkit's factor, so UI.scaleFactor 2 gives 1 and padding stays
        // 10, while UI.scaleFactor 4 gives 2 and padding becomes 20.
        scaleFactor = UI.scaleFactor/2.0f;
        scaleFactorVector3 = new Vector3(scaleFactor,scaleFactor,1);

        padding = (int) ( padding * scaleFactor );
         

        text = new UIText(textToolkit, "bitstream", "bitstream.png");
		textHandbook = new UIText( handbookTextToolKit, "handbook", "handbook.png" );


        // One best-time label shared by all courses; OnLevelPressed replaces its text on each
        // choice, and the Level Time region below re-parents and repositions it.
        bestTime = text.addTextInstance("xxxx");
        bestTime.textScale = 0.7f;
        bestTime.verticalAlignMode = UITextVerticalAlignMode.Baseline;
        bestTime.alignMode = UITextAlignMode.Center;
        bestTime.scale = scaleFactorVector3;
        bestTime.hidden = true;


		#region Main UI

        List<UITouchableSprite> mainUIButtons = new List<UITouchableSprite>();

        swarm = UIButton.create(menuToolkit, "promo_top_left.png", "promo_top_left.png");
        swarm.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        swarm.scale = scaleFactorVector3;
        swarm.onTouchUp += OnSwarmPressed;
        swarm.pixelsFromTopLeft(-1,-1);

        handbook = UIButton.create(controlsToolkit, "RacersHandbook.png", "RacersHandbook.png");
        handbook.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        handbook.scale = scaleFactorVector3 * 0.8f;
        handbook.onTouchUp += OnHandbookPressed;
        handbook.pixelsFromTopRight(-1,-1);
        handbook.hidden = true;

        donate = UIButton.create(menuToolkit, "donate.png", "donate.png");
        donate.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        donate.scale = scaleFactorVector3 * 0.8f;
        donate.onTouchUp += OnDonatePressed;
        donate.pixelsFromBottomRight(2,2);
        donate.hidden = true;


        // At UI scale factor 1 the open handbook page is drawn larger (1.6 against 1.2) with
        // larger text that starts lower; the text is parented to the page and placed relative to
        // it.
        if( UI.scaleFactor == 1 )
        {
            handbookPage = UIButton.create(controlsToolkit, "RacersHandbookOpen.png", "RacersHandbookOpen.png");
            handbookPage.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
            handbookPage.scale = scaleFactorVector3 * 1.6f;
            handbookPage.onTouchUp += OnHandbookPagePressed;
            handbookPage.positionCenter();
            handbookPage.hidden = true;

            handbookText = textHandbook.addTextInstance( "xxxx" );
            handbookText.parentUIObject = handbookPage;
            // With scaleFactor 0.5 and padding 5 the text starts 30 pixels in and 70 down, that is
            // 3 and 7 times the unscaled padding.
            handbookText.pixelsFromTopLeft((int)( padding*3/scaleFactor ), (int)( padding*7/scaleFactor ) );
            handbookText.textScale = scaleFactor*0.55f;
            handbookText.zIndex = -5;
            handbookText.hidden = true;
        }
        else
        {
            handbookPage = UIButton.create(controlsToolkit, "RacersHandbookOpen.png", "RacersHandbookOpen.png");
            handbookPage.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
            handbookPage.scale = scaleFactorVector3 * 1.2f;
            handbookPage.onTouchUp += OnHandbookPagePressed;
            handbookPage.positionCenter();
            handbookPage.hidden = true;

            handbookText = textHandbook.addTextInstance( "xxxx" );
            handbookText.parentUIObject = handbookPage;
            handbookText.pixelsFromTopLeft((int)( padding*3/scaleFactor ), (int)( padding*4.5f/scaleFactor ) );
            handbookText.textScale = scaleFactor*0.4f;
            handbookText.zIndex = -5;
            handbookText.hidden = true;
        }

        // Must run after handbookText exists and before any handbook screen is shown, because
        // entering the handbook indexes the page list this call fills.
        GetHandbook();

        UIButton options = UIButton.create(menuToolkit, "options.png", "options.png" );
        options.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        options.onTouchUp += OnOptionsPressed;
        mainUIButtons.Add(options);

        UIButton begin = UIButton.create(menuToolkit,"begin.png", "begin.png");
        begin.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        begin.onTouchUp += OnBeginPressed;
        mainUIButtons.Add(begin);

        //unscaled arrangment to calculated diffrent sprite sizes
        mainLayout = new UIHorizontalLayout(padding);
        mainLayout.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
        mainLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        mainLayout.addChild(mainUIButtons.ToArray());
        mainLayout.scale = scaleFactorVector3;
        mainLayout.hidden = true;


        int uiWidth = 0;
        //(get over uiWidth > Screen.width)
        foreach(UITouchableSprite v in mainUIButtons)
        {
            uiWidth += (int)(v.width + padding/2);
        }


        // Each layout is scaled, then sized to its children, then pinned to its screen edge; the
        // layouts below use the same order.
        mainLayout.matchSizeToContentSize();
        mainLayout.pixelsFromBottom( (int)( padding / scaleFactor ), -(int)( 1 / scaleFactor ) );

        #endregion



        #region Options UI
        
        List<UITouchableSprite > optionsUI = new List<UITouchableSprite>();
        
        UIButton controls = UIButton.create(menuToolkit, "controls.png", "controls.png");
        controls.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        controls.onTouchUp += OnControlsPressed;
        optionsUI.Add(controls);

        // Selected means sound off, which is how OnSoundPressed reads the flag.
        UIToggleButton sound = UIToggleButton.create(menuToolkit, "soundon.png", "soundoff.png", "soundon.png");
        sound.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        sound.onToggle += OnSoundPressed;
        optionsUI.Add(sound);

        UIButton backToHome = UIButton.create(menuToolkit,"back.png", "back.png");
        backToHome.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        backToHome.onTouchUp += OnBackToHomePressed;
        optionsUI.Add(backToHome);
        
        optionsLayout = new UIVerticalLayout(padding);
        optionsLayout.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
        optionsLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        optionsLayout.addChild(optionsUI.ToArray());
        optionsLayout.scale = scaleFactorVector3;
        optionsLayout.matchSizeToContentSize();
        optionsLayout.pixelsFromBottom(padding);
        optionsLayout.hidden = true;

        #endregion



		#region Controls UI

		//Controls UI setup
        throttle = UISlider.create(controlsToolkit, "blank.png", "ThrottleBarSmall.png", 0, 0,
                                       UISliderLayout.Vertical, 2, true);
        // These driving controls are only previewed on the Controls screen. Their scale is
        // scaleFactor clamped to 1–1.5, so a scaleFactor of 2 still draws them at 1.5.
        throttle.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        throttle.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        throttle.scale = new Vector3(Mathf.Clamp(scaleFactor,1f,1.5f), Mathf.Clamp(scaleFactor,1f,1.5f),1f);
        throttle.zIndex = 0;
        throttle.hidden = true;
        
        //add reverse pedal
        reverse = UIContinuousButton.create(controlsToolkit, "reverse.png", "reverseDown.png", 0, 0);
        reverse.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        reverse.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        reverse.scale = new Vector3(Mathf.Clamp(scaleFactor,1f,1.5f), Mathf.Clamp(scaleFactor,1f,1.5f),1f);
        reverse.zIndex = 2;
        reverse.hidden = true;
        
        //add brake
        brake = UISlider.create(controlsToolkit, "blank.png", "BrakeBarSmall.png", 0, 0,
                                UISliderLayout.Vertical, 2, reverseTween: true);
        brake.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        brake.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        brake.scale = new Vector3(Mathf.Clamp(scaleFactor,1f,1.5f), Mathf.Clamp(scaleFactor,1f,1.5f),1f);
        brake.zIndex = 1;
        brake.hidden = true;
        
        //add speedometer
        speedometer = UI.myToolkitInstances[1].addSprite("speedometer.png", 0, 0);
        speedometer.scale = scaleFactorVector3 * .8f;
        
        //add speedometer needle
        needle = UI.myToolkitInstances[1].addSprite("needle.png", 0, 0);
        needle.scale = scaleFactorVector3 * .8f;
        needle.centerize();
        needle.hidden = true;
        speedometer.hidden = true;

        List<UITouchableSprite> changeControlsUI = new List<UITouchableSprite>();
        
        // This button's state index is cast straight to ControlLayout, here and in
        // OnControlLayoutChange, so the order of these textures must line up with the enum's
        // values.
        string[] controlLayouts = new[] {"split.png", "sameside.png", "stacked.png"};
        changeControls = UIStateButton.create(menuToolkit, controlLayouts, controlLayouts);
        changeControls.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        changeControls.onStateChange += OnControlLayoutChange;
        changeControls.state = (int)GameManager.controlLayout;
        changeControlsUI.Add(changeControls);
        
        // State 0 is right-handed and any other state is left-handed, as OnHandednessPressed
        // decides.
        string[] handednessStateButtons = new[] {"righty.png", "lefty.png"};
        var handedness = UIStateButton.create(menuToolkit, handednessStateButtons, handednessStateButtons);
        handedness.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        handedness.onStateChange += OnHandednessPressed;
        handedness.state = (int)GameManager.handedness;
        changeControlsUI.Add(handedness);
        
        UIButton backToOptionsFromControls = UIButton.create(menuToolkit, "back.png", "back.png");
        backToOptionsFromControls.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        backToOptionsFromControls.onTouchUp += OnBackToOptionsPressed;
        changeControlsUI.Add(backToOptionsFromControls);
        
        controlsLayout = new UIVerticalLayout(padding);
        controlsLayout.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
        controlsLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        controlsLayout.addChild(changeControlsUI.ToArray());
        controlsLayout.scale = scaleFactorVector3;
        controlsLayout.matchSizeToContentSize();
        controlsLayout.pixelsFromBottom(padding);
        controlsLayout.hidden = true;
        #endregion



        #region Level Select UI 

        List<UITouchableSprite> levelSelectUI = new List<UITouchableSprite>();

        UIButton backFromLevelSelect = UIButton.create(menuToolkit, "back.png", "back.png");
        backFromLevelSelect.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        backFromLevelSelect.onTouchUp += OnBackToHomePressed;
        levelSelectUI.Add(backFromLevelSelect);

        continueToVehicle = UIButton.create(menuToolkit, "continue.png", "continue.png");
        continueToVehicle.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        continueToVehicle.onTouchUp += OnContinueToVehiclePressed;
        levelSelectUI.Add(continueToVehicle);

        levelLayout = new UIHorizontalLayout(padding);
        levelLayout.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
        levelLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        levelLayout.addChild(levelSelectUI.ToArray());
        levelLayout.scale = scaleFactorVector3;
        levelLayout.hidden = true;
        
        uiWidth = 0;
        //(get over uiWidth > Screen.width)
        foreach(UITouchableSprite v in levelSelectUI)
        {
            uiWidth += (int)(v.width + padding/2);
        }

        levelLayout.matchSizeToContentSize();
        levelLayout.pixelsFromBottom( (int)( padding / scaleFactor ), -(int)( 1 / scaleFactor ) );
        
        #region Level Icons Layout
        // The icon row is not scaled itself, since each button carries its own scale, so its
        // spacing uses padding/scaleFactor, which is roughly the unscaled padding.
        levelSelectLayout = new UIHorizontalLayout( (int)(padding/scaleFactor) );

        string[] levelButtonsTextures = new[] {"levelButtonUp.png", "levelButton.png"};
        float levelButtonScale = 0.9f;
        // Each course repeats one pattern: a two-state button, a "Course N" label parented to it,
        // and the label changed to a red "Locked" when LevelManager reports the course locked. The
        // label then goes into levelLocksRegion1 and the button into the row, so both stay in
        // course order.
        level1 = UIStateButton.create(menuToolkit, levelButtonsTextures, levelButtonsTextures);
        level1.scale = scaleFactorVector3 * levelButtonScale;
        level1.onStateChange += OnLevelPressed;
        var level1Locked = text.addTextInstance("Course " + 1, 0, -1);
        // Course 1 starts selected (state 1 below), so its label starts white while the other
        // courses' labels start gray.
        level1Locked.color = Color.white;
        level1Locked.textScale = scaleFactor*.5f;
        level1Locked.hidden = true;
        level1Locked.parentUIObject = level1;
        level1Locked.pixelsFromBottom(-(int)(padding*2/scaleFactor),0);
        level1Locked.zIndex = -5;
        level1.hidden = true;
        if(!LevelManager.IsLevelUnlocked(1))
        {
            level1Locked.text = "Locked";
            level1Locked.color = Color.red;
        }
        
        level1Locked.hidden = true;
        level1Locked.parentUIObject = level1;
        // Course 1 is the default selection, matching the LevelToLoad of 1 that a fresh launch
        // sets at the end of Start.
        level1.state = 1;
        
        levelLocksRegion1.Add(level1Locked);
        
        levelSelectLayout.addChild(level1);
        
        
        level2 = UIStateButton.create(menuToolkit, levelButtonsTextures, levelButtonsTextures);
        level2.scale = scaleFactorVector3 * levelButtonScale;
        level2.onStateChange += OnLevelPressed;
        var level2Locked = text.addTextInstance("Course " + 2, 0, -1);
        level2Locked.color = Color.gray;
        level2Locked.textScale = scaleFactor*.5f;
        level2Locked.hidden = true;
        level2Locked.parentUIObject = level2;
        level2Locked.pixelsFromBottom(-(int)(padding*2/scaleFactor),0);
        level2Locked.zIndex = -5;
        level2.hidden = true;
        
        if(!LevelManager.IsLevelUnlocked(2))
        {
            level2Locked.text = "Locked";
            level2Locked.color = Color.red;
        }
        
        level2Locked.hidden = true;
        level2Locked.parentUIObject = level2;
        
        levelLocksRegion1.Add(level2Locked);
        
        levelSelectLayout.addChild(level2);
        
        level3 = UIStateButton.create(menuToolkit, levelButtonsTextures, levelButtonsTextures);
        level3.scale = scaleFactorVector3 * levelButtonScale;
        level3.onStateChange += OnLevelPressed;
        var level3Locked = text.addTextInstance("Course " + 3, 0, -1);
        level3Locked.color = Color.gray;
        level3Locked.textScale = scaleFactor*.5f;
        level3Locked.hidden = true;
        level3Locked.parentUIObject = level3;
        level3Locked.pixelsFromBottom(-(int)(padding*2/scaleFactor),0);
        level3Locked.zIndex = -5;
        level3.hidden = true;
        
        if(!LevelManager.IsLevelUnlocked(3))
        {
            level3Locked.text = "Locked";
            level3Locked.color = Color.red;
        }
        
        level3Locked.hidden = true;
        level3Locked.parentUIObject = level3;
        
        levelLocksRegion1.Add(level3Locked);
        
        
        levelSelectLayout.addChild(level3);
        
        level4 = UIStateButton.create(menuToolkit, levelButtonsTextures, levelButtonsTextures);
        level4.scale = scaleFactorVector3 * levelButtonScale;
        level4.onStateChange += OnLevelPressed;
        var level4Locked = text.addTextInstance("Course " + 4, 0, -1);
        level4Locked.color = Color.gray;
        level4Locked.textScale = scaleFactor*.5f;
        level4Locked.hidden = true;
        level4Locked.parentUIObject = level4;
        level4Locked.pixelsFromBottom(-(int)(padding*2/scaleFactor),0);
        level4Locked.zIndex = -5;
        level4.hidden = true;
        
        if(!LevelManager.IsLevelUnlocked(4))
        {
            level4Locked.text = "Locked";
            level4Locked.color = Color.red;
        }
        
        level4Locked.hidden = true;
        level4Locked.parentUIObject = level4;
        
        levelLocksRegion1.Add(level4Locked);
        
        
        levelSelectLayout.addChild(level4);
        
        level5 = UIStateButton.create(menuToolkit, levelButtonsTextures, levelButtonsTextures);
        level5.scale = scaleFactorVector3 * levelButtonScale;
        level5.onStateChange += OnLevelPressed;
        var level5Locked = text.addTextInstance("Course " + 5, 0, -1);
        level5Locked.color = Color.gray;
        level5Locked.textScale = scaleFactor*.5f;
        level5Locked.hidden = true;
        level5Locked.parentUIObject = level5;
        level5Locked.pixelsFromBottom(-(int)(padding*2/scaleFactor),0);
        level5Locked.zIndex = -5;
        level5.hidden = true;
        
        if(!LevelManager.IsLevelUnlocked(5))
        {
            level5Locked.text = "Locked";
            level5Locked.color = Color.red;
        }
        
        levelLocksRegion1.Add(level5Locked);
        
        levelSelectLayout.addChild(level5);

        levelButtons = new List<UIStateButton>();
        levelButtons.Add(level1);
        levelButtons.Add(level2);
        levelButtons.Add(level3);
        levelButtons.Add(level4);
        levelButtons.Add(level5);
        
        levelSelectLayout.matchSizeToContentSize();
        levelSelectLayout.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
        levelSelectLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        levelSelectLayout.hidden = true;

        
        uiWidth = 0;
        //(get over uiWidth > Screen.width)
        foreach(UITouchableSprite v in levelSelectUI)
        {
            uiWidth += (int)(v.width + (int)(padding / scaleFactor));
        }

        levelSelectLayout.pixelsFromCenter( -(int)( padding * 2 / scaleFactor ), 0 );



        foreach(UITextInstance t in levelLocksRegion1)
        {
            t.hidden = true;
        }
        #endregion




        #region Level Time

        // Re-parents the best-time label to the bottom button row and places it from that row's
        // top edge. Its text starts with the saved time of whatever LevelToLoad holds at this
        // point.
        bestTime.verticalAlignMode = UITextVerticalAlignMode.Bottom;
        bestTime.parentUIObject = levelLayout;
        bestTime.textScale = scaleFactor;
        bestTime.pixelsFromTop( -(int)( padding / scaleFactor * 3.0f ) );
        bestTime.text = "Best Time: " + SaveManager.GetTimeString(LevelManager.LevelToLoad);
        #endregion

        #endregion



        #region Choose Vehicle UI

        // Horizontal slider whose position SetStiffnessValue converts to a spring value; the 500
        // set here is replaced by the saved tuning whenever the vehicle screen is entered.
        frontStiffness = UISlider.create(menuToolkit, "knobF.png", "trackSTIFFNESS.png", 0, 0, UISliderLayout.Horizontal, 2);
        frontStiffness.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        frontStiffness.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        frontStiffness.value = 500;

        rearStiffness = UISlider.create(menuToolkit, "knobR.png", "trackSTIFFNESS.png", 0, 0, UISliderLayout.Horizontal, 2);
        rearStiffness.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        rearStiffness.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        rearStiffness.value = 500;

        // Both lock toggles call OnLockPressed, which tells them apart by reference.
        lockStiffness = UIToggleButton.create(menuToolkit, "unlocked.png", "locked.png", "unlocked.png");
        lockStiffness.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        lockStiffness.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        lockStiffness.onToggle += OnLockPressed;

        stiffnessLayout = new UIHorizontalLayout(padding);
        stiffnessLayout.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
        stiffnessLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        // Rear slider, lock, front slider, so the rear labels are placed from the row's left end
        // and the front labels from its right end.
        stiffnessLayout.addChild(rearStiffness, lockStiffness, frontStiffness);
        stiffnessLayout.scale = scaleFactorVector3;
        stiffnessLayout.hidden = true;
        stiffnessLayout.matchSizeToContentSize();
        stiffnessLayout.pixelsFromTop((int)(padding / 2 / scaleFactor), -(int)( 1 / scaleFactor ) );


        // The 20 set here is also replaced by the saved tuning when the vehicle screen is entered.
        frontDampening = UISlider.create(menuToolkit, "knobF.png", "trackDAMPENING.png", 0, 0, UISliderLayout.Horizontal, 2);
        frontDampening.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        frontDampening.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        frontDampening.value = 20;

        rearDampening = UISlider.create(menuToolkit, "knobR.png", "trackDAMPENING.png", 0, 0, UISliderLayout.Horizontal, 2);
        rearDampening.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        rearDampening.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        rearDampening.value = 20;

        lockDampening = UIToggleButton.create(menuToolkit, "unlocked.png", "locked.png", "unlocked.png");
        lockDampening.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        lockDampening.normalTouchOffsets = new UIEdgeOffsets(normalEdgeOffset);
        lockDampening.onToggle += OnLockPressed;

        dampeningLayout = new UIHorizontalLayout(padding);
        dampeningLayout.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
        dampeningLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        dampeningLayout.addChild(rearDampening, lockDampening, frontDampening);

        dampeningLayout.scale = scaleFactorVector3;
        dampeningLayout.hidden = true;
        dampeningLayout.matchSizeToContentSize();
        // The dampening row is parented to the stiffness row and placed relative to its bottom
        // edge.
        dampeningLayout.parentUIObject = stiffnessLayout;
        dampeningLayout.pixelsFromBottom( -(int)( padding / scaleFactor * 2.5f ), 0 );

        // Label offsets in unscaled pixels: with padding 10 and scaleFactor 1 these are −60, −60
        // and 2.
        int uiXOffsetFromLeft = -(int)(padding * 6 / scaleFactor);
        int uiXOffsetFromRight = -(int)(padding * 6 / scaleFactor);
        int uiYOffset = (int)(padding * 0.25f / scaleFactor);
        float textScale = scaleFactor * 0.75f;


        frontStiffnessText = text.addTextInstance("00%");
        frontStiffnessText.textScale = textScale;
        frontStiffnessText.verticalAlignMode = UITextVerticalAlignMode.Bottom;
        frontStiffnessText.alignMode = UITextAlignMode.Left;
        frontStiffnessText.parentUIObject = frontStiffness;
        frontStiffnessText.pixelsFromRight(uiYOffset, uiXOffsetFromRight);

        rearStiffnessText = text.addTextInstance("00%");
        rearStiffnessText.textScale = textScale;
        rearStiffnessText.verticalAlignMode = UITextVerticalAlignMode.Bottom;
        rearStiffnessText.alignMode = UITextAlignMode.Left;
        rearStiffnessText.parentUIObject = rearStiffness;
        rearStiffnessText.pixelsFromLeft(uiYOffset, uiXOffsetFromLeft);

        frontDampeningText = text.addTextInstance("00%");
        frontDampeningText.textScale = textScale;
        frontDampeningText.verticalAlignMode = UITextVerticalAlignMode.Bottom;
        frontDampeningText.alignMode = UITextAlignMode.Left;
        frontDampeningText.parentUIObject = frontDampening;
        frontDampeningText.pixelsFromRight(uiYOffset, uiXOffsetFromRight);

        rearDampeningText = text.addTextInstance("00%");
        rearDampeningText.textScale = textScale;
        rearDampeningText.verticalAlignMode = UITextVerticalAlignMode.Bottom;
        rearDampeningText.alignMode = UITextAlignMode.Left;
        rearDampeningText.parentUIObject = rearDampening;
        rearDampeningText.pixelsFromLeft(uiYOffset, uiXOffsetFromLeft);

        frontStiffnessText.hidden = true;

        rearStiffnessText.hidden = true;
		
		frontDampeningText.hidden = true;
		
		rearDampeningText.hidden = true;

        stiffnessLayout.scale = scaleFactorVector3;
        dampeningLayout.scale = scaleFactorVector3;


		
		List<UITouchableSprite> vehicleUI = new List<UITouchableSprite>();
		
        backToLevel = UIButton.create(menuToolkit, "back.png", "back.png");
        backToLevel.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        backToLevel.onTouchUp += OnBackToLevelPressed;
        vehicleUI.Add(backToLevel);
        
        
        UIButton dropTruck = UIButton.create(menuToolkit, "drop.png", "drop.png");
        dropTruck.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        dropTruck.onTouchUp += OnDropPressed;
        vehicleUI.Add(dropTruck);
        
        UIButton continueToGameplay = UIButton.create(menuToolkit, "continue.png", "continue.png");
        continueToGameplay.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        continueToGameplay.onTouchUp += OnContinueToGameplayPressed;
        vehicleUI.Add(continueToGameplay);
        
        vehicleLayout = new UIHorizontalLayout(padding);
        vehicleLayout.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
        vehicleLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        vehicleLayout.addChild(vehicleUI.ToArray());
        vehicleLayout.scale = scaleFactorVector3;
        vehicleLayout.hidden = true;
        
        uiWidth = 0;
        //(get over uiWidth > Screen.width)
        foreach(UITouchableSprite v in vehicleUI)
        {
            uiWidth += (int)(v.width + padding/2);
        }

        vehicleLayout.matchSizeToContentSize();
        vehicleLayout.pixelsFromBottom( (int)( padding / scaleFactor ), -(int)( 1 / scaleFactor ) );
        
        
        //vehicle skin buttons
        changeSkinUp = UIButton.create(menuToolkit, "skinUp.png", "skinUp-pressed.png");
        changeSkinUp.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        changeSkinUp.onTouchUp += OnChangeSkinPressed;
        changeSkinUp.scale = scaleFactorVector3;
        changeSkinUp.hidden = true;

        changeSkinDown = UIButton.create(menuToolkit, "skinDown.png", "skinDown-pressed.png");
        changeSkinDown.highlightedTouchOffsets = new UIEdgeOffsets(highlightedEdgeOffset);
        changeSkinDown.onTouchUp += OnChangeSkinPressed;
        changeSkinDown.scale = scaleFactorVector3;
        changeSkinDown.hidden = true;
        
        UIVerticalLayout changeSkinLayout = new UIVerticalLayout(0);
        changeSkinLayout.addChild(changeSkinUp, changeSkinDown);
        changeSkinLayout.matchSizeToContentSize();
        changeSkinLayout.pixelsFromRight(-padding*2, padding);

        //find current material index
        for(int i = 0; i < skinTextures.Length; i++)
        {
            if(skinMaterial.mainTexture == skinTextures[i])
            {
                skinIndex = i;
            }
        }
        #endregion

        // Coming back from gameplay to tune goes straight to the vehicle screen. state is set at
        // once, so Update runs its tuning block, and that block waits until EnterState has found
        // frontSusp and rearSusp.
        if(GameManager.tuningFromGameplay)
        {
            StateVehicle();
            state = MenuState.Vehicle;
        }
        else
        {
            //initial state
            LevelManager.LevelToLoad = 1;
            // A fresh launch always selects course 1 and starts on the home screen.
            state = MenuState.Home;
            StateHome();
        }
    }




    // Update is called once per frame
    void Update()
    {
        // Escape steps back one screen: Vehicle to Level, Level and Options to Home, Controls to
        // Options, and Home quits; other screens ignore it. state still holds the old screen for
        // fadeDuration after a switch starts.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (state == MenuState.Vehicle)
            {
                StartCoroutine(SwitchScreens(StateLevel));
            }
            else if (state == MenuState.Level)
            {
                StartCoroutine(SwitchScreens(StateHome));
            }
            else if (state == MenuState.Home)
            {
                Application.Quit();
            }
            else if (state == MenuState.Options)
            {
                StartCoroutine(SwitchScreens(StateHome));
            }
            else if (state == MenuState.Controls)
            {
                StartCoroutine(SwitchScreens(StateOptions));
            }
        }

        // Medals spin about the X axis at 60, 50 or 40 degrees per second depending on their tag;
        // a destroyed medal tests false and is skipped.
        if (level1Medal)
        {
            if (level1Medal.tag.Equals("gold"))
                level1Medal.transform.Rotate(Vector3.right, Time.deltaTime * 60);
            else if (level1Medal.tag.Equals("silver"))
                level1Medal.transform.Rotate(Vector3.right, Time.deltaTime * 50);
            else if (level1Medal.tag.Equals("bronze"))
                level1Medal.transform.Rotate(Vector3.right, Time.deltaTime * 40);
        }

        if (level2Medal)
        {
            if (level2Medal.tag.Equals("gold"))
                level2Medal.transform.Rotate(Vector3.right, Time.deltaTime * 60);
            else if (level2Medal.tag.Equals("silver"))
                level2Medal.transform.Rotate(Vector3.right, Time.deltaTime * 50);
            else if (level2Medal.tag.Equals("bronze"))
                level2Medal.transform.Rotate(Vector3.right, Time.deltaTime * 40);
        }

        if (level3Medal)
        {
            if (level3Medal.tag.Equals("gold"))
                level3Medal.transform.Rotate(Vector3.right, Time.deltaTime * 60);
            else if (level3Medal.tag.Equals("silver"))
                level3Medal.transform.Rotate(Vector3.right, Time.deltaTime * 50);
            else if (level3Medal.tag.Equals("bronze"))
                level3Medal.transform.Rotate(Vector3.right, Time.deltaTime * 40);
        }

        if (level4Medal)
        {
            if (level4Medal.tag.Equals("gold"))
                level4Medal.transform.Rotate(Vector3.right, Time.deltaTime * 60);
            else if (level4Medal.tag.Equals("silver"))
                level4Medal.transform.Rotate(Vector3.right, Time.deltaTime * 50);
            else if (level4Medal.tag.Equals("bronze"))
                level4Medal.transform.Rotate(Vector3.right, Time.deltaTime * 40);
        }

        if (level5Medal)
        {
            if (level5Medal.tag.Equals("gold"))
                level5Medal.transform.Rotate(Vector3.right, Time.deltaTime * 60);
            else if (level5Medal.tag.Equals("silver"))
                level5Medal.transform.Rotate(Vector3.right, Time.deltaTime * 50);
            else if (level5Medal.tag.Equals("bronze"))
                level5Medal.transform.Rotate(Vector3.right, Time.deltaTime * 40);
        }

        // Live tuning on the vehicle screen. Each of the four sliders is mapped to a physical
        // value, its label shows that value as a percentage of the range's top, and its joint is
        // rewritten only when the value differs from what GameManager last stored.
        if (state == MenuState.Vehicle)
        {
            //FRONT STIFFNESS
            float val = SetStiffnessValue(frontStiffness.value);
            // E.g. slider 0.5 gives 500 + 2500 = 3000 and a label of 3000/5500 = 54%; slider 0
            // still shows 9% because the minimum is 500.
            frontStiffnessText.text = ((int)((val / maximumStiffness) * 100)) + "%";
            // The comparison is against the linear value stored at the end of this block, so an
            // unchanged slider does no work on the next frame.
            if (GameManager.front.spring != val && frontSusp)
            {
                // With stiffness locked, the rear slider is pushed to the front's position, and
                // the rear block later in this frame sees the new value and updates the rear
                // joint.
                if(stiffnessIsLocked)
                {
                    rearStiffness.value = frontStiffness.value;
                }

                // SoftJointLimit is a struct, so GameManager.front is first filled with multiplied
                // values for the angular Z limit and then refilled with plain values for the
                // linear limit. It is left holding the linear values, which the check above and
                // the Gameplay save both read.
                GameManager.front.spring = val*stiffnessMultiplier;
                // The damper is read back from the joint's current linear limit, so a stiffness
                // change keeps the existing damping.
                GameManager.front.damper = frontSusp.linearLimit.damper*dampeningMultiplier;
                frontSusp.angularZLimit = GameManager.front;

                GameManager.front.spring = val;
                GameManager.front.damper = frontSusp.linearLimit.damper;
                frontSusp.linearLimit = GameManager.front;
            }

            //FRONT DAMPENING
            val = SetDampeningValue(frontDampening.value);
            // E.g. slider 0.1 gives 10 + 10 = 20 and a label of 20/110 = 18%.
            frontDampeningText.text = ((int)((val / maximumDampening) * 100)) + "%";
            if (GameManager.front.damper != val && frontSusp)
            {
                if(dampeningIsLocked)
                {
                    rearDampening.value = frontDampening.value;
                }

                // Mirrors the stiffness block with the roles swapped: the new damper is written
                // and the spring is read back from the joint's linear limit.
                GameManager.front.damper = val*dampeningMultiplier;
                GameManager.front.spring = frontSusp.linearLimit.spring*stiffnessMultiplier;
                frontSusp.angularZLimit = GameManager.front;

                GameManager.front.damper = val;
                GameManager.front.spring = frontSusp.linearLimit.spring;
                frontSusp.linearLimit = GameManager.front;
            }
    
            //REAR STIFFNESS
            val = SetStiffnessValue(rearStiffness.value);
            rearStiffnessText.text = ((int)((val / maximumStiffness) * 100)) + "%";
            // The rear blocks repeat the front logic; when a lock is on they push the rear
            // position onto the front slider, which the front block picks up on the next frame.
            if (GameManager.rear.spring != val && rearSusp)
            {
                if(stiffnessIsLocked)
                {
                    frontStiffness.value = rearStiffness.value;
                }

                GameManager.rear.spring = val*stiffnessMultiplier;
                GameManager.rear.damper = rearSusp.linearLimit.damper*dampeningMultiplier;
                rearSusp.angularZLimit = GameManager.rear;

                GameManager.rear.spring =  val;
                GameManager.rear.damper = rearSusp.linearLimit.damper;
                rearSusp.linearLimit = GameManager.rear;
            }
            
            //REAR DAMPENING
            val = SetDampeningValue(rearDampening.value);
            rearDampeningText.text = ((int)((val / maximumDampening) * 100)) + "%";
            if (GameManager.rear.damper != val && rearSusp)
            {
                
                if(dampeningIsLocked)
                {
                    frontDampening.value = rearDampening.value;
                }

                GameManager.rear.damper = val*dampeningMultiplier;
                GameManager.rear.spring = rearSusp.linearLimit.spring*stiffnessMultiplier;
                rearSusp.angularZLimit = GameManager.rear;
                
                GameManager.rear.damper = val;
                GameManager.rear.spring = rearSusp.linearLimit.spring;
                rearSusp.linearLimit = GameManager.rear;
            }
        }
        
        
    }

    #region State Methods

    /// <summary>
    /// Each State method hides the current screen at once and shows the new one after fadeDuration;
    /// SwitchScreens calls them so that the fade covers the change.
    /// </summary>
    void StateHome()
    {
        LeaveState(MenuState.Home);
        StartCoroutine(IEEnterState(EnterState, MenuState.Home));
    }

    void StateLevel()
    {
        LeaveState(MenuState.Level);
        StartCoroutine(IEEnterState(EnterState, MenuState.Level));
    }

    void StateVehicle()
    {
        LeaveState(MenuState.Vehicle);
        StartCoroutine(IEEnterState(EnterState, MenuState.Vehicle));
    }

    void StateGameplay()
    {
        LeaveState(MenuState.Gameplay);
        StartCoroutine(IEEnterState(EnterState, MenuState.Gameplay));
    }

    void StateOptions()
    {
        LeaveState(MenuState.Options);
        StartCoroutine(IEEnterState(EnterState, MenuState.Options));
    }

    void StateControls()
    {
        LeaveState(MenuState.Controls);
        StartCoroutine(IEEnterState(EnterState, MenuState.Controls));
    }

    void StateCredits()
    {
        LeaveState(MenuState.Credits);
        StartCoroutine(IEEnterState(EnterState, MenuState.Credits));
    }

    void StateHandbook()
    {
        LeaveState(MenuState.Handbook);
        StartCoroutine(IEEnterState(EnterState, MenuState.Handbook));
    }

    /// <summary>
    /// Hides the widgets of the screen held in state, not the one passed in, and tears down what
    /// that screen created.
    /// </summary>
    void LeaveState(MenuState value)
    {
        switch (state)
        {
            case MenuState.Home:
                mainLayout.hidden = true;
                swarm.hidden = true;
                handbook.hidden = true;
                donate.hidden = true;
                
                // Home shows the background with words; every other screen gets the blank one.
                bg.texture = bgBlank;
                
                break;

            case MenuState.Level:
                swarm.hidden = true;
                levelLayout.hidden = true;
                levelSelectLayout.hidden = true;
                bestTime.hidden = true;
                continueToVehicle.hidden = true;

                foreach(UITextInstance t in levelLocksRegion1)
                {
                    t.hidden = true;
                }
                foreach(UITextInstance t in levelLocksRegion2)
                {
                    t.hidden = true;
                }
                foreach(UITextInstance t in levelLocksRegion3)
                {
                    t.hidden = true;
                }

                // destory level medals
                if (level1Medal)
                    Destroy(level1Medal);
                if (level2Medal)
                    Destroy(level2Medal);
                if (level3Medal)
                    Destroy(level3Medal);
                if (level4Medal)
                    Destroy(level4Medal);
                if (level5Medal)
                    Destroy(level5Medal);
                break;

            case MenuState.Vehicle:

                // turn of the rotation model

                rotationTarget.SetActive(false);

                stiffnessLayout.hidden = true;
				dampeningLayout.hidden = true;
				changeSkinDown.hidden = true;
				changeSkinUp.hidden = true;
                vehicleLayout.hidden = true;
				
				frontDampeningText.hidden = true;
                
                rearStiffnessText.hidden = true;

                rearDampeningText.hidden = true;

                frontStiffnessText.hidden = true;

                // Undoes what EnterState(Vehicle) set up: pedestal and preview camera off,
                // background back on, shadow component and projector object destroyed, preview
                // vehicle destroyed.
                pedestal.SetActive(false);
                secondCamera.enabled = false;
                bg.gameObject.SetActive(true);

                // Requires an object named "Directional light" in the scene; DropTruck and
                // EnterState(Vehicle) look it up the same way.
                GameObject light = GameObject.Find("Directional light");
                Destroy(light.GetComponent<CharacterShadow>());

                Destroy( GameObject.Find( "ChildCamProjector" ) );

                Destroy(selectedVehicle);

                // Clears the return-to-tune flag once the vehicle screen has been left.
                GameManager.tuningFromGameplay = false;
                
                break;

            case MenuState.Gameplay:
                break;

            case MenuState.Options:
                optionsLayout.hidden = true;
                
                break;

            case MenuState.Controls:
                controlsLayout.hidden = true;
                throttle.hidden = reverse.hidden = brake.hidden = speedometer.hidden = needle.hidden = true;
                
                break;

            case MenuState.Credits:
                break;

            case MenuState.Handbook:
                handbookPage.hidden = true;
                handbookText.hidden = true;

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Stores the new screen in state and shows its widgets; IEEnterState calls it once the fade is
    /// opaque.
    /// </summary>
    void EnterState(MenuState value)
    {
        state = value;

        switch (state)
        {
            case MenuState.Home:
                mainLayout.hidden = false;
                swarm.hidden = false;
                handbook.hidden = false;
                donate.hidden = false;

                bg.texture = bgWords;
                break;

            case MenuState.Level:
               
               // Until the handbook has been read through once, the level screen is replaced by
               // the handbook, opened on its first page with the index advanced, exactly as
               // OnHandbookPressed does.
               if(SaveManager.GetPlayedBefore())
               {

                swarm.hidden = false;
                level1.hidden = level2.hidden = level3.hidden = level4.hidden = level5.hidden = false;
                levelSelectLayout.hidden = false;
                levelLayout.hidden = false;
                bestTime.hidden = false;
                continueToVehicle.hidden = false;

                // Medals and their thresholds are rebuilt on every visit, since LeaveState(Level)
                // destroyed the previous medals.
                GetBestTimeForLevel(level1, ref level1Medal, 1);
                GetBestTimeForLevel(level2, ref level2Medal, 2);
                GetBestTimeForLevel(level3, ref level3Medal, 3);
                GetBestTimeForLevel(level4, ref level4Medal, 4);
                GetBestTimeForLevel(level5, ref level5Medal, 5);

                foreach(UITextInstance t in levelLocksRegion1)
                {
                    t.hidden = false;
                }
                foreach(UITextInstance t in levelLocksRegion2)
                {
                    t.hidden = true;
                }
                foreach(UITextInstance t in levelLocksRegion3)
                {
                    t.hidden = true;
                }
               }
               else
               {
                    StartCoroutine(SwitchScreens(StateHandbook));
                    handbookText.text = handbookTextPages[handbookTextIndex];
                    handbookTextIndex++;
               }

                break;

            case MenuState.Vehicle:

                // Any earlier preview vehicle is removed before a new one is spawned.
                if(selectedVehicle)
                    Destroy(selectedVehicle);

                // turn on the rotation model
                rotationTarget.SetActive(true);

                selectedVehicle = Instantiate(vehiclePrefab, spawnLocation.position, spawnLocation.rotation) as GameObject;
                // The preview vehicle can only move along Y and cannot turn about Y.
                selectedVehicle.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
                
                // Removes the root object's ConfigurableJoint; the suspension joints used below
                // are found by name instead.
                Destroy(selectedVehicle.GetComponent<ConfigurableJoint>());

                frontSusp = GameObject.Find("susp front").GetComponent<ConfigurableJoint>();
                rearSusp = GameObject.Find("susp rear").GetComponent<ConfigurableJoint>();
                
                stiffnessLayout.hidden = false;
                dampeningLayout.hidden = false;
				vehicleLayout.hidden = false;

                frontDampeningText.hidden = false;

                rearStiffnessText.hidden = false;

                rearDampeningText.hidden = false;

                frontStiffnessText.hidden = false;

                swarm.hidden = true;
                changeSkinUp.hidden = false;
                changeSkinDown.hidden = false;
                
                //give the character a shadow
                GameObject lighting = GameObject.Find("Directional light");
                // Adds a CharacterShadow to the light and copies this component's inspector
                // settings onto it; DropTruck repeats the same setup.
                lighting.AddComponent<CharacterShadow>();
                lighting.GetComponent<CharacterShadow>().castingDistance = castingDistance;
                lighting.GetComponent<CharacterShadow>().targetLayerMask = targetLayerMask;
                lighting.GetComponent<CharacterShadow>().textureSize = textureSize;
                lighting.GetComponent<CharacterShadow>().lightness = lightness;
                lighting.GetComponent<CharacterShadow>().fadeoutTexture = fadeoutTexture;
                StartCoroutine( CycleShadow() );
                // -------------------------

                if(GameManager.tuningFromGameplay)
                    backToLevel.hidden = true;
                
                // Loads the saved physical values for the chosen course and turns them back into
                // slider positions, e.g. a saved front spring of 3000 gives (3000 − 500)/5000 =
                // 0.5. Update then applies them to the joints.
                TuningValues tunings = SaveManager.GetTuning(LevelManager.LevelToLoad);

                frontStiffness.value = GetStiffnessValue(tunings.frontStiffness);
                frontDampening.value = GetDampeningValue(tunings.frontDampening);
                rearStiffness.value = GetStiffnessValue(tunings.rearStiffness);
                rearDampening.value = GetDampeningValue(tunings.rearDampening );

				pedestal.SetActive(true);
                secondCamera.enabled = true;
                bg.gameObject.SetActive(false);

                StartCoroutine( CycleShadow() );

                break;

            case MenuState.Gameplay:
                // Saves the values last written to the joints' linear limits for this course, then
                // loads scene index 2.
                SaveManager.SetTuning(LevelManager.LevelToLoad, GameManager.front.spring, GameManager.front.damper, GameManager.rear.spring, GameManager.rear.damper);
                Application.LoadLevel(2);
                break;

            case MenuState.Options:
                optionsLayout.hidden = false;
                break;

            case MenuState.Controls:
                controlsLayout.hidden = false;

                throttle.hidden = reverse.hidden = brake.hidden = speedometer.hidden = needle.hidden = false;
                // At UI scale factor 1 the layout chooser is hidden, so only handedness and back
                // remain.
                if(UI.scaleFactor == 1)
                    changeControls.hidden = true;
                // Places the preview controls for the stored layout and handedness.
                ChangeControls();
                break;

            case MenuState.Credits:
                break;

            case MenuState.Handbook:
                handbookPage.hidden = false;
                handbookText.hidden = false;
                break;

            default:
                break;

        }
    }

    #endregion

    #region UI Button Methods

    void OnBeginPressed(UIButton sender)
    {
        StartCoroutine(SwitchScreens(StateLevel));
    }

    void OnOptionsPressed(UIButton sender)
    {
        StartCoroutine(SwitchScreens(StateOptions));
    }

    void OnDonatePressed(UIButton sender)
    {
        Swarm.showStore();
    }

    /// <summary>
    /// Shows page handbookTextIndex and advances the index; the text changes at once while the page
    /// itself appears after the fade.
    /// </summary>
    void OnHandbookPressed(UIButton sender)
    {
        StartCoroutine(SwitchScreens(StateHandbook));
        handbookText.text = handbookTextPages[handbookTextIndex];
        handbookTextIndex++;
    }

    /// <summary>
    /// Each tap shows the next page. Once the index is past the last page it resets to 0, the
    /// handbook is marked as read and the menu returns home. With three pages: opening shows 0
    /// (index 1), taps show 1 and 2 (index 3), and the next tap sees 3 &gt; 2 and goes home.
    /// </summary>
    void OnHandbookPagePressed(UIButton sender)
    {
        if(handbookTextIndex > handbookTextPages.Count-1)
        {
            handbookTextIndex = 0;
            SaveManager.SetPlayedBefore();
            StartCoroutine(SwitchScreens(StateHome));
        }
        else
        {
            handbookText.text = handbookTextPages[handbookTextIndex];
            handbookTextIndex++;
        }
        
    }

    void OnSwarmPressed(UIButton sender)
    {
        Swarm.showDashboard();
    }

    /// <summary>
    /// Selected means sound off: the preference is stored, and the listener is paused and muted;
    /// deselecting unpauses it and restores volume 1.
    /// </summary>
    void OnSoundPressed(UIToggleButton sender, bool selected)
    {
        GameManager.soundIsOff = selected;
        
        AudioListener.pause = selected;
        AudioListener.volume = selected ? 0.0f : 1.0f;
    }

    /// <summary>
    /// Shows only the labels of the region named by the toggle's game object and passes that name
    /// to LevelManager; names other than Region1 to Region3 leave the labels as they are but are
    /// still passed on.
    /// </summary>
    void OnRegionPressed( UIToggleButton sender, bool selected )
    {
        switch(sender.client.name)
        {
        case "Region1":
            foreach(UITextInstance t in levelLocksRegion1)
            {
                t.hidden = false;
            }
            foreach(UITextInstance t in levelLocksRegion2)
            {
                t.hidden = true;
            }
            foreach(UITextInstance t in levelLocksRegion3)
            {
                t.hidden = true;
            }
            break;
        case "Region2":
            foreach(UITextInstance t in levelLocksRegion1)
            {
                t.hidden = true;
            }
            foreach(UITextInstance t in levelLocksRegion2)
            {
                t.hidden = false;
            }
            foreach(UITextInstance t in levelLocksRegion3)
            {
                t.hidden = true;
            }
            break;
        case "Region3":
            foreach(UITextInstance t in levelLocksRegion1)
            {
                t.hidden = true;
            }
            foreach(UITextInstance t in levelLocksRegion2)
            {
                t.hidden = true;
            }
            foreach(UITextInstance t in levelLocksRegion3)
            {
                t.hidden = false;
            }
            break;
        }
        LevelManager.ChangeRegion( sender.client.name );
    }

    void OnControlsPressed(UIButton sender)
    {
        StartCoroutine(SwitchScreens(StateControls));
    }

    void OnHandednessPressed(UIStateButton sender, int state)
    {
        if (state == 0)
        {
            GameManager.handedness = Handedness.Right;
        }
        else
        {
            GameManager.handedness = Handedness.Left;
        }
        ChangeControls();
    }

    void OnControlLayoutChange(UIStateButton sender, int state)
    {
        // The state index is cast straight to ControlLayout, so it relies on the texture order set
        // in Start.
        GameManager.controlLayout = (ControlLayout)state;
        ChangeControls();
    }

    void OnBackToHomePressed(UIButton sender)
    {
        StartCoroutine(SwitchScreens(StateHome));
    }

    void OnBackToOptionsPressed(UIButton sender)
    {
        StartCoroutine(SwitchScreens(StateOptions));
    }

    void OnBackToLevelPressed(UIButton sender)
    {
        StartCoroutine(SwitchScreens(StateLevel));
    }

    /// <summary>
    /// A course counts as locked when its label reads "Locked"; pressing a locked course resets it
    /// to state 0 and does nothing else. Otherwise the pressed course becomes the one to load, with
    /// a white label and its best time shown, and every other button goes to state 0, with gray
    /// labels on the unlocked ones. E.g. pressing the third button sets LevelToLoad to 3.
    /// </summary>
    void OnLevelPressed(UIStateButton sender, int state)
    {
        if(levelLocksRegion1[levelButtons.IndexOf(sender)].text.Equals("Locked"))
        {
            sender.state = 0;
            return;
        }

        for(int i = 0; i < levelButtons.Count; i++)
        {
            if(!levelLocksRegion1[i].text.Equals("Locked"))
            {
                if(sender.Equals(levelButtons[i]))
                {
                    LevelManager.LevelToLoad = i+1;
                    bestTime.text = "Best Time: " + SaveManager.GetTimeString(LevelManager.LevelToLoad);
                    levelLocksRegion1[i].color = Color.white;

                    // A press can toggle the selected button off to state 0; forcing it back to 1
                    // keeps one course selected.
                    if(state == 0)
                        levelButtons[i].state = 1;
                }
                else
                {
                    levelButtons[i].state = 0;
                    levelLocksRegion1[i].color = Color.gray;
                }
            }
            else
            {
                levelButtons[i].state = 0;
            }
        }
    }

    void OnContinueToVehiclePressed(UIButton sender)
    {
        StartCoroutine(SwitchScreens(StateVehicle));
    }

    void OnLockPressed(UIToggleButton sender, bool selected)
    {
        if(sender == lockDampening)
        {
            dampeningIsLocked = selected;
        }
        else if(sender == lockStiffness)
        {
            stiffnessIsLocked = selected;
        }
    }

    void OnDropPressed(UIButton sender)
    {
        StartCoroutine(DropTruck(sender));
    }

    /// <summary>
    /// Respawns the preview vehicle and reapplies the current slider values to its joints. Destroy
    /// only takes effect at the end of the frame, so the first yield lets the old vehicle and
    /// projector go before the new ones are looked up by name.
    /// </summary>
    IEnumerator DropTruck(UIButton sender)
    {
        GameObject light = GameObject.Find("Directional light");
        Destroy(light.GetComponent<CharacterShadow>());

        Destroy( GameObject.Find( "ChildCamProjector" ) );

        Destroy(selectedVehicle);
        yield return 0;
        if(selectedVehicle)
            Destroy(selectedVehicle);
        
        selectedVehicle = Instantiate(vehiclePrefab, spawnLocation.position, spawnLocation.rotation) as GameObject;
        selectedVehicle.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
        
        Destroy(selectedVehicle.GetComponent<ConfigurableJoint>());
        
        //give the new truck a shadow
        CharacterShadow shadow = light.AddComponent<CharacterShadow>();
        shadow.castingDistance = castingDistance;
        shadow.targetLayerMask = targetLayerMask;
        shadow.textureSize = textureSize;
        shadow.lightness = lightness;
        shadow.fadeoutTexture = fadeoutTexture;
        StartCoroutine( CycleShadow() );
        
        frontSusp = GameObject.Find("susp front").GetComponent<ConfigurableJoint>();
        rearSusp = GameObject.Find("susp rear").GetComponent<ConfigurableJoint>();

        // Waits one more frame, then writes the joints with the same pattern as Update: multiplied
        // values for the angular Z limit, plain values for the linear limit, leaving
        // GameManager.front and rear with the linear values.
        yield return 0;
        
        GameManager.front.spring = SetStiffnessValue(frontStiffness.value)*stiffnessMultiplier;
        GameManager.front.damper = SetDampeningValue(frontDampening.value)*dampeningMultiplier;
        frontSusp.angularZLimit = GameManager.front;
        
        GameManager.front.spring = SetStiffnessValue(frontStiffness.value);
        GameManager.front.damper = SetDampeningValue(frontDampening.value);
        frontSusp.linearLimit = GameManager.front;
        
        GameManager.rear.spring = SetStiffnessValue(rearStiffness.value)*stiffnessMultiplier;
        GameManager.rear.damper = SetDampeningValue(rearDampening.value)*dampeningMultiplier;
        rearSusp.angularZLimit = GameManager.rear;
        
        GameManager.rear.spring =  SetStiffnessValue(rearStiffness.value);
        GameManager.rear.damper = SetDampeningValue(rearDampening.value);
        rearSusp.linearLimit = GameManager.rear;
        

    }

    /// <summary>
    /// Donors cycle through every texture, others through all but the last five, wrapping at both
    /// ends. With 10 textures a non-donor steps through 0–4: up from 4 goes to 0 and down from 0
    /// goes to 4.
    /// </summary>
    void OnChangeSkinPressed(UIButton sender)
    {
        if(SaveManager.GetPlayerDonated())
        {
            if(sender.Equals(changeSkinUp))
                skinIndex = (skinIndex < skinTextures.Length-1) ? skinIndex+1 : 0 ;
            else
                skinIndex = (skinIndex > 0) ? skinIndex-1 : skinTextures.Length-1;
        }
        else
        {
            if(sender.Equals(changeSkinUp))
                skinIndex = (skinIndex < skinTextures.Length-1-5) ? skinIndex+1 : 0 ;
            else
                skinIndex = (skinIndex > 0) ? skinIndex-1 : skinTextures.Length-1-5;
        }

        skinMaterial.mainTexture = skinTextures[skinIndex];
    }

    void OnContinueToGameplayPressed(UIButton sender)
    {
        StartCoroutine(SwitchScreens(StateGameplay));
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Parses the handbookContent text asset under Resources. Each Page inside Handbook becomes one
    /// string made of its Header, P1, P2 and P3 texts in document order, each wrapped and followed
    /// by a blank line. Other tags are ignored, and a page with none of these adds an empty string.
    /// </summary>
    void GetHandbook()
    {
        TextAsset bindata = Resources.Load("handbookContent", typeof(TextAsset)) as TextAsset;
        string content = bindata.text;
        TinyXmlReader xml = new TinyXmlReader(content);

        while (xml.Read())
        {
            if (xml.tagName == "Handbook")
            {
                if (xml.isOpeningTag)
                {
                    while (xml.Read("Handbook"))
                    {
                        if (xml.tagName == "Page")
                        {
                            if (xml.isOpeningTag)
                            {
                                string pageText = string.Empty;
                                while(xml.Read("Page"))
                                {
                                    if(xml.isOpeningTag && xml.tagName == "Header")
                                    {
                                        pageText += WrapText(xml.content) + "\n\n";
                                    }
                                    else if(xml.isOpeningTag && xml.tagName == "P1")
                                    {
                                        pageText += WrapText(xml.content) + "\n\n";
                                    }
                                    else if(xml.isOpeningTag && xml.tagName == "P2")
                                    {
                                        pageText += WrapText(xml.content) + "\n\n";
                                    }
                                    else if(xml.isOpeningTag && xml.tagName == "P3")
                                    {
                                        pageText += WrapText(xml.content) + "\n\n";
                                    }
                                }

                                handbookTextPages.Add(pageText);
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Inserts a newline about every 50 characters, at the start of the word that follows the
    /// limit. countedChars tracks a position in content: each word adds its length plus one space,
    /// empty entries from double spaces add 1, and each inserted newline adds 1, so the position
    /// stays aligned.
    /// </summary>
    string WrapText(string content)
    {
        string[] words = content.Split(' ');
        int maxLineLength = 50;
        
        int countedChars = 0;
        int lastIndex = 0;
        foreach(string word in words)
        {
            countedChars += word.Length+1;

            // E.g. with nine-letter words each word adds 10: after the fifth word countedChars is
            // 50, so a newline goes at 50, the start of the sixth word; the next break is due at
            // 100 and falls at 101, after the tenth word.
            if(countedChars >= lastIndex+maxLineLength)
            {
                lastIndex = countedChars;

                // Nothing is inserted once the count runs past the end of the text, so the last
                // word gets no trailing newline.
                if(countedChars < content.Length)
                {
                    content = content.Insert(countedChars, "\n");
                }

                countedChars++;

            }
        }
        return content;
    }

    /// <summary>
    /// Writes the saved tuning for the current course straight to both joints, plain values to the
    /// linear limit and multiplied values to the angular Z limit, reusing one struct and
    /// overwriting both fields each time.
    /// </summary>
    void SetTuning()
    {
        TuningValues tunings = SaveManager.GetTuning(LevelManager.LevelToLoad);

        SoftJointLimit jointLimit;
        jointLimit = new SoftJointLimit();
        jointLimit.spring = tunings.frontStiffness;
        jointLimit.damper = tunings.frontDampening;
        frontSusp.GetComponent<ConfigurableJoint>().linearLimit = jointLimit;
        jointLimit.spring = tunings.frontStiffness*stiffnessMultiplier;
        jointLimit.damper = tunings.frontDampening*dampeningMultiplier;
        frontSusp.GetComponent<ConfigurableJoint>().angularZLimit = jointLimit;
        
        jointLimit.spring = tunings.rearStiffness;
        jointLimit.damper = tunings.rearDampening;
        rearSusp.GetComponent<ConfigurableJoint>().linearLimit = jointLimit;
        jointLimit.spring = tunings.rearStiffness*stiffnessMultiplier;
        jointLimit.damper = tunings.rearDampening*dampeningMultiplier;
        rearSusp.GetComponent<ConfigurableJoint>().angularZLimit = jointLimit;
    }

    /// <summary>
    /// Places the preview brake, throttle, reverse and speedometer for the stored ControlLayout and
    /// handedness. Reverse is always parented to the brake and placed from its bottom edge. The
    /// needle is re-centred on the speedometer at the end, so it follows wherever the speedometer
    /// went.
    /// </summary>
    void ChangeControls()
    {
        switch (GameManager.controlLayout)
        {
            // Both pedals go on the handedness side, throttle further in, with the speedometer in
            // the opposite bottom corner; the throttle's touch offsets are mirrored between the
            // two sides.
            case ControlLayout.SameSide:
                if (GameManager.handedness == Handedness.Left)
                {
                    brake.pixelsFromLeft( -(int)( padding / scaleFactor * 2.0f ), (int)( padding / scaleFactor * 0.5f ) );
                    throttle.pixelsFromLeft( -(int)( padding / scaleFactor * 2.0f ), (int)( padding / scaleFactor * 4.0f ) );
                    throttle.normalTouchOffsets = new UIEdgeOffsets(20,7,5,30);
                    speedometer.pixelsFromBottomRight( (int)( padding / scaleFactor / 2.0f ), (int)( padding / scaleFactor / 2.0f ) );

                    reverse.parentUIObject = brake;
                    reverse.pixelsFromBottom( -(int)( padding / scaleFactor * 3.0f ) );
                }
                else
                {
                    brake.pixelsFromRight( -(int)( padding / scaleFactor * 2.0f ), (int)( padding / scaleFactor * 0.5f ) );
                    throttle.pixelsFromRight( -(int)( padding / scaleFactor * 2.0f ), (int)( padding / scaleFactor * 4.0f ) );
                    throttle.normalTouchOffsets = new UIEdgeOffsets(20,30,5,7);
                    speedometer.pixelsFromBottomLeft( (int)( padding / scaleFactor / 2.0f ), (int)( padding / scaleFactor / 2.0f ) );

                    reverse.parentUIObject = brake;
                    reverse.pixelsFromBottom( -(int)( padding / scaleFactor * 3.0f ) );
                }
                break;
            
            // Brake and throttle go on opposite sides, throttle on the handedness side, with the
            // speedometer in the bottom corner on the throttle's side. At UI scale factor 1 both
            // sit 5 paddings from the edge instead of 2.
            case ControlLayout.Split:
                if (GameManager.handedness == Handedness.Left)
                {
                    if(UI.scaleFactor == 1)
                    {
                        brake.pixelsFromRight( -padding*5, padding );
                        throttle.pixelsFromLeft( -padding*5, padding );
                        reverse.parentUIObject = brake;
                        reverse.pixelsFromBottom( -(int)( padding / scaleFactor * 5.0f ) );
                    }
                    else
                    {
                        brake.pixelsFromRight( -padding*2, padding );
                        throttle.pixelsFromLeft( -padding*2, padding );
                        reverse.parentUIObject = brake;
                        reverse.pixelsFromBottom( -(int)( padding / scaleFactor * 3.0f ) );
                    }
                    speedometer.pixelsFromBottomLeft( (int)( padding / scaleFactor / 2.0f ), (int)( padding / scaleFactor / 2.0f ) );
                }
                else
                {
                    if(UI.scaleFactor == 1)
                    {
                        brake.pixelsFromLeft( -padding*5, padding );
                        throttle.pixelsFromRight( -padding*5, padding );
                        reverse.parentUIObject = brake;
                        reverse.pixelsFromBottom( -(int)( padding / scaleFactor * 5.0f ) );
                    }
                    else
                    {
                        brake.pixelsFromLeft( -padding*2, padding );
                        throttle.pixelsFromRight( -padding*2, padding );
                        reverse.parentUIObject = brake;
                        reverse.pixelsFromBottom( -(int)( padding / scaleFactor * 3.0f ) );
                    }
                    speedometer.pixelsFromBottomRight( (int)( padding / scaleFactor / 2.0f ), (int)( padding / scaleFactor / 2.0f ) );
                }
                break;

            // Both pedals go on the handedness side, offset by their sprite heights divided by
            // padding (a 200-pixel brake with padding 10 gives 40), with the speedometer in the
            // opposite bottom corner.
            case ControlLayout.Stacked:
                if (GameManager.handedness == Handedness.Left)
                {
                    brake.pixelsFromLeft( (int)( brake.height / padding * 2.0f ), padding );
                    throttle.pixelsFromLeft( -(int)( throttle.height / padding * 3.0f ), padding );
                    speedometer.pixelsFromBottomRight( (int)( padding / scaleFactor / 2.0f ), (int)( padding / scaleFactor / 2.0f ) );

                    reverse.parentUIObject = brake;
                    reverse.pixelsFromBottom( -(int)( padding * 2.0f ) );
                }
                else
                {
                    brake.pixelsFromRight( (int)( brake.height / padding * 2.0f ), padding );
                    throttle.pixelsFromRight( -(int)( throttle.height / padding * 3.0f ), padding );
                    speedometer.pixelsFromBottomLeft( (int)( padding / scaleFactor / 2.0f ), (int)( padding / scaleFactor / 2.0f ) );

                    reverse.parentUIObject = brake;
                    reverse.pixelsFromBottom( -(int)( padding * 2.0f ) );
                }
                break;
        }

        needle.parentUIObject = speedometer;
        needle.positionCenter();
    }

    /// <summary>
    /// Reads the gold, silver and bronze times for "Level" + levelNumber from the LevelsTimes asset
    /// into GameManager's shared fields, overwriting them on each call, then spawns a medal over
    /// the button if the saved time beats a threshold. The asset is loaded and parsed again for
    /// every course.
    /// </summary>
    void GetBestTimeForLevel(UIButton level, ref GameObject medal, int levelNumber)
    {
        TextAsset bindata = Resources.Load("LevelsTimes", typeof(TextAsset)) as TextAsset;
        string content = bindata.text;
        TinyXmlReader xml = new TinyXmlReader(content);

        string levelString = "Level" + levelNumber;

        while (xml.Read())
        {
            if (xml.tagName == levelString && xml.isOpeningTag)
            {
                while (xml.Read(levelString))
                {
                    if (xml.isOpeningTag && xml.tagName == "Gold")
                    {
                        GameManager.goldTime = int.Parse(xml.content);
                    }
                    else if (xml.isOpeningTag && xml.tagName == "Silver")
                    {
                        GameManager.silverTime = int.Parse(xml.content);
                    }
                    else if (xml.isOpeningTag && xml.tagName == "Bronze")
                    {
                        GameManager.bronzeTime = int.Parse(xml.content);
                    }
                }
            }
        }

        float time = 9999;

        // A saved time of 0 or less counts as not finished, so no medal is made and the medal
        // reference is left as it was.
        if (SaveManager.GetTime(levelNumber) > 0)
        {
            time = SaveManager.GetTime(levelNumber);
            int finalSize = (int)(level.width * 1.06f);

            Texture medalTexture = null;
            string medalTag = null;

            // Thresholds are checked from gold down with strict less-than: with 60, 75 and 90, a
            // time of 70 earns silver and a time of 90 or more earns nothing.
            if (time < GameManager.goldTime)
            {
                medalTexture = goldTex;
                medalTag = "gold";
            }
            else if (time < GameManager.silverTime)
            {
                medalTexture = silverTex;
                medalTag = "silver";
            }
            else if (time < GameManager.bronzeTime)
            {
                medalTexture = bronzeTex;
                medalTag = "bronze";
            }

            if (medalTag != null)
            {
                // Turns the button's UI position into a screen point. x moves right by about half
                // of 1.06 × the button width, y is the negated UI y plus that width, and depth is
                // 9 units past the GUI camera's near plane.
                Vector3 screenPoint = new Vector3(level.position.x + finalSize / 2.12f, -level.position.y + finalSize, guiCamera.nearClipPlane + 9);
                medal = Instantiate(medalPrefab, guiCamera.ScreenToWorldPoint(screenPoint), Quaternion.identity) as GameObject;
                medal.transform.rotation = Quaternion.Euler(0, 0, 90);
                medal.renderer.material.mainTexture = medalTexture;
                // The tag sets the spin speed in Update.
                medal.tag = medalTag;

                foreach (Transform child in medal.transform)
                {
                    child.gameObject.layer = 13;
                }
            }
        }
    }

    /// <summary>
    /// Maps a slider position to a spring value, e.g. 0.2 gives 500 + 1000 = 1500.
    /// </summary>
    float SetStiffnessValue(float original)
    {
        return minimumStiffness + original*maximumStiffnessSeed;
    }

    /// <summary>
    /// Inverse of SetStiffnessValue, e.g. 1500 gives 0.2; a value under 500 gives a negative
    /// position.
    /// </summary>
    float GetStiffnessValue(float original)
    {
        return (original-minimumStiffness ) / maximumStiffnessSeed;
    }

    /// <summary>
    /// Maps a slider position to a damper value, e.g. 0.5 gives 10 + 50 = 60.
    /// </summary>
    float SetDampeningValue(float original)
    {
        return minimumDampening + original*maximumDampeningSeed;
    }

    /// <summary>
    /// Inverse of SetDampeningValue, e.g. 60 gives 0.5.
    /// </summary>
    float GetDampeningValue(float original)
    {
        return (original-minimumDampening) / maximumDampeningSeed;
    }

    /// <summary>
    /// Runs a screen change. The fade is unhidden and the state method called, which hides the old
    /// screen now and schedules the new one for fadeDuration later. The fade then goes from clear
    /// to black over that time, back to clear, and is hidden again, about one second in all with
    /// fadeDuration 0.5.
    /// </summary>
    IEnumerator SwitchScreens(System.Action stateMethod)
    {
        fade.hidden = false;
        stateMethod.Invoke();
        fade.alphaFromTo( fadeDuration, 0.0f, 1.0f, Easing.Quartic.easeIn );
        yield return new WaitForSeconds(fadeDuration);
        fade.alphaFromTo( fadeDuration, 1.0f, 0.0f, Easing.Quartic.easeOut );
        yield return new WaitForSeconds(fadeDuration);
        fade.hidden = true;
    }

    /// <summary>
    /// Delays entering a screen by fadeDuration, so the new widgets appear while the fade is fully
    /// black.
    /// </summary>
    IEnumerator IEEnterState(System.Action<MenuState> stateMethod, MenuState stateToEnter)
    {
        yield return new WaitForSeconds(fadeDuration);
        stateMethod.Invoke(stateToEnter);
    }

    /// <summary>
    /// One frame after starting, finds and caches the ChildCamProjector camera, then turns it off
    /// for one frame and on again. A destroyed projector makes the cached field test false, so the
    /// next run looks it up again, and that object must exist by then.
    /// </summary>
    IEnumerator CycleShadow()
    {
        yield return 0;

        if (!shadowProjector)
        {
            GameObject parentOfShadow = GameObject.Find("ChildCamProjector");
            shadowProjector = parentOfShadow.GetComponent<Camera>();
        }

        shadowProjector.enabled = false;

        yield return 0;

        shadowProjector.enabled = true;
    }

    #endregion
}
