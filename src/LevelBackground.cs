/*
 * Builds a horizontally tiled, parallax-scrolling background from profile layers and keeps it in
 * step with the camera. CreateLayers turns each profile layer into a quad-strip mesh with its own
 * material and Billboard component, and loads that layer's snapped backgrounds from Resources.
 * ApplyChanges goes the other way: it reads the Billboards in the scene back into profile layers
 * and custom-background infos. OnCameraMoved moves every layer along a tile grid shifted by a
 * parallax offset, and passes the delta on to the snapped backgrounds. The scene mode, burn and
 * lighting setters push their values to the billboards and snapped backgrounds tracked in the two
 * lists, which CreateLayer fills and ClearLayers empties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class LevelBackground : MonoBehaviour, IBackground, IBurnBackground
{
	/// <summary>
	/// Billboards built by CreateLayer. They receive scene mode, burn and lighting changes, and
	/// ClearLayers destroys their GameObjects.
	/// </summary>
	private readonly List<Billboard> _billboards = new List<Billboard>();

	/// <summary>
	/// Snapped backgrounds instantiated for each layer. OnCameraMoved drops entries whose objects
	/// have been destroyed.
	/// </summary>
	private readonly List<SnappedBackground> _snappedBackgrounds = new List<SnappedBackground>();

	/// <summary>
	/// Returns the live list itself, which stays null until CreateLayers or ApplyChanges first
	/// assigns it.
	/// </summary>
	public IEnumerable<LevelBackground.LayerMesh> Layers
	{
		get
		{
			return this._layers;
		}
	}

	public CommonMaterialPropertiesMap.EventTypeMap.EventType DefaultEventType { get; set; }

	public CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
	{
		get
		{
			return this._sceneMode;
		}
		set
		{
			// Skips the push to every billboard when the mode is unchanged. Snapped backgrounds
			// are not told about scene mode here.
			if (this._sceneMode == value)
			{
				return;
			}
			this._sceneMode = value;
			this.UpdateBillboardsMode();
		}
	}

	public string BgAssetName { get; set; }

	public bool? BurnMode
	{
		get
		{
			return this._burnMode;
		}
		set
		{
			// Nullable Equals treats null and null as equal, so setting null twice does nothing.
			// The other burn setters below have no such check and push on every assignment.
			if (this._burnMode.Equals(value))
			{
				return;
			}
			this._burnMode = value;
			foreach (Billboard billboard in this._billboards)
			{
				billboard.SetBurnMode(this.BurnMode);
			}
			foreach (SnappedBackground snappedBackground in this._snappedBackgrounds)
			{
				snappedBackground.BurnMode = this.BurnMode;
			}
			CustomBackground.SetBurnMode(this, this.BurnMode);
		}
	}

	public Color BurnCannels
	{
		get
		{
			return this._burnChannels;
		}
		set
		{
			this._burnChannels = value;
			foreach (Billboard billboard in this._billboards)
			{
				billboard.SetBurnStartChannels(this.BurnCannels);
			}
			foreach (SnappedBackground snappedBackground in this._snappedBackgrounds)
			{
				snappedBackground.BurnCannels = this.BurnCannels;
			}
			CustomBackground.SetBurnCannels(this, this.BurnCannels);
		}
	}

	public float BurnValue
	{
		get
		{
			return this._burnValue;
		}
		set
		{
			this._burnValue = value;
			foreach (Billboard billboard in this._billboards)
			{
				billboard.SetBurnValue(this.BurnValue);
			}
			foreach (SnappedBackground snappedBackground in this._snappedBackgrounds)
			{
				snappedBackground.BurnValue = this.BurnValue;
			}
			CustomBackground.SetBurnValue(this, this.BurnValue);
		}
	}

	public Texture BurnTexture
	{
		get
		{
			return this._burnTexture;
		}
		set
		{
			this._burnTexture = value;
			foreach (Billboard billboard in this._billboards)
			{
				billboard.SetBurnTexture(this.BurnTexture);
			}
			foreach (SnappedBackground snappedBackground in this._snappedBackgrounds)
			{
				snappedBackground.BurnTexture = this.BurnTexture;
			}
			CustomBackground.SetBurnTexture(this, this.BurnTexture);
		}
	}

	/// <summary>
	/// Only tracked billboards get the mode, so billboards found by ApplyChanges but not built here
	/// are not updated.
	/// </summary>
	private void UpdateBillboardsMode()
	{
		foreach (Billboard billboard in this._billboards)
		{
			billboard.SceneMode = this.SceneMode;
		}
	}

	/// <summary>
	/// Lighting and shading reach only the tracked billboards, not snapped or custom backgrounds.
	/// </summary>
	public void SetCustomLumination(float lumination, float duration)
	{
		foreach (Billboard billboard in this._billboards)
		{
			billboard.SetCustomLumination(lumination, duration);
		}
	}

	public void SetCustomShading(Color shadeColor, float duration)
	{
		foreach (Billboard billboard in this._billboards)
		{
			billboard.SetCustomShading(shadeColor, duration);
		}
	}

	public void ResetCustomLumination()
	{
		foreach (Billboard billboard in this._billboards)
		{
			billboard.ResetCustomLumination();
		}
	}

	public void ResetCustomShade()
	{
		foreach (Billboard billboard in this._billboards)
		{
			billboard.ResetCustomShade();
		}
	}

	/// <summary>
	/// Effects are stopped with a zero soft-remove time before the layers go. Destroy on the
	/// component itself is deferred by Unity to the end of the frame.
	/// </summary>
	public void CallDestroy()
	{
		this.StopBackgroundFx(0f);
		this.ClearLayers();
		this.ClearCustomBackgrounds();
		UnityEngine.Object.Destroy(this);
	}

	/// <summary>
	/// Scans every Billboard in the scene, not just the tracked ones, and replaces _layers with
	/// their LayerMesh records in FindObjectsOfType order. Custom backgrounds whose CreateInfo
	/// returns null are left out.
	/// </summary>
	public void ApplyChanges(out List<LevelBackgroundProfile.Layer> layers, out List<LevelBackgroundProfile.CustomBackgroundInfo> customBackgrounds)
	{
		Billboard[] array = UnityEngine.Object.FindObjectsOfType<Billboard>();
		foreach (Billboard billboard in array)
		{
			Vector3 position = billboard.transform.position;
			// Clears the world x that OnCameraMoved sets, so the saved state does not carry the
			// current scroll position.
			position.x = 0f;
			billboard.transform.position = position;
			billboard.SaveCurrentMode();
		}
		CustomBackground[] array2 = UnityEngine.Object.FindObjectsOfType<CustomBackground>();
		customBackgrounds = (from x in array2.Select((CustomBackground x) => x.CreateInfo())
		where x != null
		select x).ToList<LevelBackgroundProfile.CustomBackgroundInfo>();
		this._layers = (from x in array
		select x.LayerMesh).ToList<LevelBackground.LayerMesh>();
		layers = (from x in this._layers
		select this.CreateLayelProfile(x)).ToList<LevelBackgroundProfile.Layer>();
	}

	/// <summary>
	/// Inverse of CreateLayer: turns the mesh's local y and its height into Top and Bottom
	/// fractions of the view height at the layer's depth, with 0.5 as the centre. Example: view
	/// span 10, billboard height 4 at scale 1 gives a fraction of 0.4; local y 1 gives a centre of
	/// 0.6, so Bottom is 0.4 and Top is 0.8.
	/// </summary>
	private LevelBackgroundProfile.Layer CreateLayelProfile(LevelBackground.LayerMesh layerMesh)
	{
		float z = layerMesh.Mesh.transform.localPosition.z;
		Vector3 vector;
		Vector3 vector2;
		Vector3 vector3;
		Vector3 vector4;
		this.GetCameraRays(z, out vector, out vector2, out vector3, out vector4);
		// Vertical span at depth z, taken as the first ray's y minus the fourth ray's y.
		// CreateLayer derives it the same way.
		float num = vector.y - vector4.y;
		float num2 = layerMesh.BillboardSize.y * layerMesh.Mesh.transform.localScale.y;
		float num3 = num2 / num;
		float num4 = 0.5f + layerMesh.Mesh.transform.localPosition.y / num;
		float num5 = num4 - num3 / 2f;
		float num6 = num4 + num3 / 2f;
		LevelBackgroundProfile.Layer layer = new LevelBackgroundProfile.Layer
		{
			Top = num6,
			Bottom = num5,
			Depth = z,
			ShiftScale = layerMesh.ShiftScale,
			ImageSprite = layerMesh.ImageSprite,
			AlphaMaskSprite = layerMesh.AlphaMaskSprite,
			Type = layerMesh.Type,
			BlinkSprite = layerMesh.BlinkSprite,
			FixedHeight = num2,
			FixHeight = layerMesh.FixHeight,
			FixedY = layerMesh.Mesh.transform.localPosition.y,
			ModeProperties = new LevelBackgroundProfile.SceneModeProperties[Enum.GetValues(typeof(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)).Length]
		};
		// The profile gets its own array, sized to the number of SceneMode values.
		for (int i = 0; i < layerMesh.ModeProperties.Length; i++)
		{
			layer.ModeProperties[i] = layerMesh.ModeProperties[i];
		}
		// A snapped background belongs to this layer only if its parent billboard holds this exact
		// LayerMesh instance (reference equality). The search covers the whole scene.
		IEnumerable<SnappedBackground> enumerable = from x in UnityEngine.Object.FindObjectsOfType<SnappedBackground>()
		where x.Parent.LayerMesh == layerMesh
		select x;
		layer.SnappedBackgrounds = (from x in enumerable.Select((SnappedBackground x) => x.CreateInfo(base.transform.position, layerMesh))
		where x != null
		select x).ToList<LevelBackgroundProfile.SnappedBackgroundInfo>();
		return layer;
	}

	/// <summary>
	/// Returns null when the layer or its image sprite is missing; CreateLayers skips such entries.
	/// Otherwise it builds a row of identical quads wide enough to cover the view, parents it under
	/// the camera or the given object, and registers the billboard and its snapped backgrounds.
	/// </summary>
	private LevelBackground.LayerMesh CreateLayer(LevelBackgroundProfile.Layer layer, GameObject parent = null)
	{
		if (layer == null || layer.ImageSprite == null)
		{
			return null;
		}
		Vector3 vector;
		Vector3 vector2;
		Vector3 vector3;
		Vector3 vector4;
		this.GetCameraRays(layer.Depth, out vector, out vector2, out vector3, out vector4);
		float num = vector.y - vector4.y;
		float num2 = vector2.x - vector.x;
		float num3 = num * layer.Bottom;
		// With FixHeight the height is exactly FixedHeight, and Top is ignored.
		float num4 = (!layer.FixHeight) ? (num * layer.Top) : (num3 + layer.FixedHeight);
		float depth = layer.Depth;
		float num5 = num4 - num3;
		float num6 = num5 * layer.AspectRatio;
		// Vertical centre offset from the view centre. Example: Top 0.8, Bottom 0.4 and span 10
		// give (0.6 - 0.5) * 10 = 1, which matches what CreateLayelProfile reads back.
		float num7 = (!layer.FixHeight) ? ((layer.Top + layer.Bottom) / 2f - 0.5f) * num : layer.FixedY;
		float num8 = num2 / num6;
		// Tile count is the view width divided by the tile width, rounded up, at least 3 and then
		// made odd. Example: width 20 and tile 6 give 3.33, then 4, then 5.
		int num9 = Mathf.CeilToInt(num8);
		if (num9 < 3)
		{
			num9 = 3;
		}
		if (num9 % 2 == 0)
		{
			num9++;
		}
		List<Vector2> list = new List<Vector2>();
		List<Vector2> list2 = new List<Vector2>();
		List<Vector3> list3 = new List<Vector3>();
		List<int> list4 = new List<int>();
		// Half the strip width; the strip is centred on the object's origin.
		float num10 = (float)num9 * num6 / 2f;
		float num11 = layer.ImageSprite.textureRect.xMax / (float)layer.ImageSprite.texture.width;
		float num12 = layer.ImageSprite.textureRect.xMin / (float)layer.ImageSprite.texture.width;
		// The v range is pulled in by one pixel at both top and bottom.
		float num13 = (layer.ImageSprite.textureRect.yMax - 1f) / (float)layer.ImageSprite.texture.height;
		float num14 = (layer.ImageSprite.textureRect.yMin + 1f) / (float)layer.ImageSprite.texture.height;
		for (int i = 0; i < num9; i++)
		{
			list.Add(new Vector2(num12, num14));
			list.Add(new Vector2(num12, num13));
			list.Add(new Vector2(num11, num13));
			list.Add(new Vector2(num11, num14));
			// The second UV set is filled only when a blink or alpha-mask sprite exists, and blink
			// wins when both do. Otherwise uv2 stays empty.
			if (layer.BlinkSprite != null || layer.AlphaMaskSprite != null)
			{
				Sprite sprite = (!(layer.BlinkSprite != null)) ? layer.AlphaMaskSprite : layer.BlinkSprite;
				float num15 = sprite.textureRect.xMax / (float)sprite.texture.width;
				float num16 = sprite.textureRect.xMin / (float)sprite.texture.width;
				float num17 = (sprite.textureRect.yMax - 1f) / (float)sprite.texture.height;
				float num18 = (sprite.textureRect.yMin + 1f) / (float)sprite.texture.height;
				list2.Add(new Vector2(num16, num18));
				list2.Add(new Vector2(num16, num17));
				list2.Add(new Vector2(num15, num17));
				list2.Add(new Vector2(num15, num18));
			}
			// Quad i starts at -half width + i * tile width. Example: 5 tiles of width 6 start at
			// -15, -9, -3, 3 and 9. Vertices run bottom-left, top-left, top-right, bottom-right,
			// split into triangles (0,1,2) and (0,2,3).
			float num19 = -num10 + num6 * (float)i;
			list3.Add(new Vector3(num19, -num5 / 2f, 0f));
			list3.Add(new Vector3(num19, num5 / 2f, 0f));
			list3.Add(new Vector3(num6 + num19, num5 / 2f, 0f));
			list3.Add(new Vector3(num6 + num19, -num5 / 2f, 0f));
			list4.Add(i * 4);
			list4.Add(i * 4 + 1);
			list4.Add(i * 4 + 2);
			list4.Add(i * 4);
			list4.Add(i * 4 + 2);
			list4.Add(i * 4 + 3);
		}
		Mesh sharedMesh = new Mesh
		{
			vertices = list3.ToArray(),
			uv = list.ToArray(),
			uv2 = list2.ToArray(),
			triangles = list4.ToArray()
		};
		GameObject gameObject = new GameObject(layer.ImageSprite.name);
		Billboard billboard = gameObject.AddComponent<Billboard>();
		billboard.CreatedOnPlay = true;
		// Every layer built here starts with a grid shift of zero.
		int num20 = 0;
		this._billboards.Add(billboard);
		// Without a parent the strip hangs under this object's Camera, so a Camera component must
		// sit on the same GameObject.
		gameObject.transform.parent = ((!(parent == null)) ? parent.transform : base.GetComponent<Camera>().transform);
		gameObject.transform.localPosition = new Vector3(0f, num7, depth);
		MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = sharedMesh;
		MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
		bool flag = layer.BlinkSprite != null;
		Shader shaderByBackgroundType = LevelBackground.GetShaderByBackgroundType(layer.Type, flag);
		Material material = new Material(shaderByBackgroundType)
		{
			mainTexture = layer.ImageSprite.texture
		};
		if (layer.AlphaMaskSprite != null && material.HasProperty("_AlphaTex"))
		{
			material.SetTexture("_AlphaTex", layer.AlphaMaskSprite.texture);
		}
		if (flag && material.HasProperty("_BlinkTex"))
		{
			material.SetTexture("_BlinkTex", layer.BlinkSprite.texture);
		}
		meshRenderer.sharedMaterial = material;
		// Nearer layers get a higher sorting order, for example world z 2.5 gives -250. Each layer
		// has its own new material, so the render queue change below affects only this layer.
		meshRenderer.sortingOrder = -Mathf.RoundToInt(meshRenderer.transform.position.z * 100f);
		if (meshRenderer.transform.position.z < 3f)
		{
			meshRenderer.sharedMaterial.renderQueue++;
		}
		else
		{
			meshRenderer.sharedMaterial.renderQueue--;
		}
		LevelBackground.LayerMesh layerMesh = new LevelBackground.LayerMesh
		{
			Mesh = meshFilter,
			BillboardSize = new Vector2(num6, num5),
			ShiftScale = layer.ShiftScale,
			AlphaMaskSprite = layer.AlphaMaskSprite,
			ImageSprite = layer.ImageSprite,
			Type = layer.Type,
			BlinkSprite = layer.BlinkSprite,
			FixHeight = layer.FixHeight,
			ModeProperties = new LevelBackgroundProfile.SceneModeProperties[Enum.GetValues(typeof(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)).Length],
			ShiftX = num20
		};
		if (flag)
		{
			gameObject.AddComponent<Blinker>();
		}
		for (int j = 0; j < layer.ModeProperties.Length; j++)
		{
			layerMesh.ModeProperties[j] = layer.ModeProperties[j];
		}
		// Switched off while the initial scene mode is applied, then switched back on for later
		// mode changes.
		billboard.SaveMaterialWhileModeChanging = false;
		billboard.LayerMesh = layerMesh;
		billboard.SceneMode = this.SceneMode;
		billboard.UpdateSceneMode();
		billboard.SaveMaterialWhileModeChanging = true;
		foreach (LevelBackgroundProfile.SnappedBackgroundInfo snappedBackgroundInfo in layer.SnappedBackgrounds)
		{
			// Missing assets are skipped silently. A loaded asset is cast to GameObject and must
			// carry a SnappedBackground component.
			UnityEngine.Object @object = Resources.Load(snappedBackgroundInfo.ObjectPath);
			if (!(@object == null))
			{
				Vector3 position = SnappedBackground.CalcPos(base.transform.position, billboard, snappedBackgroundInfo);
				GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(@object, position, Quaternion.identity);
				// Removes the suffix Unity adds to instantiated objects, so the name matches the
				// asset name.
				if (gameObject2.name.EndsWith("(Clone)"))
				{
					gameObject2.name = gameObject2.name.Substring(0, gameObject2.name.Length - "(Clone)".Length);
				}
				gameObject2.transform.localScale = snappedBackgroundInfo.Scale;
				SnappedBackground component = gameObject2.GetComponent<SnappedBackground>();
				component.AssetPath = snappedBackgroundInfo.ObjectPath;
				component.Parent = billboard;
				component.InitBillboard();
				this._snappedBackgrounds.Add(component);
			}
		}
		return layerMesh;
	}

	/// <summary>
	/// Both winter and phoenix layer types share one shader. Every other type outside the opaque
	/// case uses the blink variant only when useBlink is set.
	/// </summary>
	public static Shader GetShaderByBackgroundType(LevelBackgroundProfile.Layer.LayerType layerType, bool useBlink = false)
	{
		switch (layerType)
		{
		case LevelBackgroundProfile.Layer.LayerType.WinterChill:
		case LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix:
			return Shader.Find("KT/AmbientTransparentCustomAlpha");
		case LevelBackgroundProfile.Layer.LayerType.BackgroundOpaqueNoAlpha:
			return Shader.Find("KT/Universal/Background Opaque No Alpha Texture");
		default:
			return (!useBlink) ? Shader.Find("KT/Universal/Background2") : Shader.Find("KT/Universal/BackgroundBlink2");
		}
	}

	/// <summary>
	/// Leaves _layers empty but non-null. Billboards that were already destroyed are filtered out
	/// before DestroyImmediate.
	/// </summary>
	private void ClearLayers()
	{
		if (this._layers != null)
		{
			this._layers.Clear();
		}
		foreach (Billboard billboard in from x in this._billboards
		where x != null
		select x)
		{
			UnityEngine.Object.DestroyImmediate(billboard.gameObject);
		}
		foreach (SnappedBackground snappedBackground in this._snappedBackgrounds)
		{
			snappedBackground.CallDestory();
		}
		this._snappedBackgrounds.Clear();
		this._billboards.Clear();
	}

	public void ClearCustomBackgrounds()
	{
		CustomBackground.CallDestroy(this);
	}

	/// <summary>
	/// Rebuilds from scratch: old tracked layers are destroyed first. Custom backgrounds are not
	/// touched here.
	/// </summary>
	public void CreateLayers(IEnumerable<LevelBackgroundProfile.Layer> layers, GameObject parent = null, bool showFromBurn = false)
	{
		this.ClearLayers();
		if (this._layers == null)
		{
			this._layers = new List<LevelBackground.LayerMesh>();
		}
		foreach (LevelBackgroundProfile.Layer layer in layers)
		{
			LevelBackground.LayerMesh layerMesh = this.CreateLayer(layer, parent);
			if (layerMesh != null)
			{
				this._layers.Add(layerMesh);
			}
		}
	}

	/// <summary>
	/// Destroys every background object in the scene, whoever owns it. No instance's tracking lists
	/// are cleared.
	/// </summary>
	public static void RemoveAllBackgrounds()
	{
		Billboard[] array = UnityEngine.Object.FindObjectsOfType<Billboard>();
		foreach (Billboard billboard in array)
		{
			UnityEngine.Object.DestroyImmediate(billboard.gameObject);
		}
		SnappedBackground[] array2 = UnityEngine.Object.FindObjectsOfType<SnappedBackground>();
		foreach (SnappedBackground snappedBackground in array2)
		{
			UnityEngine.Object.DestroyImmediate(snappedBackground.gameObject);
		}
		CustomBackground[] array3 = UnityEngine.Object.FindObjectsOfType<CustomBackground>();
		foreach (CustomBackground customBackground in array3)
		{
			UnityEngine.Object.DestroyImmediate(customBackground.gameObject);
		}
	}

	public void SetCameraBackgroundColor(Color color)
	{
		base.GetComponent<Camera>().backgroundColor = color;
	}

	/// <summary>
	/// Without a parent it falls back to the CombatCamera and does nothing, beyond clearing, when
	/// there is none. Instances are positioned relative to the parent but not parented to it.
	/// </summary>
	public void CreateCustomBacgrounds(IEnumerable<LevelBackgroundProfile.CustomBackgroundInfo> infos, GameObject parent = null)
	{
		this.ClearCustomBackgrounds();
		if (parent == null)
		{
			CombatCamera combatCamera = UnityEngine.Object.FindObjectOfType<CombatCamera>();
			if (combatCamera == null)
			{
				return;
			}
			parent = combatCamera.gameObject;
		}
		foreach (LevelBackgroundProfile.CustomBackgroundInfo customBackgroundInfo in infos)
		{
			Vector3 position = parent.transform.position + customBackgroundInfo.CameraDistance;
			string text = customBackgroundInfo.BackgroundObjectPath;
			// Turns an asset path into a Resources path, for example
			// "Assets/Resources/Bg/Sky.prefab" becomes "Bg/Sky".
			if (text.StartsWith("Assets/Resources/"))
			{
				text = text.Substring("Assets/Resources/".Length);
			}
			if (text.EndsWith(".prefab"))
			{
				text = text.Substring(0, text.Length - ".prefab".Length);
			}
			GameObject gameObject = Resources.Load<GameObject>(text);
			if (!(gameObject == null))
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject, position, Quaternion.identity);
				if (!(gameObject2 == null))
				{
					if (gameObject2.name.EndsWith("(Clone)"))
					{
						gameObject2.name = gameObject2.name.Substring(0, gameObject2.name.Length - "(Clone)".Length);
					}
					gameObject2.transform.localScale = customBackgroundInfo.Scale;
					CustomBackground component = gameObject2.GetComponent<CustomBackground>();
					// Prefabs without a CustomBackground are still instantiated but are not linked
					// to this background.
					if (component != null)
					{
						component.ParentBackground = this;
						component.PrefabFilePath = text;
					}
				}
			}
		}
	}

	/// <summary>
	/// Snaps each layer to a tile grid near the camera, shifted by a parallax offset o = deltaSum *
	/// -ShiftScale / 2, so the mesh jumps in whole tile widths plus o. Example: tile 6, ShiftX 0,
	/// ShiftScale 1, deltaSum 4 gives o = -2; camera x 14 gives (14 + 2) / 6 = 2.67, rounding to 3,
	/// so x = 18 - 2 = 16.
	/// </summary>
	public void OnCameraMoved(float delta)
	{
		if (!this._startMoveDone)
		{
			// The first call forces a tiny nonzero delta, so layers are placed even when the first
			// real delta is zero.
			delta = 0.0001f;
			this._startMoveDone = true;
		}
		if (Mathf.Abs(delta) <= 1E-08f)
		{
			return;
		}
		this._deltaSum += delta;
		if (this._layers != null)
		{
			foreach (LevelBackground.LayerMesh layerMesh in this._layers)
			{
				Transform transform = layerMesh.Mesh.transform;
				Vector3 position = transform.position;
				position.x = Mathf.Round((CombatCamera.Instance.Pos.x - this._deltaSum * -layerMesh.ShiftScale / 2f) / layerMesh.BillboardSize.x - layerMesh.ShiftX) * layerMesh.BillboardSize.x + layerMesh.BillboardSize.x * layerMesh.ShiftX + this._deltaSum * -layerMesh.ShiftScale / 2f;
				transform.position = position;
			}
		}
		// Destroyed entries are removed in place, and i is decremented so the next entry is not
		// skipped.
		for (int i = 0; i < this._snappedBackgrounds.Count; i++)
		{
			SnappedBackground snappedBackground = this._snappedBackgrounds[i];
			if (snappedBackground == null)
			{
				this._snappedBackgrounds.RemoveAt(i);
				i--;
			}
			else
			{
				snappedBackground.CameraMoved(delta);
			}
		}
	}

	/// <summary>
	/// Lazy query over _layers, run again on each enumeration. The Billboard is read from each
	/// layer's mesh object.
	/// </summary>
	public IEnumerable<Billboard> GetBillboardsOfType(LevelBackgroundProfile.Layer.LayerType layerType)
	{
		return from billboard in (from layerMesh in this._layers
		select layerMesh.Mesh.GetComponent<Billboard>())
		where billboard != null && billboard.LayerMesh.Type == layerType
		select billboard;
	}

	public void FadeIn(float from, float to, float duration, LevelBackgroundProfile.Layer.LayerType layerType)
	{
		IEnumerable<Billboard> billboardsOfType = this.GetBillboardsOfType(layerType);
		foreach (Billboard billboard in billboardsOfType)
		{
			billboard.FadeIn(from, to, duration);
		}
	}

	public void FadeOut(float duration, LevelBackgroundProfile.Layer.LayerType layerType)
	{
		IEnumerable<Billboard> billboardsOfType = this.GetBillboardsOfType(layerType);
		foreach (Billboard billboard in billboardsOfType)
		{
			billboard.FadeOut(duration);
		}
	}

	/// <summary>
	/// Each effect gets removeDuration as its soft-remove time before removal. The list is dropped
	/// even when no FxController exists.
	/// </summary>
	public void StopBackgroundFx(float removeDuration = 1f)
	{
		if (this._backgroundFxs != null && FxController.Instance != null)
		{
			foreach (FxController.ParticleSystemContainer particleSystemContainer in this._backgroundFxs)
			{
				particleSystemContainer.SoftRemoveTimer = removeDuration;
				FxController.Instance.RemoveFx(particleSystemContainer, true);
			}
		}
		this._backgroundFxs = null;
	}

	public void CreateBackgroundFx(FxEventMapProfile.FxEvent fxEvent)
	{
		this.StopBackgroundFx(0f);
		base.StartCoroutine(this.StartBackgroundEffect(fxEvent));
	}

	/// <summary>
	/// Polls once per frame until the character and its FX event map exist. The returned effects
	/// are then marked Unlimited.
	/// </summary>
	private IEnumerator StartBackgroundEffect(FxEventMapProfile.FxEvent fxEvent)
	{
		while (Global.Instance.Character == null || Global.Instance.Character.FxEventMap == null)
		{
			yield return null;
		}
		this._backgroundFxs = Global.Instance.Character.OnFxEvent(fxEvent, true);
		foreach (FxController.ParticleSystemContainer particleSystemContainer in this._backgroundFxs)
		{
			particleSystemContainer.Unlimited = true;
		}
		yield break;
	}

	/// <summary>
	/// Null until CreateLayers or ApplyChanges runs. OnCameraMoved and GetBillboardsOfType read it.
	/// </summary>
	private List<LevelBackground.LayerMesh> _layers;

	private bool _startMoveDone;

	private List<FxController.ParticleSystemContainer> _backgroundFxs;

	private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode _sceneMode;

	/// <summary>
	/// Camera movement summed across calls, which drives the parallax offset in OnCameraMoved.
	/// </summary>
	private float _deltaSum;

	private bool? _burnMode;

	private Color _burnChannels;

	private float _burnValue;

	private Texture _burnTexture;

	/// <summary>
	/// Runtime record for one built layer. BillboardSize.x is the width of one tile and y is the
	/// strip height. ModeProperties has one slot per SceneMode value. ShiftX is not serialized and
	/// offsets the tile grid in OnCameraMoved.
	/// </summary>
	[Serializable]
	public class LayerMesh
	{
		public Texture Image;

		public Texture AlphaMask;

		public Sprite ImageSprite;

		public Sprite AlphaMaskSprite;

		public Texture BlinkTexture;

		public Sprite BlinkSprite;

		public MeshFilter Mesh;

		public Vector2 BillboardSize;

		public float ShiftScale;

		public bool FixHeight;

		public LevelBackgroundProfile.Layer.LayerType Type;

		public LevelBackgroundProfile.SceneModeProperties[] ModeProperties = new LevelBackgroundProfile.SceneModeProperties[Enum.GetValues(typeof(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)).Length];

		[NonSerialized]
		public float ShiftX;
	}
}
