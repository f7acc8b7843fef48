/*
 * Sets the character's hat, body and accessory visuals from the equipped shop items, and knocks
 * the hat off when the character is hurt. InitializeCurrent reads the equipped items into the
 * three static CustomModel fields. ChangeModel then applies each one, either by grafting a
 * separate rigged model onto this character's skeleton or by swapping the mesh and texture on the
 * built-in renderer. The current* fields hold any grafted object so that the next change can
 * destroy it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FatalFight.Shop;
using UniversalLib;

namespace Character
{
    public class CustomModel
    {
        public Mesh Mesh;
        public Texture Texture;
        public GameObject Fbx;
        /// <summary>
        /// When true and Fbx is set, the standard renderers stay visible alongside the grafted
        /// model.
        /// </summary>
        public bool DontHideStandartModel;
    }
    public class ModelCustomizer : MonoBehaviour
    {
        public static CustomModel hatModel;
        public static CustomModel accessoryModel;
        public static CustomModel bodyModel;
        public Animator Animator;
        public Material BodyMaterial;
        public Material HatMaterial;
        public Material AccessoryMaterial;

        /// <summary>
        /// ChangeMeshAndTexture and OnCharacterHurt use only index 0 of these arrays, while
        /// SetActive toggles every entry.
        /// </summary>
        public SkinnedMeshRenderer[] Accessory;
        public SkinnedMeshRenderer[] Hat;
        public SkinnedMeshRenderer[] Body;

        public GameObject HatProjectile;
        public GameObject HatBone;
        /// <summary>
        /// These hold objects grafted by CreateNewModel. They compare equal to null when the slot
        /// uses the built-in renderers.
        /// </summary>
        GameObject currentBody;
        GameObject currentHat;
        GameObject currentAccessory;
        /// <summary>
        /// Unity calls OnEnable before Start on first activation. This flag keeps OnEnable from
        /// initializing before Start does, while later re-enables still re-apply the equipped
        /// items.
        /// </summary>
        private bool _isStarted;

        private int _dissolvePowerId;

        void Awake()
        {
            _dissolvePowerId = Shader.PropertyToID("_DissolvePower");
        }

        void Start()
        {
            _isStarted = true;
            InitializeCurrent();
        }

        void OnEnable()
        {

            if (_isStarted)
            {
                InitializeCurrent();
            }
        }



        /// <summary>
        /// Order matters here: models are loaded and applied, and only then does MaterialHandler
        /// collect renderers, so any grafted renderers already exist at that point.
        /// </summary>
        public void InitializeCurrent()
        {
            LoadMeshs();

            ChangeModel(accessoryModel, Accessory, ref currentAccessory);
            ChangeModel(bodyModel, Body, ref currentBody);
            ChangeModel(hatModel, Hat, ref currentHat);
            MaterialHandler materialHandler = GetComponent<MaterialHandler>();
            if (!materialHandler)
            {
                materialHandler = gameObject.AddComponent<MaterialHandler>();
            }
            materialHandler.CollectAllRenderers();
        }

        public void RestoreHat()
        {
            ChangeModel(hatModel, Hat, ref currentHat);
        }

        public void OnCharacterHurt()
        {
            // currentHat is set only by the Fbx path, so a hat applied by mesh swap, or no hat at
            // all, is not knocked off.
            if (Global.IsScriptsPrewarmed && currentHat != null)
            {
                var skinnedMeshRenderer = Hat[0];
                for (int i = 0; i < skinnedMeshRenderer.bones.Length; i++)
                {
                    skinnedMeshRenderer.bones[i] = null;
                }
                skinnedMeshRenderer.rootBone = null;
                skinnedMeshRenderer.enabled = false;
                var hatPro = Instantiate(HatProjectile);
                hatPro.transform.position = MathUtil.WithX(hatPro.transform.position, transform.position.x);
                // The character's negated Z scale becomes the projectile's X scale, mirroring it
                // to match the character's facing.
                hatPro.transform.localScale = new Vector3(-transform.localScale.z, 1, 1);
                var child = hatPro.transform.GetChild(0).gameObject;
                var meshFilter = child.GetComponent<MeshFilter>();
                meshFilter.sharedMesh = hatModel.Mesh;
                var meshRenderer = child.GetComponent<MeshRenderer>();
                meshRenderer.material.mainTexture = hatModel.Texture;
                StartCoroutine(HatDissolveCoroutine(meshRenderer.material));
                // Passing a null model destroys the grafted hat and re-enables the built-in hat
                // renderers.
                ChangeModel(null, Hat, ref currentHat);
            }
        }

        /// <summary>
        /// Ramps _DissolvePower from 0 to 1 over one unit of the time-warp particle clock.
        /// InverseLerp clamps, so the loop ends on the frame the value reaches 1. For example, if
        /// started at 5.0, the power is 0.25 at 5.25.
        /// </summary>
        private IEnumerator HatDissolveCoroutine(Material mat)
        {
            var tw = TimeWarpContoller.Instance;

            var dissolvePower = 0f;
            var dissolveStartTime = tw.ParticleTime;
            var dissolveEndTime = dissolveStartTime + 1f;
            while (dissolvePower < 1f)
            {
                dissolvePower = Mathf.InverseLerp(dissolveStartTime, dissolveEndTime, tw.ParticleTime);
                mat.SetFloat(_dissolvePowerId, dissolvePower);
                yield return null;
            }
        }

        void LoadMeshs()
        {
            accessoryModel = LoadModel(EquipItems.GetEquippedItem(ItemType.Accessory));
            bodyModel = LoadModel(EquipItems.GetEquippedItem(ItemType.Body));
            hatModel = LoadModel(EquipItems.GetEquippedItem(ItemType.Hat));
        }

        CustomModel LoadModel(CustomizationShopItem item)
        {
            if (item != null)
            {
                return new CustomModel()
                {
                    Mesh = item.Mesh,
                    Texture = item.Texture,
                    Fbx = item.FBX,
                    DontHideStandartModel = item.DontHideStandartModel
                };
            }
            return null;
        }



        /// <summary>
        /// The previous graft is destroyed first in every case. Fbx takes precedence over Mesh. A
        /// mesh swap leaves the renderers' enabled state unchanged, and a model with neither falls
        /// back to the built-in look with a warning.
        /// </summary>
        void ChangeModel(CustomModel model, SkinnedMeshRenderer[] meshRenderers, ref GameObject currentModelObject)
        {
            if (currentModelObject != null)
            {
                DestroyImmediate(currentModelObject);
            }
            if (model != null)
            {
                if (model.Fbx != null)
                {
                    SetActive(meshRenderers, model.DontHideStandartModel);
                    currentModelObject = CreateNewModel(model.Fbx, BodyMaterial, model.Texture);
                }
                else if (model.Mesh != null)
                {
                    ChangeMeshAndTexture(model, meshRenderers);
                }
                else
                {
                    SetActive(meshRenderers, true);
                    Debug.LogWarning("No mesh and FBX");
                }
            }
            else
            {
                SetActive(meshRenderers, true);
            }
        }

        void SetActive(SkinnedMeshRenderer[] renderers, bool flag)
        {
            foreach (var item in renderers)
            {
                item.enabled = flag;
            }
        }
        void ChangeMeshAndTexture(CustomModel model, SkinnedMeshRenderer[] meshRenderers)
        {
            meshRenderers[0].sharedMesh = model.Mesh;
            meshRenderers[0].material.mainTexture = model.Texture;
        }

        public static Dictionary<string, GameObject> Characters;

        /// <summary>
        /// Grafts the prefab's first skinned renderer onto this character. The renderer is
        /// reparented here and given BodyMaterial with the item texture. Each bone is then replaced
        /// by the same-named transform under this object's rig_ass child, and unmatched bones log
        /// an error and become null. Animator.Rebind follows, and the leftover prefab instance is
        /// destroyed while the reparented renderer survives.
        /// </summary>
        GameObject CreateNewModel(GameObject prefab, Material mat, Texture text)
        {
            var go = Instantiate(prefab);
            var smr = go.GetComponentInChildren<SkinnedMeshRenderer>();
            smr.transform.SetParent(transform);
            smr.transform.gameObject.layer = gameObject.layer;
            smr.material = mat;
            smr.material.mainTexture = text;
            var bones = smr.bones;
            var root = smr.transform.parent.FindChild("rig_ass");
            smr.rootBone = root;
            List<Transform> allChilds = new List<Transform>();
            GetAllChilds(root, allChilds);
            for (int i = 0; i < bones.Length; i++)
            {
                var bone = allChilds.Find(c => c.name == bones[i].name);
                if (bone == null)
                {
                    Debug.LogError("can't find bone " + bones[i]);
                }
                bones[i] = bone;
            }
            smr.bones = bones;
            Animator.Rebind();
            DestroyImmediate(go);
            return smr.gameObject;
        }

        /// <summary>
        /// Pre-order walk that adds the transform and every descendant to cache.
        /// </summary>
        void GetAllChilds(Transform transf, List<Transform> cache)
        {
            cache.Add(transf);
            for (int i = 0; i < transf.childCount; i++)
            {
                GetAllChilds(transf.GetChild(i), cache);
            }
        }
    }
}
