#nullable enable
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EyeSim.Robots;
using EyeSim.UI;

public class LCDCanvasTest : MonoBehaviour
{

    public static LCDCanvasTest Instance;
    private bool needsRender = false;

    [Header("LCD Panel")]
    [SerializeField] private GameObject lcdPanel;

    [Header("Menu sys.")]
    [SerializeField] private GameObject menuBar;

    [SerializeField] private Button[] menuButtons = new Button[4];

    [Header("Hardware settings")]
    [SerializeField] private RawImage pixelSurface;

    // ---------------------------------------------------------------
    // Multi-window spawning (per-robot)
    // ---------------------------------------------------------------
    [Header("Spawning")]
    [SerializeField] private GameObject lcdWindowPrefab;

    [SerializeField] private Transform lcdWindowContainer;

    [Tooltip("Space reserved at the top of the screen for the simulator's own menu bar, so top-corner windows don't spawn underneath it (their TitleBar would be covered and undraggable). Leave at 0 to measure the real menu bar at runtime.")]
    [SerializeField] private float topInset = 0f;

    private const float EDGE_MARGIN = 12f; // gap from screen edge to window's nearest edge
    private const float CASCADE_STEP = 34f; // px offset per stacked window
    private const float TITLEBAR_H = 18f; // matches LCDScreen.prefab TitleBar height

    // Lets a smaller window scale its menu down to fit instead of clipping it:
    // captured once at native size in Setup, then the menu buttons shrink
    // proportionally as the window shrinks.
    private Vector2[] menuBaseAnchoredPos;
    private Vector2[] menuBaseSize;
    private float[] menuBaseFontSize;
    private float menuBaseWidth;
    private static readonly Color BORDER_COLOR = Color.white;
    private const float BORDER_THICKNESS = 1f;

    // --- Per-robot multi-window state ---
    private int _slot = -1;
    private int _ownerId = 0;
    private Robot? _owner;
    private bool _forgetSizeOnClose;
    private bool _windowSizeApplied;

    private static readonly List<bool> _slotTaken = new List<bool>();
    private static readonly Dictionary<int, Vector2> _rememberedSizes = new Dictionary<int, Vector2>();

    // Parent rects of the simulator's top menu bar buttons.
    private static List<RectTransform> _topBars;
    private const float DEFAULT_TOP_INSET = 90f;
    private const float TOP_INSET_MARGIN = 4f; // small gap between the menu bar's bottom edge and the titlebar

    private LCDMinimiseButton _minimiseButton;
    private bool _hasMenu;

    public int OwnerId => _ownerId;
    public Robot? Owner => _owner;

    // Whether any of the 4 menu buttons is currently showing a label.
    public bool HasMenu => _hasMenu;

    /// <summary>
    /// The width is one more than the 480 logical pixels, and the height includes the border
    /// thickness: 481 x 321.
    /// </summary>
    private static Vector2 NativeSize => new Vector2(481f, 320f + BORDER_THICKNESS);

    // --- Rendering core ---
    private const int LOGICAL_W = 480;
    private const int LOGICAL_H = 320;
    private int W, H;
    private float scaleX, scaleY;
    private Texture2D? tex;
    private Color32[]? pixelBuffer;
    private int cursorX, cursorY;
    private bool currentFontBold = false;
    private LCDFontBase? currentFont;
    private const int StartX = 10;
    private const int StartY = 6;
    private Color32 black = new Color32(0, 0, 0, 255);
    private string currentFontName = "FIXED";
    private int currentFontSize = 13;
    private Color32 currentTextFg = new Color32(255, 255, 255, 255);
    private Color32 currentTextBg = new Color32(0, 0, 0, 255);

    private void Awake()
    {
        // Only the first instance claims Instance. AddComponent on spawned windows also runs
        // Awake, but they must not replace the scene LCD that holds the prefab and container.
        if (Instance == null) Instance = this;
        currentFont = LCDFontTable.Get(currentFontName, currentFontBold, currentFontSize);

        W = LOGICAL_W;
        H = LOGICAL_H;
        scaleX = 1f;
        scaleY = 1f;

        InitializeLCD();
    }

    public void Setup(GameObject panel, RawImage surface, GameObject? mBar, Button[] btns)
    {
        lcdPanel = panel;
        pixelSurface = surface;
        menuBar = mBar;
        menuButtons = btns;
        // RefreshMenuBar keeps the menu bar hidden while this window is minimised.
        _minimiseButton = panel.GetComponentInChildren<LCDMinimiseButton>();

        if (menuBar != null) menuBar.SetActive(false);
        if (menuButtons != null)
        {
            foreach (var btn in menuButtons)
            {
                if (btn != null) btn.gameObject.SetActive(false);
            }
        }
        _hasMenu = false;

        CaptureMenuLayout();
        InitializeLCD();
    }

    /// <summary>
    /// Reuses the lowest free index, so a closed window's corner is refilled before a new cascade
    /// step is added. The list grows but never shrinks.
    /// </summary>
    private static int TakeSlot()
    {
        for (int i = 0; i < _slotTaken.Count; i++)
        {
            if (!_slotTaken[i]) { _slotTaken[i] = true; return i; }
        }
        _slotTaken.Add(true);
        return _slotTaken.Count - 1;
    }

    private static void FreeSlot(int slot)
    {
        if (slot >= 0 && slot < _slotTaken.Count) _slotTaken[slot] = false;
    }

