/*
 * Builds the level-select map. It collects level selectors in level-index order, refreshes them,
 * draws dotted Bezier paths between consecutive levels and moves the main-menu camera to the
 * relevant level. Awake registers the static Instance and gathers the selectors, and Start finds
 * the camera and runs InitLevelSelectors. InitLevelSelectors calls CreateDots before it starts the
 * camera coroutine. CreateDots fills Curves and each selector's Dots, and CameraInstantMoveToLevel
 * consumes the shared InGameData flag that requests the next-level dialog.
 */
namespace MasterGame
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    public class Map : MonoBehaviour
    {
        #region static and constants

        /// <summary>
        /// Unity layer mask with only bit 14 set, so it selects layer 14 alone.
        /// </summary>
        public const int PlaneLayerMask = 1 << 14;

        #endregion

        #region variables and properties

        public GameObject DotPrefab;

        public Transform DotContainer;
        public List<BezierCurve> Curves = new List<BezierCurve>();

        public List<LevelSelector> LevelSelectors = new List<LevelSelector>();
        private MainMenuCameraController _camera;

        /// <summary>
        /// Sets the Bezier handle length as a fraction of the distance between two levels; 0.5
        /// places a handle half that distance away.
        /// </summary>
        public float BezierForce = 0.5f;
        /// <summary>
        /// Dots per world unit of straight-line distance between two levels; CreateDots rounds the
        /// product to a whole count.
        /// </summary>
        public float DotsPerUnit;

        public static Map Instance { get; private set; }

        #endregion

        #region unity methods

        private void Awake()
        {
            Instance = this;
            // Selectors are sorted by LevelIndex, so every later pass and GetAllMapLevelNames
            // follow level order rather than scene order.
            this.LevelSelectors = FindObjectsOfType<LevelSelector>().OrderBy(ls => ls.LevelInfo.LevelIndex).ToList();
        }

        private void OnDestroy()
        {
            // Clears the registration only if it still points here, so a newer Map that has
            // already registered is not unset.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Start()
        {
            // _camera must be set before InitLevelSelectors, because the coroutine it starts runs
            // synchronously up to its first yield and uses the camera straight away.
            this._camera = FindObjectOfType<MainMenuCameraController>();
            this.InitLevelSelectors(false);
        }
        #endregion

        #region methods

        public IEnumerable<string> GetAllMapLevelNames()
        {
            // Deferred LINQ query: the names are read when the result is enumerated, in
            // level-index order.
            return this.LevelSelectors.Select(x => x.LevelName);
        }

        /// <summary>
        /// Each pass finishes for every selector before the next pass begins, so each step runs
        /// only after all selectors have completed the previous one.
        /// </summary>
        public void InitLevelSelectors(bool showNextLevelDialog)
        {
            foreach (var ls in this.LevelSelectors)
            {
                ls.InitPrevSelector();
            }

            foreach (var ls in this.LevelSelectors)
            {
                ls.UpdateProgress();
            }

            foreach (var ls in this.LevelSelectors)
            {
                ls.CheckForCurrent();  
            }

            // The loop has no break, so if several selectors report IsLastOpenedLevel, the one
            // with the highest level index wins.
            LevelSelector currentSelector = null;
            foreach (var ls in this.LevelSelectors)
            {
                if (ls.IsLastOpenedLevel)
                {
                    currentSelector = ls;
                }
            }

            // UpdateProgress runs a second time, after CreateDots has rebuilt each selector's
            // Dots.
            this.CreateDots();
            foreach (var ls in this.LevelSelectors)
            {
                ls.UpdateProgress();
            }

            // The last played level name is loaded from encrypted prefs only when it is not
            // already held in memory.
            if (Global.LastPlayedLevel == null)
            {
                Global.LastPlayedLevel = EncryptedPlayerPrefs.GetObject<string>("Global.LastPlayedLevel");
            }

            // Fallbacks: with no last-opened selector, currentSelector becomes the last-played
            // one, and with no last-played match, the camera target becomes currentSelector. If
            // both are missing, the camera does not move.
            var selector = this.GetLevelSelector(Global.LastPlayedLevel);
            if (currentSelector == null)
            {
                currentSelector = this.GetLevelSelector(Global.LastPlayedLevel);
            }

            if (selector == null && currentSelector != null)
            {
                selector = currentSelector;
            }

            if (selector != null)
            {
                StartCoroutine(this.CameraInstantMoveToLevel(selector, currentSelector, showNextLevelDialog));
            }
        }

        /// <summary>
        /// Moves the camera to a level. When the next-level dialog was requested, it also focuses
        /// that level and opens the dialog once the camera settles.
        /// </summary>
        private IEnumerator CameraInstantMoveToLevel(LevelSelector level, LevelSelector blinkingLevel, bool showNextLevelDialog)
        {
            // The flag is reset at once, so only one run uses the dialog request.
            if (InGameData.Instance.OpenNextLevelDialog)
            {
                InGameData.Instance.OpenNextLevelDialog = false;
                if (level == null)
                {
                    level = blinkingLevel;
                }

                // When the level after the given one is the newest opened level, focus goes to
                // that newer level instead. The instant jump happens only if the blinking level
                // has a previous selector.
                if (level.NextLevel != null && level.NextLevel.IsLastOpenedLevel)
                {
                    if (blinkingLevel.PrevSelector != null)
                    {
                        this._camera.InstantMoveToLevel(level.NextLevel.transform.position);
                    }

                    this._camera.OnLevelTouch(level.NextLevel.transform.position, true);
                }
                else
                {
                    this._camera.InstantMoveToLevel(level.transform.position);
                    this._camera.OnLevelTouch(level.transform.position, true);
                }

                // Waits 0.4 s, then until the camera speed falls to 0.001 or below, then another
                // 0.4 s, so the dialog opens after the camera has stopped.
                yield return new WaitForSeconds(0.4f);
                while (Mathf.Abs(this._camera.Velocity) > 0.001f)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.4f);

                if (showNextLevelDialog)
                {
                    blinkingLevel.SelectLevel(true);
                }                               
            }
            else
            {
                this._camera.InstantMoveToLevel(level.transform.position);
            }
        }

        /// <summary>
        /// Linear search by name that returns the first matching selector, or null when no selector
        /// has that name.
        /// </summary>
        private LevelSelector GetLevelSelector(string level)
        {
            foreach (LevelSelector levelSelector in this.LevelSelectors)
            {
                if (levelSelector.LevelName == level)
                {
                    return levelSelector;
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds every path dot from scratch.
        /// </summary>
        public void CreateDots()
        {
            // The children are copied to an array before they are destroyed, so the loop does not
            // iterate the hierarchy it is changing.
            foreach (var dot in this.DotContainer.Cast<Transform>().ToArray())
            {
                Destroy(dot.gameObject);
            }

            foreach (var ls in this.LevelSelectors)
            {
                // No segment is drawn from the last level in a chain or from optional levels.
                if (ls.NextLevel == null || ls.IsNotRequiredLevel)
                {
                    continue;
                }

                var nextLevel = ls.NextLevel;
                // The previous level is the first selector whose NextLevel is this one. When there
                // is none, or no level follows the next one, the matching handle falls back to the
                // segment midpoint.
                var prevLevel =
                    this.LevelSelectors.FirstOrDefault(
                        l => l.NextLevel == ls);
                var nextLevelNextLevel = nextLevel.GetComponent<LevelSelector>().NextLevel;

                var ls1Position = ls.transform.position;
                var ls2Position = nextLevel.transform.position;
                var prevLevelPosition = prevLevel != null ? prevLevel.transform.position : ls1Position;
                var nextNextlevelPosition = nextLevelNextLevel != null ? nextLevelNextLevel.transform.position : ls2Position;

                var distance = (ls1Position - ls2Position).magnitude;

                // Handles run parallel to the line from the neighbour before to the neighbour
                // after, so consecutive segments meet smoothly. Example: previous at (-4,0,0),
                // this at (0,0,0), next at (4,0,0) and BezierForce 0.5 give distance 4, direction
                // (1,0,0) and a handle at (2,0,0).
                var handlerPoint1 = prevLevel == null
                                        ? (ls1Position + ls2Position) / 2f
                                        : (ls1Position + ((ls2Position - prevLevelPosition).normalized * distance * this.BezierForce));
                var handlerPoint2 = nextLevelNextLevel == null
                                        ? (ls1Position + ls2Position) / 2f
                                        : (ls2Position + ((ls1Position - nextNextlevelPosition).normalized * distance * this.BezierForce));

                var localDistance = (nextLevel.transform.position - ls.transform.position);
                // Dots are spaced by curve parameter and skip both endpoints. Distance 4 with
                // DotsPerUnit 2 gives 8 dots at t = 1/9 through 8/9, so no dot sits on a level
                // marker.
                var dotCount = Mathf.RoundToInt(localDistance.magnitude * this.DotsPerUnit);
                var step = 1f / (dotCount + 1);
                var curve = new BezierCurve(ls1Position, ls2Position, handlerPoint1, handlerPoint2);
                this.Curves.Add(curve);

                for (int i = 0; i < dotCount; i++)
                {
                    var pos = curve.GetValue(step * (i + 1));
                    var dot = Instantiate(this.DotPrefab, pos, Quaternion.identity);
                    dot.transform.parent = this.DotContainer;
                    // The dots belong to the selector the segment starts from.
                    ls.Dots.Add(dot);                    
                }
            }
        }
        #endregion
    }
}
