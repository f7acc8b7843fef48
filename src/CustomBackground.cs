/*
 * Tiles a background prefab horizontally so that copies cover the combat camera's view, moves them
 * in parallax with the camera, and applies shared burn shader settings to them. A static linked
 * list holds every live tile in left-to-right order. Start seeds the list with one instance only
 * when the list is empty. OnCameraMoved shifts each tile, clones the end tiles until the view plus
 * a margin is covered, and destroys tiles that are wholly outside it. The static Set* methods push
 * burn state to every tile whose ParentBackground matches, and each property setter writes that
 * state into the child materials collected in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class CustomBackground : MonoBehaviour, IBurnBackground
{
	/// <summary>
	/// Ordered left to right by x, and shared by all instances whatever their ParentBackground.
	/// </summary>
	static readonly LinkedList<CustomBackground> CustomBackgrounds = new LinkedList<CustomBackground>();
	public float ShiftScale;
	/// <summary>
	/// Visible width at the seeding tile's depth, computed once in Start and used for every tile's
	/// edge tests.
	/// </summary>
	static float _layerWidth;

	/// <summary>
	/// Spacing between neighbouring copies, and the extent used when testing a tile's edges against
	/// the view.
	/// </summary>
	public float Width = 100f;

	public string PrefabFilePath;
	public LevelBackground ParentBackground { get; set; }

	/// <summary>
	/// Holds the sharedMaterial of each direct child's Renderer, so writes go to the material
	/// assets and reach every renderer that uses them.
	/// </summary>
	List<Material> _materials;
	int _burnId;

	int _burnTexId;
	int _startBurnColorId;

	/// <summary>
	/// Null disables burning, true selects burn-in and false selects burn-out.
	/// </summary>
	bool? _burnMode;

	public bool? BurnMode
	{
		get { return _burnMode; }
		set
		{
			_burnMode = value;

			// Before Awake fills the materials, the value is only stored.
			if (_materials == null)
				return;

			foreach (var material in _materials)
			{
				// Each branch leaves exactly one of the three keywords enabled.
				if (!BurnMode.HasValue)
				{
					material.DisableKeyword("ENABLE_BURNIN");
					material.DisableKeyword("ENABLE_BURNOUT");
					material.EnableKeyword("DISABLE_BURN");

				}
				else if (BurnMode.Value)
				{
					material.DisableKeyword("DISABLE_BURN");
					material.DisableKeyword("ENABLE_BURNOUT");
					material.EnableKeyword("ENABLE_BURNIN");
				}
				else
				{
					material.DisableKeyword("DISABLE_BURN");
					material.DisableKeyword("ENABLE_BURNIN");
					material.EnableKeyword("ENABLE_BURNOUT");
				}
			}
		}
	}

	Color _burnCannels;

	public Color BurnCannels
	{
		get { return _burnCannels; }
		set
		{
			_burnCannels = value;

			if (_materials == null)
				return;

			foreach (var material in _materials)
			{
				// Materials whose shader lacks the property are skipped.
				if (material.HasProperty(_startBurnColorId))
					material.SetColor(_startBurnColorId, BurnCannels);
			}
		}
	}

	float _burnValue;

	public float BurnValue
	{
		get { return _burnValue; }
		set
		{
			_burnValue = value;

			if (_materials == null)
				return;

			foreach (var material in _materials)
			{
				if (material.HasProperty(_burnId))
					material.SetFloat(_burnId, BurnValue);
			}
		}
	}

	Texture _burnTexture;

	public Texture BurnTexture
	{
		get { return _burnTexture; }
		set
		{
			_burnTexture = value;

			if (_materials == null)
				return;

			foreach (var material in _materials)
			{
				if (material.HasProperty(_burnTexId))
					material.SetTexture(_burnTexId, BurnTexture);
			}
		}
	}

	public static void SetBurnMode(LevelBackground levelBackground, bool? burnMode)
	{
		// Matches by reference to the parent, so tiles with a null ParentBackground are reached
		// only when null is passed.
		var backgrounds = CustomBackgrounds.Where(x => x.ParentBackground == levelBackground);
		foreach (var background in backgrounds)
			background.BurnMode = burnMode;
	}

	public static void SetBurnCannels(LevelBackground levelBackground, Color burnChannels)
	{
		var backgrounds = CustomBackgrounds.Where(x => x.ParentBackground == levelBackground);
		foreach (var background in backgrounds)
			background.BurnCannels = burnChannels;
	}

	public static void SetBurnValue(LevelBackground levelBackground, float burnValue)
	{
		var backgrounds = CustomBackgrounds.Where(x => x.ParentBackground == levelBackground);
		foreach (var background in backgrounds)
		{
			background.BurnValue = burnValue;
		}
	}

	public static void SetBurnTexture(LevelBackground levelBackground, Texture burnTexture)
	{
		var backgrounds = CustomBackgrounds.Where(x => x.ParentBackground == levelBackground);
		foreach (var background in backgrounds)
			background.BurnTexture = burnTexture;
	}

	public LevelBackgroundProfile.CustomBackgroundInfo CreateInfo()
	{
		// Returns null when no CombatCamera exists; CameraDistance is the offset from the camera
		// to this tile.
		var combatCamera = FindObjectOfType<CombatCamera>();
		if (combatCamera == null)
			return null;
		return new LevelBackgroundProfile.CustomBackgroundInfo
		{
			Scale = transform.localScale,
			ShiftScale = ShiftScale,
			CameraDistance = transform.position - combatCamera.transform.position,
		};
	}

	void Awake()
	{
		_burnId = Shader.PropertyToID("_Burn");
		_burnTexId = Shader.PropertyToID("_BurnTex");
		_startBurnColorId = Shader.PropertyToID("_StartBurnColor");

		// Expects every direct child to carry a Renderer.
		_materials = new List<Material>(transform.childCount);
		for (int i = 0; i < transform.childCount; i++)
			_materials.Add(transform.GetChild(i).GetComponent<Renderer>().sharedMaterial);
	}

	void Start()
	{
		// Clones made by OnCameraMoved are already in the list when their Start runs, so only the
		// first instance seeds the strip.
		if (CustomBackgrounds.Any())
			return;

		var combatCamera = CombatCamera.Instance;
		if (combatCamera == null || combatCamera.CameraProfile == null)
			return;

		CustomBackgrounds.AddLast(this);

		// Measures the distance along z only.
		_layerWidth = CombatCamera.Instance.GetScreenWidth(Mathf.Abs(transform.position.z - combatCamera.transform.position.z));

		// A zero delta fills the view around the seed tile without moving anything.
		OnCameraMoved(0f);

		if (ParentBackground != null)
		{
			SetBurnMode(ParentBackground, ParentBackground.BurnMode);
			SetBurnTexture(ParentBackground, ParentBackground.BurnTexture);
			SetBurnCannels(ParentBackground, ParentBackground.BurnCannels);
			SetBurnValue(ParentBackground, ParentBackground.BurnValue);
		}
	}

	void OnDestroy()
	{
		CustomBackgrounds.Remove(this);
	}

	public static void CallDestroy(LevelBackground parentBackground)
	{
		// Copied with ToList because the loop removes from the list it filters.
		var backgrounds = CustomBackgrounds.Where(x => x.ParentBackground == parentBackground).ToList();
		foreach (var background in backgrounds)
		{
			CustomBackgrounds.Remove(background);
			Destroy(background.gameObject);
		}
	}

	public static void OnCameraMoved(float delta)
	{
		if (CombatCamera.Instance == null)
			return;

		foreach (var customBackground in CustomBackgrounds)
		{
			// Parallax step: with a delta of 2 and a ShiftScale of 0.5, the tile moves 1 unit
			// along x.
			customBackground.transform.position += new Vector3(delta * customBackground.ShiftScale, 0f, 0f);
		}

		// Adds 1 unit of margin beyond each screen edge.
		var screenLeftX = CombatCamera.Instance.transform.position.x - _layerWidth / 2f - 1f;
		var screenRightX = CombatCamera.Instance.transform.position.x + _layerWidth / 2f + 1f;

		var node = CustomBackgrounds.First;
		while (node != null)
		{
			var customBackground = node.Value;
			// Only the head is extended, and the loop restarts at each new head until the view is
			// covered. With Width 100, a head at x=0 and screenLeftX at -80, the left edge is -50,
			// so a clone is placed at -100; its left edge is -150 and the loop moves on.
			if (node == CustomBackgrounds.First)
			{
				var leftEdge = customBackground.transform.position.x - customBackground.Width / 2f;
				if (leftEdge > screenLeftX)
				{
					var newBackgroundObject = Instantiate(customBackground.gameObject, customBackground.transform.position - new Vector3(customBackground.Width, 0f, 0f),
						Quaternion.identity);
					newBackgroundObject.transform.localScale = customBackground.transform.localScale;
					var newBackground = newBackgroundObject.GetComponent<CustomBackground>();
					newBackground.ParentBackground = node.Value.ParentBackground;

					CustomBackgrounds.AddFirst(newBackground);
					node = CustomBackgrounds.First;
					continue;
				}
			}

			// The next node is taken before removal so that iteration can continue.
			if (customBackground.transform.position.x + customBackground.Width / 2f < screenLeftX)
			{
				Destroy(customBackground.gameObject);

				var nodeForRemove = node;
				node = node.Next;
				CustomBackgrounds.Remove(nodeForRemove);
			}
			else
				node = node.Next;
		}

		// Mirrors the left pass, walking from the tail toward the head.
		node = CustomBackgrounds.Last;
		while (node != null)
		{
			var customBackground = node.Value;
			if (node == CustomBackgrounds.Last)
			{
				var rightEdge = customBackground.transform.position.x + customBackground.Width / 2f;
				if (rightEdge < screenRightX)
				{
					var newBackgroundObject = Instantiate(customBackground.gameObject, customBackground.transform.position + new Vector3(customBackground.Width, 0f, 0f),
						Quaternion.identity);

					newBackgroundObject.transform.localScale = customBackground.transform.localScale;
					var newBackground = newBackgroundObject.GetComponent<CustomBackground>();
					newBackground.ParentBackground = node.Value.ParentBackground;

					CustomBackgrounds.AddLast(newBackground);
					node = CustomBackgrounds.Last;
					continue;
				}
			}

			// A tile is destroyed only when its left edge lies past the right margin.
			if (customBackground.transform.position.x - customBackground.Width / 2f > screenRightX)
			{
				Destroy(customBackground.gameObject);

				var nodeForRemove = node;
				node = node.Previous;
				CustomBackgrounds.Remove(nodeForRemove);
			}
			else
				node = node.Previous;
		}
	}
}
