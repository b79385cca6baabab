/*
 * Post-processes the camera image through a material built from the EGA shader, reducing it to a
 * chosen palette plus a background color. Awake creates the material, so SetPallette,
 * SetBackground and ShiftSpeed must not be used before it runs; Start then loads the saved palette
 * and sends resolution and brightness thresholds. OnRenderImage resends the resolution each frame
 * and blits the image through the material. ExecuteInEditMode lets it run in the editor as well.
 */
using UnityEngine;

/// <summary>
/// Shader wrapper for ega conversion android 15 color - 4 bpp - plus alpha
/// </summary>
[ExecuteInEditMode]
public class CGACamera : MonoBehaviour
{
	[SerializeField]
	private Shader EGA;
	[SerializeField]
	private Vector2Int resolution;
	[SerializeField]
	private Vector4 tresholds;
	private Material material;
	[SerializeField]
	private uint background;

	private int pallette;
	[SerializeField]
	private Pallette[] pallettes;
	/// <summary>
	/// Holds the palette count from the last Awake; being static, it is shared by every instance.
	/// </summary>
	public static int PalletteCount;

	private float shiftSpeed;
	/// <summary>
	/// The setter pushes the value straight into the material, so it needs Awake to have run.
	/// </summary>
	public float ShiftSpeed { get { return shiftSpeed; } set { shiftSpeed = value; material.SetFloat("_ShiftSpeed", shiftSpeed); } }

	private Camera unityCamera;
	public Camera UnityCamera { get { return unityCamera; } }

	private void Awake()
	{
		PalletteCount = pallettes.Length;
		unityCamera = GetComponent<Camera>();
		material = new Material(EGA);
	}
	// Start is called before the first frame update
	void Start()
	{
		// The stored setting is cast to an int and used as an index into pallettes, so it must lie
		// within the array.
		SetPallette((int)Settings.CheckSetting(Settings.Setting.Pallette));
		SetBackground(background);

		material.SetVector("_Resolution", new Vector4(resolution.x * rezAdjust.x, resolution.y * rezAdjust.y));

		// Each threshold is scaled by brightnessAdjust only here, so later changes to
		// brightnessAdjust do not reach the material.
		material.SetVector("_Tresholds", new Vector4(tresholds.x * brightnessAdjust, tresholds.y * brightnessAdjust, tresholds.z * brightnessAdjust, tresholds.w * brightnessAdjust));
	}

	/// <summary>
	/// Real meat of the conversion : source 
	/// </summary>
	/// <param name="source"></param>
	/// <param name="destination"></param>
	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// Resent every frame so rezAdjust changes apply at once, e.g. 320 by 200 with rezAdjust
		// 2,1 gives 640 by 200.
		material.SetVector("_Resolution", new Vector4(resolution.x * rezAdjust.x, resolution.y * rezAdjust.y));
		Graphics.Blit(source, destination, material);
	}

	/// <summary>
	/// Fills in the colors needed to be sent to the shader
	/// </summary>
	/// <param name="p"></param>
	/// <returns></returns>
	public Pallette SetPallette(int p)
	{
		// Only red, green and blue of the seven palette colors are sent; the fourth component is
		// zero.
		material.SetVector("_Color0", new Vector4(pallettes[p].Color0.r, pallettes[p].Color0.g, pallettes[p].Color0.b));
		material.SetVector("_Color1", new Vector4(pallettes[p].Color1.r, pallettes[p].Color1.g, pallettes[p].Color1.b));
		material.SetVector("_Color2", new Vector4(pallettes[p].Color2.r, pallettes[p].Color2.g, pallettes[p].Color2.b));
		material.SetVector("_Color3", new Vector4(pallettes[p].Color3.r, pallettes[p].Color3.g, pallettes[p].Color3.b));
		material.SetVector("_Color4", new Vector4(pallettes[p].Color4.r, pallettes[p].Color4.g, pallettes[p].Color4.b));
		material.SetVector("_Color5", new Vector4(pallettes[p].Color5.r, pallettes[p].Color5.g, pallettes[p].Color5.b));
		material.SetVector("_Color6", new Vector4(pallettes[p].Color6.r, pallettes[p].Color6.g, pallettes[p].Color6.b));
		return pallettes[p];
	}

	public void IncrementBackground()
	{
		// Cycles through 0 to 15, so 15 wraps back to 0.
		background = (background + 1) % 16;
		SetBackground(background);
	}

	/// <summary>
	/// Extends the colors to the 15 padding colors for the back instead of black
	/// </summary>
	/// <param name="bg"></param>
	public void SetBackground(uint bg)
	{
		background = bg;
		// Values 1 to 15 are built from channel levels of 0, 1/3, 2/3 and 1; 0 and anything above
		// 15 give black.
		switch (bg)
		{
			case 1:
				material.SetVector("_BackgroundColor", new Vector4(0, 0, 0.666666f));
				break;
			case 2:
				material.SetVector("_BackgroundColor", new Vector4(0, 0.666666f, 0));
				break;
			case 3:
				material.SetVector("_BackgroundColor", new Vector4(0, 0.666666f, 0.666666f));
				break;
			case 4:
				material.SetVector("_BackgroundColor", new Vector4(0.666666f, 0, 0));
				break;
			case 5:
				material.SetVector("_BackgroundColor", new Vector4(0.666666f, 0, 0.666666f));
				break;
			case 6:
				material.SetVector("_BackgroundColor", new Vector4(0.666666f, .333333f, 0));
				break;
			case 7:
				material.SetVector("_BackgroundColor", new Vector4(0.666666f, 0.666666f, 0.666666f));
				break;
			case 8:
				material.SetVector("_BackgroundColor", new Vector4(0.333333f, 0.333333f, .333333f));
				break;
			case 9:
				material.SetVector("_BackgroundColor", new Vector4(0.333333f, 0.333333f, 1));
				break;
			case 10:
				material.SetVector("_BackgroundColor", new Vector4(0.333333f, 1, 0.333333f));
				break;
			case 11:
				material.SetVector("_BackgroundColor", new Vector4(0.333333f, 1, 1f));
				break;
			case 12:
				material.SetVector("_BackgroundColor", new Vector4(1, 0.333333f, 0.333333f));
				break;
			case 13:
				material.SetVector("_BackgroundColor", new Vector4(1, 0.333333f, 1f));
				break;
			case 14:
				material.SetVector("_BackgroundColor", new Vector4(1, 1, 0.333333f));
				break;
			case 15:
				material.SetVector("_BackgroundColor", new Vector4(1, 1, 1));
				break;
			default:
				material.SetVector("_BackgroundColor", new Vector4(0, 0, 0));
				break;
		}

	}
	public float brightnessAdjust = 1;
	public Vector2 rezAdjust = Vector2.one;
}
