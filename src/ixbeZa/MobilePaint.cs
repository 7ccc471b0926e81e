/*
 * Paints into a CPU-side RGBA byte buffer that backs the canvas texture on this object's mesh, and
 * Update uploads that buffer whenever a handler has flagged a change. Mouse or touch positions are
 * raycast against the canvas collider and turned into texel coordinates. They are then dispatched
 * on drawMode to circle, custom-brush, pattern or flood-fill routines, and Bresenham line walkers
 * stamp along gaps wider than brushSize. The buffers pixels, undoPixels (one snapshot per press),
 * lockMaskPixels (flags from an area fill that gate brush writes), maskPixels and clearPixels
 * share one layout of texWidth by texHeight texels at four bytes each. InitializeEverything must
 * run before any drawing: it sizes the texture, allocates these buffers, and reads the brush last
 * because the cached edge clamps depend on the canvas size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace ixbeZa {


public class MobilePaint : MonoBehaviour {
    private const float BASE_WIDTH = 800f;
    /// <summary>
    /// Reference screen height: InitializeEverything multiplies canvasSizeAdjust by Screen.height
    /// divided by this, so on a 960-pixel-tall screen the adjustment is doubled.
    /// </summary>
    private const float BASE_HEIGHT = 480f;
    /// <summary>
    /// Picks what DrawCustomBrush2 writes under each brush texel: the clear color, the paint color,
    /// the brush's own texels or the tiled pattern texels.
    /// </summary>
    public BrushProperties brushMode = BrushProperties.Default;
    /// <summary>
    /// Read by ReadCurrentCustomBrush and handed to ResizeCustomBrush, which maps it to a scale
    /// factor between one eighth and eight times the source brush size.
    /// </summary>
    public CustomBrushSizes brushSizeModifier = CustomBrushSizes.Default;
    public float stickerRotation = 0.0f;
    public float stickerScale = 1.0f;
    /// <summary>
    /// StickerPaint compares the angle between startVector and the current two-finger vector
    /// against this value; Vector2.Angle returns degrees, so this is a threshold in degrees.
    /// </summary>
    public float minimalRotation = 1.0f;
    public float minimalScaling = 0.2f;
    public float minimalGestureWidth = 0.5f;
    public Vector2 previousStickerPosition = new Vector2(-1f, -1f);
    /// <summary>
    /// Awake overwrites both input flags (mouse off, touch on) before InitializeEverything, so
    /// inspector values for these two fields do not survive startup.
    /// </summary>
    public bool enableMouse = true;
    public bool enableTouch = false;
    /// <summary>
    /// When true, InitializeEverything replaces this object's mesh with a quad covering the camera
    /// view and adds a MeshCollider so raycasts report texture coordinates.
    /// </summary>
    public bool createCanvasMesh = true;
    /// <summary>
    /// Every raycast in MousePaint and TouchPaint is filtered by this mask, so the canvas object
    /// must sit on an included layer or no input reaches it.
    /// </summary>
    public LayerMask paintLayerMask;
    /// <summary>
    /// When set, two successive samples more than brushSize texels apart are joined by a line of
    /// stamps so fast strokes do not break into dots.
    /// </summary>
    public bool connectBrushStokes = true;
    /// <summary>
    /// Read only by DrawSticker, which then also writes neighbouring texels around each rotated
    /// brush texel.
    /// </summary>
    public bool doInterpolation = false;
    /// <summary>
    /// When set, each press first runs an area fill that marks a region in lockMaskPixels; the
    /// brush routines then check that flag before changing a texel.
    /// </summary>
    public bool useLockArea = false;
    /// <summary>
    /// Makes the flood and lock fills compare colors in maskPixels (the mask image) instead of in
    /// the painted pixels.
    /// </summary>
    public bool useMaskLayerOnly = false;
    /// <summary>
    /// Makes the fills accept a neighbour whose channels are each within paintThreshold of the
    /// target rather than exactly equal.
    /// </summary>
    public bool useThreshold = false;
    /// <summary>
    /// Same length and four-byte stride as pixels, but only the first byte of each texel is
    /// written, as 0 or 1; brush code reads it at the same index p as pixels. Each fill that uses
    /// it allocates a fresh array, which also clears all flags.
    /// </summary>
    byte[] lockMaskPixels;
    public FilterMode filterMode = FilterMode.Point; // Point for non-blurry, bilinear for blurry

    /// <summary>
    /// If set and the material accepts a mask, the mask texture's size becomes the canvas size and
    /// its pixels are copied into maskPixels.
    /// </summary>
    public bool useMaskImage = false;
    public Texture2D maskTex;

    /// <summary>
    /// Reference vector that StickerPaint measures the two-finger angle and rotation direction
    /// against.
    /// </summary>
    private Vector2 startVector = new Vector2(0f, 0f);

    /// <summary>
    /// ResizeCustomBrush and DrawSticker copy customBrushes[selectedBrush] and read it with
    /// GetPixel, so the selected entry must exist and be readable.
    /// </summary>
    public Texture2D[] customBrushes; // bilinear filtermode needed for scaled brushes
    public int selectedBrush;
    /// <summary>
    /// Resized brush as RGBA bytes, rows in GetPixel order from y = 0 upward, customBrushWidth *
    /// customBrushHeight * 4 long; a zero alpha byte marks a texel the brush does not cover.
    /// </summary>
    byte[] customBrushBytes;
    int customBrushWidth;
    int customBrushHeight;
    /// <summary>
    /// Half the brush width, used to centre the stamp on both axes, so a non-square brush is
    /// centred vertically by its width too.
    /// </summary>
    int customBrushWidthHalf;
    /// <summary>
    /// Clamp positions for stamps that would run past the right or top edge, recomputed whenever
    /// the brush bytes are rebuilt by ResizeCustomBrush or DrawSticker.
    /// </summary>
    int texWidthMinusCustomBrushWidth;
    int texHeightMinusCustomBrushHeight;

    /// <summary>
    /// Source textures for patterns; ReadCurrentCustomPattern copies
    /// customPatterns[selectedPattern] into patternBrushBytes.
    /// </summary>
    public Texture2D[] customPatterns;
    [HideInInspector]
    public byte[] patternBrushBytes; //same color
    public int customPatternWidth;
    public int customPatternHeight;
    public int selectedPattern;
    /// <summary>
    /// Single-level undo: pixels are copied here at the start of each press and in ClearImage, and
    /// DoUndo copies them back; sticker code also uses it as the image to restore before redrawing.
    /// </summary>
    byte[] undoPixels;
    // undo can be extended to multiple level.. currently 1 (easy popcorn)
    public bool undoEnabled = false;
    /// <summary>
    /// Object toggled by HideUI and ShowUI; those return early unless useNewUI is true.
    /// </summary>
    public GameObject userInterface;

    /// <summary>
    /// Canvas image in RGBA32 order, four bytes per texel, rows from texture row 0 upward, matching
    /// what LoadRawTextureData expects for an RGBA32 texture without mipmaps. Texel (10, 2) on an
    /// 800-wide canvas starts at byte (800 * 2 + 10) * 4 = 6440.
    /// </summary>
    public byte[] pixels; // current image to draw on

    /// <summary>
    /// Mask image bytes in the same layout as pixels; only the mask-only fill variants read it.
    /// </summary>
    byte[] maskPixels;
    byte[] clearPixels; // contains the pixels from clearing image
    // current brush color32   
    public Color32 paintColor = new Color32(0xff, 0, 0, 0xff);
    /// <summary>
    /// The canvas texture is the screen size times this plus canvasSizeAdjust, and GetScreenshot
    /// divides the canvas size by it to get the capture size.
    /// </summary>
    public float resolutionScaler = 1.0f;
    /// <summary>
    /// Radius in texels for DrawCircle and DrawPatternCircle, the distance beyond which samples are
    /// joined by a line, and, halved, the stamp spacing along those lines.
    /// </summary>
    public int brushSize = 24;
    public int brushSizeMin = 1;
    public int brushSizeMax = 64;
    /// <summary>
    /// When true, circle and brush stamps blend toward the new color with Mathf.Lerp; when false,
    /// they overwrite the texel.
    /// </summary>
    public bool useAdditiveColors = true;
    /// <summary>
    /// Scales the blend factor: with paintColor.a 255 and strength 0.5, a channel at 255 painted
    /// toward 0 becomes Lerp(255, 0, 0.5) = 127.5, truncated to 127 by the byte cast.
    /// </summary>
    public float brushAlphaStrength = 0.5f;
    public DrawMode drawMode = DrawMode.CustomBrush;
    /// <summary>
    /// Largest per-channel difference, inclusive, that CompareThreshold still treats as a match.
    /// </summary>
    public byte paintThreshold = 128;
    /// <summary>
    /// When false, the fills return at once if the seed texel counts as black under their check.
    /// </summary>
    public bool canDrawOnBlack = true;

    /// <summary>
    /// Offset in screen pixels, added to the texture size and to the quad corners, after
    /// InitializeEverything scales it by screen height over BASE_HEIGHT; at a 480-pixel height the
    /// default trims 32 from the width.
    /// </summary>
    public Vector2 canvasSizeAdjust = new Vector2(-32, 0);
    /// <summary>
    /// Material property that receives the canvas texture; if it already holds a texture, that
    /// image is adopted as the clearing image and its size becomes the canvas size.
    /// </summary>
    public string targetTexture = "_MainTex";
    public Color32 clearColor = new Color32(255, 255, 255, 255);
    public bool useCustomBrushes = true;
    /// <summary>
    /// When true, the brush's own alpha drives the blend; when false, paintColor.a drives it and
    /// brushMode chooses the source color.
    /// </summary>
    public bool useCustomBrushAlpha = true;
    /// <summary>
    /// If set, a press hides the UI and the release shows it again; this only has effect when
    /// useNewUI is true.
    /// </summary>
    public bool hideUIWhilePainting = true;
    private bool isUIVisible = true;
    /// <summary>
    /// Extra factor on the screen-height ratio; InitializeEverything declares a local of the same
    /// name, so it reads this field through this.
    /// </summary>
    private float scaleAdjust = 1f;

    /// <summary>
    /// GPU-side copy of pixels, filled by LoadRawTextureData; texWidth and texHeight fix the layout
    /// every byte buffer uses.
    /// </summary>
    private Texture2D tex;
    private int texWidth;
    private int texHeight;
   
    /// <summary>
    /// Last touch read in TouchPaint, kept as a field rather than a local.
    /// </summary>
    public Touch touch;
    private Camera cam;
    private RaycastHit hit;
    /// <summary>
    /// Set when a raycast misses the canvas, so the next hit resets the previous position and no
    /// connecting line is drawn across the gap.
    /// </summary>
    private bool wentOutside;
    /// <summary>
    /// Records that a touch began, so the release branch runs once when the touch count returns to
    /// zero.
    /// </summary>
    private bool fingerDown;
    /// <summary>
    /// Chosen in InitializeEverything when the material already had a target texture; ClearImage
    /// then restores clearPixels instead of filling with clearColor.
    /// </summary>
    private bool usingClearingImage;
    /// <summary>
    /// Current and previous mouse sample in texel units (texture coordinate times canvas size).
    /// </summary>
    public Vector2 pixelUV;
    public Vector2 pixelUVOld;
    /// <summary>
    /// Per-finger current and previous samples, indexed directly by touch.fingerId;
    /// InitializeEverything sizes both to 20.
    /// </summary>
    public Vector2[] pixelUVs;
    public Vector2[] pixelUVOlds;
    [HideInInspector]
    public bool textureNeedsUpdate;

    // new UI stuff
    EventSystem eventSystem;
    /// <summary>
    /// Forced false in Awake when no EventSystem is found, which keeps the pointer-over-UI checks
    /// from dereferencing a missing eventSystem and turns HideUI and ShowUI into no-ops.
    /// </summary>
    public bool useNewUI;

    void Awake()
    {
        // Finds the event system by object name; if the object or its component is missing,
        // UI-aware input is switched off.
        GameObject eventSystemObj = GameObject.Find("EventSystem"); // cache this
        if (eventSystemObj != null)
        {
            eventSystem = eventSystemObj.GetComponent<EventSystem>();
            if (eventSystem == null) useNewUI = false;
        }
        else useNewUI = false;

        // Input mode is fixed here regardless of inspector settings; Update still runs MousePaint
        // whenever drawMode is Sticker.
        enableMouse = false;
        enableTouch = true;
        InitializeEverything();
    }

    public void InitializeEverything()
    {
        // With both inputs on, a mouse release and a touch release would each toggle the UI.
        if (enableMouse && enableTouch) Debug.LogWarning("You have enabled both Mouse & Touch, that can cause problems. Also UI hiding won't work..");

        float scaleAdjust = 1f / BASE_HEIGHT;
        // Example: Screen.height 960 gives 960 / 480 * 1 = 2, so a canvasSizeAdjust of (-32, 0)
        // becomes (-64, 0). The field is scaled in place, so each further call to
        // InitializeEverything multiplies it again.
        float heightAdjustmentRatio = Screen.height * scaleAdjust * this.scaleAdjust;

        canvasSizeAdjust *= heightAdjustmentRatio;
        
        // Indexed by fingerId, which TouchPaint uses without a range check.
        pixelUVs = new Vector2[20];
        pixelUVOlds = new Vector2[20];

        if (createCanvasMesh)
        {
            // Runs after canvasSizeAdjust is scaled, because the quad corners use the scaled
            // offset.
            CreateFullScreenQuad();
        }
        else if (connectBrushStokes)
        {
            Debug.LogWarning("Custom mesh used, but connectBrushStokes is enabled, it can cause problems on the mesh borders wrapping");
        }
        if( createCanvasMesh==false)
        {
                // Without a MeshCollider the raycasts cannot return texture coordinates.
                if (GetComponent<MeshCollider>() == null)
                {
                    Debug.LogError("MeshCollider is missing, won't be able to raycast to canvas object");
                }
                if (GetComponent<MeshFilter>() == null || GetComponent<MeshFilter>().sharedMesh == null)
                {
                    Debug.LogWarning("Mesh or MeshFilter is missing, won't be able to see the canvas object");
                }
        }
        
        if (useMaskImage)
        {
            if (maskTex == null)
            {
                Debug.LogWarning("maskImage is not assigned. Setting 'useMaskImage' to false");
                useMaskImage = false;
            }
            else
            {
                // Materials whose names start with these prefixes turn off both mask flags and
                // drop maskTex.
                if (GetComponent<Renderer>().material.name.StartsWith("CanvasWithAlpha") || GetComponent<Renderer>().material.name.StartsWith("CanvasDefault"))
                {
                    Debug.LogWarning("CanvasWithAlpha and CanvasDefault materials do not support using MaskImage (layer). Disabling 'useMaskImage'");
                    Debug.LogWarning("CanvasWithAlpha and CanvasDefault materials do not support using MaskImage (layer). Disabling 'useMaskLayerOnly'");
                    useMaskLayerOnly = false;
                    useMaskImage = false;
                    maskTex = null;
                }
                else
                {
                    // The canvas takes the mask's dimensions so that maskPixels and pixels share
                    // one index for each texel.
                    texWidth = maskTex.width;
                    texHeight = maskTex.height;
                    GetComponent<Renderer>().material.SetTexture("_MaskTex", maskTex);
                }
            }
        }
        else
        { // use resolution scaler
            // Example: a 1280x720 screen with scaler 1 and adjust (-48, 0) (the default scaled by
            // 720 / 480) gives a 1232x720 canvas; the int cast truncates any fraction.
            texWidth = (int)(Screen.width * resolutionScaler + canvasSizeAdjust.x);
            texHeight = (int)(Screen.height * resolutionScaler + canvasSizeAdjust.y);
        }


        // allow to use existing clearing image...
        if (!this.GetComponent<Renderer>().material.HasProperty(targetTexture))
        {
            // Only logs; execution continues and the texture calls below still run against this
            // property name.
            Debug.LogError("Fatal error: Current shader doesn't have a property: '" + targetTexture + "'");
        }
        // No existing texture on the property: a fresh RGBA32 texture with no mipmaps is made at
        // the size chosen above.
        if (GetComponent<Renderer>().material.GetTexture(targetTexture) == null)
        {
            // no clearing image material found, create new
            tex = new Texture2D(texWidth, texHeight, TextureFormat.RGBA32, false);
            GetComponent<Renderer>().material.SetTexture(targetTexture, tex);
            pixels = new byte[texWidth * texHeight * 4];
        }
        else
        {
            // An existing texture overrides any size set from the mask or the screen. tex must
            // exist before ReadClearingImage, which writes into it, and the material is repointed
            // only afterwards, because ReadClearingImage reads the original texture from the
            // material.
            usingClearingImage = true;
            texWidth = GetComponent<Renderer>().material.GetTexture(targetTexture).width;
            texHeight = GetComponent<Renderer>().material.GetTexture(targetTexture).height;
            pixels = new byte[texWidth * texHeight * 4];
            tex = new Texture2D(texWidth, texHeight, TextureFormat.RGBA32, false);
            ReadClearingImage();
            GetComponent<Renderer>().material.SetTexture(targetTexture, tex);
        }
        // Fills pixels from clearColor or from clearPixels and uploads them; undoPixels is still
        // null here, so this clear takes no snapshot.
        ClearImage();

        // Point filtering keeps texels sharp when the canvas is magnified, and clamping stops edge
        // texels wrapping to the opposite side.
        tex.filterMode = filterMode;
        tex.wrapMode = TextureWrapMode.Clamp;

        // Expects maskTex to hold at least texWidth * texHeight pixels.
        if (useMaskImage) ReadMaskImage();
        if (undoEnabled)
        {
            // The first undo snapshot is the freshly cleared canvas.
            undoPixels = new byte[texWidth * texHeight * 4];
            System.Array.Copy(pixels, undoPixels, pixels.Length);
        }
        if (useLockArea)
        {
            lockMaskPixels = new byte[texWidth * texHeight * 4];
        }

        // Patterns are read before the brush; the brush read is last because ResizeCustomBrush
        // caches clamp values from texWidth and texHeight.
        if (customPatterns != null && customPatterns.Length > 0) ReadCurrentCustomPattern();
        ReadCurrentCustomBrush();
    }

    public void InitializeMask()
    {
        // Rebuilds the canvas from the texture currently on the material's target property,
        // replacing tex and pixels and discarding the drawing; maskPixels, undoPixels and
        // lockMaskPixels are not reallocated here.
        texWidth = GetComponent<Renderer>().material.GetTexture(targetTexture).width;
        texHeight = GetComponent<Renderer>().material.GetTexture(targetTexture).height;
        pixels = new byte[texWidth * texHeight * 4];
        tex = new Texture2D(texWidth, texHeight, TextureFormat.RGBA32, false);
        ReadClearingImage();
        GetComponent<Renderer>().material.SetTexture(targetTexture, tex);
        ClearImage();
    }

    /// <summary>
    /// Runs mouse and touch handling first and uploads last, so every change made this frame
    /// reaches the GPU in the same frame.
    /// </summary>
    void Update()
    {
        // No touch support, just mouse drawing
        if (enableMouse || drawMode == DrawMode.Sticker)
        {
            MousePaint();
        }

        // MOBILE: Touch support
        if (enableTouch)
        {
            TouchPaint();
        }

        UpdateTexture();
    }

    void DrawPattern(Vector2 currentPixel)
    {
        // When both tutorial objects on GameScript are active, the first pattern stamp hides them
        // and stores TutorialClickWatched = 1 in PlayerPrefs, saved at once.
        if (GameScript.Instance.tutorialClick.activeSelf && GameScript.Instance.tutorialClickPart[3].activeSelf)
        {
            GameScript.Instance.tutorialClickPart[3].SetActive(false);
            GameScript.Instance.tutorialClick.SetActive(false);
            PlayerPrefs.SetInt("TutorialClickWatched", 1);
            PlayerPrefs.Save();
        }

        // The stamp centre is shifted by fixed texel offsets chosen from GameScript's current
        // action values. For example, category 0, type 2, model 0, color 1 stamps at (x - 80, y +
        // 30); any other combination stamps at the sample itself.
        if (GameScript.Instance.currentActionCategory == 0 && GameScript.Instance.currentActionType == 2 && GameScript.Instance.currentActionModel == 0 && GameScript.Instance.currentActionColor == 1)
        {
            DrawPatternCircle((int)currentPixel.x - 80, (int)currentPixel.y + 30);
        }
        else if (GameScript.Instance.currentActionCategory == 0 && GameScript.Instance.currentActionType == 2 && GameScript.Instance.currentActionModel == 0 && GameScript.Instance.currentActionColor == 0)
        {
            DrawPatternCircle((int)currentPixel.x - 50, (int)currentPixel.y + 50);
        }
        else if (GameScript.Instance.currentActionCategory == 0 && GameScript.Instance.currentActionType == 0 && GameScript.Instance.currentActionModel == 0 && GameScript.Instance.currentActionColor == 1)
        {
            DrawPatternCircle((int)currentPixel.x - 50, (int)currentPixel.y - 50);
        }
        else
            DrawPatternCircle((int)currentPixel.x, (int)currentPixel.y);
    }

    /// <summary>
    /// Per frame, the phases run in this order: press (snapshot undo, build lock mask), held
    /// (raycast, convert, stamp), press again (reset previous sample), gap joining, then release
    /// (show UI, notify GameScript). Several phases return early on a raycast miss, which skips the
    /// rest of the frame.
    /// </summary>
    void MousePaint()
    {
        // Checked before the UI test, so the undo key works even while the pointer is over UI.
        if (Input.GetKeyDown("u")) DoUndo();

        // Returning here also skips the release branch, so a button released over UI leaves the
        // hidden UI hidden until a later release.
        if (useNewUI && eventSystem.IsPointerOverGameObject()) return;

        // OnMousedown
        if (Input.GetMouseButtonDown(0))
        {
            if (hideUIWhilePainting && isUIVisible) HideUI();

            // Uses GameScript's current action values to hide GameScript's UI during the stroke;
            // the release branch shows it again and calls AddXP.
            if ((eventSystem == null || eventSystem.currentSelectedGameObject == null) && GameScript.Instance.currentActionCategory == 1 && GameScript.Instance.currentActionType == 0)
            {
                GameScript.Instance.ShowHideUI(false);
            }

            // The snapshot is taken before this press's first stamp, so DoUndo reverts the whole
            // stroke.
            if (undoEnabled) System.Array.Copy(pixels, undoPixels, pixels.Length);
            // for linux we need to use pass what method to use, else calling variable will return null => error
            if (useLockArea)
            {
                // The lock region is seeded at the pressed texel; on a miss the method returns, so
                // nothing is drawn this frame.
                if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, paintLayerMask)) return;
                CreateAreaLockMask((int)(hit.textureCoord.x * texWidth), (int)(hit.textureCoord.y * texHeight));
            }
        }


        // MOUSE: OnMouseButtonHeld
        if (Input.GetMouseButton(0))
        {
            // A miss sets wentOutside and returns, skipping stamping, gap joining and release
            // handling for this frame.
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, paintLayerMask))
            {
                wentOutside = true;
                return;
            }
            pixelUVOld = pixelUV;
            // textureCoord runs from 0 to 1 across the quad; on an 800x480 canvas, (0.5, 0.25)
            // becomes texel (400, 120).
            pixelUV = hit.textureCoord;
            pixelUV.x *= texWidth;
            pixelUV.y *= texHeight;
            // After re-entering the canvas, the previous sample is moved to the entry point so no
            // line is drawn across the part outside.
            if (wentOutside) { pixelUVOld = pixelUV; wentOutside = false; }

            switch (drawMode)
            {
                case DrawMode.Default:
                    DrawCircle((int)pixelUV.x, (int)pixelUV.y);
                    break;
                case DrawMode.Pattern:
                    DrawPattern(pixelUV);
                  break;

                case DrawMode.CustomBrush:
                    DrawCustomBrush2((int)pixelUV.x, (int)pixelUV.y);
                    break;

                case DrawMode.FloodFill:
                    // Holding the button still does not refill each frame; a fill runs only when
                    // the sample has moved.
                    if (pixelUVOld == pixelUV) break;
                    if (useThreshold)
                        if (useMaskLayerOnly) FloodFillMaskOnlyWithThreshold((int)pixelUV.x, (int)pixelUV.y); else FloodFillWithTreshold((int)pixelUV.x, (int)pixelUV.y);
                    else if (useMaskLayerOnly) FloodFillMaskOnly((int)pixelUV.x, (int)pixelUV.y); else FloodFill((int)pixelUV.x, (int)pixelUV.y);
                    break;
            }

            textureNeedsUpdate = true;
        }


        // On the press frame the previous sample is reset to the new point, so the gap check below
        // does not join this stroke to where the last one ended.
        if (Input.GetMouseButtonDown(0))
        {
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, paintLayerMask)) return;
            pixelUVOld = pixelUV;
        }
        // Example: brushSize 24 and a 30-texel jump between frames draws a line; FloodFill and
        // Sticker have no case, so only the flag is affected for them.
        if (connectBrushStokes && Vector2.Distance(pixelUV, pixelUVOld) > brushSize)
        {
            switch (drawMode)
            {
                case DrawMode.Default:
                    DrawLine(pixelUVOld, pixelUV);
                    break;

                case DrawMode.CustomBrush:
                    DrawLineWithBrush(pixelUVOld, pixelUV);
                    break;

                case DrawMode.Pattern:
                    DrawLineWithPattern(pixelUVOld, pixelUV);
                    break;
            }

            pixelUVOld = pixelUV;
            textureNeedsUpdate = true;
        }

        // Release restores the UI and, for the same GameScript action state as on press, shows
        // GameScript's UI and calls AddXP.
        if (Input.GetMouseButtonUp(0))
        {
            if (hideUIWhilePainting && !isUIVisible) ShowUI();
            if ((eventSystem == null || eventSystem.currentSelectedGameObject == null) && GameScript.Instance.currentActionCategory == 1 && GameScript.Instance.currentActionType == 0)
            {
                GameScript.Instance.ShowHideUI(true);
                GameScript.Instance.AddXP();
            }
        }
    }

    // ================= Touch Stuff =================
    
    void StickerPaint() {
        // TOUCH: OnMouseButtonRelease
        if (Input.touchCount == 1)
        {
        }
        // Two-finger gesture measurement: the change in finger distance and the angle of the
        // finger vector against startVector, with the cross product sign giving the turn
        // direction.
        if (Input.touchCount >= 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
            // Positive when the fingers close: 200 texels apart last frame and 150 now gives 50.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;


            Vector2 v4 = Input.GetTouch(1).position - Input.GetTouch(0).position;

            //v3 is your parameter that returns the angle between 2 vectors.
            float v3 = Vector2.Angle(startVector, v4);
            // The Vector2 arguments become Vector3 with z = 0, so only the z of the cross product
            // is non-zero and its sign is the turn direction.
            Vector3 cross = Vector3.Cross(startVector, v4);
            if (v3 > minimalRotation)
            {
                if (cross.z > 0)
                {

                } //one way
                else if (cross.z < 0)
                {
                    
                } //reverse
            }

            

        }
    }

    void TouchPaint()
    {
        // TouchesHeld
        for (int i = 0; i < Input.touchCount; i++)
        {
            // First pass: if any touch is over UI, the whole method returns, including the release
            // branch at the end.
            touch = Input.GetTouch(i);

            if (useNewUI && eventSystem.IsPointerOverGameObject(touch.fingerId)) return;
        }
        for (int i = 0; i < Input.touchCount; i++)
        {
            touch = Input.GetTouch(i);

            // remember last uv coordinates for every touch point
            if(touch.phase == TouchPhase.Began)
            {
                // Marks that a touch started, so the release block at the end runs once all
                // fingers lift.
                fingerDown = true;
                // only hide when started clicking

                if (hideUIWhilePainting && isUIVisible) HideUI();

                if ((eventSystem == null || eventSystem.currentSelectedGameObject == null) && GameScript.Instance.currentActionCategory == 1 && GameScript.Instance.currentActionType == 0)
                {
                    GameScript.Instance.ShowHideUI(false);
                }


                // Every new finger retakes the snapshot, so with two fingers down DoUndo only
                // reverts to the state when the second began.
                if (undoEnabled) System.Array.Copy(pixels, undoPixels, pixels.Length);
                if (useLockArea)
                {
                    // A miss returns from the whole method, so the remaining touches are not
                    // processed this frame.
                    if (!Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, Mathf.Infinity, paintLayerMask))
                    {
                        wentOutside = true;
                        return;
                    }

                    // The seed point is stored in this finger's slot before the lock fill, so the
                    // stamping block below sees the same texel.
                    pixelUVs[touch.fingerId] = hit.textureCoord;
                    pixelUVs[touch.fingerId].x *= texWidth;
                    pixelUVs[touch.fingerId].y *= texHeight;
                    if (wentOutside)
                    {
                        pixelUVOlds[touch.fingerId] = pixelUVs[touch.fingerId];
                        wentOutside = false;
                    }

                    CreateAreaLockMask((int)pixelUVs[touch.fingerId].x, (int)pixelUVs[touch.fingerId].y);
                }
            }

            // Began and Moved both stamp; a Stationary finger does not repaint its spot each
            // frame.
            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Began)
            {
                if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y)), out hit, Mathf.Infinity, paintLayerMask))
                {
                    // Shifts this finger's current sample into its previous slot before reading
                    // the new hit.
                    pixelUVOlds[touch.fingerId] = pixelUVs[touch.fingerId];
                    pixelUVs[touch.fingerId] = hit.textureCoord;
                    pixelUVs[touch.fingerId].x *= texWidth;
                    pixelUVs[touch.fingerId].y *= texHeight;

                    switch (drawMode)
                    {
                        case DrawMode.Default:
                            DrawCircle((int)pixelUVs[touch.fingerId].x, (int)pixelUVs[touch.fingerId].y);
                            break;

                        case DrawMode.CustomBrush:
                            DrawCustomBrush2((int)pixelUVs[touch.fingerId].x, (int)pixelUVs[touch.fingerId].y);
                            break;

                        case DrawMode.Pattern:
                            DrawPattern(pixelUVs[touch.fingerId]);
                            break;

                        case DrawMode.FloodFill:
                            // Unlike the mouse path, there is no same-position guard, so every
                            // Moved frame on the canvas starts a new fill.
                            if (useThreshold)
                                if (useMaskLayerOnly) FloodFillMaskOnlyWithThreshold((int)pixelUVs[touch.fingerId].x, (int)pixelUVs[touch.fingerId].y); else FloodFillWithTreshold((int)pixelUVs[touch.fingerId].x, (int)pixelUVs[touch.fingerId].y);
                            else if (useMaskLayerOnly) FloodFillMaskOnly((int)pixelUVs[touch.fingerId].x, (int)pixelUVs[touch.fingerId].y); else FloodFill((int)pixelUVs[touch.fingerId].x, (int)pixelUVs[touch.fingerId].y);
                            break;
                    }

                    textureNeedsUpdate = true;
                }
            }

            if (touch.phase == TouchPhase.Began)
            {
                // On the first frame of a touch, the previous sample is set to the new point, so a
                // fingerId slot reused from an earlier touch is not joined by a line.
                pixelUVOlds[touch.fingerId] = pixelUVs[touch.fingerId];
            }

            // Same gap rule as the mouse: a line is drawn only when this finger moved more than
            // brushSize texels since its last sample.
            if (connectBrushStokes && Vector2.Distance(pixelUVs[touch.fingerId], pixelUVOlds[touch.fingerId]) > brushSize)
            {
                switch (drawMode)
                {
                    case DrawMode.Default:
                        DrawLine(pixelUVOlds[touch.fingerId], pixelUVs[touch.fingerId]);
                        break;

                    case DrawMode.CustomBrush:
                        DrawLineWithBrush(pixelUVOlds[touch.fingerId], pixelUVs[touch.fingerId]);
                        break;

                    case DrawMode.Pattern:
                        DrawLineWithPattern(pixelUVOlds[touch.fingerId], pixelUVs[touch.fingerId]);
                        break;
                }
                textureNeedsUpdate = true;
                pixelUVOlds[touch.fingerId] = pixelUVs[touch.fingerId];
            }
        }

        // OnMouseButtonRelease
        if (Input.touchCount == 0 && fingerDown)
        {
            fingerDown = false;
            if (hideUIWhilePainting && !isUIVisible) ShowUI();
            if ((eventSystem == null || eventSystem.currentSelectedGameObject == null) && GameScript.Instance.currentActionCategory == 1 && GameScript.Instance.currentActionType == 0)
            {
                GameScript.Instance.ShowHideUI(true);
                GameScript.Instance.AddXP();
            }
        }
    }


    // ==================== UI HANDLING ======================

    public void HideUI()
    {
        // Without the new UI system the visibility flag stays unchanged, so the press and release
        // checks keep calling these methods as no-ops.
        if (!useNewUI) return;
        isUIVisible = false;
        userInterface.SetActive(isUIVisible);
    }

    public void ShowUI()
    {
        if (!useNewUI) return;
        isUIVisible = true;
        userInterface.SetActive(isUIVisible);
    }


    // ==============================================================

    void UpdateTexture()
    {
        // The flag is cleared before uploading. LoadRawTextureData needs pixels to be exactly
        // texWidth * texHeight * 4 bytes for this RGBA32, mipmap-free texture, and Apply(false)
        // skips mipmap generation.
        if (textureNeedsUpdate)
        {
            textureNeedsUpdate = false;
            tex.LoadRawTextureData(pixels);
            tex.Apply(false);
        }
    }

    /// <summary>
    /// Picks one of four area fills from the threshold and mask-only flags; each allocates a new
    /// lockMaskPixels and flags the region connected to (x, y) without painting it.
    /// </summary>
    void CreateAreaLockMask(int x, int y)
    {

        if (useThreshold)
            if (useMaskLayerOnly)
                LockAreaFillWithThresholdMaskOnly(x, y);
            else
                LockMaskFillWithThreshold(x, y);
        else if (useMaskLayerOnly)
            LockAreaFillMaskOnly(x, y);
        else
            LockAreaFill(x, y);
    }

    public void DrawCircle(int x, int y)
    {
        // Walks the square of side 2 * brushSize centred on (x, y) and keeps offsets strictly
        // inside the radius. With brushSize 24 that is 48 * 48 = 2304 iterations; offset (17, 17)
        // gives 578, which is not below 576, so it is skipped.
        int p = 0;
        int brushSizeSquare = brushSize * brushSize;
        int squareArea = brushSizeSquare << 2;
        int doubleBrushSize = brushSize << 1;


        for (int pixel = 0; pixel < squareArea; pixel++)
        {
            // Index to offset: pixel 0 gives (-24, -24), pixel 47 gives (23, -24) and pixel 48
            // gives (-24, -23), so offsets run from -brushSize to brushSize - 1 on each axis.
            int xoffset = pixel % doubleBrushSize - brushSize;
            int yoffset = pixel / doubleBrushSize - brushSize;
            // make sure we are within circle area
            if ((xoffset * xoffset) + (yoffset * yoffset) < brushSizeSquare)
            {
                // stay inside image boundaries, because texture  will wrap automatically
                if (x + xoffset < 0 || y + yoffset < 0 || x + xoffset >= texWidth || y + yoffset >= texHeight)
                {
                    continue; // outside image bounds, skip
                }

                // get pixel array position from screen coordinates
                p = (texWidth * (y + yoffset) + x + xoffset) * 4;

                if (useAdditiveColors)
                {
                    // With the lock active, only texels flagged 1 by the last area fill change;
                    // the flag is read at byte p, the same index as the texel's red byte.
                    if (!useLockArea || (useLockArea && lockMaskPixels[p] == 1))
                    {
                        // All four channels, alpha included, move toward the paint color by
                        // (paintColor.a / 255) * brushAlphaStrength; the byte cast truncates
                        // toward zero.
                        pixels[p] = (byte)Mathf.Lerp(pixels[p], paintColor.r, (paintColor.a / 255f) * brushAlphaStrength);
                        pixels[p + 1] = (byte)Mathf.Lerp(pixels[p + 1], paintColor.g, (paintColor.a / 255f) * brushAlphaStrength);
                        pixels[p + 2] = (byte)Mathf.Lerp(pixels[p + 2], paintColor.b, (paintColor.a / 255f) * brushAlphaStrength);
                        pixels[p + 3] = (byte)Mathf.Lerp(pixels[p + 3], paintColor.a, ((paintColor.a) / 255f) * brushAlphaStrength);
                    }
                }
                else
                { // normal opaque drawing
                    if (!useLockArea || (useLockArea && lockMaskPixels[p] == 1))
                    {
                        pixels[p] = paintColor.r;
                        pixels[p + 1] = paintColor.g;
                        pixels[p + 2] = paintColor.b;
                        pixels[p + 3] = paintColor.a;
                    }
                }
            }
        }
    }

    public void DrawPatternCircle(int x, int y)
    {
        // Uses the same circle walk as DrawCircle, but reads patternBrushBytes at the canvas byte
        // index p, as if the pattern had the canvas width, so patternBrushBytes must be at least
        // as long as pixels for every texel the circle reaches.
        Debug.Log("DrawPatternCircle");

        int p = 0;
        int brushSizeSquare = brushSize * brushSize;
        int squareArea = brushSizeSquare << 2;
        int doubleBrushSize = brushSize << 1;


        for (int pixel = 0; pixel < squareArea; pixel++)
        {
            int xoffset = pixel % doubleBrushSize - brushSize;
            int yoffset = pixel / doubleBrushSize - brushSize;
            // make sure we are within circle area
            if ((xoffset * xoffset) + (yoffset * yoffset) < brushSizeSquare)
            {
                // stay inside image boundaries, because texture  will wrap automatically
                if (x + xoffset < 0 || y + yoffset < 0 || x + xoffset >= texWidth || y + yoffset >= texHeight)
                {
                    continue; // outside image bounds, skip
                }

                // get pixel array position from screen coordinates
                p = (texWidth * (y + yoffset) + x + xoffset) * 4;

                if (!useAdditiveColors)
                { // normal opaque drawing
                    if (!useLockArea || (useLockArea && lockMaskPixels[p] == 1))
                    {
                        pixels[p] = patternBrushBytes[p];
                        pixels[p + 1] = patternBrushBytes[p + 1];
                        pixels[p + 2] = patternBrushBytes[p + 2];
                        pixels[p + 3] = patternBrushBytes[p + 3];
                    }
                }
            }
        }
    }

    void DrawCustomBrush(int px, int py)
    {
        Debug.Log("DrawCustomBrush");
        // Places the brush's lower-left corner half a brush width left of and below the sample;
        // both axes use the width's half.
        int cx = px - customBrushWidthHalf;
        int cy = py - customBrushWidthHalf;

        // Clamping keeps the stamp wholly on the canvas: with texWidth 800, brush width 64 and px
        // 790, cx = 758, and 758 + 64 >= 800, so cx becomes 736. Vertically the lowest start row
        // is 1.
        if (cx < 0) { cx = 0;  } else if (cx + customBrushWidth >= texWidth) { cx = texWidthMinusCustomBrushWidth; }
        if (cy < 1) { cy = 1; } else if (cy + customBrushHeight >= texHeight) { cy = texHeightMinusCustomBrushHeight; }

        // Byte offset of the first canvas texel under the brush's first row.
        int p = (texWidth * (cy) + cx) * 4;
        int b = 0;

        for (var i = 0; i < customBrushHeight; i++)
        {
            for (var j = 0; j < customBrushWidth; j++)
            {
                b = (customBrushWidth * i + j) * 4;
                // Brush texels with zero alpha are skipped, which gives the stamp its shape.
                if (customBrushBytes[b + 3] > 0)
                {
                    if (useCustomBrushAlpha)
                    {
                        if (useAdditiveColors)
                        {
                            if (useLockArea)
                            {
                                if (lockMaskPixels[p] == 1)
                                {
                                    // Blend weight comes from the brush texel's own alpha, times
                                    // brushAlphaStrength.
                                    pixels[p] = (byte)Mathf.Lerp(pixels[p], customBrushBytes[b], (customBrushBytes[b + 3] / 255f) * brushAlphaStrength);
                                    pixels[p + 1] = (byte)Mathf.Lerp(pixels[p + 1], customBrushBytes[b + 1], (customBrushBytes[b + 3] / 255f) * brushAlphaStrength);
                                    pixels[p + 2] = (byte)Mathf.Lerp(pixels[p + 2], customBrushBytes[b + 2], (customBrushBytes[b + 3] / 255f) * brushAlphaStrength);
                                    pixels[p + 3] = (byte)Mathf.Lerp(pixels[p + 3], customBrushBytes[b + 3], (customBrushBytes[b + 3] / 255f) * brushAlphaStrength);
                                }
                            }
                        }
                        else
                        {
                            if (useLockArea && lockMaskPixels[p] == 1)
                            {
                                pixels[p] = customBrushBytes[b];
                                pixels[p + 1] = customBrushBytes[b + 1];
                                pixels[p + 2] = customBrushBytes[b + 2];
                                pixels[p + 3] = customBrushBytes[b + 3];
                            }
                        }
                    }
                    else // override custom brush alpha with current chosen alpha (works only with grayscale/white/black brush)
                    {
                        if (useAdditiveColors)
                        {
                            if (useLockArea)
                            {
                                if (lockMaskPixels[p] == 1)
                                {
                                    // Blend weight comes from paintColor.a instead of the brush
                                    // alpha, while the color still comes from the brush texel.
                                    pixels[p] = (byte)Mathf.Lerp(pixels[p], customBrushBytes[b], (paintColor.a / 255f) * brushAlphaStrength);
                                    pixels[p + 1] = (byte)Mathf.Lerp(pixels[p + 1], customBrushBytes[b + 1], (paintColor.a / 255f) * brushAlphaStrength);
                                    pixels[p + 2] = (byte)Mathf.Lerp(pixels[p + 2], customBrushBytes[b + 2], (paintColor.a / 255f) * brushAlphaStrength);
                                    pixels[p + 3] = (byte)Mathf.Lerp(pixels[p + 3], customBrushBytes[b + 3], (paintColor.a / 255f) * brushAlphaStrength);
                                }
                            }
                        }
                        else
                        { // additive colors not used
                            if (useLockArea && lockMaskPixels[p] == 1)
                            {
                                // The pattern is tiled in canvas coordinates: Mathf.Repeat wraps
                                // the texel position into the pattern, so with a 32-wide pattern,
                                // column 70 reads pattern column 6. The outer Repeat keeps the
                                // byte index inside the array.
                                float y = Mathf.Repeat((py + i), customPatternHeight);
                                float x = Mathf.Repeat((px + j), customPatternWidth);
                                int v = (int)Mathf.Repeat(((customPatternWidth * y) + x) * 4, patternBrushBytes.Length);

                                pixels[p] = patternBrushBytes[v];
                                pixels[p + 1] = patternBrushBytes[v + 1];
                                pixels[p + 2] = patternBrushBytes[v + 2];
                                pixels[p + 3] = patternBrushBytes[v + 3];
                            }
                        }
                    }
                }
                // Advances one texel along the current canvas row.
                p += 4;
            }
            // Recomputed rather than incremented, because a canvas row is texWidth texels long
            // while the brush row just written covered only customBrushWidth of them.
            p = (texWidth * ((cy == 0) ? 1 : cy + i + 1) + cx) * 4;
        }
    }

    void FloodFillMaskOnly(int x, int y)
    {
        // Breadth-first fill of the region of maskPixels that exactly matches the seed's mask
        // color, painting the matching texels in pixels with paintColor. lockMaskPixels serves as
        // the visited set, so afterwards it also marks the filled region for brush writes.
        Debug.Log("FloodFillMaskOnly");

        // Target color read from the mask at the seed; the seed must be inside the canvas or this
        // index is out of range.
        var targetColorR = maskPixels[(texWidth * (y) + x) * 4];
        var targetColorG = maskPixels[(texWidth * (y) + x) * 4 + 1];
        var targetColorB = maskPixels[(texWidth * (y) + x) * 4 + 2];
        var targetColorA = maskPixels[(texWidth * (y) + x) * 4 + 3];

        // prevent painting black
        if (!canDrawOnBlack && targetColorA == 0) {
            return; }

        // Two parallel queues hold x and y; each dequeue pair yields one texel, so pushes must
        // always happen in pairs.
        Queue<int> q = new Queue<int>();
        Queue<int> s = new Queue<int>();

        // push
        q.Enqueue(x);
        s.Enqueue(y);

        int px;
        int py;
        int pixelToCheck = 0;

        // allocate to store pixel information for which pixesl are alredy processed
        lockMaskPixels = new byte[texWidth * texHeight * 4];

        while (q.Count > 0)
        {
            // pop
            px = q.Dequeue();
            py = s.Dequeue();

            //NORTH
            if (py - 1 > -1)
            { // if not crossing topedge
                // North means row py - 1 in the byte array, one texWidth row lower in memory.
                pixelToCheck = (texWidth * (py - 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (maskPixels[pixelToCheck] == targetColorR && maskPixels[pixelToCheck + 1] == targetColorG && maskPixels[pixelToCheck + 2] == targetColorB && maskPixels[pixelToCheck + 3] == targetColorA)
                    {
                        q.Enqueue(px);
                        s.Enqueue(py - 1);
                        // Painting and marking at enqueue time means each texel enters the queue
                        // once; the seed itself is painted when a neighbour reaches it.
                        DrawPoint(pixelToCheck);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }

            //EAST
            if (px + 1 < texWidth)
            { // if not crossing rightedge
                pixelToCheck = (texWidth * (py) + (px + 1)) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (maskPixels[pixelToCheck] == targetColorR && maskPixels[pixelToCheck + 1] == targetColorG && maskPixels[pixelToCheck + 2] == targetColorB && maskPixels[pixelToCheck + 3] == targetColorA)
                    {
                        q.Enqueue(px + 1);
                        s.Enqueue(py);
                        DrawPoint(pixelToCheck);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }

            //WEST
            if (px - 1 > -1)
            { // if not crossing leftedge
                pixelToCheck = (texWidth * (py) + px - 1) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (maskPixels[pixelToCheck] == targetColorR && maskPixels[pixelToCheck + 1] == targetColorG && maskPixels[pixelToCheck + 2] == targetColorB && maskPixels[pixelToCheck + 3] == targetColorA)
                    {
                        q.Enqueue(px - 1);
                        s.Enqueue(py);
                        DrawPoint(pixelToCheck);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }

            //SOUTH
            if (py + 1 < texHeight)
            { // if not crossing bottomedge
                pixelToCheck = (texWidth * (py + 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (maskPixels[pixelToCheck] == targetColorR && maskPixels[pixelToCheck + 1] == targetColorG && maskPixels[pixelToCheck + 2] == targetColorB && maskPixels[pixelToCheck + 3] == targetColorA)
                    {
                        q.Enqueue(px);
                        s.Enqueue(py + 1);
                        DrawPoint(pixelToCheck);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }
        }
    }

    void FloodFill(int x, int y)
    {
        // Breadth-first fill over pixels of the region whose color exactly equals the seed color.
        // There is no visited set: painted texels stop matching the target, which is what ends the
        // search.
        Debug.Log("FloodFill");

        var targetColorR = pixels[(texWidth * (y) + x) * 4];
        var targetColorG = pixels[(texWidth * (y) + x) * 4 + 1];
        var targetColorB = pixels[(texWidth * (y) + x) * 4 + 2];
        var targetColorA = pixels[(texWidth * (y) + x) * 4 + 3];

        // prevent painting black (result can be black only if targetcolor is zeros and reaching boundaries)
        if (!canDrawOnBlack && targetColorR == 0 && targetColorG == 0 && targetColorB == 0 && targetColorA != 0) {
            return; }

        // prevent repaint if color is already same color
        if (paintColor.r == targetColorR && paintColor.g == targetColorG && paintColor.b == targetColorB && paintColor.a == targetColorA) {
            return; }

        Queue<int> q = new Queue<int>();
        Queue<int> s = new Queue<int>();

        // push
        q.Enqueue(x);
        s.Enqueue(y);

        int px;
        int py;
        int pixelToCheck = 0;

        while (q.Count > 0)
        {
            // pop
            px = q.Dequeue();
            py = s.Dequeue();            

            //NORTH
            if (py - 1 > -1)
            { // if not crossing topedge
                pixelToCheck = (texWidth * (py - 1) + px) * 4;
                if (pixels[pixelToCheck] == targetColorR && pixels[pixelToCheck + 1] == targetColorG && pixels[pixelToCheck + 2] == targetColorB && pixels[pixelToCheck + 3] == targetColorA)
                {
                    q.Enqueue(px);
                    s.Enqueue(py - 1);
                    DrawPoint(pixelToCheck);
                }
            }

            //EAST
            if (px + 1 < texWidth)
            { // if not crossing rightedge
                pixelToCheck = (texWidth * (py) + (px + 1)) * 4;
                if (pixels[pixelToCheck] == targetColorR && pixels[pixelToCheck + 1] == targetColorG && pixels[pixelToCheck + 2] == targetColorB && pixels[pixelToCheck + 3] == targetColorA)
                {
                    q.Enqueue(px + 1);
                    s.Enqueue(py);
                    DrawPoint(pixelToCheck);
                }
            }

            //WEST
            if (px - 1 > -1)
            { // if not crossing leftedge
                pixelToCheck = (texWidth * (py) + px - 1) * 4;
                if (pixels[pixelToCheck] == targetColorR && pixels[pixelToCheck + 1] == targetColorG && pixels[pixelToCheck + 2] == targetColorB && pixels[pixelToCheck + 3] == targetColorA)
                {
                    q.Enqueue(px - 1);
                    s.Enqueue(py);
                    DrawPoint(pixelToCheck);
                }
            }

            //SOUTH
            if (py + 1 < texHeight)
            { // if not crossing bottomedge
                pixelToCheck = (texWidth * (py + 1) + px) * 4;
                if (pixels[pixelToCheck] == targetColorR && pixels[pixelToCheck + 1] == targetColorG && pixels[pixelToCheck + 2] == targetColorB && pixels[pixelToCheck + 3] == targetColorA)
                {
                    q.Enqueue(px);
                    s.Enqueue(py + 1);
                    DrawPoint(pixelToCheck);
                }
            }
        }
    }

    void FloodFillMaskOnlyWithThreshold(int x, int y)
    {
        // Like FloodFillMaskOnly, but each mask channel only has to be within paintThreshold of
        // the seed's, and the paint color is compared against the seed's mask color.
        Debug.Log("FloodFillMaskOnlyWithThreshold");

        var targetColorR = maskPixels[(texWidth * (y) + x) * 4];
        var targetColorG = maskPixels[(texWidth * (y) + x) * 4 + 1];
        var targetColorB = maskPixels[(texWidth * (y) + x) * 4 + 2];
        var targetColorA = maskPixels[(texWidth * (y) + x) * 4 + 3];

        // prevent painting black
        if (!canDrawOnBlack && targetColorA != 0)
        {
            return;
        }

        // prevent repaint if color is already same color
        if (paintColor.r == targetColorR && paintColor.g == targetColorG && paintColor.b == targetColorB && paintColor.a == targetColorA)
        {
            return;
        }

        Queue<int> q = new Queue<int>();
        Queue<int> s = new Queue<int>();

        // push
        q.Enqueue(x);
        s.Enqueue(y);

        int px;
        int py;
        int pixelToCheck = 0;

        // allocate to store pixel information for which pixesl are alredy processed
        lockMaskPixels = new byte[texWidth * texHeight * 4];

        while (q.Count > 0)
        {
            // pop
            px = q.Dequeue();
            py = s.Dequeue();

            //NORTH
            if (py - 1 > -1)
            { // if not crossing topedge
                pixelToCheck = (texWidth * (py - 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    // All four channels must pass; CompareThreshold runs through && in order, so
                    // the first failing channel ends the test.
                    if (CompareThreshold(maskPixels[pixelToCheck], targetColorR) && CompareThreshold(maskPixels[pixelToCheck + 1], targetColorG) && CompareThreshold(maskPixels[pixelToCheck + 2], targetColorB) &&
                        CompareThreshold(maskPixels[pixelToCheck + 3], targetColorA))
                    {
                        q.Enqueue(px);
                        s.Enqueue(py - 1);
                        DrawPoint(pixelToCheck);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }

            //EAST
            if (px + 1 < texWidth)
            { // if not crossing rightedge
                pixelToCheck = (texWidth * (py) + (px + 1)) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(maskPixels[pixelToCheck], targetColorR) && CompareThreshold(maskPixels[pixelToCheck + 1], targetColorG) && CompareThreshold(maskPixels[pixelToCheck + 2], targetColorB) &&
                        CompareThreshold(maskPixels[pixelToCheck + 3], targetColorA))
                    {
                        q.Enqueue(px + 1);
                        s.Enqueue(py);
                        DrawPoint(pixelToCheck);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }

            //WEST
            if (px - 1 > -1)
            { // if not crossing leftedge
                pixelToCheck = (texWidth * (py) + px - 1) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(maskPixels[pixelToCheck], targetColorR) && CompareThreshold(maskPixels[pixelToCheck + 1], targetColorG) && CompareThreshold(maskPixels[pixelToCheck + 2], targetColorB) &&
                        CompareThreshold(maskPixels[pixelToCheck + 3], targetColorA))
                    {
                        q.Enqueue(px - 1);
                        s.Enqueue(py);
                        DrawPoint(pixelToCheck);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }

            //SOUTH
            if (py + 1 < texHeight)
            { // if not crossing bottomedge
                pixelToCheck = (texWidth * (py + 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(maskPixels[pixelToCheck], targetColorR) && CompareThreshold(maskPixels[pixelToCheck + 1], targetColorG) && CompareThreshold(maskPixels[pixelToCheck + 2], targetColorB) &&
                        CompareThreshold(maskPixels[pixelToCheck + 3], targetColorA))
                    {
                        q.Enqueue(px);
                        s.Enqueue(py + 1);
                        DrawPoint(pixelToCheck);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }
        }
    }

    void FloodFillWithTreshold(int x, int y)
    {
        // Breadth-first threshold fill over pixels. Unlike exact FloodFill it needs the visited
        // array, because a freshly painted texel can still be within paintThreshold of the target
        // and would otherwise be enqueued again.
        Debug.Log("FloodFillWithThreshold");

        var targetColorR = pixels[(texWidth * (y) + x) * 4];
        var targetColorG = pixels[(texWidth * (y) + x) * 4 + 1];
        var targetColorB = pixels[(texWidth * (y) + x) * 4 + 2];
        var targetColorA = pixels[(texWidth * (y) + x) * 4 + 3];

        // prevent painting black
        if (!canDrawOnBlack && targetColorR == 0 && targetColorG == 0 && targetColorB == 0 && targetColorA != 0)
        {
            return;
        }

        // prevent repaint if color is already same color
        if (paintColor.r == targetColorR && paintColor.g == targetColorG && paintColor.b == targetColorB && paintColor.a == targetColorA)
        {
            return;
        }

        Queue<int> q = new Queue<int>();
        Queue<int> s = new Queue<int>();

        // push
        q.Enqueue(x);
        s.Enqueue(y);

        int px;
        int py;
        int pixelToCheck = 0;

        // allocate to store pixel information for which pixesl are alredy processed
        lockMaskPixels = new byte[texWidth * texHeight * 4];

        while (q.Count > 0)
        {
            // pop
            px = q.Dequeue();
            py = s.Dequeue();

            //NORTH
            if (py - 1 > -1)
            { // if not crossing topedge
                pixelToCheck = (texWidth * (py - 1) + px) * 4;
                // The visited check comes first, so the && skips the channel comparisons for
                // texels already taken.
                if ((lockMaskPixels[pixelToCheck] == 0) && CompareThreshold(pixels[pixelToCheck], targetColorR) 
                    && CompareThreshold(pixels[pixelToCheck + 1], targetColorG) && CompareThreshold(pixels[pixelToCheck + 2], targetColorB) && CompareThreshold(pixels[pixelToCheck + 3], targetColorA))
                {
                    q.Enqueue(px);
                    s.Enqueue(py - 1);
                    DrawPoint(pixelToCheck);
                    lockMaskPixels[pixelToCheck] = 1;
                }
            }

            //EAST
            if (px + 1 < texWidth)
            { // if not crossing rightedge
                pixelToCheck = (texWidth * (py) + (px + 1)) * 4;
                if (lockMaskPixels[pixelToCheck] == 0 && CompareThreshold(pixels[pixelToCheck], targetColorR) && CompareThreshold(pixels[pixelToCheck + 1], targetColorG) && CompareThreshold(pixels[pixelToCheck + 2], targetColorB)
                    && CompareThreshold(pixels[pixelToCheck + 3], targetColorA))
                {
                    q.Enqueue(px + 1);
                    s.Enqueue(py);
                    DrawPoint(pixelToCheck);
                    lockMaskPixels[pixelToCheck] = 1;
                }
            }

            //WEST
            if (px - 1 > -1)
            { // if not crossing leftedge
                pixelToCheck = (texWidth * (py) + px - 1) * 4;
                if (lockMaskPixels[pixelToCheck] == 0 && CompareThreshold(pixels[pixelToCheck], targetColorR) && CompareThreshold(pixels[pixelToCheck + 1], targetColorG) && CompareThreshold(pixels[pixelToCheck + 2], targetColorB)
                    && CompareThreshold(pixels[pixelToCheck + 3], targetColorA))
                {
                    q.Enqueue(px - 1);
                    s.Enqueue(py);
                    DrawPoint(pixelToCheck);
                    lockMaskPixels[pixelToCheck] = 1;
                }
            }

            //SOUTH
            if (py + 1 < texHeight)
            { // if not crossing bottomedge
                pixelToCheck = (texWidth * (py + 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0 && CompareThreshold(pixels[pixelToCheck], targetColorR) && CompareThreshold(pixels[pixelToCheck + 1], targetColorG) && CompareThreshold(pixels[pixelToCheck + 2], targetColorB)
                    && CompareThreshold(pixels[pixelToCheck + 3], targetColorA))
                {
                    q.Enqueue(px);
                    s.Enqueue(py + 1);
                    DrawPoint(pixelToCheck);
                    lockMaskPixels[pixelToCheck] = 1;
                }
            }
        }
    }

    void LockAreaFill(int x, int y)
    {
        // Builds lockMaskPixels for the region around the seed without painting it. Each channel
        // must equal either the seed color or the paint color, so the region also spreads through
        // texels already painted in the current color.
        Debug.Log("LockAreaFill");

        var targetColorR = pixels[(texWidth * (y) + x) * 4];
        var targetColorG = pixels[(texWidth * (y) + x) * 4 + 1];
        var targetColorB = pixels[(texWidth * (y) + x) * 4 + 2];
        var targetColorA = pixels[(texWidth * (y) + x) * 4 + 3];

        // prevent painting black
        if (!canDrawOnBlack && targetColorR == 0 && targetColorG == 0 && targetColorB == 0 && targetColorA != 0)
        {
            return;
        }

        Queue<int> q = new Queue<int>();
        Queue<int> s = new Queue<int>();

        // push
        q.Enqueue(x);
        s.Enqueue(y);

        int px;
        int py;
        int pixelToCheck = 0;

        // allocate to store pixel information for which pixesl are alredy processed
        lockMaskPixels = new byte[texWidth * texHeight * 4];

        while (q.Count > 0)
        {
            // pop
            px = q.Dequeue();
            py = s.Dequeue();

            //NORTH
            if (py - 1 > -1)
            { // if not crossing topedge
                pixelToCheck = (texWidth * (py - 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    // Channels are tested one at a time: with target white and paint red (255, 0,
                    // 0, 255), a texel (255, 255, 0, 255) also passes, since each channel matches
                    // one of the two colors.
                    if (pixels[pixelToCheck] == targetColorR || pixels[pixelToCheck] == paintColor.r)
                    {
                        if (pixels[pixelToCheck + 1] == targetColorG || pixels[pixelToCheck + 1] == paintColor.g)
                        {
                            if (pixels[pixelToCheck + 2] == targetColorB || pixels[pixelToCheck + 2] == paintColor.b)
                            {
                                if (pixels[pixelToCheck + 3] == targetColorA || pixels[pixelToCheck + 3] == paintColor.a)
                                {
                                    // Enqueued texels are flagged at once, so the flag doubles as
                                    // the visited mark and the final lock region.
                                    q.Enqueue(px);
                                    s.Enqueue(py - 1);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }

            //EAST
            if (px + 1 < texWidth)
            { // if not crossing rightedge
                pixelToCheck = (texWidth * (py) + (px + 1)) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (pixels[pixelToCheck] == targetColorR || pixels[pixelToCheck] == paintColor.r)
                    {
                        if (pixels[pixelToCheck + 1] == targetColorG || pixels[pixelToCheck + 1] == paintColor.g)
                        {
                            if (pixels[pixelToCheck + 2] == targetColorB || pixels[pixelToCheck + 2] == paintColor.b)
                            {
                                if (pixels[pixelToCheck + 3] == targetColorA || pixels[pixelToCheck + 3] == paintColor.a)
                                {
                                    q.Enqueue(px + 1);
                                    s.Enqueue(py);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }

            //WEST
            if (px - 1 > -1)
            { // if not crossing leftedge
                pixelToCheck = (texWidth * (py) + px - 1) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (pixels[pixelToCheck] == targetColorR || pixels[pixelToCheck] == paintColor.r)
                    {
                        if (pixels[pixelToCheck + 1] == targetColorG || pixels[pixelToCheck + 1] == paintColor.g)
                        {
                            if (pixels[pixelToCheck + 2] == targetColorB || pixels[pixelToCheck + 2] == paintColor.b)
                            {
                                if (pixels[pixelToCheck + 3] == targetColorA || pixels[pixelToCheck + 3] == paintColor.a)
                                {
                                    q.Enqueue(px - 1);
                                    s.Enqueue(py);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }

            //SOUTH
            if (py + 1 < texHeight)
            { // if not crossing bottomedge
                pixelToCheck = (texWidth * (py + 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (pixels[pixelToCheck] == targetColorR || pixels[pixelToCheck] == paintColor.r)
                    {
                        if (pixels[pixelToCheck + 1] == targetColorG || pixels[pixelToCheck + 1] == paintColor.g)
                        {
                            if (pixels[pixelToCheck + 2] == targetColorB || pixels[pixelToCheck + 2] == paintColor.b)
                            {
                                if (pixels[pixelToCheck + 3] == targetColorA || pixels[pixelToCheck + 3] == paintColor.a)
                                {
                                    q.Enqueue(px);
                                    s.Enqueue(py + 1);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    void LockAreaFillMaskOnly(int x, int y)
    {
        // Same lock-region search as LockAreaFill, but compares against maskPixels, so the region
        // follows shapes in the mask image while the painted colors play no part.
        Debug.Log("LockAreaFillMaskOnly");

        var targetColorR = maskPixels[(texWidth * (y) + x) * 4];
        var targetColorG = maskPixels[(texWidth * (y) + x) * 4 + 1];
        var targetColorB = maskPixels[(texWidth * (y) + x) * 4 + 2];
        var targetColorA = maskPixels[(texWidth * (y) + x) * 4 + 3];

        // prevent painting black
        if (!canDrawOnBlack && targetColorR == 0 && targetColorG == 0 && targetColorB == 0 && targetColorA != 0)
        {
            return;
        }

        Queue<int> q = new Queue<int>();
        Queue<int> s = new Queue<int>();

        // push
        q.Enqueue(x);
        s.Enqueue(y);

        int px;
        int py;
        int pixelToCheck = 0;

        // allocate to store pixel information for which pixesl are alredy processed
        lockMaskPixels = new byte[texWidth * texHeight * 4];

        while (q.Count > 0)
        {
            // pop
            px = q.Dequeue();
            py = s.Dequeue();

            //NORTH
            if (py - 1 > -1)
            { // if not crossing topedge
                pixelToCheck = (texWidth * (py - 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (maskPixels[pixelToCheck] == targetColorR || maskPixels[pixelToCheck] == paintColor.r)
                    {
                        if (maskPixels[pixelToCheck + 1] == targetColorG || maskPixels[pixelToCheck + 1] == paintColor.g)
                        {
                            if (maskPixels[pixelToCheck + 2] == targetColorB || maskPixels[pixelToCheck + 2] == paintColor.b)
                            {
                                if (maskPixels[pixelToCheck + 3] == targetColorA || maskPixels[pixelToCheck + 3] == paintColor.a)
                                {
                                    q.Enqueue(px);
                                    s.Enqueue(py - 1);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }

            //EAST
            if (px + 1 < texWidth)
            { // if not crossing rightedge
                pixelToCheck = (texWidth * (py) + (px + 1)) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (maskPixels[pixelToCheck] == targetColorR || maskPixels[pixelToCheck] == paintColor.r)
                    {
                        if (maskPixels[pixelToCheck + 1] == targetColorG || maskPixels[pixelToCheck + 1] == paintColor.g)
                        {
                            if (maskPixels[pixelToCheck + 2] == targetColorB || maskPixels[pixelToCheck + 2] == paintColor.b)
                            {
                                if (maskPixels[pixelToCheck + 3] == targetColorA || maskPixels[pixelToCheck + 3] == paintColor.a)
                                {
                                    q.Enqueue(px + 1);
                                    s.Enqueue(py);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }

            //WEST
            if (px - 1 > -1)
            { // if not crossing leftedge
                pixelToCheck = (texWidth * (py) + px - 1) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (maskPixels[pixelToCheck] == targetColorR || maskPixels[pixelToCheck] == paintColor.r)
                    {
                        if (maskPixels[pixelToCheck + 1] == targetColorG || maskPixels[pixelToCheck + 1] == paintColor.g)
                        {
                            if (maskPixels[pixelToCheck + 2] == targetColorB || maskPixels[pixelToCheck + 2] == paintColor.b)
                            {
                                if (maskPixels[pixelToCheck + 3] == targetColorA || maskPixels[pixelToCheck + 3] == paintColor.a)
                                {
                                    q.Enqueue(px - 1);
                                    s.Enqueue(py);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }

            //SOUTH
            if (py + 1 < texHeight)
            { // if not crossing bottomedge
                pixelToCheck = (texWidth * (py + 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (maskPixels[pixelToCheck] == targetColorR || maskPixels[pixelToCheck] == paintColor.r)
                    {
                        if (maskPixels[pixelToCheck + 1] == targetColorG || maskPixels[pixelToCheck + 1] == paintColor.g)
                        {
                            if (maskPixels[pixelToCheck + 2] == targetColorB || maskPixels[pixelToCheck + 2] == paintColor.b)
                            {
                                if (maskPixels[pixelToCheck + 3] == targetColorA || maskPixels[pixelToCheck + 3] == paintColor.a)
                                {
                                    q.Enqueue(px);
                                    s.Enqueue(py + 1);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    // test for trsholding
    bool CompareThreshold(byte p1, byte p2)
    {
        // XOR swap puts the larger value in p1 so the difference is never negative. With threshold
        // 128: (200, 180) gives 20, a match; (10, 250) swaps to (250, 10) and 240 fails. The bytes
        // widen to int before subtracting.
        if (p1 < p2)
        { // SWAP
            p1 ^= p2;
            p2 ^= p1;
            p1 ^= p2;
        }

        return (p1 - p2 <= paintThreshold);
    }

    void LockAreaFillWithThresholdMaskOnly(int x, int y)
    {
        // Threshold lock region over maskPixels. In Sticker mode the canvas first goes back to the
        // undo snapshot, and ClearImage then copies that snapshot into undoPixels and clears
        // pixels, so the canvas starts clear and undo holds the earlier image.
        Debug.Log("LockAreaFillWithThresholdMaskOnly");

        if (drawMode == DrawMode.Sticker)
        {
            System.Array.Copy(undoPixels, pixels, undoPixels.Length);
            ClearImage();
        }

        var targetColorR = maskPixels[(texWidth * (y) + x) * 4];
        var targetColorG = maskPixels[(texWidth * (y) + x) * 4 + 1];
        var targetColorB = maskPixels[(texWidth * (y) + x) * 4 + 2];
        var targetColorA = maskPixels[(texWidth * (y) + x) * 4 + 3];

        // prevent painting black
        if (!canDrawOnBlack && targetColorR == 0 && targetColorG == 0 && targetColorB == 0 && targetColorA != 0)
        {
            return;
        }

        Queue<int> q = new Queue<int>();
        Queue<int> s = new Queue<int>();

        // push
        q.Enqueue(x);
        s.Enqueue(y);

        int px;
        int py;
        int pixelToCheck = 0;

        // allocate to store pixel information for which pixesl are alredy processed
        lockMaskPixels = new byte[texWidth * texHeight * 4];

        while (q.Count > 0)
        {
            // pop
            px = q.Dequeue();
            py = s.Dequeue();

            //NORTH
            if (py - 1 > -1)
            { // if not crossing topedge
                pixelToCheck = (texWidth * (py - 1) + px) * 4;
                // Texels already flagged are skipped, which keeps each texel to a single enqueue.
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(maskPixels[pixelToCheck], targetColorR) && CompareThreshold(maskPixels[pixelToCheck + 1], targetColorG) && CompareThreshold(maskPixels[pixelToCheck + 2], targetColorB)
                        && CompareThreshold(maskPixels[pixelToCheck + 3], targetColorA))
                    {
                        q.Enqueue(px);
                        s.Enqueue(py - 1);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }

            //EAST
            if (px + 1 < texWidth)
            { // if not crossing rightedge
                pixelToCheck = (texWidth * (py) + (px + 1)) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(maskPixels[pixelToCheck], targetColorR) && CompareThreshold(maskPixels[pixelToCheck + 1], targetColorG) && CompareThreshold(maskPixels[pixelToCheck + 2], targetColorB)
                        && CompareThreshold(maskPixels[pixelToCheck + 3], targetColorA))
                    {
                        q.Enqueue(px + 1);
                        s.Enqueue(py);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }

            //WEST
            if (px - 1 > -1)
            { // if not crossing leftedge
                pixelToCheck = (texWidth * (py) + px - 1) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(maskPixels[pixelToCheck], targetColorR) && CompareThreshold(maskPixels[pixelToCheck + 1], targetColorG) && CompareThreshold(maskPixels[pixelToCheck + 2], targetColorB)
                        && CompareThreshold(maskPixels[pixelToCheck + 3], targetColorA))
                    {
                        q.Enqueue(px - 1);
                        s.Enqueue(py);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }

            //SOUTH
            if (py + 1 < texHeight)
            { // if not crossing bottomedge
                pixelToCheck = (texWidth * (py + 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(maskPixels[pixelToCheck], targetColorR) && CompareThreshold(maskPixels[pixelToCheck + 1], targetColorG) && CompareThreshold(maskPixels[pixelToCheck + 2], targetColorB)
                        && CompareThreshold(maskPixels[pixelToCheck + 3], targetColorA))
                    {
                        q.Enqueue(px);
                        s.Enqueue(py + 1);
                        lockMaskPixels[pixelToCheck] = 1;
                    }
                }
            }
        }
    }

    void LockMaskFillWithThreshold(int x, int y)
    {
        // Threshold lock region over pixels: each channel must be within paintThreshold of either
        // the seed's channel or the paint color's, tested channel by channel as in LockAreaFill.
        Debug.Log("LockMaskFillWithTreshold");

        var targetColorR = pixels[(texWidth * (y) + x) * 4];
        var targetColorG = pixels[(texWidth * (y) + x) * 4 + 1];
        var targetColorB = pixels[(texWidth * (y) + x) * 4 + 2];
        var targetColorA = pixels[(texWidth * (y) + x) * 4 + 3];

        // prevent painting black
        if (!canDrawOnBlack && targetColorR == 0 && targetColorG == 0 && targetColorB == 0 && targetColorA != 0)
        {
            return;
        }

        Queue<int> q = new Queue<int>();
        Queue<int> s = new Queue<int>();

        // push
        q.Enqueue(x);
        s.Enqueue(y);

        int px;
        int py;
        int pixelToCheck = 0;

        // allocate to store pixel information for which pixesl are alredy processed
        lockMaskPixels = new byte[texWidth * texHeight * 4];

        while (q.Count > 0)
        {
            // pop
            px = q.Dequeue();
            py = s.Dequeue();

            //NORTH
            if (py - 1 > -1)
            { // if not crossing topedge
                pixelToCheck = (texWidth * (py - 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    // Either match is enough per channel, so texels already painted near the
                    // current color stay inside the region.
                    if (CompareThreshold(pixels[pixelToCheck], targetColorR) || CompareThreshold(pixels[pixelToCheck], paintColor.r))
                    {
                        if (CompareThreshold(pixels[pixelToCheck + 1], targetColorG) || CompareThreshold(pixels[pixelToCheck + 1], paintColor.g))
                        {
                            if (CompareThreshold(pixels[pixelToCheck + 2], targetColorB) || CompareThreshold(pixels[pixelToCheck + 2], paintColor.b))
                            {
                                if (CompareThreshold(pixels[pixelToCheck + 3], targetColorA) || CompareThreshold(pixels[pixelToCheck + 3], paintColor.a))
                                {
                                    q.Enqueue(px);
                                    s.Enqueue(py - 1);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }

            //EAST
            if (px + 1 < texWidth)
            { // if not crossing rightedge
                pixelToCheck = (texWidth * (py) + (px + 1)) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(pixels[pixelToCheck], targetColorR) || CompareThreshold(pixels[pixelToCheck], paintColor.r))
                    {
                        if (CompareThreshold(pixels[pixelToCheck + 1], targetColorG) || CompareThreshold(pixels[pixelToCheck + 1], paintColor.g))
                        {
                            if (CompareThreshold(pixels[pixelToCheck + 2], targetColorB) || CompareThreshold(pixels[pixelToCheck + 2], paintColor.b))
                            {
                                if (CompareThreshold(pixels[pixelToCheck + 3], targetColorA) || CompareThreshold(pixels[pixelToCheck + 3], paintColor.a))
                                {
                                    q.Enqueue(px + 1);
                                    s.Enqueue(py);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }

            //WEST
            if (px - 1 > -1)
            { // if not crossing leftedge
                pixelToCheck = (texWidth * (py) + px - 1) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(pixels[pixelToCheck], targetColorR) || CompareThreshold(pixels[pixelToCheck], paintColor.r))
                    {
                        if (CompareThreshold(pixels[pixelToCheck + 1], targetColorG) || CompareThreshold(pixels[pixelToCheck + 1], paintColor.g))
                        {
                            if (CompareThreshold(pixels[pixelToCheck + 2], targetColorB) || CompareThreshold(pixels[pixelToCheck + 2], paintColor.b))
                            {
                                if (CompareThreshold(pixels[pixelToCheck + 3], targetColorA) || CompareThreshold(pixels[pixelToCheck + 3], paintColor.a))
                                {
                                    q.Enqueue(px - 1);
                                    s.Enqueue(py);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }

            //SOUTH
            if (py + 1 < texHeight)
            { // if not crossing bottomedge
                pixelToCheck = (texWidth * (py + 1) + px) * 4;
                if (lockMaskPixels[pixelToCheck] == 0)
                {
                    if (CompareThreshold(pixels[pixelToCheck], targetColorR) || CompareThreshold(pixels[pixelToCheck], paintColor.r))
                    {
                        if (CompareThreshold(pixels[pixelToCheck + 1], targetColorG) || CompareThreshold(pixels[pixelToCheck + 1], paintColor.g))
                        {
                            if (CompareThreshold(pixels[pixelToCheck + 2], targetColorB) || CompareThreshold(pixels[pixelToCheck + 2], paintColor.b))
                            {
                                if (CompareThreshold(pixels[pixelToCheck + 3], targetColorA) || CompareThreshold(pixels[pixelToCheck + 3], paintColor.a))
                                {
                                    q.Enqueue(px);
                                    s.Enqueue(py + 1);
                                    lockMaskPixels[pixelToCheck] = 1;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public void ReadCurrentCustomBrush()
    {
        Debug.Log("ReadCurrentCustomBrush");
        // Rebuilds the brush bytes at the size set by brushSizeModifier; brushSize plays no part.
        ResizeCustomBrush(brushSizeModifier);
    }

    public void ReadCurrentCustomPattern()
    {
        Debug.Log("ReadCurrentCustomPattern");

        // Logs and leaves the previous pattern bytes in place when no usable pattern is found.
        if (customPatterns == null || customPatterns.Length == 0 || customPatterns[selectedPattern] == null)
        {
            Debug.LogError("Problem: No custom patterns assigned on " + gameObject.name);
            return;
        }
        // Width and height are kept so DrawCustomBrush and DrawCustomBrush2 can wrap canvas
        // positions into the pattern.
        customPatternWidth = customPatterns[selectedPattern].width;
        customPatternHeight = customPatterns[selectedPattern].height;
        patternBrushBytes = new byte[customPatternWidth * customPatternHeight * 4];

        int p = 0;
        int p2 = 0;

        // HARDCODED: current unity 5.3.6 texturesettings: 
        // textureformat = RGBA32, no mipmaps, readable = yes, non-powerof2=none, linear

        Color32[] patternPixels = customPatterns[selectedPattern].GetPixels32();

        // GetPixels32 returns rows from the bottom up, left to right, so a straight copy keeps the
        // same row order as pixels.
        for (int j = 0; j < customPatternHeight; j++)
        { 
            for (int i = 0; i < customPatternWidth; i++)
            {
                // copy pixels without blending
                patternBrushBytes[p] = patternPixels[p2].r;
                patternBrushBytes[p + 1] = patternPixels[p2].g;
                patternBrushBytes[p + 2] = patternPixels[p2].b;
                patternBrushBytes[p + 3] = patternPixels[p2].a;
                p += 4;
                p2++;
            }
        }
    }

    public void DrawPoint(int x, int y)
    {
        // Callers must pass in-range coordinates; there is no bounds check.
        int p = (texWidth * (y) + x) * 4;
        pixels[p] = paintColor.r; pixels[p + 1] = paintColor.g; pixels[p + 2] = paintColor.b; pixels[p + 3] = paintColor.a;
    }

    public void DrawPoint(int pixel)
    {
        // Takes a byte offset that is already multiplied by 4, as the fills compute it, and writes
        // paintColor there.
        pixels[pixel] = paintColor.r; pixels[pixel + 1] = paintColor.g; pixels[pixel + 2] = paintColor.b; pixels[pixel + 3] = paintColor.a;
    }

    public void DrawLine(Vector2 start, Vector2 end)
    {
        // Integer Bresenham walk from start to end that stamps a DrawCircle every (brushSize >> 1)
        // + 1 steps. With brushSize 24, stamps fall on steps 13, 26 and so on; the end point is
        // already stamped by the caller's own sample.
        int sx;
        int sy;
        int ex;
        int ey;
        sx = (int)start.x;
        sy = (int)start.y;
        ex = (int)end.x;
        ey = (int)end.y;
        int dx = Mathf.Abs(ex - sx);
        int dy = Mathf.Abs(ey - sy);

        int xinc;
        if (sx < ex) xinc = 1; else xinc = -1;
        int yinc;
        if (sy < ey) yinc = 1; else yinc = -1;

        // Error term for the walk. From (0, 0) to (3, 1): dx 3, dy 1, error 2, and the walk visits
        // (0,0), (1,0), (2,1), (3,1).
        int error = dx - dy;

        bool loop = true;

        // With brushSize 0 or 1 the divider is 0 and every step stamps.
        int divider = brushSize >> 1;
        int i = 0;

        while (loop)
        {
            i++;

            if (i > divider)
            {
                i = 0;
                DrawCircle(sx, sy);
            }

            // The end check runs before the step, so the end texel gets its stamp chance on the
            // last pass before the loop ends.
            if (sx == ex && sy == ey) loop = false;

            // comparing errors

            int error2 = 2 * error;

            // compare to height. if error adds up to more than height, it hit the step and have to increase/decrease x

            if (error2 > -dy)
            {
                // When both conditions hold in one pass, x and y both step, giving a diagonal
                // move.
                error -= dy;
                sx += xinc;
            }

            // compare to width, if error adds up to more than width- it hit the width and has to increase y by one
            if (error2 < dx)
            {
                error += dx;
                sy += yinc;
            }
        }
    }

    void DrawLineWithBrush(Vector2 start, Vector2 end)
    {
        // Same walk and spacing as DrawLine, stamping the custom brush with DrawCustomBrush2
        // instead of a circle.
        int sx;
        int sy;
        int ex;
        int ey;
        sx = (int)start.x;
        sy = (int)start.y;
        ex = (int)end.x;
        ey = (int)end.y;
        int dx = Mathf.Abs(ex - sx);
        int dy = Mathf.Abs(ey - sy);

        int xinc;
        if (sx < ex) xinc = 1; else xinc = -1;
        int yinc;
        if (sy < ey) yinc = 1; else yinc = -1;

        int error = dx - dy;

        bool loop = true;

        int divider = brushSize >> 1;
        int i = 0;

        while (loop)
        {
            // color every nth pixel because this is slow
            i++;

            if (i > divider)
            {
                i = 0;
                DrawCustomBrush2(sx, sy);
            }

            if (sx == ex && sy == ey) loop = false;

            // comparing errors
            int error2 = 2 * error;

            // compare to height. if error adds up to more than height, it hit the step and have to increase/decrease x

            if (error2 > -dy)
            {
                error -= dy;
                sx += xinc;
            }

            // compare to width, if error adds up to more than width- it hit the width and has to increase y by one
            if (error2 < dx)
            {
                error += dx;
                sy += yinc;
            }
        }
    }

    void DrawLineWithPattern(Vector2 start, Vector2 end)
    {
        // Same walk and spacing as DrawLine, calling DrawPatternCircle directly, so the offsets
        // and tutorial handling in DrawPattern do not apply along the line.
        int sx;
        int sy;
        int ex;
        int ey;
        sx = (int)start.x;
        sy = (int)start.y;
        ex = (int)end.x;
        ey = (int)end.y;
        int dx = Mathf.Abs(ex - sx);
        int dy = Mathf.Abs(ey - sy);

        int xinc;
        if (sx < ex) xinc = 1; else xinc = -1;
        int yinc;
        if (sy < ey) yinc = 1; else yinc = -1;

        int error = dx - dy;

        bool loop = true;

        int divider = brushSize >> 1;
        int i = 0;

        while (loop)
        {
            // color every nth pixel because this is slow
            i++;

            if (i > divider)
            {
                i = 0;
                DrawPatternCircle(sx, sy);
            }

            if (sx == ex && sy == ey) loop = false;

            // comparing errors
            int error2 = 2 * error;

            // compare to height. if error adds up to more than height, it hit the step and have to increase/decrease x

            if (error2 > -dy)
            {
                error -= dy;
                sx += xinc;
            }

            // compare to width, if error adds up to more than width- it hit the width and has to increase y by one
            if (error2 < dx)
            {
                error += dx;
                sy += yinc;
            }
        }
    }

    public void DoUndo()
    {
        // Copies the snapshot back and uploads straight from undoPixels; the snapshot itself is
        // left unchanged, so repeated undos give the same image.
        if (undoEnabled)
        {
            System.Array.Copy(undoPixels, pixels, undoPixels.Length);
            tex.LoadRawTextureData(undoPixels);
            tex.Apply(false);
        }
    }

    public void ClearImage()
    {
        // The snapshot happens before clearing so a clear can be undone; during
        // InitializeEverything undoPixels is still null at this point, so no snapshot is taken.
        if (undoEnabled && undoPixels != null) System.Array.Copy(pixels, undoPixels, pixels.Length);

        if (usingClearingImage)
        {
            ClearImageWithImage();
        }
        else
        {
            // fill color
            int p = 0;
            // Writes clearColor into every texel, then uploads at once rather than waiting for
            // UpdateTexture.
            for (var i = 0; i < texHeight; i++)
            {
                for (var j = 0; j < texWidth; j++)
                {
                    pixels[p] = clearColor.r;
                    pixels[p + 1] = clearColor.g;
                    pixels[p + 2] = clearColor.b;
                    pixels[p + 3] = clearColor.a;
                    p += 4;
                }
            }
            tex.LoadRawTextureData(pixels);
            tex.Apply(false);
        }
    }
    public void  ClearImageWithImage()
    {
        // Restores the adopted starting image; clearPixels must be at least as long as pixels'
        // used region, which holds when both come from the same texture size.
        System.Array.Copy(clearPixels,0,pixels,0, clearPixels.Length);
        tex.LoadRawTextureData(clearPixels);
        tex.Apply(false);
    }


    public void ReadMaskImage()
    {
        // Assumes the mask texture has texWidth * texHeight pixels in GetPixels32 order; extra
        // pixels are ignored.
        maskPixels = new byte[texWidth * texHeight * 4];
        int p = 0;
        int p2 = 0;
        // HARDCODED: current unity 5.3.6 texturesettings: 
        // textureformat = RGBA32, no mipmaps, readable = yes, non-powerof2=none, linear
        Color32[] cpixels = maskTex.GetPixels32();

        for (var j = 0; j < texHeight; j++)
        {
            for (var i = 0; i < texWidth; i++)
            {
                maskPixels[p] = cpixels[p2].r;
                maskPixels[p + 1] = cpixels[p2].g;
                maskPixels[p + 2] = cpixels[p2].b;
                maskPixels[p + 3] = cpixels[p2].a;
                p += 4;
                p2++;
            }
        }
    }

    /// <summary>
    /// Copies the texture currently on the material into tex, then reads tex back into clearPixels.
    /// The source must be a readable Texture2D with the same pixel count as tex, which holds when
    /// InitializeEverything or InitializeMask sized tex from it.
    /// </summary>
    public void ReadClearingImage()
    {
        //HARDCODED
        tex.SetPixels32((GetComponent<Renderer>().material.GetTexture(targetTexture) as Texture2D).GetPixels32());
        tex.Apply(false);
        clearPixels = new byte[texWidth * texHeight * 4];
        int p = 0;
        int p2 = 0;
        // HARDCODED: current unity 5.3.6 texturesettings: 
        // textureformat = RGBA32, no mipmaps, readable = yes, non-powerof2=none, linear
        Color32[] cpixels = tex.GetPixels32();
        for (var j = 0; j < texHeight; j++)
        {
            for (var i = 0; i < texWidth; i++)
            {
                clearPixels[p] = cpixels[p2].r;
                clearPixels[p + 1] = cpixels[p2].g;
                clearPixels[p + 2] = cpixels[p2].b;
                clearPixels[p + 3] = cpixels[p2].a;
                p += 4;
                p2++;
            }
        }
    }

    void CreateFullScreenQuad()
    {
        // Caches the main camera; the quad is placed just beyond its near plane so it fills the
        // view.
        cam = Camera.main;
        Mesh m = GetComponent<MeshFilter>().mesh;
        m.Clear();
        // Corners in order bottom-left, top-left, top-right, bottom-right in screen space: x
        // extends to width + canvasSizeAdjust.x, while canvasSizeAdjust.y shifts both rows. With
        // 1280 wide and x -48, the right edge sits at 1232, one texel per screen pixel at scaler
        // 1.
        m.vertices = new[] {
		cam.ScreenToWorldPoint(new Vector3(0, 0+canvasSizeAdjust.y, cam.nearClipPlane + 0.1f)),
		cam.ScreenToWorldPoint(new Vector3(0, cam.pixelHeight+canvasSizeAdjust.y, cam.nearClipPlane + 0.1f)),
		cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth+canvasSizeAdjust.x, cam.pixelHeight+canvasSizeAdjust.y, cam.nearClipPlane + 0.1f)),
		cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth+canvasSizeAdjust.x, 0+canvasSizeAdjust.y, cam.nearClipPlane + 0.1f))
	};
        // UV corners follow the vertex order, so texture coordinate (0, 0) is the bottom-left of
        // the screen and raycast textureCoord maps straight to texels.
        m.uv = new[] {
		new Vector2 (0, 0),
		new Vector2 (0, 1),
		new Vector2(1, 1),
		new Vector2 (1, 0)
	};
        // Two triangles over the four corners: 0-1-2 and 0-2-3.
        m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        m.RecalculateNormals();
        m.tangents = new[] {
		new Vector4( 1f, 0f, 0f, -1f ),
		new Vector4( 1f, 0f, 0f, -1f ),
		new Vector4( 1f, 0f, 0f, -1f ),
		new Vector4( 1f, 0f, 0f, -1f ),
	};

        // Raycasts only report textureCoord when they hit a MeshCollider, which is why it is added
        // alongside the generated mesh.
        gameObject.AddComponent<MeshCollider>();
    }

    // helper functions

    public void SetBrushSize(int newSize)
    {
        // Changes only the circle radius, the line-joining distance and the stamp spacing; the
        // custom brush bitmap keeps its size.
        brushSize = newSize;
    }

    public void SetDrawModeBrush()
    {
        drawMode = DrawMode.Default;
    }
    public void SetDrawModeFill()
    {
        drawMode = DrawMode.FloodFill;
    }
    public void SetDrawModeShapes()
    {
        // Shapes mode maps to the custom-brush stamp.
        drawMode = DrawMode.CustomBrush;
    }
    public void SetDrawModePattern()
    {
        drawMode = DrawMode.Pattern;
    }

    public Texture2D GetCanvasAsTexture()
    {
        // Returns a new texture built from the current pixels on each call; the caller owns it.
        Texture2D textureWithImage = new Texture2D(texWidth, texHeight, TextureFormat.RGBA32, false);
        textureWithImage.LoadRawTextureData(pixels);
        textureWithImage.Apply(false);
        return textureWithImage;
    }

    public Texture2D GetScreenshot()
    {
        // Hides the UI and forces a render of the main camera so ReadPixels captures the canvas
        // without UI, then shows the UI again whatever its earlier state.
        HideUI();
        Camera.main.Render();

        // Capture size is the canvas size divided by resolutionScaler: a 1232x720 canvas at scaler
        // 0.5 reads a 2464x1440 region from the lower-left of the active render target.
        Texture2D textureWithImage = new Texture2D((int)(texWidth / resolutionScaler), (int)(texHeight / resolutionScaler), TextureFormat.ARGB32, false);
        textureWithImage.ReadPixels(new Rect(0, 0, textureWithImage.width, textureWithImage.height), 0, 0);
        textureWithImage.Apply(false);
        ShowUI();
        return textureWithImage;
    }

    public void SetBrushProperties(BrushProperties newBrushMode, Color32 newBaseColor, int brushShapeIndex, int newBrushSize, int patternIndex)
    {
        // Set new values info current values
        brushMode = newBrushMode;
        // The brush shape and pattern are re-read below; newBrushSize only sets the circle radius,
        // not the custom brush size, which comes from brushSizeModifier.
        paintColor = newBaseColor;
        selectedBrush = brushShapeIndex;
        selectedPattern = patternIndex;
        brushSize = newBrushSize;
        // The pattern is read before the brush, and both must be valid indices into their arrays.
        ReadCurrentCustomPattern();
        ReadCurrentCustomBrush();
    }

    public void DrawCustomBrush2(int px, int py)
    {
        // Same placement, clamping and row stepping as DrawCustomBrush, but the color source for
        // each brush texel is chosen by brushMode.
        Debug.Log("DrawCustomBrush2");
        int cx = px - customBrushWidthHalf;
        int cy = py - customBrushWidthHalf;

        if (cx < 0) { cx = 0; } else if (cx + customBrushWidth >= texWidth) { cx = texWidthMinusCustomBrushWidth; }
        if (cy < 1) { cy = 1; } else if (cy + customBrushHeight >= texHeight) { cy = texHeightMinusCustomBrushHeight; }

        int p = (texWidth * (cy) + cx) * 4;
        int b = 0;

        for (var i = 0; i < customBrushHeight; i++)
        {
            for (var j = 0; j < customBrushWidth; j++)
            {
                b = (customBrushWidth * i + j) * 4;
                if (customBrushBytes[b + 3] > 0)
                {
                    if (useCustomBrushAlpha)
                    {
                        if (useAdditiveColors)
                        {

                            if (useLockArea)
                            {
                                if (lockMaskPixels[p] == 1)
                                {
                                    // Blend weight is the brush texel's alpha times
                                    // brushAlphaStrength; brushMode plays no part in this branch.
                                    pixels[p] = (byte)Mathf.Lerp(pixels[p], customBrushBytes[b], (customBrushBytes[b + 3] / 255f) * brushAlphaStrength);
                                    pixels[p + 1] = (byte)Mathf.Lerp(pixels[p + 1], customBrushBytes[b + 1], (customBrushBytes[b + 3] / 255f) * brushAlphaStrength);
                                    pixels[p + 2] = (byte)Mathf.Lerp(pixels[p + 2], customBrushBytes[b + 2], (customBrushBytes[b + 3] / 255f) * brushAlphaStrength);
                                    pixels[p + 3] = (byte)Mathf.Lerp(pixels[p + 3], customBrushBytes[b + 3], (customBrushBytes[b + 3] / 255f) * brushAlphaStrength);
                                }
                            }
                        }
                        else
                        {
                            if (useLockArea && lockMaskPixels[p] == 1)
                            {
                                // Overwrite modes: Clear writes clearColor, Default paintColor,
                                // Simple the brush texel and Pattern the tiled pattern texel, each
                                // only under an opaque brush texel.
                                switch (brushMode)
                                {
                                    case BrushProperties.Clear:
                                        pixels[p] = clearColor.r;
                                        pixels[p + 1] = clearColor.g;
                                        pixels[p + 2] = clearColor.b;
                                        pixels[p + 3] = clearColor.a;
                                        break;

                                    case BrushProperties.Default:
                                        pixels[p] = paintColor.r;
                                        pixels[p + 1] = paintColor.g;
                                        pixels[p + 2] = paintColor.b;
                                        pixels[p + 3] = paintColor.a;
                                        break;

                                    case BrushProperties.Simple:
                                        pixels[p] = customBrushBytes[b];
                                        pixels[p + 1] = customBrushBytes[b + 1];
                                        pixels[p + 2] = customBrushBytes[b + 2];
                                        pixels[p + 3] = customBrushBytes[b + 3];
                                        break;

                                    case BrushProperties.Pattern:
                                        float y1 = Mathf.Repeat((py + i), customPatternHeight);
                                        float x1 = Mathf.Repeat((px + j), customPatternWidth);
                                        // Wraps the canvas position into the pattern: with a 16x16
                                        // pattern, position (40, 5) reads pattern texel (8, 5),
                                        // byte (16 * 5 + 8) * 4 = 352.
                                        int v = (int)Mathf.Repeat(((customPatternWidth * y1) + x1) * 4, patternBrushBytes.Length);

                                        pixels[p] = patternBrushBytes[v];
                                        pixels[p + 1] = patternBrushBytes[v + 1];
                                        pixels[p + 2] = patternBrushBytes[v + 2];
                                        pixels[p + 3] = patternBrushBytes[v + 3];
                                        break;
                                }
                            }
                        }
                    }
                    else // override custom brush alpha with current chosen alpha (works only with grayscale/white/black brush)
                    {
                        if (useAdditiveColors)
                        {
                            if (useLockArea)
                            {
                                if (lockMaskPixels[p] == 1)
                                {
                                    // Same four sources as the overwrite switch, but each blended
                                    // by paintColor.a / 255 times brushAlphaStrength.
                                    switch (brushMode)
                                    {
                                        case BrushProperties.Clear:
                                            pixels[p] = (byte)Mathf.Lerp(pixels[p], clearColor.r, (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 1] = (byte)Mathf.Lerp(pixels[p + 1], clearColor.g, (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 2] = (byte)Mathf.Lerp(pixels[p + 2], clearColor.b, (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 3] = (byte)Mathf.Lerp(pixels[p + 3], clearColor.a, (paintColor.a / 255f) * brushAlphaStrength);
                                            break;

                                        case BrushProperties.Default:
                                            pixels[p] = (byte)Mathf.Lerp(pixels[p], paintColor.r, (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 1] = (byte)Mathf.Lerp(pixels[p + 1], paintColor.g, (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 2] = (byte)Mathf.Lerp(pixels[p + 2], paintColor.b, (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 3] = (byte)Mathf.Lerp(pixels[p + 3], paintColor.a, (paintColor.a / 255f) * brushAlphaStrength);
                                            break;

                                        case BrushProperties.Simple:
                                            pixels[p] = (byte)Mathf.Lerp(pixels[p], customBrushBytes[b], (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 1] = (byte)Mathf.Lerp(pixels[p + 1], customBrushBytes[b + 1], (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 2] = (byte)Mathf.Lerp(pixels[p + 2], customBrushBytes[b + 2], (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 3] = (byte)Mathf.Lerp(pixels[p + 3], customBrushBytes[b + 3], (paintColor.a / 255f) * brushAlphaStrength);
                                            break;

                                        case BrushProperties.Pattern:
                                            float y1 = Mathf.Repeat((py + i), customPatternHeight);
                                            float x1 = Mathf.Repeat((px + j), customPatternWidth);
                                            int v = (int)Mathf.Repeat(((customPatternWidth * y1) + x1) * 4, patternBrushBytes.Length);

                                            pixels[p] = (byte)Mathf.Lerp(pixels[p], patternBrushBytes[v], (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 1] = (byte)Mathf.Lerp(pixels[p + 1], patternBrushBytes[v + 1], (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 2] = (byte)Mathf.Lerp(pixels[p + 2], patternBrushBytes[v + 2], (paintColor.a / 255f) * brushAlphaStrength);
                                            pixels[p + 3] = (byte)Mathf.Lerp(pixels[p + 3], patternBrushBytes[v + 3], (paintColor.a / 255f) * brushAlphaStrength);
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        { // additive colors not used
                            if (useLockArea && lockMaskPixels[p] == 1)
                            {
                                switch (brushMode)
                                {
                                    case BrushProperties.Clear:
                                        pixels[p] = clearColor.r;
                                        pixels[p + 1] = clearColor.g;
                                        pixels[p + 2] = clearColor.b;
                                        pixels[p + 3] = clearColor.a;
                                        break;

                                    case BrushProperties.Default:
                                        pixels[p] = paintColor.r;
                                        pixels[p + 1] = paintColor.g;
                                        pixels[p + 2] = paintColor.b;
                                        pixels[p + 3] = paintColor.a;
                                        break;

                                    case BrushProperties.Simple:
                                        pixels[p] = customBrushBytes[b];
                                        pixels[p + 1] = customBrushBytes[b + 1];
                                        pixels[p + 2] = customBrushBytes[b + 2];
                                        pixels[p + 3] = customBrushBytes[b + 3];
                                        break;

                                    case BrushProperties.Pattern:
                                        // In this branch the wrap uses one less than the pattern
                                        // width and height.
                                        float y1 = Mathf.Repeat(py + i, customPatternHeight - 1);
                                        float x1 = Mathf.Repeat(px + j, customPatternWidth - 1);
                                        int v = (int)Mathf.Repeat(((customPatternWidth * y1) + x1) * 4, patternBrushBytes.Length);

                                        pixels[p] = patternBrushBytes[v];
                                        pixels[p + 1] = patternBrushBytes[v + 1];
                                        pixels[p + 2] = patternBrushBytes[v + 2];
                                        pixels[p + 3] = patternBrushBytes[v + 3];
                                        break;
                                }
                            }
                        }
                    }
                }
                // Advances one texel along the canvas row; the brush index b is recomputed from i
                // and j each pass.
                p += 4;
            }
            // Moves p to column cx of the next canvas row.
            p = (texWidth * ((cy == 0) ? 1 : cy + i + 1) + cx) * 4;
        }
    }

    public void ResizeCustomBrush(CustomBrushSizes newSize)
    {
        // In Sticker mode the canvas first goes back to the undo snapshot before the brush is
        // rebuilt.
        if (drawMode == DrawMode.Sticker)
        {
            System.Array.Copy(undoPixels, pixels, undoPixels.Length);
        }

        float factor = 1f;
        switch (newSize)
        {
            case CustomBrushSizes.Eighths:
                factor = 0.125f;
                break;

            case CustomBrushSizes.Quarter:
                factor = 0.25f;
                break;

            case CustomBrushSizes.Half:
                factor = 0.5f;
                break;

            case CustomBrushSizes.Default:
                factor = 1f;
                break;

            case CustomBrushSizes.Twice:
                factor = 2f;
                break;

            case CustomBrushSizes.Four:
                factor = 4f;
                break;

            case CustomBrushSizes.Eight:
                factor = 8f;
                break;
        }

        // Example: a 64x64 brush at Half gives 32x32; Eighths of a 20-wide brush gives 2.5, which
        // Mathf.RoundToInt rounds to the even value 2.
        int width = Mathf.RoundToInt(customBrushes[selectedBrush].width * factor);
        int height = Mathf.RoundToInt(customBrushes[selectedBrush].height * factor);

        // Scaling a copy leaves the source asset unchanged; the copy is destroyed once its bytes
        // are read.
        Texture2D resizedBrush = Texture2D.Instantiate(customBrushes[selectedBrush]);
        TextureScale.Bilinear(resizedBrush, width, height);

        customBrushWidth = width;
        customBrushHeight = height;

        customBrushBytes = new byte[customBrushWidth * customBrushHeight * 4];

        int p = 0;
        for (var i = 0; i < customBrushHeight; i++)
        {

            for (var j = 0; j < customBrushWidth; j++)
            {
                // GetPixel returns 0 to 1 floats; multiplying by 255 and casting truncates, so 1.0
                // gives 255 and 0.5 gives 127.
                var col = resizedBrush.GetPixel(j, i);
                customBrushBytes[p] = (byte)(col.r * 255);
                customBrushBytes[p + 1] = (byte)(col.g * 255);
                customBrushBytes[p + 2] = (byte)(col.b * 255);
                customBrushBytes[p + 3] = (byte)(col.a * 255);
                p += 4;
            }
        }
        Destroy(resizedBrush);

        // Example: a 32-wide brush gives a half of 16, and on an 800x480 canvas clamps of 768 and
        // 448.
        customBrushWidthHalf = (int)(customBrushWidth * 0.5f);
        texWidthMinusCustomBrushWidth = texWidth - customBrushWidth;
        texHeightMinusCustomBrushHeight = texHeight - customBrushHeight;
    }

    public void DrawSticker(int px, int py, float rotation, float scale)
    {
        Debug.Log("Darw sticker");

        // Restores the undo snapshot; ClearImage then copies it back into undoPixels and clears
        // pixels, so each call redraws the sticker on a cleared canvas while undo keeps the
        // earlier image.
        System.Array.Copy(undoPixels, pixels, undoPixels.Length);

        ClearImage();

        // The rebuilt bytes and sizes replace the brush's cached values, so later DrawCustomBrush2
        // calls use this sticker scale until ResizeCustomBrush runs again.
        int width = Mathf.RoundToInt(customBrushes[selectedBrush].width * scale);
        int height = Mathf.RoundToInt(customBrushes[selectedBrush].height * scale);

        Texture2D resizedBrush = Texture2D.Instantiate(customBrushes[selectedBrush]);
        TextureScale.Bilinear(resizedBrush, width, height);

        customBrushWidth = width;
        customBrushHeight = height;

        customBrushBytes = new byte[customBrushWidth * customBrushHeight * 4];

        int p = 0;
        for (var i = 0; i < customBrushHeight; i++)
        {

            for (var j = 0; j < customBrushWidth; j++)
            {
                var col = resizedBrush.GetPixel(j, i);
                customBrushBytes[p] = (byte)(col.r * 255);
                customBrushBytes[p + 1] = (byte)(col.g * 255);
                customBrushBytes[p + 2] = (byte)(col.b * 255);
                customBrushBytes[p + 3] = (byte)(col.a * 255);
                p += 4;
            }
        }
        Destroy(resizedBrush);

        customBrushWidthHalf = (int)(customBrushWidth * 0.5f);
        texWidthMinusCustomBrushWidth = texWidth - customBrushWidth;
        texHeightMinusCustomBrushHeight = texHeight - customBrushHeight;

        int cx = px - customBrushWidthHalf;
        int cy = py - customBrushWidthHalf;

        if (cx < 0) { cx = 0; } else if (cx + customBrushWidth >= texWidth) { cx = texWidthMinusCustomBrushWidth; }
        if (cy < 1) { cy = 1; } else if (cy + customBrushHeight >= texHeight) { cy = texHeightMinusCustomBrushHeight; }

        p = (texWidth * (cy) + cx) * 4;
        int b = 0;

        for (var i = 0; i < customBrushHeight; i++)
        {
            for (var j = 0; j < customBrushWidth; j++)
            {
                b = (customBrushWidth * i + j) * 4;
                if (customBrushBytes[b + 3] > 0)
                {
                    // Unrotated canvas position of brush texel (j, i), centred on the sample by
                    // half the width and half the height.
                    int x = px - customBrushWidthHalf + j;
                    int y = py - Mathf.RoundToInt(customBrushHeight / 2) + i;
                    float rot = Mathf.Deg2Rad * rotation;
                    // Rotates that position about (px, py) by rotation degrees; at 90 degrees, an
                    // offset of (10, 0) becomes (0, 10).
                    float tx = Mathf.Cos(rot) * (x - px) - Mathf.Sin(rot) * (y - py) + px;
                    float ty = Mathf.Sin(rot) * (x - px) + Mathf.Cos(rot) * (y - py) + py;

                    int xR = Mathf.RoundToInt(tx);
                    int yR = Mathf.RoundToInt(ty);
                    p = (texWidth * yR + xR) * 4;

                    bool allow = true;
                    // A two-texel margin keeps xR and yR far enough from the edges that the
                    // neighbour offsets of ±1 used below stay inside the canvas.
                    if (xR < 2 || xR > texWidth - 2 || yR < 2 || yR > texHeight - 2)
                    {
                        allow = false;
                    }

                    // allow is tested first, so lockMaskPixels is never indexed for a rotated
                    // point outside the margin.
                    if (allow && useLockArea && lockMaskPixels[p] == 1)
                    {
                        pixels[p] = customBrushBytes[b];
                        pixels[p + 1] = customBrushBytes[b + 1];
                        pixels[p + 2] = customBrushBytes[b + 2];
                        pixels[p + 3] = customBrushBytes[b + 3];

                        // Rounding the rotated positions can leave gaps between stamped texels;
                        // this option also writes some of the eight neighbours, chosen by
                        // comparing the rounded position with the exact one plus half a texel.
                        if (doInterpolation)
                        {
                            float roundedX = Mathf.Round(tx);
                            float roundedY = Mathf.Round(ty);

                            int pixelN = (texWidth * (yR - 1) + xR) * 4;
                            int pixelS = (texWidth * (yR + 1) + xR) * 4;
                            int pixelE = (texWidth * (yR + 0) + xR + 1) * 4;
                            int pixelW = (texWidth * (yR + 0) + xR - 1) * 4;
                            int pixelNW = (texWidth * (yR - 1) + xR - 1) * 4;
                            int pixelSE = (texWidth * (yR + 1) + xR + 1) * 4;
                            int pixelNE = (texWidth * (yR - 1) + xR + 1) * 4;
                            int pixelSW = (texWidth * (yR + 1) + xR - 1) * 4;

                            if (roundedY <= ty + 0.5f) // lower than center
                            {
                                pixels[pixelN + 0] = customBrushBytes[b + 0];
                                pixels[pixelN + 1] = customBrushBytes[b + 1];
                                pixels[pixelN + 2] = customBrushBytes[b + 2];
                                pixels[pixelN + 3] = customBrushBytes[b + 3];
                            }
                            if (roundedY > ty + 0.5f) // higher than center
                            {
                                pixels[pixelS + 0] = customBrushBytes[b + 0];
                                pixels[pixelS + 1] = customBrushBytes[b + 1];
                                pixels[pixelS + 2] = customBrushBytes[b + 2];
                                pixels[pixelS + 3] = customBrushBytes[b + 3];
                            }
                            if (roundedX > tx + 0.5f) // left from center
                            {
                                pixels[pixelE + 0] = customBrushBytes[b + 0];
                                pixels[pixelE + 1] = customBrushBytes[b + 1];
                                pixels[pixelE + 2] = customBrushBytes[b + 2];
                                pixels[pixelE + 3] = customBrushBytes[b + 3];
                            }
                            if (roundedX <= tx + 0.5f) // right from center
                            {
                                pixels[pixelW + 0] = customBrushBytes[b + 0];
                                pixels[pixelW + 1] = customBrushBytes[b + 1];
                                pixels[pixelW + 2] = customBrushBytes[b + 2];
                                pixels[pixelW + 3] = customBrushBytes[b + 3];
                            }

                            if (roundedX <= tx + 0.5f && roundedY <= ty + 0.5f) // NORTHWEST
                            {
                                pixels[pixelNW + 0] = customBrushBytes[b + 0];
                                pixels[pixelNW + 1] = customBrushBytes[b + 1];
                                pixels[pixelNW + 2] = customBrushBytes[b + 2];
                                pixels[pixelNW + 3] = customBrushBytes[b + 3];
                            }
                            if (roundedX <= tx + 0.5f && roundedY > ty + 0.5f) // SOUTHWEST
                            {
                                pixels[pixelSW + 0] = customBrushBytes[b + 0];
                                pixels[pixelSW + 1] = customBrushBytes[b + 1];
                                pixels[pixelSW + 2] = customBrushBytes[b + 2];
                                pixels[pixelSW + 3] = customBrushBytes[b + 3];
                            }
                            if (roundedX > tx + 0.5f && roundedY <= ty + 0.5f) // NORTHEAST
                            {
                                pixels[pixelNE + 0] = customBrushBytes[b + 0];
                                pixels[pixelNE + 1] = customBrushBytes[b + 1];
                                pixels[pixelNE + 2] = customBrushBytes[b + 2];
                                pixels[pixelNE + 3] = customBrushBytes[b + 3];
                            }
                            if (roundedX > tx + 0.5f && roundedY > ty + 0.5f) // SOUTHEAST
                            {
                                pixels[pixelSE + 0] = customBrushBytes[b + 0];
                                pixels[pixelSE + 1] = customBrushBytes[b + 1];
                                pixels[pixelSE + 2] = customBrushBytes[b + 2];
                                pixels[pixelSE + 3] = customBrushBytes[b + 3];
                            }
                        }
                    }
                }
            }
        }
    }

}

}