    private void OnDestroy()
    {
        // The slot must be released, or later windows keep cascading past it. The static highlight
        // must also not keep pointing at a destroyed window.
        FreeSlot(_slot);
        _slot = -1;
        if (_highlighted == this) _highlighted = null;
        if (tex != null) Object.Destroy(tex);
    }

    // Records the parent rect of a top menu bar button.
    internal static void TrackTopBar(Component? c)
    {
        // Only buttons whose parent is a RectTransform are kept, and duplicates are ignored
        // because several buttons share one bar.
        if (c == null || c.transform.parent is not RectTransform rt) return;
        if (!_topBars.Contains(rt)) _topBars.Add(rt);
    }

    // How tall to treat the top bar as being, when spawning windows. Prefers an explicit
    // Inspector value; otherwise measures the real bottom edge of the scene's menu bar.
    // Returned as an offset below the top of the container's rect.
    public static float ResolveTopInset(RectTransform? container)
    {
        if (Instance != null && Instance.topInset > 0f) return Instance.topInset;
        if (container == null) return DEFAULT_TOP_INSET;

        // Rescan when the list is missing, empty or holds destroyed bars.
        if (_topBars == null || _topBars.Count == 0 || _topBars.Exists(b => b == null))
            FindTopBars();

        if (_topBars.Count == 0) return DEFAULT_TOP_INSET;

        var corners = new Vector3[4];
        float bottomWorldY = float.MaxValue;
        foreach (var bar in _topBars)
        {
            if (bar == null || !bar.gameObject.activeInHierarchy) continue;
            bar.GetWorldCorners(corners);
            bottomWorldY = Mathf.Min(bottomWorldY, corners[0].y);
        }
        // Still MaxValue means every tracked bar was inactive or destroyed, so nothing was
        // measured.
        if (bottomWorldY == float.MaxValue) return DEFAULT_TOP_INSET;

        var localPoint = container.InverseTransformPoint(new Vector3(0f, bottomWorldY, 0f));
        float offsetBelowTop = container.rect.yMax - localPoint.y + TOP_INSET_MARGIN;

        // Implausible measurements fall back to the default.
        if (offsetBelowTop <= 0f || offsetBelowTop > 400f) return DEFAULT_TOP_INSET;
        return offsetBelowTop;
    }

    private static void FindTopBars()
    {
        // Starting a new list drops bars that have since been destroyed.
        _topBars = new List<RectTransform>();
        foreach (var b in Object.FindObjectsByType<MenuBarButton>(FindObjectsSortMode.None))
            TrackTopBar(b);
        foreach (var b in Object.FindObjectsByType<UndoButton>(FindObjectsSortMode.None))
            TrackTopBar(b);
        foreach (var b in Object.FindObjectsByType<RedoButton>(FindObjectsSortMode.None))
            TrackTopBar(b);
        foreach (var b in Object.FindObjectsByType<ResetCameraButton>(FindObjectsSortMode.None))
            TrackTopBar(b);
        foreach (var b in Object.FindObjectsByType<ShowConsoleButton>(FindObjectsSortMode.None))
            TrackTopBar(b);
        foreach (var b in Object.FindObjectsByType<FollowCameraButton>(FindObjectsSortMode.None))
            TrackTopBar(b);
    }

    // Adds a four-edge outline filling the target rect.
    private static GameObject CreateBorder(RectTransform target, Color color, float thickness)
    {
        var borderGo = new GameObject("Border", typeof(RectTransform));
        var borderRt = (RectTransform)borderGo.transform;
        borderRt.SetParent(target, false);
        borderRt.anchorMin = Vector2.zero;
        borderRt.anchorMax = Vector2.one;
        borderRt.offsetMin = Vector2.zero;
        borderRt.offsetMax = Vector2.zero;

        float half = thickness / 2f;
        // Each edge is centred on the rect's boundary, which moves it inward by half the thickness
        // so it stays inside the rect.
        AddBorderEdge(borderRt, "Top", new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(0f, thickness), new Vector2(0f, -half), color);
        AddBorderEdge(borderRt, "Bottom", new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, thickness), new Vector2(0f, half), color);
        AddBorderEdge(borderRt, "Left", new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(thickness, 0f), new Vector2(half, 0f), color);
        AddBorderEdge(borderRt, "Right", new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(thickness, 0f), new Vector2(-half, 0f), color);

