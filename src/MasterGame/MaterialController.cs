/*
 * Keeps material parameters in step with scene modes and timed material events. _eventNodes is a
 * grid indexed by scene mode and then object type; each node holds a material profile and its
 * registered handlers. _sceneModeHolders keeps a stack of profile holders for each scene mode, and
 * the last entry in that stack is applied. Start builds both from the current level's default back
 * type, so the other methods need Start to have run first. StartEvent and StopEvent push and pop
 * entries keyed by a caller's holder object, while Update ticks every node each frame.
 */
namespace MasterGame
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using UnityEngine;

	public class MaterialController : MonoBehaviour
	{
		#region static and constants

		/// <summary>
		/// Enum value counts serve as list sizes and loop bounds. Loop indices are cast back to the
		/// enums, so the values are treated as 0 to count minus 1.
		/// </summary>
		public static readonly int SceneModesCount =
			Enum.GetValues(typeof(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)).Length;
		public static readonly int ObjectTypesCount =
			Enum.GetValues(typeof(CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType)).Length;

		#endregion

		#region variables and properties

		private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode _currentSceneMode;
		
		private readonly List<List<MaterialEventNode>> _eventNodes =
			new List<List<MaterialEventNode>>(SceneModesCount);
		/// <summary>
		/// Entry 0 of each list is the default, added in Start with a null holder; events append
		/// after it.
		/// </summary>
		private readonly List<List<SceneModeHolder>> _sceneModeHolders =
			new List<List<SceneModeHolder>>(SceneModesCount);

		public static MaterialController Instance { get; private set; }

		public CommonMaterialPropertiesMap CommonMaterialProperties { get; private set; }

		public CommonMaterialPropertiesMap.SceneTypeMap.SceneMode CurrentSceneMode
		{
			get
			{
				return this._currentSceneMode;
			}
			set
			{
				this._currentSceneMode = value;
				// Passes the mode to the combat camera background first, then forces the new
				// mode's parameters onto its handlers.
				CombatCamera.Instance.BackgroundSwitchController.SceneMode = value;
				this.ApplyMaterialParams(true);
			}
		}

		#endregion

		#region unity methods

		private void Awake()
		{
			Instance = this;
			// Resources.Load returns null if the asset is missing, and Start dereferences this
			// map.
			this.CommonMaterialProperties = Resources.Load<CommonMaterialPropertiesMap>(@"DesignData/MaterialProfiles/CommonMaterialPropertiesMap");
		}

		private void Start()
		{
			// The defaults come from the back type of the current level's layer.
			var eventType = Global.Instance.CurrentLevel.Layer.DefaultBackType;

			for (var i = 0; i < SceneModesCount; i++)
			{
				this._sceneModeHolders.Add(new List<SceneModeHolder>());
			}

			for (var i = 0; i < SceneModesCount; i++)
			{
				var sceneMode = (CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)i;
				var targetTypeMap = this.CommonMaterialProperties.FindOrAddTargetTypeMap(eventType, sceneMode);

				this.AddSceneMode(sceneMode, null, targetTypeMap);

				var eventNodeList = new List<MaterialEventNode>(ObjectTypesCount);
				for (var j = 0; j < ObjectTypesCount; j++)
				{
					var eventNode = new MaterialEventNode();
					// The default map must hold at least ObjectTypesCount profiles.
					var materialProfile = targetTypeMap.MaterialProfiles[j];
					eventNode.MaterialProfile = materialProfile;
					eventNodeList.Add(eventNode);
				}

				this._eventNodes.Add(eventNodeList);
			}
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Replaces each scene mode's default entry with the profiles for eventType and moves each
		/// node to them over duration.
		/// </summary>
		public void ChangeDefaultBackType(CommonMaterialPropertiesMap.EventTypeMap.EventType eventType, float duration)
		{
			for (var i = 0; i < SceneModesCount; i++)
			{
				var sceneMode = (CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)i;
				var sceneModeHolders = this._sceneModeHolders[i];
				if (sceneModeHolders == null || !sceneModeHolders.Any())
				{
					continue;
				}
                // A mode whose first entry belongs to a holder is left unchanged; only a default
                // with a null holder is replaced.
                if (sceneModeHolders[0].Holder != null)
                {
                    continue;
                }
				var targetTypeMap = this.CommonMaterialProperties.FindOrAddTargetTypeMap(eventType, sceneMode);

                var sceneModeHolder = new SceneModeHolder(null, targetTypeMap);
				sceneModeHolders[0] = sceneModeHolder;

				var eventNodeList = this._eventNodes[i];
				for (var j = 0; j < eventNodeList.Count; j++)
				{
					var materialProfile = targetTypeMap.MaterialProfiles[j];
					eventNodeList[j].ChangeDefaultParams(materialProfile, duration);
				}
			}

			this.ApplyMaterialParams(true);
		}

		/// <summary>
		/// Runs the same node transition as ChangeDefaultBackType but leaves the holders alone and
		/// applies nothing, so handlers change only as Update applies the nodes.
		/// </summary>
		public void MixInEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType eventType, float duration)
		{
			for (var i = 0; i < SceneModesCount; i++)
			{
				var sceneMode = (CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)i;
				var targetTypeMap = this.CommonMaterialProperties.FindOrAddTargetTypeMap(eventType, sceneMode);

				var eventNodeList = this._eventNodes[i];
				for (var j = 0; j < eventNodeList.Count; j++)
				{
					var materialProfile = targetTypeMap.MaterialProfiles[j];
					eventNodeList[j].ChangeDefaultParams(materialProfile, duration);
				}
			}
		}

	    void Update()
	    {
	        this.UpdateMaterialParams(Time.deltaTime);
	    }

        /// <summary>
        /// AddSceneMode sits inside the object-type loop, so each call pushes ObjectTypesCount
        /// entries per scene mode, and StopEvent removes all of them by holder. Object types beyond
        /// the map's profile count are skipped.
        /// </summary>
        public void StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType eventType, object holder,
			params MaterialHandler[] exclusiveObjects)
		{
			for (var i = 0; i < SceneModesCount; i++)
			{
				var eventNodeList = this._eventNodes[i];

				for (var j = 0; j < ObjectTypesCount; j++)
				{
					var sceneMode = (CommonMaterialPropertiesMap.SceneTypeMap.SceneMode)i;
					var targetTypeMap = this.CommonMaterialProperties.FindOrAddTargetTypeMap(eventType, sceneMode);

					this.AddSceneMode(sceneMode, holder, targetTypeMap);

					var eventNode = eventNodeList[j];
					if (targetTypeMap.MaterialProfiles.Count() <= j)
					{
						continue;
					}
					var materialProfile = targetTypeMap.MaterialProfiles[j];
					eventNode.StartEvent(holder, materialProfile, 0, exclusiveObjects);
				}
			}

			this.ApplyMaterialParams(true);
		}

		/// <summary>
		/// Stops the holder's event on every node, drops its scene-mode entries, then forces the
		/// resulting parameters.
		/// </summary>
		public void StopEvent(object holder)
		{
			for (var i = 0; i < SceneModesCount; i++)
			{
				var eventNodeList = this._eventNodes[i];
				for (var j = 0; j < ObjectTypesCount; j++)
				{
					eventNodeList[j].StopEvent(holder);
				}
			}

			this.RemoveSceneMode(holder);
			this.ApplyMaterialParams(true);
		}

		public void RemoveHandlersFromParentNodes(MaterialHandler[] handlers)
		{
			for (var i = 0; i < SceneModesCount; i++)
			{
				var eventNodeList = this._eventNodes[i];
				for (var j = 0; j < ObjectTypesCount; j++)
				{
					eventNodeList[j].RemoveHandlersFromParentNodes(handlers);
				}
			}
		}

		/// <summary>
		/// The last holder entry of the current mode decides its scene settings, and lumination is
		/// used if any entry in that list asks for it. Example: a default without lumination plus
		/// one event with it turns lumination on.
		/// </summary>
		public void ApplyMaterialParams(bool forced)
		{
			var sceneMode = (int)this.CurrentSceneMode;
			var eventNodeList = this._eventNodes[sceneMode];
			for (var i = 0; i < eventNodeList.Count; i++)
			{
				eventNodeList[i].ApplyMaterialParams(forced);
			}

			var sceneModeHolderList = this._sceneModeHolders[sceneMode];
			var holder = sceneModeHolderList[sceneModeHolderList.Count - 1];
			var useLumination = sceneModeHolderList.Exists(x => x.UseLumination);
			if (holder != null)
			{
				holder.ApplySceneMode(useLumination);
			}
		}

		public void UpdateMaterialParams(float dt)
		{
			for (var i = 0; i < SceneModesCount; i++)
			{
				var eventNodeList = this._eventNodes[i];
				// Every node ticks, even in inactive modes, so transitions keep running. Only the
				// current mode's nodes apply their parameters, and without forcing.
				var currentMode = (int)this.CurrentSceneMode == i;
				for (var j = 0; j < ObjectTypesCount; j++)
				{
					var eventNode = eventNodeList[j];
					eventNode.Update(dt);
					if (!currentMode)
					{
						continue;
					}

					eventNode.ApplyMaterialParams(false);
				}
			}
		}

		public void Reset()
		{
			
		}

		/// <summary>
		/// Registers the handler in its object type's node for every mode; the flag passed is true
		/// only for the current mode.
		/// </summary>
		public void OnMaterialHandlerStarted(MaterialHandler materialHandler)
		{
			var objType = materialHandler.ObjectType;

			for (var i = 0; i < SceneModesCount; i++)
			{
				var eventNode = this._eventNodes[i][(int)objType];
				eventNode.AddMaterialHandler(materialHandler, (int)this.CurrentSceneMode == i);
			}
		}

		public void OnMaterialHandlerDestroyed(MaterialHandler materialHandler)
		{
			var objType = materialHandler.ObjectType;

			for (var i = 0; i < SceneModesCount; i++)
			{
				var eventNode = this._eventNodes[i][(int)objType];
				eventNode.RemoveMaterialHandler(materialHandler);
			}
		}

		private void AddSceneMode(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode sceneMode, object holder,
			CommonMaterialPropertiesMap.TargetTypeMap targetTypeMap)
		{
			var sceneModeHolder = new SceneModeHolder(holder, targetTypeMap);
			this._sceneModeHolders[(int)sceneMode].Add(sceneModeHolder);
		}

		/// <summary>
		/// RemoveAll matches by reference across all modes and removes every entry the holder
		/// added.
		/// </summary>
		private void RemoveSceneMode(object holder)
		{
			foreach (var sceneModeHolderList in this._sceneModeHolders)
			{
				sceneModeHolderList.RemoveAll(x => x.Holder == holder);
			}
		}

		#endregion
	}
}