        return borderGo;
    }

    private static void AddBorderEdge(RectTransform parent, string name, Vector2 anchorMin, Vector2 anchorMax, Vector2 size, Vector2 offset, Color color)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Image));
        var rt = (RectTransform)go.transform;
        rt.SetParent(parent, false);
        rt.anchorMin = anchorMin;
        rt.anchorMax = anchorMax;
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = size;
        rt.anchoredPosition = offset;

        var img = go.GetComponent<Image>();
        img.color = color;
        // The border lies on top of the window, so it must not swallow clicks.
        img.raycastTarget = false; // never interfere with pixel surface input or buttons
    }

    /// <summary>
    /// Returns a center-pivot position in the container's rect space. Slots cycle TL, TR, BL, BR,
    /// and every fourth slot cascades one step further into the same corner. Slot 5 is the second
    /// top-right window, moved 34 px left and 34 px down.
    /// </summary>
    private static Vector2 SlotPosition(int slot, RectTransform parent, Vector2 windowSize)
    {
        // Positions are in the container's own rect space.
        var pr = parent.rect;

        // Reserve a height at the top for the simulator's own menu bar (ResolveTopInset),
        // so top-corner windows don't spawn underneath it and keep their TitleBar reachable.
        float topInset = ResolveTopInset(parent);

        // 4 corners, cycling: TL, TR, BL, BR.
        int corner = slot % 4;
        int stepN = slot / 4;

        bool left = corner == 0 || corner == 2;
        bool top  = corner == 0 || corner == 1;

        // Horizontal: distance from the nearest left/right screen edge (parent.rect space).
        float halfW = windowSize.x / 2f;
        float halfH = windowSize.y / 2f;

        // On a 1920x1080 container with a 481x321 window, the left-corner x is -960 + 12 + 240.5 =
        // -707.5.
        float baseX = left
            ? -pr.width / 2f + EDGE_MARGIN + halfW
            :  pr.width / 2f - EDGE_MARGIN - halfW;

        // Top corners start below the reserved menu-bar height; bottom corners just above the bottom edge.
        float baseY = top
            ?  pr.height / 2f - EDGE_MARGIN - halfH - TITLEBAR_H - topInset
            : -pr.height / 2f + EDGE_MARGIN + halfH;

        // Cascade: each further window within a corner steps toward screen center.
        float offsetAmount = stepN * CASCADE_STEP;
        float x = baseX + (left ?  offsetAmount : -offsetAmount);
        float y = baseY + (top ? -offsetAmount :  offsetAmount);

        // Clamp to the container so nothing spawns partially off-screen.
        float maxX = pr.width / 2f - halfW;
        // The top limit repeats the titlebar and inset reservation, so the cascade can never push
        // a window back under the menu bar. The bottom limit only keeps the rect on screen.
        float maxY = pr.height / 2f - halfH - TITLEBAR_H - topInset;
        x = Mathf.Clamp(x, -maxX, maxX);
        y = Mathf.Clamp(y, -(pr.height / 2f - halfH), maxY);

        return new Vector2(x, y);
    }

    // Writes the window title into the TitleBar's text.
    public void SetTitle(string title)
    {
        var titleBar = transform.Find("TitleBar");
        if (titleBar == null) return;
        var titleLabel = titleBar.GetComponentInChildren<TextMeshProUGUI>();
        if (titleLabel != null) titleLabel.text = title;
    }

    public static LCDCanvasTest SpawnForRobot(Robot robot)
    {
        return SpawnForRobot(robot, robot != null ? robot.name : "Robot");
    }

    public static LCDCanvasTest SpawnForRobot(Robot robot, string robotName)
    {
        if (Instance == null || Instance.lcdWindowPrefab == null)
        {
            Debug.LogWarning("[LCDCanvasTest] lcdWindowPrefab not set on scene LCD — cannot spawn per-robot window.");
            return Instance!;
        }

        if (Instance.lcdWindowContainer == null)
        {
            Debug.LogError("[LCDCanvasTest] lcdWindowContainer not set — drag the non-scaled Canvas into the Spawning slot.");
            return Instance!;
        }
        // Make sure the container is active before spawning into it.
        if (!Instance.lcdWindowContainer.gameObject.activeSelf)
        {
            Instance.lcdWindowContainer.gameObject.SetActive(true);
        }

        // Stamp out a fresh window GameObject from the prefab, parented to the configured container
        var go = Object.Instantiate(Instance.lcdWindowPrefab, Instance.lcdWindowContainer);

        var rt = go.GetComponent<RectTransform>();
        var parentRt = Instance.lcdWindowContainer as RectTransform;
        var buttonsTransform = go.transform.Find("Buttons");
        if (rt != null)
        {
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = NativeSize;
        }

        // --- Collect the window's menu buttons and point their key senders at this robot ---
        var buttons = new UnityEngine.UI.Button[4];
        string[] btnNames = { "B1", "B2", "B3", "B4" };
        for (int i = 0; i < 4; i++)
        {
            var btnTransform = buttonsTransform != null ? buttonsTransform.Find(btnNames[i]) : null;
            if (btnTransform != null)
            {
                buttons[i] = btnTransform.GetComponent<UnityEngine.UI.Button>();
                var ks = btnTransform.GetComponent<KeyEventSender>();
                if (ks != null) ks.targetRobot = robot;
            }
        }

        // A stretched button row is re-anchored to the bottom edge with a fixed height,
        // so it keeps its place when the window is resized.
        if (buttonsTransform is RectTransform buttonsRt && !Mathf.Approximately(buttonsRt.anchorMin.y, buttonsRt.anchorMax.y))
        {
            // Converts the stretched row into a bottom-anchored row of fixed height. The height is
            // worked out from the native window height, so the row keeps the same place relative
            // to the bottom edge when the window is resized.
            float fixedHeight = NativeSize.y + buttonsRt.sizeDelta.y;
            float fixedTop = buttonsRt.anchoredPosition.y - fixedHeight / 2f + NativeSize.y / 2f;
            buttonsRt.anchorMin = new Vector2(0f, 0f);
            buttonsRt.anchorMax = new Vector2(1f, 0f);
            buttonsRt.pivot = new Vector2(0.5f, 0f);
            buttonsRt.sizeDelta = new Vector2(0f, fixedHeight);
            buttonsRt.anchoredPosition = new Vector2(0f, fixedTop);
        }

        var size = NativeSize;
        // Remembered sizes are keyed by the robot's instance ID and clamped to the current
        // min/native range before use.
        if (robot != null && _rememberedSizes.TryGetValue(robot.GetInstanceID(), out var savedSize))
        {
            // Restore this robot's last window size, kept within the allowed range.
            size.x = Mathf.Clamp(savedSize.x, MinWindowW, NativeSize.x);
            size.y = Mathf.Clamp(savedSize.y, MinWindowH, NativeSize.y);
        }
        if (rt != null) rt.sizeDelta = size;

        int slot = TakeSlot();
        if (rt != null && parentRt != null)
            rt.anchoredPosition = SlotPosition(slot, parentRt, size);

        var win = go.GetComponent<RawImage>();

        // White outlines around the whole window and around its titlebar.
        var borders = rt != null ? CreateBorder(rt, BORDER_COLOR, BORDER_THICKNESS) : null;

        var titleBarTransform = go.transform.Find("TitleBar");
        var titleBarRt = titleBarTransform as RectTransform;
        var titleBorder = titleBarRt != null ? CreateBorder(titleBarRt, BORDER_COLOR, BORDER_THICKNESS) : null;

        // Resize grip: bottom-right corner of the window; it resizes the window's root rect.
        var resizeHandleGo = new GameObject("ResizeGrip", typeof(RectTransform), typeof(Image), typeof(LCDResizeHandle));
        var resizeRt = (RectTransform)resizeHandleGo.transform;
        resizeRt.SetParent(go.transform, false);
        resizeRt.pivot = resizeRt.anchorMax = resizeRt.anchorMin = new Vector2(1f, 0f);
        resizeRt.sizeDelta = new Vector2(14f, 14f);
        resizeRt.anchoredPosition = Vector2.zero;
        var handle = resizeHandleGo.GetComponent<Image>();
        handle.color = new Color(1f, 1f, 1f, 0.35f);
        var resizeHandle = resizeHandleGo.GetComponent<LCDResizeHandle>();
        resizeHandle.Setup(rt, new Vector2(MinWindowW, MinWindowH), NativeSize);
        // Must stay the last sibling so it draws above, and takes input before, the pixel surface
        // and the borders added just above.
        resizeRt.SetAsLastSibling(); // above the pixel surface and borders — always grabbable

        // Minimise toggle: the grip and the window border are hidden along with the body.
        var minimise = go.GetComponentInChildren<LCDMinimiseButton>(true);
        if (minimise != null)
        {
            minimise.RegisterBodyObject(resizeHandleGo);
            if (borders != null)
            {
                minimise.RegisterBodyObject(borders);
            }
        }

        // The titlebar drags the whole window with the LCD window's own drag handler.
        if (titleBarTransform != null)
        {
            var oldDrag = titleBarTransform.GetComponent<DragPanel>();
            // The generic drag handler is removed first so two handlers don't both move the
            // window.
            if (oldDrag != null) Object.Destroy(oldDrag);
            titleBarTransform.gameObject.AddComponent<LCDDragPanel>().Setup(go.GetComponent<RectTransform>(), titleBarTransform.GetComponent<RectTransform>());
        }

        // --- The window's own LCD component, tied to its slot and owning robot ---
        var lcdComponent = go.AddComponent<LCDCanvasTest>();
        lcdComponent._slot = slot;
        lcdComponent._ownerId = robot != null ? robot.GetInstanceID() : 0;
        lcdComponent._owner = robot;
        // AddComponent has already run Awake before these fields are set. Start runs later, so it
        // sees this flag and leaves the spawn-time size alone.
        lcdComponent._windowSizeApplied = true; // size was set above
        lcdComponent.SetBorderGraphics(borders, titleBorder);
        if (robot != null && robot.IsHighlighted)
            lcdComponent.SetBorderColorImmediate(robot.HighlightColor, true);
        else
            lcdComponent.SetBorderColorImmediate(BORDER_COLOR, false);
        // Setup runs after the border and owner fields are set. It calls InitializeLCD again, so
        // the texture built in Awake is replaced by one bound to this window's RawImage.
        lcdComponent.Setup(go, win, buttonsTransform?.gameObject, buttons);

        // --- Robot name in the title bar ---
        lcdComponent.SetTitle(robotName);

        // --- The titlebar's Reset button forgets the remembered size and stops the robot. ---
        if (titleBarTransform != null && robot != null)
        {
            var resetButtonTransform = titleBarTransform.Find("Title/Button");
            var resetButton = resetButtonTransform?.GetComponent<UnityEngine.UI.Button>();
            if (resetButton != null)
            {
                // The robot is captured in a local so the listener holds this window's robot.
                var ownerRobot = robot;
                resetButton.onClick.AddListener(() =>
                {
                    lcdComponent.ForgetRememberedSize();
                    ownerRobot.StopRobot(true);
                });
            }
        }

        return lcdComponent;
    }

    private void Start()
    {
        if (!_windowSizeApplied && pixelSurface != null)
        {
            // Only a window whose size was not set at spawn resets its pixel surface to native size.
            pixelSurface.rectTransform.sizeDelta = NativeSize;
        }
        RefreshViewport();
        LayoutMenuButtons();
    }

    /// <summary>
    /// Unity calls this on every size change, including during a live resize drag. The viewport,
    /// the menu layout and the remembered size all follow each step.
    /// </summary>
    private void OnRectTransformDimensionsChange()
    {
        RefreshViewport();
        LayoutMenuButtons();
        RememberSize();
    }

    // Saves this window's current size (live, as it's resized) keyed by its owning
    // robot - see _rememberedSizes. The next spawn for the same robot reads it back in
    // SpawnForRobot. Skipped once ForgetRememberedSize has flagged this instance.
    private void RememberSize()
    {
        // An owner ID of 0 means no robot, so there is no key to save under.
        if (_ownerId == 0 || _forgetSizeOnClose)
            return;
        if (transform is not RectTransform rt)
            return;
        var size = rt.rect.size;
        if (size.x <= 0f || size.y <= 0f)
            return; // not laid out yet
        _rememberedSizes[_ownerId] = size;
    }

    private void SetBorderGraphics(params GameObject?[] borders)
    {
        var list = new List<Graphic>();
        foreach (var b in borders)
        {
            if (b != null) list.AddRange(b.GetComponentsInChildren<Graphic>(true));
        }
        _borderGraphics = list.ToArray();
    }

    // --- Window border highlight ---

    private Coroutine? _borderFlash;
    private Graphic[]? _borderGraphics;
    private static LCDCanvasTest? _highlighted;

    public static LCDCanvasTest? HighlightedWindow => _highlighted;

    // Highlights only `lcd` (or nothing when it is null); the previously highlighted
    // window fades back to the default border color.
    public static void HighlightOnly(LCDCanvasTest? lcd, Color color)
    {
        if (_highlighted != null && _highlighted != lcd)
            _highlighted.AnimateBorderTo(BORDER_COLOR);
        _highlighted = lcd;
        if (lcd != null)
            lcd.AnimateBorderTo(color);
    }

    public static void ClearHighlight() => HighlightOnly(null, BORDER_COLOR);

    // Sets the border color at once, cancelling any running fade; optionally makes this
    // the highlighted window.
    public void SetBorderColorImmediate(Color color, bool becomeHighlighted)
    {
        if (_borderFlash != null) { StopCoroutine(_borderFlash); _borderFlash = null; }
        SetBorderColor(color);
        if (!becomeHighlighted)
            return;
        if (_highlighted != null && _highlighted != this)
            _highlighted.AnimateBorderTo(BORDER_COLOR);
        _highlighted = this;
    }

    public void AnimateBorderTo(Color target)
    {
        // Windows with no border graphics, such as the scene LCD, never start a fade.
        if (_borderGraphics == null || _borderGraphics.Length == 0)
            return;
        // A new fade replaces one already running.
        if (_borderFlash != null) StopCoroutine(_borderFlash);
        _borderFlash = StartCoroutine(AnimateBorderRoutine(target));
    }

    /// <summary>
    /// Starts from the first graphic's current color, so a fade that interrupts another continues
    /// smoothly. Unscaled time keeps the fade running while the simulation is paused.
    /// </summary>
    private IEnumerator AnimateBorderRoutine(Color target)
    {
        var from = _borderGraphics[0] != null ? _borderGraphics[0].color : BORDER_COLOR;
        const float duration = 0.3f;
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            SetBorderColor(Color.Lerp(from, target, Mathf.SmoothStep(0f, 1f, t / duration)));
            yield return null;
        }
        // The final set guarantees the exact target color, because the loop can end short of t =
        // duration.
        SetBorderColor(target);
        _borderFlash = null;
    }

    private void SetBorderColor(Color c)
    {
        foreach (var g in _borderGraphics!)
        {
            if (g != null) g.color = c;
        }
    }

    // Called by the window's Reset button: drops the owning robot's remembered size and
    // stops saving new ones, so the next window for that robot opens at NativeSize.
    public void ForgetRememberedSize()
    {
        _forgetSizeOnClose = true;
        if (_ownerId != 0)
            _rememberedSizes.Remove(_ownerId);
    }

    // --- Pixel Surface UV math ---

    private void RefreshViewport()
    {
        // The UV rect shrinks with the window. At a width of 240.5, viewportWidth is 0.5. The y
        // origin of 1 - height keeps the top rows in view and clips the bottom.
        if (pixelSurface == null) return;

        Vector2 rectSize = pixelSurface.rectTransform.rect.size;
        if (rectSize.x <= 0f || rectSize.y <= 0f) return;

        // Show only the in-view portion of a window that's shrunk below its native size.
        float viewportWidth = Mathf.Clamp01(rectSize.x / NativeSize.x);
        float viewportHeight = Mathf.Clamp01(rectSize.y / NativeSize.y);

        // Keep the top-left part of the image visible; the right and bottom are clipped.
        pixelSurface.uvRect = new Rect(
            0f,
            1f - viewportHeight,
            viewportWidth,
            viewportHeight);
    }

    // Minimum a window may be resized to.
    private const float MinWindowW = 200f;
    private const float MinWindowH = 140f;

    // Records the menu buttons' layout at native size; called from Setup.
    private void CaptureMenuLayout()
    {
        menuBaseWidth = NativeSize.x;
        if (menuButtons == null) return;

        menuBaseAnchoredPos = new Vector2[menuButtons.Length];
        menuBaseSize = new Vector2[menuButtons.Length];
        menuBaseFontSize = new float[menuButtons.Length];
        for (int i = 0; i < menuButtons.Length; i++)
        {
            if (menuButtons[i] == null) continue;
            if (menuButtons[i].transform is RectTransform rt)
            {
                menuBaseAnchoredPos[i] = rt.anchoredPosition;
                menuBaseSize[i] = rt.rect.size;
            }
            var txt = menuButtons[i].GetComponentInChildren<TextMeshProUGUI>(true);
            if (txt != null) menuBaseFontSize[i] = txt.fontSize;
        }
    }

    // Scales the menu buttons with the window's width so their labels stay legible
    // rather than clipping like the rest of the window's content does.
    private void LayoutMenuButtons()
    {
        if (menuButtons == null || menuBaseAnchoredPos == null || menuBaseWidth <= 0f || transform is not RectTransform winRt)
            return;

        float current = winRt.rect.width;
        if (current <= 0f) return;

        // A window 240.5 px wide gives a scale of 0.5, which halves each button's x position and
        // width. Fonts never drop below 6.
        float scale = current / menuBaseWidth;
        // Index arrays from CaptureMenuLayout have the same length as menuButtons. A slot left
        // null at capture stays zero, and the font check skips zero.
        for (int i = 0; i < menuButtons.Length && i < 4; i++)
        {
            if (menuButtons[i] == null) continue;
            if (menuButtons[i].transform is RectTransform rt)
            {
                // Y left untouched - the menu row's vertical position/height doesn't depend on width.
                rt.anchoredPosition = new Vector2(menuBaseAnchoredPos[i].x * scale, menuBaseAnchoredPos[i].y);
                rt.sizeDelta = new Vector2(menuBaseSize[i].x * scale, menuBaseSize[i].y);
            }
            if (menuBaseFontSize != null && i < menuBaseFontSize.Length && menuBaseFontSize[i] > 0f)
            {
                var label = menuButtons[i].GetComponentInChildren<TextMeshProUGUI>(true);
                if (label != null)
                    label.fontSize = Mathf.Max(6f, menuBaseFontSize[i] * scale);
            }
        }
    }

    // --- PIXEL ENGINE LOGIC ---
    // Called from Awake and again from Setup, once a window has its own RawImage.

    private void InitializeLCD()
    {
        if (tex != null) Object.Destroy(tex);
        tex = new Texture2D(W, H, TextureFormat.RGBA32, false);
        tex.filterMode = FilterMode.Point;
        tex.wrapMode = TextureWrapMode.Clamp;

        pixelBuffer = new Color32[W * H];
        for (int i = 0; i < pixelBuffer.Length; i++) pixelBuffer[i] = black;
        cursorX = StartX;
        cursorY = StartY;

        if (pixelSurface)
        {
            pixelSurface.texture = tex;
            pixelSurface.color = Color.white;
        }

        Render();
    }

    /// <summary>
    /// Texture2D rows run bottom-up, so y is flipped to make row 0 the top of the screen. With
    /// 480x320, (0,0) maps to 319*480 = 153120 and (479,319) maps to 479. Out-of-range coordinates
    /// return -1, which callers treat as "draw nothing".
    /// </summary>
    private int GetIndex(int x, int y) =>
        (x < 0 || x >= W || y < 0 || y >= H) ? -1 : ((H - 1 - y) * W + x);

    /// <summary>
    /// Reads 0xRRGGBB and ignores the top byte. 0xFF8000 gives (255,128,0) and is always fully
    /// opaque.
    /// </summary>
    private Color32 IntToColor(int rgb) => new Color32(
        (byte)((rgb >> 16) & 0xFF),
        (byte)((rgb >> 8) & 0xFF),
        (byte)(rgb & 0xFF),
        255);

    // Pixel-perfect primitives mapped to buffer
    private void SetPixelDirect(int x, int y, Color32 col)
    {
        int idx = GetIndex(x, y);
        if (idx != -1) pixelBuffer![idx] = col;
    }

    private void SetLogicalPixel(int lx, int ly, Color32 col)
    {
        // Maps one logical pixel to a block of device pixels. At scale 1 the block is exactly
        // (lx,ly). At scale 2, lx=3 covers x 6..7. The Max keeps at least one pixel when the scale
        // is below 1.
        int startX = Mathf.RoundToInt(lx * scaleX);
        int startY = Mathf.RoundToInt(ly * scaleY);
        int endX = Mathf.Max(startX, Mathf.RoundToInt((lx + 1) * scaleX) - 1);
        int endY = Mathf.Max(startY, Mathf.RoundToInt((ly + 1) * scaleY) - 1);
        for (int y = startY; y <= endY; y++)
            for (int x = startX; x <= endX; x++)
                SetPixelDirect(x, y, col);
    }

    // --- Logical to pixel coordinate scaling ---
    private int SX(int lx) => Mathf.RoundToInt(lx * scaleX);
    private int SY(int ly) => Mathf.RoundToInt(ly * scaleY);

    // Ensures the LCD panel is revealed when a drawing command is called.
    private void EnsureVisible()
    {
        if (lcdPanel != null && !lcdPanel.activeSelf)
            lcdPanel.SetActive(true);
    }

    /// <summary>
    /// Flags that the display buffers were modified and marks the Texture2D for repaint.
    /// </summary>
    public void Render()
    {
        needsRender = true;
    }

    /// <summary>
    /// The buffer is uploaded at most once per frame, however many draw calls flagged it.
    /// </summary>
    private void Update()
    {
        if (needsRender)
        {
            tex!.SetPixels32(pixelBuffer);
            tex.Apply(false, false);
            needsRender = false;
        }
    }

    public void DrawImageRGB(int startX, int startY, int imgWidth, int imgHeight, byte[] rgbData)
    {
        EnsureVisible();
        int byteIndex = 0;
        for (int row = 0; row < imgHeight; row++)
        {
            for (int col = 0; col < imgWidth; col++)
            {
                int currX = startX + col;
                int currY = startY + row;

                // Data is packed RGB, 3 bytes per pixel, row by row. When it runs short, the index
                // still advances, so the remaining pixels are left unchanged rather than shifted.
                if (byteIndex + 2 < rgbData.Length)
                {
                    byte r = rgbData[byteIndex++];
                    byte g = rgbData[byteIndex++];
                    byte b = rgbData[byteIndex++];
                    SetLogicalPixel(currX, currY, new Color32(r, g, b, 255));
                }
                else
                {
                    byteIndex += 3;
                }
            }
        }
        Render();
    }

    public void Clear(bool isBlack = true)
    {
        EnsureVisible();
        // Passing false clears to alpha 0, so the surface becomes see-through instead of black.
        Color32 c = isBlack ? black : new Color32(0, 0, 0, 0);
        for (int i = 0; i < pixelBuffer!.Length; i++) pixelBuffer[i] = c;
        cursorX = StartX;
        cursorY = StartY;
        Render();
    }

    public void SetPixel(int x, int y, int rgb)
    {
        EnsureVisible();
        Color32 col = IntToColor(rgb);
        SetLogicalPixel(x, y, col);
        Render();
    }

    public void SetFontSize(int size)
    {
        currentFontSize = size;
        currentFont = LCDFontTable.Get(currentFontName, currentFontBold, currentFontSize);
    }

    public void SetFontName(string name)
    {
        currentFontName = name.ToUpper();
        currentFont = LCDFontTable.Get(currentFontName, currentFontBold, currentFontSize);
    }

    public void SetFontBold(bool bold)
    {
        currentFontBold = bold;
        currentFont = LCDFontTable.Get(currentFontName, currentFontBold, currentFontSize);
    }

    public void SetCursor(int row, int col)
    {
        // Row and column are in character cells of the current font, measured from the (10, 6)
        // text origin.
        cursorX = StartX + (col * currentFont!.Width);
        cursorY = StartY + (row * currentFont.LineHeight);
    }

    // Text renders solid cells: each glyph-bitmap 0 pixel paints the background color,
    // not transparency.
    public void SetTextColor(int fgRgb, int bgRgb)
    {
        currentTextFg = IntToColor(fgRgb);
        currentTextBg = IntToColor(bgRgb);
    }

    public void Print(string text)
    {
        EnsureVisible();
        if (string.IsNullOrEmpty(text)) return;
        // CRLF is collapsed first so it counts as one line break, then any lone CR becomes a break
        // too.
        text = text.Replace("\r\n", "\n").Replace('\r', '\n');

        foreach (char c in text)
        {
            if (c == '\n') { cursorY += currentFont!.LineHeight; cursorX = StartX; continue; }
            DrawChar(cursorX, cursorY, c);
            cursorX += currentFont!.GetAdvance(c);
            // Wraps when the next full cell would pass the 480-pixel logical width. Only X is
            // checked, so text can run off the bottom.
            if (cursorX + currentFont.Width > LOGICAL_W) { cursorX = StartX; cursorY += currentFont.LineHeight; }
        }
        Render();
    }

    private void DrawChar(int startX, int startY, char c)
    {
        byte[] glyph = currentFont!.GetGlyph(c);
        int w = currentFont.Width, h = currentFont.Height;
        int advance = currentFont.GetAdvance(c);

        int rowBytes = (w + 7) / 8;
        int rowBits = rowBytes * 8;

        for (int y = 0; y < h; y++)
        {
            int rowWord = 0;
            int byteStart = (y * rowBytes);
            for (int i = 0; i < rowBytes; i++)
            {
                // Each glyph row is packed MSB-first and padded to whole bytes. A 6-pixel-wide
                // font gives rowBytes 1 and rowBits 8, so pixel x is bit 7-x. rowWord is an int,
                // so only the last four bytes of a row survive the shifts.
                rowWord = (rowWord << 8) | glyph[byteStart + i];
            }

            // Columns from the glyph width up to the advance paint background, so proportional
            // gaps are filled solid rather than left showing old pixels.
            for (int x = 0; x < advance; x++)
            {
                bool isInk = (x < w) && (((rowWord >> (rowBits - 1 - x)) & 1) == 1);
                Color32 cellColor = isInk ? currentTextFg : currentTextBg;
                SetLogicalPixel(startX + x, startY + y, cellColor);
            }
        }
    }

    public void DrawRect(int x1, int y1, int x2, int y2, int rgb, bool fill)
    {
        EnsureVisible();
        Color32 col = IntToColor(rgb);
        // Corners are normalised, so either corner order draws the same rectangle. Both edges are
        // inclusive.
        int lx = Mathf.Min(x1, x2), rx = Mathf.Max(x1, x2);
        int ty = Mathf.Min(y1, y2), by = Mathf.Max(y1, y2);
        int sx1 = SX(lx), sx2 = SX(rx), sy1 = SY(ty), sy2 = SY(by);

        if (fill)
            for (int y = sy1; y <= sy2; y++)
                for (int x = sx1; x <= sx2; x++)
                    SetPixelDirect(x, y, col);
        else
        {
            for (int x = sx1; x <= sx2; x++) { SetPixelDirect(x, sy1, col); SetPixelDirect(x, sy2, col); }
            for (int y = sy1; y <= sy2; y++) { SetPixelDirect(sx1, y, col); SetPixelDirect(sx2, y, col); }
        }
        Render();
    }

    public void DrawLine(int x0, int y0, int x1, int y1, int rgb)
    {
        EnsureVisible();
        Color32 col = IntToColor(rgb);
        int sx0 = SX(x0), sy0 = SY(y0), sx1 = SX(x1), sy1 = SY(y1);

        // The y difference is kept negative so one error term covers all eight octants. Both
        // endpoints are drawn.
        int dx = Mathf.Abs(sx1 - sx0), sx = sx0 < sx1 ? 1 : -1;
        int dy = -Mathf.Abs(sy1 - sy0), sy = sy0 < sy1 ? 1 : -1;
        int err = dx + dy;

        while (true)
        {
            SetPixelDirect(sx0, sy0, col);
            if (sx0 == sx1 && sy0 == sy1) break;
            int e2 = 2 * err;
            if (e2 >= dy) { err += dy; sx0 += sx; }
            if (e2 <= dx) { err += dx; sy0 += sy; }
        }
        Render();
    }

    public void DrawCircle(int xc, int yc, int r, int rgb, bool fill)
    {
        EnsureVisible();
        Color32 col = IntToColor(rgb);
        // The radius is scaled by scaleX only.
        int cxpx = SX(xc), cypx = SY(yc), rpx = Mathf.RoundToInt(r * scaleX);
        int x = 0, y = rpx, d = 3 - 2 * rpx;

        while (y >= x)
        {
            if (fill)
            {
                // A fill draws horizontal spans for each pair of mirrored octants instead of
                // single points.
                for (int i = cxpx - x; i <= cxpx + x; i++) { SetPixelDirect(i, cypx + y, col); SetPixelDirect(i, cypx - y, col); }
                for (int i = cxpx - y; i <= cxpx + y; i++) { SetPixelDirect(i, cypx + x, col); SetPixelDirect(i, cypx - x, col); }
            }
            else
            {
                SetPixelDirect(cxpx + x, cypx + y, col); SetPixelDirect(cxpx - x, cypx + y, col);
                SetPixelDirect(cxpx + x, cypx - y, col); SetPixelDirect(cxpx - x, cypx - y, col);
                SetPixelDirect(cxpx + y, cypx + x, col); SetPixelDirect(cxpx - y, cypx + x, col);
                SetPixelDirect(cxpx + y, cypx - x, col); SetPixelDirect(cxpx - y, cypx - x, col);
            }
            x++;
            if (d > 0) { y--; d = d + 4 * (x - y) + 10; }
            else { d = d + 4 * x + 6; }
        }
        Render();
    }

    public void SetMenu(string? l1, string? l2, string? l3, string? l4)
    {
        EnsureVisible();
        // Null labels become empty, so they hide their button below.
        string[] labels = { l1 ?? "", l2 ?? "", l3 ?? "", l4 ?? "" };
        for (int i = 0; i < 4 && i < menuButtons!.Length; i++)
        {
            var btn = menuButtons[i];
            if (btn == null) continue;

            var btnLabel = btn.GetComponentInChildren<TextMeshProUGUI>(true);
            if (btnLabel != null)
            {
                btnLabel.text = labels[i];
            }

            // Only buttons with a label are shown.
            btn.gameObject.SetActive(!string.IsNullOrEmpty(labels[i]));

            var bgImg = btn.GetComponent<UnityEngine.UI.Image>();
            // SetMenu always resets to grey and black. Custom colors come only from SetMenuI.
            if (bgImg != null) bgImg.color = new Color32(200, 200, 200, 255);
            if (btnLabel != null) 
            {
                btnLabel.color = new Color32(0, 0, 0, 255);
            }
        }

        RefreshMenuBar();
    }

    // Sets one menu button's label and colors; position 4 maps to the last button.
    // A blank label hides that button, matching SetMenu() above.
    public void SetMenuI(int pos, string? label, int fgRgb, int bgRgb)
    {
        EnsureVisible();
        // Positions 3 and 4 both reach the last button. Anything else out of range is ignored.
        int idx = pos == 4 ? 3 : pos;
        if (idx < 0 || idx >= menuButtons!.Length) return;

        var btn = menuButtons[idx];
        if (btn == null) return;

        var btnLabel = btn.GetComponentInChildren<TextMeshProUGUI>(true);
        if (btnLabel != null)
        {
            btnLabel.text = label ?? "";
            btnLabel.color = IntToColor(fgRgb);
        }

        var bgImg = btn.GetComponent<UnityEngine.UI.Image>();
        if (bgImg != null) bgImg.color = IntToColor(bgRgb);

        btn.gameObject.SetActive(!string.IsNullOrEmpty(label));
        RefreshMenuBar();
    }

    private void RefreshMenuBar()
    {
        // The menu bar shows only when at least one menu button is active and the
        // window is not minimised.
        _hasMenu = false;
        if (menuButtons != null)
        {
            foreach (var btn in menuButtons)
            {
                if (btn != null && btn.gameObject.activeSelf) { _hasMenu = true; break; }
            }
        }
        bool minimised = _minimiseButton != null && _minimiseButton.IsMinimised;
        if (menuBar != null) menuBar.SetActive(_hasMenu && !minimised);
    }
}
